using System;
using System.ComponentModel.Design;
using EnvDTE;
using GrapeCity.ActiveReports.Design.ArDesigner;

namespace GrapeCity.ActiveReports.Serializer.Internal
{
	/// <summary>
	/// Replace ResourceService object.
	/// </summary>
	/// <remarks>
	/// Default ResourceService solution dir is VS confogutaion Root Suffix.
	/// To avoid it, define new resource and serviceContainer object and wrapup them.
	/// </remarks>
	internal class ResxResourceService: IResourceService, IDisposable
	{
		private string fileName;
		private System.Resources.ResXResourceReader resourceReader;
		private System.Resources.ResXResourceWriter resourceWriter;
		private IServiceProvider _serviceProvider;

		/// <summary>
		/// Creates a new ResxResourceService.
		/// </summary>
		/// <param name="fileName">file name to resolver</param>
		/// <param name="serviceProvider">service provider</param>
		public ResxResourceService(string fileName, IServiceProvider serviceProvider)
		{
			this.fileName = fileName;
			_serviceProvider = serviceProvider;
		}

		/// <summary>
		/// Dispose object.
		/// </summary>
		public void Dispose()
		{
			if (this.resourceWriter != null)
			{
				this.resourceWriter.Dispose();
				this.resourceWriter = null;
			}
			_serviceProvider = null;
		}

		/// <summary>
		/// get reource reader.
		/// </summary>
		/// <param name="info">cultureInfo</param>
		/// <returns>reader</returns>
		public System.Resources.IResourceReader GetResourceReader(System.Globalization.CultureInfo info)
		{
			try
			{
				if (this.resourceReader == null)
				{
					this.resourceReader = new System.Resources.ResXResourceReader(this.fileName);
				}
				return this.resourceReader;
			}
			catch
			{
				return null;
			}
		}

		/// <summary>
		/// get resource writer.
		/// </summary>
		/// <param name="info">cultureInfo</param>
		/// <returns>writer</returns>
		public System.Resources.IResourceWriter GetResourceWriter(System.Globalization.CultureInfo info)
		{
			try
			{
				var resourceWriter = this.resourceWriter ?? (this.resourceWriter = CreateResXResourceWriter(this.fileName, _serviceProvider));
				return resourceWriter;
			}
			catch
			{
				return null;
			}
		}

		/// <summary>
		/// Both paths write UTF-8 with a byte order mark and overwrite the file.
		/// </summary>
		private static System.Resources.ResXResourceWriter CreateResXResourceWriter(string fileName, IServiceProvider serviceProvider)
		{
			// Prefer multitargeted ResXResourceWriter
			var resxResourceWriter = CreateResXResourceWriterWithTypeNameConverter(fileName, serviceProvider);
			if (resxResourceWriter != null)
			{
				return resxResourceWriter;
			}

			var encoding = new System.Text.UTF8Encoding(true); //Save BOM
			return new System.Resources.ResXResourceWriter(new System.IO.StreamWriter(fileName, false, encoding));
		}

		/// <summary>
		/// Returns null whenever any piece is unavailable so the caller falls back to the plain
		/// writer.
		/// </summary>
		private static System.Resources.ResXResourceWriter CreateResXResourceWriterWithTypeNameConverter(string fileName, IServiceProvider serviceProvider)
		{
			// returns null if System.Design.dll was not loaded
			if (serviceProvider == null)
			{
				return null;
			}

			// Dynamically retrieves and invokes following BCL Reflection APIs:
			// https://referencesource.microsoft.com/#System.Design/Designer/ContextHelpers/MultitargetHelperService.cs,1a5ce6c24438c63f,references
			// https://referencesource.microsoft.com/#mscorlib/system/componentmodel/design/IMultitargetHelperService.cs,2ba019c4f4968c43,references
			// ResXResourceWriter(TextWriter textWriter, Func<Type, string> typeNameConverter)

			var multitargetHelperServiceType = Type.GetType("System.ComponentModel.Design.IMultitargetHelperService, System.Design");
			if (multitargetHelperServiceType == null)
			{
				return null;
			}

			var multitargetHelperService = serviceProvider.GetService(multitargetHelperServiceType);
			if (multitargetHelperService == null)
			{
				return null;
			}

			var typeNameConverterMethod = multitargetHelperService.GetType().GetMethod("TypeNameConverter");
			if (typeNameConverterMethod == null)
			{
				return null;
			}

			var typeNameConverterDelegateType = typeof(Func<Type, string>);
			// The delegate maps a type to its name for the project's target framework when
			// resources are written.
			var typeNameConverterDelegate = Delegate.CreateDelegate(typeNameConverterDelegateType, multitargetHelperService, typeNameConverterMethod);
			var constructor = typeof(System.Resources.ResXResourceWriter).GetConstructor(new[] { typeof(System.IO.TextWriter), typeNameConverterDelegateType });
			if (constructor == null)
			{
				return null;
			}

			var encoding = new System.Text.UTF8Encoding(true); //Save BOM
			var writer = new System.IO.StreamWriter(fileName, false, encoding);
			// The stream is handed to the writer, which then owns it.
			return (System.Resources.ResXResourceWriter)constructor.Invoke(new object[] { writer, typeNameConverterDelegate });
		}
	}
}
