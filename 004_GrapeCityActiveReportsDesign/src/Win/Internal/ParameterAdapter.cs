/*
 * Wraps a section report parameter component and exposes its key, value, default value, data type
 * and QueryCreated flag as typed read-only properties. Each property is read through
 * GetPropertyValue or GetEnumPropertyValue with a lambda naming a Parameter member. Dispose and
 * Site pass straight through to the wrapped component, so the adapter can stand wherever an
 * IComponent is expected.
 */
using System;
using System.ComponentModel;
using System.Linq;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.ActiveReports.Design.ReportExplorer.Wrapper;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    /// <summary>
    /// Encapsulates section report parameter
    /// You can access it from mulitple designers through Linq Expressions
    /// </summary>
    internal class ParameterAdapter : IComponent
    {
        public readonly IComponent Component;

        public ParameterAdapter(IComponent parameter)
        {
            Component = parameter;
        }

        /// <summary>
        /// Disposes the wrapped component first, then raises Disposed with the adapter, not the
        /// component, as sender; a null Component skips only the first step.
        /// </summary>
        public void Dispose()
        {
            if (Component != null)
            {
                Component.Dispose();
            }
            if (Disposed != null)
            {
                Disposed(this, EventArgs.Empty);
            }
        }

        public System.ComponentModel.ISite Site
        {
            get
            {
                return Component == null ? null : Component.Site;
            }
            set
            {
                if (Component != null)
                {
                    Component.Site = value;
                }
            }
        }

        public event EventHandler Disposed;


        public string Key
        {
            get
            {
                // The lambda uses this null local instead of its own argument, so it can only name
                // Key; invoking it would dereference null.
                Parameter parameter = null;
                return Component.GetPropertyValue<Parameter, string>(_ => parameter.Key);
            }
        }

        public bool QueryCreated
        {
            get { return Component.GetPropertyValue<Parameter, bool>(x => x.QueryCreated); }
        }

        public string Value
        {
            get { return Component.GetPropertyValue<Parameter, string>(x => x.Value); }
        }

        public string DefaultValue
        {
            get { return Component.GetPropertyValue<Parameter, string>(x => x.DefaultValue); }
        }

        public Parameter.DataType Type
        {
            get { return Component.GetEnumPropertyValue<Parameter, Parameter.DataType>(x => x.Type); }
        }
    }
}
