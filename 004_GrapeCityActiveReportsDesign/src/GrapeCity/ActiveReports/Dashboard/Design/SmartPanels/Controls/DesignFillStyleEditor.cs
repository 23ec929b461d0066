/*
 * Builds a stacked editor for a report item's fill style: a heading label followed by three
 * indented value editors for the first color, the gradient style and the gradient end color. The
 * current fill style value is read once, a CompoundTypeConverter lists its sub-properties, and
 * each editor is bound through ComponentProperty to one of them on the report item.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using GrapeCity.ActiveReports.Dashboard.Design.Properties;
using static GrapeCity.ActiveReports.Dashboard.Design.Properties.CompoundType;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.Resources.Dashboard;
using GrapeCity.ActiveReports.PageReportModel;
using Padding = System.Windows.Forms.Padding;
using DockStyle = System.Windows.Forms.DockStyle;

namespace GrapeCity.ActiveReports.Dashboard.Design.SmartPanels.Controls
{
    using TypedValueEditor = GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.TypedValueEditor;
    using ComponentProperty = GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.ComponentProperty;
    using LayoutStyle = GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.LayoutStyle;
    using Resources = GrapeCity.ActiveReports.Design.Resources.Dashboard.Resources;
    using VerticalPanel = GrapeCity.ActiveReports.Design.Win.Internal.VerticalStackPanel;
    internal class DesignFillStyleEditor : VerticalPanel
    {

        private readonly IServiceProvider _serviceProvider;
        private readonly ReportItem _reportItem;
        private readonly PropertyDescriptor _fillStyleProperty;
        private ControlGroupHeadingLabel _fillLabel;

        public DesignFillStyleEditor(IServiceProvider serviceProvider, ReportItem reportItem, PropertyDescriptor fillStyleProperty)
        {
            _serviceProvider = serviceProvider ?? throw new ArgumentNullException(nameof(serviceProvider));
            _reportItem = reportItem ?? throw new ArgumentNullException(nameof(reportItem));
            _fillStyleProperty = fillStyleProperty ?? throw new ArgumentNullException(nameof(fillStyleProperty));
            // Runs after all three fields are set, since building the child editors reads both the
            // item and the property descriptor.
            InitializeComponent();
        }

        /// <summary>
        /// Sub-properties are looked up by name, and the children are added in stacking order:
        /// heading, first color, gradient style, end color.
        /// </summary>
        private void InitializeComponent()
        {
            object fillStyle = _fillStyleProperty.GetValue(_reportItem);
            var converter = new CompoundTypeConverter();
            var propertyDescriptors = converter.GetProperties(fillStyle);

            PropertyDescriptor gradientEndColorProperty = propertyDescriptors[DesignFillStyle.GradientEndColorPropertyName];
            PropertyDescriptor gradientStyleProperty = propertyDescriptors[DesignFillStyle.GradientStylePropertyName];
            PropertyDescriptor fillColorProperty = propertyDescriptors[DesignFillStyle.FillColorPropertyName];

            using (new SuspendLayoutTransaction(this))
            {

                _fillLabel = new ControlGroupHeadingLabel(_serviceProvider);
                _fillLabel.Dock = DockStyle.Top;
                _fillLabel.Text = Resources.FillStyleCaption;

                var fillColor = new TypedValueEditor(_serviceProvider, LayoutStyle.LabelAbove,
                    Resources.FillStyleColor1Label, ComponentProperty.Create(fillColorProperty, _reportItem));
                fillColor.Margin = GrapeCity.ActiveReports.Design.Win.Internal.LayoutHelpers.UpdateMarginByIndent(Padding.Empty, _serviceProvider, 1);
                var gradientStyle = new TypedValueEditor(_serviceProvider, LayoutStyle.LabelAbove, 
                    Resources.FillStyleGradientStyleLabel, ComponentProperty.Create(gradientStyleProperty, _reportItem));
                gradientStyle.Margin = GrapeCity.ActiveReports.Design.Win.Internal.LayoutHelpers.UpdateMarginByIndent(Padding.Empty, _serviceProvider, 1);
                var fillColor2 = new TypedValueEditor(_serviceProvider, LayoutStyle.LabelAbove, 
                    Resources.FillStyleColor2Label, ComponentProperty.Create(gradientEndColorProperty, _reportItem));
                fillColor2.Margin = GrapeCity.ActiveReports.Design.Win.Internal.LayoutHelpers.UpdateMarginByIndent(Padding.Empty, _serviceProvider, 1);

                Controls.Add(_fillLabel);
                Controls.Add(fillColor);
                Controls.Add(gradientStyle);
                Controls.Add(fillColor2);
            }
        }

        /// <summary>
        /// Gets or sets the label for the editor.
        /// </summary>
        /// <value>A string that represents the label for the editor.</value>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string Label
        {
            // Reads and writes the heading's text, so setting it replaces the resource caption
            // assigned during construction.
            get => _fillLabel.Text;
            set => _fillLabel.Text = value;
        }
    }
}
