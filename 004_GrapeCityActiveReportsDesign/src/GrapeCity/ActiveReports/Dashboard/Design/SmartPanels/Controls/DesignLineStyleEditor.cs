/*
 * Builds a stacked line-style editor: a bold heading followed by an indented row holding
 * side-by-side color and width editors for a report item's line style. The outer class checks its
 * arguments and owns the heading. The nested row class reads the current line style value, asks
 * the descriptor's own converter for its sub-properties, and binds one editor to each.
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
using Control = System.Windows.Forms.Control;

namespace GrapeCity.ActiveReports.Dashboard.Design.SmartPanels.Controls
{
    using TypedValueEditor = GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.TypedValueEditor;
    using ComponentProperty = GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.ComponentProperty;
    using LayoutStyle = GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.LayoutStyle;
    using Resources = GrapeCity.ActiveReports.Design.Resources.Dashboard.Resources;
    using HorizontalPanel = GrapeCity.ActiveReports.Design.Win.Internal.ColumnPanel;
    using VerticalPanel = GrapeCity.ActiveReports.Design.Win.Internal.VerticalStackPanel;
    internal class DesignLineStyleEditor : VerticalPanel
    {
        private readonly IServiceProvider _serviceProvider;
        private readonly ReportItem _reportItem;
        private readonly PropertyDescriptor _lineStyleProperty;
        private ControlGroupHeadingLabel _lineStyleLabel;

        public DesignLineStyleEditor(IServiceProvider serviceProvider, ReportItem reportItem, PropertyDescriptor lineStyleProperty)
        {
            _serviceProvider = serviceProvider ?? throw new ArgumentNullException(nameof(serviceProvider));
            _reportItem = reportItem ?? throw new ArgumentNullException(nameof(reportItem));
            _lineStyleProperty = lineStyleProperty ?? throw new ArgumentNullException(nameof(lineStyleProperty));
            // Called last so the null checks above have run before any child control reads the
            // fields.
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            using (new SuspendLayoutTransaction(this))
            {
                _lineStyleLabel = new ControlGroupHeadingLabel(_serviceProvider);
                _lineStyleLabel.Dock = DockStyle.Top;
                _lineStyleLabel.Text = Resources.LineStyleCaption;
                Controls.Add(_lineStyleLabel);

                Control lineStylesEditor = new LineStylesEditor(_serviceProvider, _reportItem, _lineStyleProperty);
                lineStylesEditor.Margin = GrapeCity.ActiveReports.Design.Win.Internal.LayoutHelpers.UpdateMarginByIndent(Padding.Empty, _serviceProvider, 1);
                Controls.Add(lineStylesEditor);
            }
        }

        /// <summary>
        /// Gets or sets the label for the editor.
        /// </summary>
        /// <value>A string that represents the label for the editor.</value>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string Label
        {
            get { return _lineStyleLabel.Text; }
            set { _lineStyleLabel.Text = value; }
        }

        /// <summary>
        /// Receives the arguments already checked by the outer class, so it does no null checks of
        /// its own.
        /// </summary>
        private class LineStylesEditor : HorizontalPanel
        {
            private readonly IServiceProvider _serviceProvider;
            private readonly ReportItem _reportItem;
            private readonly PropertyDescriptor _lineStyleProperty;

            public LineStylesEditor(IServiceProvider serviceProvider, ReportItem reportItem, PropertyDescriptor lineStyleProperty)
            {
                _serviceProvider = serviceProvider;
                _reportItem = reportItem;
                _lineStyleProperty = lineStyleProperty;
                InitializeComponent();
            }

            private void InitializeComponent()
            {
                using (new SuspendLayoutTransaction(this))
                {
                    object lineStyle = _lineStyleProperty.GetValue(_reportItem);
                    PropertyDescriptorCollection propertyDescriptors = _lineStyleProperty.Converter.GetProperties(lineStyle);
                    PropertyDescriptor lineColorProperty = propertyDescriptors[DesignLineStyle.LineColorPropertyName];
                    PropertyDescriptor lineWidthProperty = propertyDescriptors[DesignLineStyle.LineWidthPropertyName];

                    var lineColorEditor = new TypedValueEditor(_serviceProvider, LayoutStyle.LabelAbove, 
                        Resources.LineStyleColorLabel, ComponentProperty.Create(lineColorProperty, _reportItem));
                    lineColorEditor.Margin = new Padding(0,0, 3, 0);
                    Controls.Add(lineColorEditor);

                    var lineWidthEditor = new TypedValueEditor(_serviceProvider, LayoutStyle.LabelAbove, 
                        Resources.LineStyleWidthLabel, ComponentProperty.Create(lineWidthProperty, _reportItem));
                    lineWidthEditor.Margin = new Padding(3, 0, 0, 0);
                    Controls.Add(lineWidthEditor);
                }
            }
        }
    }
}
