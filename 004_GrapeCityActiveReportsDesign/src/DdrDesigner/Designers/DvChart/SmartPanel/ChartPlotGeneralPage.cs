/*
 * Builds a smart-panel page for a chart plot: a name editor, a template selector and a sub-type
 * combo box stacked in one panel, with chosen templates pushed to the chart designer. Picking a
 * template raises PlotTemplateChanged, calls SetTemplate, and then refills or hides the sub-type
 * list. Picking a sub-type builds an enum name from the template plus the sub-type key and applies
 * it if it parses. Layout is sized once, on the first paint. normalSize records the page size at
 * which all content fit, and the resize handler compares against it before adjusting the template
 * panel's scrollbar.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
    using GrapeCity.ActiveReports.Design.Controls;
    using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI;
    using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
    using System;
    using System.Linq;
    using System.Windows.Forms;
    using System.Drawing;
    using global::GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
    using Resources = global::GrapeCity.ActiveReports.Design.Resources.DvChartSmartPanel;
    using global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
    using global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
    using global::GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms;

    internal partial class ChartPlotGeneralPage :
        ChartPageBase
    {
        /// <summary>
        /// The three sub-type objects and the current template are set before InitializeComponent,
        /// because the combo box setup reads both to choose its items and initial selection.
        /// </summary>
        public ChartPlotGeneralPage(DvChartDesigner designer) : base(designer, false, "PlotGeneral_Panel")
        {
            _plainSubType = new SubType(){Key = "Plain", DisplayValue = Resources.PlotClusterSubtypeMember};
            _stackedSubType = new SubType(){Key = "Stacked", DisplayValue = Resources.PlotStackedSubtypeMember};
            _percentSubType = new SubType(){Key = "Percent", DisplayValue = Resources.PlotPercentSubtypeMember};
            // An empty size never matches a real page size, so UpdateTemplateTypesScroll does
            // nothing until UpdateLayout has recorded a size.
            normalSize = Size.Empty;
            _currentTemplateType = TemplateManager.ResolveCurrentTemplateType(this.ChartDesigner);

            InitializeComponent();
        }

        void InitializeComponent()
        {
            this._chartTypeEditorLabel = new ControlGroupHeadingLabel(this.ServiceProvider){Text = Resources.PlotTypeGroupLabel, Dock = DockStyle.Top};
            this._chartCommonLabel = new ControlGroupHeadingLabel(this.ServiceProvider){Text = Resources.CommonGroupLabel, Dock = DockStyle.Top};
            this._plotName = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, Resources.PlotNameLabel, ChartDesigner.SelectedPlot, "Name") { Dock = DockStyle.Top };
            _templateTypeSelector = new TemplateTypeSelector(ServiceProvider, _currentTemplateType) {Dock = DockStyle.Top};
            _templateTypeSelector.TabStop = false;
            _templateTypeSelector.ChartPlotTemplateChanged += OnChartPlotTemplateChanged;
            _subTypesLabel = new LabelEx(ServiceProvider, null)
            {
                Text = Resources.PlotBreakDownLabel,
                TextAlign = ContentAlignment.BottomLeft,
                Dock = DockStyle.Bottom,
            };
            Init_subTypeselector(_currentTemplateType);
            _templateTypesLayout = new Panel() { Margin = Padding.Empty, Padding = Padding.Empty };
            _templateTypesLayout.Controls.Add(_templateTypeSelector);
            _templateTypesLayout.Dock = DockStyle.Fill;
            _templateTypesLayout.AutoScroll = true;

            _layout = new Panel() { Margin = Padding.Empty, Padding = Padding.Empty, Dock = DockStyle.Top, Width = 500, };
            _layout.Controls.Add(_templateTypesLayout);
            _layout.Controls.Add(new Panel() { Margin = Padding.Empty, Padding = Padding.Empty, Dock = DockStyle.Top, Height = 6});
            _layout.Controls.Add(_chartTypeEditorLabel);
            _layout.Controls.Add(_plotTooltip);
            _layout.Controls.Add(_plotName);
            _layout.Controls.Add(_chartCommonLabel);
            _layout.Controls.Add(_subTypesLabel);
            _layout.Controls.Add(_subTypes);

            using (new SuspendLayoutTransaction(this, true))
            {
                Controls.Clear();
                Controls.Add(_layout);
            }
            Resize += (a, b) =>
            {
                UpdateTemplateTypesScroll();
            };
            Paint += OnPaint;
        }

        /// <summary>
        /// Acts only when the page is back at the size where everything fit and the template panel
        /// still shows a vertical scrollbar.
        /// </summary>
        private void UpdateTemplateTypesScroll()
        {
            if (this.Size != normalSize || !_templateTypesLayout.VerticalScroll.Visible)
                return;
            //нужно, чтобы появился вертикальный скрол, не обрабатывающая событие Resize 
            _templateTypesLayout.AutoScroll = false;
            _templateTypesLayout.AutoScroll = true;
        }

        private void UpdateLayout()
        {
            // The selector sits inside _templateTypesLayout, not directly in _layout, so Union
            // adds its height. For example, child heights of 300 plus a selector of 200 give 502.
            var height = _layout.Controls.Cast<Control>().Union(new[] { _templateTypeSelector })
                .Sum(a => a.Size.Height) + 2;

            // If content is taller than the page, the panel is clamped to the client height and
            // normalSize is kept. Otherwise the current size becomes the size at which everything
            // fits.
            if (height > ClientSize.Height)
            {
                height = ClientSize.Height;
            }
            else
            {
                normalSize = Size;
            }
            _layout.Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right | AnchorStyles.Bottom;
            _layout.Height = height;
            _layout.Width = ClientSize.Width;
        }

        private void OnPaint(object a, PaintEventArgs b)
        {
            // Unsubscribing first makes this run only on the first paint, when real control sizes
            // are available.
            this.Paint -= OnPaint;
            UpdateLayout();
            UpdateTemplateTypesScroll();
        }

        void Init_subTypeselector(DvChartTemplateType templateType)
        {
            _subTypes = new ComboBox
            {
                DropDownStyle = ComboBoxStyle.DropDownList,
                ValueMember = "Key",
                DisplayMember = "DisplayValue",
                Dock = DockStyle.Bottom,
            };
            Init_SubTypeItems(templateType);

            // "Stacked" is tested before "Percent". For example, PieStacked contains "Stacked", so
            // the stacked item is selected.
            if (TemplateManager.HasSubTypes(templateType))
            {
                if (templateType.ToString().Contains(_stackedSubType.Key))
                {
                    _subTypes.SelectedItem = _stackedSubType;
                }
                else if (templateType.ToString().Contains(_percentSubType.Key)) 
                {
                    _subTypes.SelectedItem = _percentSubType;
                }
                else
                {
                    _subTypes.SelectedItem = _plainSubType;
                }
            }
            else
            {
                Hide_subTypes();
            }
            // Attached after the initial selection, so setting SelectedItem during setup does not
            // call SetTemplate.
            _subTypes.SelectedValueChanged += OnSelectedValueChanged;
        }

        private void Init_SubTypeItems(DvChartTemplateType templateType)
        {
            if(_subTypes == null)
                return;
            // The pie, doughnut, funnel and pyramid families offer only Plain and Stacked. Every
            // other template also offers Percent.
            if (templateType == DvChartTemplateType.Pie || templateType == DvChartTemplateType.PieStacked
                || templateType == DvChartTemplateType.Doughnut || templateType == DvChartTemplateType.DoughnutStacked
                || templateType == DvChartTemplateType.Funnel || templateType == DvChartTemplateType.FunnelStacked
                || templateType == DvChartTemplateType.Pyramid || templateType == DvChartTemplateType.PyramidStacked)
            {
                _subTypes.Items.Add(_plainSubType);
                _subTypes.Items.Add(_stackedSubType);
            }
            else
            {
                _subTypes.Items.Add(_plainSubType);
                _subTypes.Items.Add(_stackedSubType);
                _subTypes.Items.Add(_percentSubType);
            }
        }

        private void OnSelectedValueChanged(object a, EventArgs b)
        {
            // Replace applies only to the key, so Pie with Stacked gives "PieStacked" and Pie with
            // Plain gives "Pie". A name that fails to parse changes nothing.
            var value = _templateTypeSelector.PlotTemplate.ToString() + ((SubType) _subTypes.SelectedItem).Key.ToString()
                .Replace("Plain", "");
            var val = _templateTypeSelector.PlotTemplate;
            if (Enum.TryParse(value, out val))
            {
                ChartDesigner.SetTemplate(val);
            }
        }

        private void OnChartPlotTemplateChanged(object a, EventArgs b)
        {
            // Listeners are notified before the designer's template is set.
            PlotTemplateChanged.Invoke(this, new TemplateChangedEventArgs(_templateTypeSelector.PlotTemplate));
            ChartDesigner.SetTemplate(_templateTypeSelector.PlotTemplate);
            if (TemplateManager.HasSubTypes(_templateTypeSelector.PlotTemplate))
            {
                Init_subTypes();
                // Setting the selection raises SelectedValueChanged, so OnSelectedValueChanged
                // then applies the combined name. For example, Pie defaults to Stacked and becomes
                // PieStacked.
                _subTypes.SelectedItem = GetDefaultSubType(_templateTypeSelector.PlotTemplate);
            }
            else
            {
                Hide_subTypes();
            }
            _currentTemplateType = _templateTypeSelector.PlotTemplate;
        }

        private void Init_subTypes()
        {
            using (SuspendLayoutTransaction.Create(this))
            {
                // The list is cleared before refilling because the item set differs between
                // template families.
                _subTypes.Items.Clear();  
                Init_SubTypeItems(_templateTypeSelector.PlotTemplate);
                _subTypesLabel.Visible = true;
                _subTypes.Visible = true;
            }
        }

        private void Hide_subTypes()
        {
            using (SuspendLayoutTransaction.Create(this))
            {
                _subTypesLabel.Visible = false;
                _subTypes.Visible = false;
            }
        }

        /// <summary>
        /// Only the base Doughnut, Funnel, Pie and Pyramid members default to Stacked. All other
        /// templates default to Plain.
        /// </summary>
        private SubType GetDefaultSubType(DvChartTemplateType template)
        {
            if (template == DvChartTemplateType.Doughnut || template == DvChartTemplateType.Funnel || template == DvChartTemplateType.Pie || template == DvChartTemplateType.Pyramid)
                return _stackedSubType;
            return _plainSubType;
        }

        public override Guid UserContext
        {
            get => Win.Internal.SmartPanelContexts.DvChartPlotGeneralContext;
        }

        public event EventHandler<TemplateChangedEventArgs> PlotTemplateChanged;
    }
}
