/*
 * Turns a report's code, code modules and class declarations into one custom-code object by
 * filling a CustomCode description and passing it to CustomCodeBuilder. A ReportProxy named Report
 * is always added to the class instances. When a parameters callback is supplied, a private
 * factory serves requests for that type.
 */
using System;
using System.ComponentModel;
using System.Linq;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Core.Rendering.Remote;
using GrapeCity.ActiveReports.Core.Scripting.Wrappers;
using GrapeCity.ActiveReports.Expressions.Remote.GlobalDataTypes;

namespace GrapeCity.ActiveReports.Core.Scripting
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public static class ReportCustomCodeBuilder
	{
		/// <summary>
		/// Create an object that wraps all of the report`s custom code objects
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static object Build(Report report, IInstanceFactory instanceFactory, IAssemblyLoader assemblyLoader, Func<Parameters> parameters)
		{
			// With no code, no modules and no classes there is nothing to build, so the caller
			// gets null.
			if (string.IsNullOrEmpty(report.Code) && report.CodeModules.Count == 0 && report.Classes.Count == 0)
				return null;
			var reportInstanceName = "Report";
			// Only non-blank code gets the Report property appended after a CRLF, so "Function
			// F()…End Function" gains a final line "Public Property Report As ReportProxy";
			// whitespace-only code becomes empty.
			var code = !string.IsNullOrWhiteSpace(report.Code) ? report.Code + $"\r\nPublic Property {reportInstanceName} As {typeof(ReportProxy).Name}" : string.Empty;
			var customCode = new CustomCode
			{
				Code = code,
				CodeModules = report.CodeModules.Cast<string>().ToArray(),
				ClassInstances = report.Classes.Select(t => new CodeClassInstance(t.ClassName, t.InstanceName)).Concat(new[] { new CodeClassInstance(typeof(ReportProxy).AssemblyQualifiedName, reportInstanceName) }).ToArray(),
			};
			var instanceCreator = parameters == null ? instanceFactory : new ReportProxyInstanceFactory(instanceFactory, parameters);
			return CustomCodeBuilder.Build(assemblyLoader, customCode, instanceCreator);
		}

		private sealed class ReportProxyInstanceFactory : MarshalByRefObject, IInstanceFactory
		{
			private readonly IInstanceFactory _instanceFactory;
			private readonly Func<Parameters> _parameters;
			private object _proxy;

			public ReportProxyInstanceFactory(IInstanceFactory instanceFactory, Func<Parameters> parameters)
			{
				_instanceFactory = instanceFactory;
				_parameters = parameters;
			}

			public object CreateInstance(Type type)
			{
				// One ReportProxy is created on first request and then reused. Other types go to
				// the wrapped factory, and the result is null if that factory is null.
				return type == typeof(ReportProxy) ? _proxy ?? (_proxy = new ReportProxy(_parameters)) : _instanceFactory?.CreateInstance(type);
			}
		}
	}
}
