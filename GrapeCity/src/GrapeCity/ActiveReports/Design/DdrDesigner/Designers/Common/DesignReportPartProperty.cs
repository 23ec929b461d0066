/*
 * Designer wrapper for one report part property. Its name goes through the wrapper with a name
 * converter and localized texts, while display name, category, description, type and default value
 * are registered straight from the model.
 */
using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.TypeConverters;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Resources.Ddr;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common
{
    internal sealed class DesignReportPartProperty : ItemDesignerBase<ReportPartProperty>
    {
        private readonly DesignReportPartPropertiesCollection _parentCollection;

        public DesignReportPartProperty(ReportPartProperty component, DesignReportPartPropertiesCollection parentCollection) : base(component)
        {
            _parentCollection = parentCollection;
            // Registering Name on the wrapper routes edits through the uniqueness check instead of
            // writing to the model directly.
            AddProperty(this,
                x => x.Name,
                new TypeConverterAttribute(typeof(ClsNameTypeConverter)),
                new DescriptionAttribute(Resources.Ddr.Resources.ReportPartProperty_Name_Description),
                new DisplayNameAttribute(Resources.Ddr.Resources.ReportPartProperty_Name_DisplayName));

            AddProperty(Component, c => c.DisplayName);
            AddProperty(Component, c => c.Category);
            AddProperty(Component, c => c.Description);
            AddProperty(Component, c => c.PropertyType);
            AddProperty(Component, c => c.DefaultValue);
        }

        public override string ToString() => Component.Name;

        public string Name
        {
            get => Component.Name;
            set
            {
                // A name already used by any property in the same collection raises
                // ArgumentException before the model changes.
                if (_parentCollection.Any(a => a.Component.Name == value))
                    throw new ArgumentException(Resources.Ddr.Resources.NotUniqueItemName);

                Component.Name = value;
            }
        }
    }
}
