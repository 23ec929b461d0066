/*
 * Presents a banded list component's dataset parameters and filters as two editable properties in
 * the Data category. The constructor stores the component, copies its site and sets both values
 * before registering them with AddProperty.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.BandedList;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.SmartPanelUITypeEditors;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
    internal sealed class BandedListDatasetParametersDesigner : ItemDesignerBase, IItemDesigner<BandedListComponent>
    {
        public BandedListComponent Component { get; private set; }

        public BandedListDatasetParametersDesigner(BandedListComponent component)
        {
            // A null component is rejected at once, before Site or either property is read from
            // it.
            if (component == null)
            {
                throw new ArgumentNullException(nameof(component));
            }

            Component = component;
            Site = component.Site;

            DatasetParameters = new DatasetParameterCollection(component.DataSetParameters);
            // ToList builds a new list, so later adds or removes on Filters do not change
            // component.Filters itself.
            Filters = component.Filters.ToList();

            this.AddProperty(
                x => x.DatasetParameters,
                Categories.Data,
                new DisplayNameAttribute(Resources.Ddr.Resources.PropertyDataSetParameters),
                new DescriptionAttribute(Resources.Ddr.Resources.PropertyDataSetParametersDescription));

            // Unlike DatasetParameters, Filters gets an explicit editor attribute,
            // FiltersUiTypeEditor typed on CustomReportItem.
            this.AddProperty(
                x => x.Filters,
                Categories.Data,
                new EditorAttribute(typeof(FiltersUiTypeEditor<CustomReportItem>), typeof(UITypeEditor)),
                new DisplayNameAttribute(Resources.Ddr.Resources.PropertyFilters),
                new DescriptionAttribute(Resources.Ddr.Resources.PropertyFiltersDescription));
        }

        /// <summary>
        /// Both properties have private setters and are assigned only in the constructor.
        /// </summary>
        public DatasetParameterCollection DatasetParameters { get; private set; }
        public List<Filter> Filters { get; private set; }
    }
}
