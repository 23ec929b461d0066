/*
 * Creates the DTE-backed convertable items (web.config, web files, code files) and the report
 * project manager. Every method first asserts the main thread through the threading context; the
 * last three also call ThreadHelper.ThrowIfNotOnUIThread.
 */
#nullable disable

using System;
using EnvDTE;
using GrapeCity.ActiveReports.VisualStudio.Core.Abstractions;
using GrapeCity.ActiveReports.VisualStudio.Core.Abstractions.Adapters;
using GrapeCity.ActiveReports.VisualStudio.Converter.Adapters;
using GrapeCity.ActiveReports.VisualStudio.Threading;

namespace GrapeCity.ActiveReports.VisualStudio.Converter
{
	/// <summary>
	/// VS-specific factory that creates convertable project items with DTE-backed editors.
	/// </summary>
	internal sealed class VsConvertableItemFactory : IConvertableItemFactory
	{
		private readonly EnvDTE._DTE _dte;
		private readonly IThreadingContext _threading;

		/// <summary>
		/// When no threading context is supplied, a VsThreadingContext is used.
		/// </summary>
		public VsConvertableItemFactory(EnvDTE._DTE dte, IThreadingContext threading = null)
		{
			_dte = dte;
			_threading = threading ?? new VsThreadingContext();
		}

		public IConvertableProjectItem CreateWebConfigFile(ProcessingMode mode, IProjectItemAdapter item, System.Text.Encoding encoding)
		{
			_threading.AssertOnMainThread();
			return new VsWebConfigFile(_dte, mode, item, encoding);
		}

		public IConvertableProjectItem CreateWebFile(ProcessingMode mode, IProjectItemAdapter item, System.Text.Encoding encoding)
		{
			_threading.AssertOnMainThread();
			Microsoft.VisualStudio.Shell.ThreadHelper.ThrowIfNotOnUIThread();
			return VsWebFile.CreateWebFile(mode, item, encoding);
		}

		public IConvertableProjectItem CreateCodeFile(ProcessingMode mode, IProjectItemAdapter item, IConverterUIService uiService, System.Text.Encoding encoding)
		{
			_threading.AssertOnMainThread();
			Microsoft.VisualStudio.Shell.ThreadHelper.ThrowIfNotOnUIThread();
			return VsCodeFile.CreateCodeFile(mode, item, null, encoding);
		}

		public IReportProjectManagement CreateProjectManagement(IProjectAdapter project)
		{
			_threading.AssertOnMainThread();
			Microsoft.VisualStudio.Shell.ThreadHelper.ThrowIfNotOnUIThread();
			// The direct cast throws InvalidCastException for any adapter that is not a
			// DteProjectAdapter, while "as Project" gives null when CurrentProject is not a DTE
			// Project.
			return new VsReportProjectManagement(((DteProjectAdapter)project).CurrentProject as Project);
		}
	}
}
