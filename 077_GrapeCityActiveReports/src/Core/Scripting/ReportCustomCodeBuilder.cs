/*
 * Turns a report's Code, CodeModules and Classes into a CustomCode and builds it through
 * CustomCodeLoader. Non-blank code gets an extra Report property of type ReportProxy. A Report
 * class instance of that type is always appended, so injection fills that property. When a
 * parameters callback is given, a wrapping factory supplies one shared ReportProxy and defers
 * every other type to the caller's factory.
 */
using GrapeCity.ActiveReports.Core.Rendering.Remote;
using GrapeCity.ActiveReports.Core.Scripting.I;
using GrapeCity.ActiveReports.Expressions.Remote.GlobalDataTypes;
using GrapeCity.ActiveReports.PageReportModel;
using System;
using System.Linq;

namespace GrapeCity.ActiveReports.Core.Scripting
{
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public static class ReportCustomCodeBuilder
	{
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public static object Build(
			Report report, IInstanceFactory instanceFactory, IAssemblyLoader assemblyLoader, Func<Parameters> parameters)
		{
			// Returns null when there is nothing to build, before any domain or compiler work.
			if (string.IsNullOrEmpty(report.Code) && report.CodeModules.Count == 0 && report.Classes.Count == 0)
			{
				return null;
			}

			// Whitespace-only code becomes empty, so no VB module is compiled for it.
			string reportProxy = string.IsNullOrWhiteSpace(report.Code)
				? string.Empty
				: report.Code + $"{Environment.NewLine}Public Property Report As {nameof(ReportProxy)}";

			var customCode = new CustomCode
			{
				Code = reportProxy,
				CodeModules = report.CodeModules.Cast<string>().ToArray(),
				ClassInstances = report.Classes.Select(t => new CodeClassInstance(t.ClassName, t.InstanceName))
					.Concat(new[] { new CodeClassInstance(typeof(ReportProxy).AssemblyQualifiedName, "Report") }).ToArray()
			};

			return CustomCodeLoader.Build(assemblyLoader, customCode, parameters != null ? new ReportProxyInstanceFactory(instanceFactory, parameters) : instanceFactory);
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
				// The ReportProxy is created lazily, once per factory, and then reused. Without an
				// inner factory, other types yield null, and the proxy then falls back to their
				// parameterless constructors.
				return type == typeof(ReportProxy) ? _proxy ?? (_proxy = new ReportProxy(_parameters)) :
				       _instanceFactory != null ? _instanceFactory.CreateInstance(type) : null;
			}
		}
	}
}
