/*
 * Designer wrapper for a report part that registers its name, target report item, display name,
 * description and property list for editing. Each part keeps a link to its owning collection so a
 * rename can be checked against its siblings.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.TypeConverters;
using GrapeCity.ActiveReports.PageReportModel;
using System;
using System.ComponentModel;
using System.Linq;
using GrapeCity.ActiveReports.Design.Resources.Ddr;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common
{
    internal sealed class DesignReportPart : ItemDesignerBase<ReportPart>
    {
        private readonly DesignReportPartsCollection _parentCollection;

        public DesignReportPart(ReportPart component, DesignReportPartsCollection parentCollection) : base(component)
        {
            _parentCollection = parentCollection;
            // Name is registered on the wrapper, not the model, so edits pass through the
            // uniqueness check in the setter below.
            AddProperty(this,
                x => x.Name,
                new TypeConverterAttribute(typeof(ClsNameTypeConverter)),
                new DescriptionAttribute(Resources.Ddr.Resources.ReportPart_Name_Description),
                new DisplayNameAttribute(Resources.Ddr.Resources.ReportPart_Name_DisplayName));
            AddProperty(Component, c => c.ReportItemName, new TypeConverterAttribute(typeof(RootReportItemsTypeConverter)));
            AddProperty(Component, c => c.DisplayName);
            AddProperty(Component, c => c.Description);
            AddProperty(this, x => x.Properties);

            // A part without a property collection is given an empty one here, so the wrapper and
            // the model share one non-null collection.
            this.Properties = new DesignReportPartPropertiesCollection(component.Properties ??= new ReportPartPropertiesCollection());
        }

        public override string ToString() => Component.Name;
        public DesignReportPartPropertiesCollection Properties { get; }

        internal DesignReportPartsCollection ParentCollection => _parentCollection;

        public string Name
        {
            get => Component.Name;
            set
            {
                // If any item in the parent collection already holds the value, an
                // ArgumentException is thrown and the model name is left unchanged.
                if (_parentCollection.Any(a => a.Component.Name == value))
                    throw new ArgumentException(Resources.Ddr.Resources.NotUniqueItemName);

                Component.Name = value;
            }
        }
    }
}
