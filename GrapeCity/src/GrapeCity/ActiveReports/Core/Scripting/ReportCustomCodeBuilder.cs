using System;
using System.ComponentModel;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rendering.Remote;
using GrapeCity.ActiveReports.Expressions.Remote.GlobalDataTypes;
using GrapeCity.ActiveReports.PageReportModel;
namespace GrapeCity.ActiveReports.Core.Scripting
{
    /// <summary>
    /// Builds the custom code module of a report.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static class ReportCustomCodeBuilder
    {
        /// <summary>
        /// Builds the custom code module of the specified report.
        /// </summary>
        /// <param name="report">The report that holds the code, code modules and classes.</param>
        /// <param name="instanceFactory">The factory used to create class instances.</param>
        /// <param name="assemblyLoader">The loader used to load and compile assemblies.</param>
        /// <param name="parameters">Provides the report parameters.</param>
        /// <returns>The custom code module, or null if the report has no custom code.</returns>
        public static object Build(Report report, IInstanceFactory instanceFactory, IAssemblyLoader assemblyLoader, Func<Parameters> parameters)
        {
            if (string.IsNullOrEmpty(report.Code) && report.CodeModules.Count == 0 && report.Classes.Count == 0)
                return null;
            string code = !string.IsNullOrWhiteSpace(report.Code) ? report.Code + "\r\nPublic Property Report As ReportProxy" : string.Empty;
            var m = new CustomCode()
            {
                Code = code,
                CodeModules = report.CodeModules.Cast<string>().ToArray(),
                ClassInstances = report.Classes.Select(t => new CodeClassInstance(t.ClassName, t.InstanceName))
                    .Concat(new []{ new CodeClassInstance(typeof(ReportProxy).AssemblyQualifiedName, "Report") }).ToArray()
            };
            return GrapeCity.ActiveReports.Core.Scripting.Bridge.CustomCodeBootstrap.Build(assemblyLoader, m, parameters == null ? instanceFactory : new ReportProxyInstanceFactory(instanceFactory, parameters));
        }

        private sealed class ReportProxyInstanceFactory : MarshalByRefObject, IInstanceFactory
        {
            private readonly IInstanceFactory _instanceFactory;
            private readonly Func<Parameters> _parameters;
            private object _proxy;

            public ReportProxyInstanceFactory(IInstanceFactory instanceFactory, Func<Parameters> parameters)
            {
                this._instanceFactory = instanceFactory;
                this._parameters = parameters;
            }
            public object CreateInstance(Type type)
            {
                return type == typeof(ReportProxy) ? this._proxy ?? (this._proxy = new ReportProxy(this._parameters)) : _instanceFactory?.CreateInstance(type);
            }
        }
    }
}
