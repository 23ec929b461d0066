/*
 * Exposes chart custom labels in the property grid. CustomLabelDesigner publishes a label's Text
 * and offsets plus a style limited to color, font, decoration and writing mode. LabelsCollection
 * wraps a plot's label list and hands its parent and plot to each designer it creates. New labels
 * get the next free "LabelN" text and a 0.5in vertical offset. LabelsCollectionEditor names grid
 * entries by their position.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using GrapeCity.ActiveReports.Design.DdrDesigner;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.PageReportModel.DV;
using GrapeCity.ActiveReports.Rendering.Components.DV;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace
    GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
    using Plot = GrapeCity.ActiveReports.PageReportModel.DV.Plot;
    internal class CustomLabelDesigner : ItemDesignerBase<CustomLabel>, IReportItemChild
    {
        private ReportItem _parent;
        private Plot _plot;

        public CustomLabelDesigner(CustomLabel item, ReportItem parent, Plot plot)
            : base(item)
        {
            _parent = parent;
            _plot = plot;
            // Each property name is also the suffix of its description resource key, so "OffsetX"
            // reads the string "DvCustomLabelOffsetX".
            InitProperties(item, new[] { "Text", "OffsetX", "OffsetY" });
            Style = new StyleDesignerEx(item.Style, Styles.Color, Styles.Font, Styles.TextDecoration, Styles.WritingMode);
            AddProperty(this, x => x.Style, Categories.Labels);
        }

        public ReportItem Parent
        {
            get
            {
                return _parent;
            }
        }

        private void InitProperties(CustomLabel item, string[] properties)
        {
            var designer = item;
            properties.ForEach(prop =>
                AddProperty(designer, prop, null, null, Categories.Config, new DescriptionAttribute(Resources.Ddr.Resources.ResourceManager.GetString("DvCustomLabel" + prop)))
            );
        }

        public StyleDesignerEx Style { get; private set; }

        public override string ToString()
        {
            return Component.Text.GetDisplayName();
        }
    }

    internal sealed class LabelsCollection : DesignCollection<CustomLabel, CustomLabelDesigner>
    {
        private Plot _plot;
        private ReportItem _parent;

        public LabelsCollection
            (Collection<CustomLabel> items, ReportItem parent, Plot plot)
        {
            _parent = parent;
            _plot = plot;
            Initialize(items);
        }

        protected override CustomLabel CreateItem(Type userType)
        {
            return new CustomLabel()
            {
                Text = DvUtils.GetNextItemName("Label", _plot.Config.CustomLabels.Select(x => x.Text)),
                OffsetY = new Length("0.5in")
            };
        }

        public override CustomLabelDesigner CreateDesigner(CustomLabel item)
        {
            return new CustomLabelDesigner(item, _parent, _plot);
        }
    }

    internal sealed class LabelsCollectionEditor : ReportCollectionEditor
    {
        public LabelsCollectionEditor(Type type)
            : base(type)
        {
        }

        protected override string GetDisplayText(object value)
        {
            // Unlike the axes and legends editors, this index is zero-based, so the first label
            // shows as "Label0".
            int index = ((PlotDesigner)Context.Instance).Config.CustomLabels.IndexOf(value);
            return $"Label{index}";
        }
    }
}
