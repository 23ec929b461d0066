/*
 * Holds state shared across one conversion run: the output encoding, UI messaging, a
 * component-model service lookup, and one CodeProcessor per processed project, keyed by project
 * name. Callers register a project with its assemblies, then look up its processor; registration
 * and lookups must run on the UI thread. Complete raises ConversionCompleting with null event
 * args.
 */
using EnvDTE;
using Microsoft.VisualStudio.ComponentModelHost;
using Microsoft.VisualStudio.Shell;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using System.Windows.Forms.Design;

namespace GrapeCity.ActiveReports.VisualStudio.Converter
{
	internal class ConvertationContext : IConvertationContext
	{
		private readonly Dictionary<string, CodeProcessor> _processedProjects = new Dictionary<string, CodeProcessor>();
		private readonly IUIService _uiService;
		private readonly IComponentModel _componentModel;

		public Encoding EncodingToWrite { get; private set; }

		public event EventHandler ConversionCompleting;

		public ConvertationContext(Encoding encodingToWrite, IUIService uiService, IComponentModel componentModel)
		{
			EncodingToWrite = encodingToWrite;
			_uiService = uiService;
			_componentModel = componentModel;
		}

		public void RegisterProcessedProject(Project project, HashSet<Assembly> assemblies)
		{
			ThreadHelper.ThrowIfNotOnUIThread("RegisterProcessedProject");
			// Processors created here never use aliases; registering a second project with the
			// same name throws, since Dictionary.Add rejects duplicate keys.
			_processedProjects.Add(project.Name, new CodeProcessor(assemblies, false));
		}

		public bool IsReportProcessed(Project project)
		{
			ThreadHelper.ThrowIfNotOnUIThread("IsReportProcessed");
			return _processedProjects.ContainsKey(project.Name);
		}

		public CodeProcessor FindCodeProcessor(Project project)
		{
			ThreadHelper.ThrowIfNotOnUIThread("FindCodeProcessor");
			CodeProcessor result;
			return _processedProjects.TryGetValue(project.Name, out result) ? result : null;
		}

		public void ShowError(string message)
		{
			_uiService.ShowError(message);
		}

		public void ShowMessage(string message, string caption)
		{
			_uiService.ShowMessage(message, caption);
		}

		public void Complete()
		{
			if (ConversionCompleting != null)
				ConversionCompleting(this, null);
		}

		/// <summary>
		/// Returns null when no component model was supplied.
		/// </summary>
		public T GetComponentService<T>() where T : class 
			=> _componentModel?.GetService<T>() ?? null;
    }
}
