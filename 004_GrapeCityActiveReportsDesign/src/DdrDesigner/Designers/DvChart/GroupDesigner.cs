/*
 * Presents a chart category or series grouping in the property grid. The constructor wraps the
 * grouping's expression, filter and interactive filter lists in designer collections. It registers
 * the name, group expressions, filters and three data element properties under the Data category.
 * Renaming is checked against the plot, so a name must be a non-blank identifier not already used
 * by any category or series grouping.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix;
using GrapeCity.ActiveReports.Design.Resources.Ddr;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
    internal sealed class GroupDesigner : ItemDesignerBase<Grouping>
    {
        /// <summary>
        /// Consulted only when renaming, to check the new name against both grouping lists.
        /// </summary>
        private readonly Plot _plot;

        public GroupDesigner(Grouping grouping, Plot plot)
            : base(grouping)
        {
            _plot = plot;

            this.AddProperty(this, x => x.Name);

            GroupExpressions = new DesignExpressionCollection(grouping.GroupExpressions);
            Filters = new FilterCollection(grouping.Filters);
            InteractiveFilters = new InteractiveFiltersCollectionDesigner(grouping.InteractiveFilters);

            // GroupCollectionEditor labels the entries of this list GroupExpression1,
            // GroupExpression2 and so on.
            this.AddProperty(this, x => x.GroupExpressions, Categories.Data,
                new DisplayNameAttribute(GrapeCity.ActiveReports.Design.Resources.CommonResources.PropertyGroupExpressions), new EditorAttribute(typeof(GroupCollectionEditor), typeof(System.Drawing.Design.UITypeEditor)),
                new DescriptionAttribute(GrapeCity.ActiveReports.Design.Resources.CommonResources.PropertyGroupExpressionsDescription));
            this.AddProperty(this, x => x.Filters, Categories.Data,
                new DisplayNameAttribute(GrapeCity.ActiveReports.Design.Resources.CommonResources.PropertyFilters),
                new DescriptionAttribute(GrapeCity.ActiveReports.Design.Resources.CommonResources.PropertyFiltersDescription));

            // ComponentProperty binds these straight to the grouping, with no setters in this
            // class.
            ComponentProperty(x => x.DataCollectionName, Categories.Data,
                new DisplayNameAttribute(GrapeCity.ActiveReports.Design.Resources.CommonResources.PropertyDetailDataCollectionName),
                new DescriptionAttribute(GrapeCity.ActiveReports.Design.Resources.CommonResources.PropertyDetailDataCollectionNameDescription));
            ComponentProperty(x => x.DataElementName, Categories.Data,
                new DisplayNameAttribute(GrapeCity.ActiveReports.Design.Resources.CommonResources.PropertyDataElementName),
                new DescriptionAttribute(GrapeCity.ActiveReports.Design.Resources.CommonResources.PropertyDataElementNameDescription));
            ComponentProperty(x => x.DataElementOutput, Categories.Data,
                new DisplayNameAttribute(GrapeCity.ActiveReports.Design.Resources.CommonResources.PropertyDataElementOutput),
                new DescriptionAttribute(GrapeCity.ActiveReports.Design.Resources.CommonResources.PropertyDataElementOutputDescription));
        }

        public string Name
        {
            get { return Component.Name; }
            set
            {
                // An unchanged name returns first, so a grouping never collides with its own
                // current name in the uniqueness check below.
                if (Component.Name == value)
                {
                    return;
                }
                // Null, empty and whitespace-only names are rejected before the identifier check.
                if (String.IsNullOrEmpty(value) || String.IsNullOrWhiteSpace(value))
                {
                    throw new ArgumentException(GrapeCity.ActiveReports.Design.Resources.CommonResources.NameCreationService_ValidateName_Name_property_can_t_be_empty, "name");
                }
                if (!DesignerUtilities.IsValidCLRIdentifier(value))
                {
                    throw new Exception(String.Format(GrapeCity.ActiveReports.Design.Resources.SmartPanels.Common.InvalidGeneralGroupName, value));
                }
                // Names must be unique across category and series groupings together, compared
                // case-sensitively.
                if (_plot.CategoryGroupings.FirstOrDefault(g => g.Grouping.Name == value) != null
                    || _plot.SeriesGroupings.FirstOrDefault(g => g.Grouping.Name == value) != null)
                {
                    throw new Exception(GrapeCity.ActiveReports.Design.Resources.Ddr.Resources.NotUniqueGroupingName);
                }
                // A value with leading or trailing spaces is dropped without raising an error, and
                // the old name stays.
                if (value != value.Trim())
                {
                    return;
                }

                Component.Name = value;
            }
        }

        public DesignExpressionCollection GroupExpressions { get; private set; }

        public FilterCollection Filters { get; set; }

        public InteractiveFiltersCollectionDesigner InteractiveFilters { get; private set; }

        /// <summary>
        /// The grouping name is used as the display text.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }
}
