/*
 * Two ways to create named report components behind IComponentFactory. The first hands creation to
 * a designer host. The second builds a fixed set of section report controls and sections directly
 * and rejects every other type.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.ActiveReports.Imports.Access;

namespace GrapeCity.ActiveReports.Imports.Access.Internal
{
    internal class DesignerComponentFactory : IComponentFactory
    {
        private readonly IDesignerHost _designerHost;

        public DesignerComponentFactory(IDesignerHost designerHost)
        {
            if (designerHost == null)
            {
                throw new ArgumentNullException(nameof(designerHost));
            }
            _designerHost = designerHost;
        }


        public T CreateComponent<T>(string name)
        {
            // The host creates the component and registers it under the given name. The cast
            // throws InvalidCastException if the host returns an object that is not a T.
            T obj = (T)_designerHost.CreateComponent(typeof(T), name);

            return obj;
        }
    }

    internal class ComponentFactoryRegistry : IComponentFactory
    {
        /// <summary>
        /// Maps each supported type to a lambda that constructs it and sets Name. Thirteen types
        /// are registered, covering the controls and the page, report and detail sections.
        /// </summary>
        private Dictionary<Type, Func<string, object>> _controlFactories;

        public ComponentFactoryRegistry() : base()
        {
            _controlFactories = new Dictionary<Type, Func<string, object>>()
            {
                {typeof(CheckBox), (name)=> new CheckBox(){Name = name} },
                {typeof(TextBox), (name)=>new TextBox(){Name = name} },
                {typeof(SubReport), (name)=>new SubReport(){Name = name} },
                {typeof(Label), (name)=>new Label(){Name = name} },
                {typeof(Line), (name)=>new Line(){Name = name} },
                {typeof(PageBreak), (name)=> new PageBreak(){Name = name} },
                {typeof(Shape), (name)=>new Shape(){Name = name} },
                {typeof(Picture), (name)=> new Picture(){Name = name} },
                {typeof(PageHeader), (name)=>new PageHeader(){Name = name} },
                {typeof(PageFooter), (name)=>new PageFooter(){Name = name} },
                {typeof(ReportHeader), (name)=>new ReportHeader(){Name = name} },
                {typeof(ReportFooter), (name)=>new ReportFooter(){Name = name} },
                {typeof(Detail), (name)=>new Detail(){Name = name} }

            };
        }

        public T CreateComponent<T>(string name)
        {
            Type type = typeof(T);
            // Lookup uses the exact type, so a subclass or base type of a registered type is
            // rejected as well. The exception message carries the rejected type's full name.
            if (!_controlFactories.ContainsKey(type))
            {
                throw new AccessImportException(string.Format(Strings.UnknownComponentTypeException, type.FullName));
            }

            return (T)(_controlFactories[type](name));
        }
    }


}
