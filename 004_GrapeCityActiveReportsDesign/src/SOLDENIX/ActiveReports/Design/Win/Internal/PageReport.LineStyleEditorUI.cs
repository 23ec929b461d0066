/*
 * Builds a designer panel for a report item's line style. A bold caption is docked at the top,
 * followed by an inner group indented one level. That group reads the current line style value and
 * uses that value's converter to find its color and width sub-properties. It then binds one
 * property editor to each of them.
 */
using System.ComponentModel;
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources.Dashboard;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using System.Data;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal partial class LineStyleEditor2 : DesignerPanelBase
    {
        public LineStyleEditor2(IServiceProvider serviceProvider, ReportItem reportItem, PropertyDescriptor lineStyleProperty)
        {
            // All three arguments are required here, and they are passed on to the inner panel,
            // which does not check them again.
            this._serviceProvider = serviceProvider ?? throw new ArgumentNullException(nameof(serviceProvider));
            this._reportItem = reportItem ?? throw new ArgumentNullException(nameof(reportItem));
            this._lineStyleProperty = lineStyleProperty ?? throw new ArgumentNullException(nameof(lineStyleProperty));

            this.InitializeComponent();
        }

        private void InitializeComponent()
        {
            using (new LayoutSuspender(this))
            {
                this._lineStyleLabel = new BoldLabel(this._serviceProvider);
                this._lineStyleLabel.Dock = DockStyle.Top;
                this._lineStyleLabel.Text = Resources.LineStyleCaption;
                this.Controls.Add(this._lineStyleLabel);

                Control paddingEditor = new LineStyleEditorPanel(_serviceProvider, _reportItem, _lineStyleProperty);
                paddingEditor.Margin = LayoutHelper.UpdateMarginByIndent(Padding.Empty, this._serviceProvider, 1);
                this.Controls.Add(paddingEditor);
            }
        }

        /// <summary>
        /// Gets or replaces the caption that InitializeComponent sets from resources; the label
        /// exists once the constructor has run.
        /// </summary>
        public string Label
        {
            get { return this._lineStyleLabel.Text; }
            set { this._lineStyleLabel.Text = value; }
        }

        private partial class LineStyleEditorPanel : EditorGroupBase
        {
            public LineStyleEditorPanel(IServiceProvider serviceProvider, ReportItem reportItem, PropertyDescriptor lineStyleProperty)
            {
                this._serviceProvider = serviceProvider;
                this._reportItem = reportItem;
                this._lineStyleProperty = lineStyleProperty;

                this.InitializeComponent();
            }

            /// <summary>
            /// The color and width descriptors are looked up once, from the converter of the line
            /// style value at construction time. The 3-pixel margins on the inner sides leave a gap
            /// between the two editors.
            /// </summary>
            private void InitializeComponent()
            {
                using (new LayoutSuspender(this))
                {
                    object lineStyleObj = this._lineStyleProperty.GetValue(this._reportItem);
                    PropertyDescriptorCollection lineStyleProps = this._lineStyleProperty.Converter.GetProperties(lineStyleObj);

                    PropertyDescriptor lineColorPropDesc = lineStyleProps[LineStyleProperties.LineColorPropertyName];
                    PropertyDescriptor lineWidthPropDesc = lineStyleProps[LineStyleProperties.LineWidthPropertyName];

                    PropertyEditor lineColorEditorUI = new PropertyEditor(this._serviceProvider, Resources.LineStyleColorLabel, BindingFactory.Create(lineColorPropDesc, _reportItem));
                    lineColorEditorUI.Margin = new Padding(0, 0, 3, 0);
                    this.Controls.Add(lineColorEditorUI);

                    PropertyEditor lineWidthSizeEditor = new PropertyEditor(this._serviceProvider, Resources.LineStyleWidthLabel,
                        BindingFactory.Create(lineWidthPropDesc, _reportItem));
                    lineWidthSizeEditor.Margin = new Padding(3, 0, 0, 0);
                    this.Controls.Add(lineWidthSizeEditor);
                }
            }
        }
    }
}
