using System.Collections.Generic;
using System.Collections.ObjectModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.SmartPanelUITypeEditors;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Resources.Ddr;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.PageReportModel.DV;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.Win.Internal;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System;
using System.Linq;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.Designers.Converters;

#pragma warning disable 169

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
    using Chart = GrapeCity.ActiveReports.PageReportModel.DV.Chart;
    sealed class NoRowsDesigner : ItemDesignerBase<Chart>
    {
        public NoRowsDesigner(Chart component) : base(component)
        {
            
            ComponentProperty(m => m.NoRows, Categories.Appearance, new DisplayNameAttribute("Text"));
            Style = new StyleDesignerEx(component.Style, Styles.Color, Styles.Font, Styles.TextDecoration);
            GrabProperties(Style);
        }

        public StyleDesignerEx Style { get; }
    }

    sealed class PlotCollectionEditor : ReportCollectionEditor
    {
        private bool _okClicked;

        public PlotCollectionEditor(Type type) : base(type)
        {
        }

        protected override System.ComponentModel.Design.CollectionEditor.CollectionForm CreateCollectionForm()
        {
            var form = base.CreateCollectionForm();
            form.Controls.Find("okButton", true).FirstOrDefault().MouseDown += OkButton_MouseDown;
            return form;
        }

        private void OkButton_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            _okClicked = true;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            _okClicked = false;
            return base.EditValue(context, provider, value);
        }

        public static event Action<string, string> AddedPlot;

        public static event Action<string, string> RemovedPlot;
        
        public static event Action<PlotDesigner> SelectedPlotChanged;
        protected override object CreateInstance(Type itemType)
        {
            var obj = base.CreateInstance(itemType);
            var plotDesigner = obj as PlotDesigner;
            AddedPlot?.Invoke(plotDesigner?.Component.Name, plotDesigner?.Parent.Name);
            return obj;
        }

        protected override void OnListSelectionIndexChanged(object sender, EventArgs e)
        {
            base.OnListSelectionIndexChanged(sender, e);
            SelectedPlotChanged?.Invoke(SelectedItem as PlotDesigner);
        }

        protected override void DestroyInstance(object instance)
        {
            if (!_okClicked)
            {
                var plotDesigner = instance as PlotDesigner;
                RemovedPlot?.Invoke(plotDesigner?.Component.Name, plotDesigner?.Parent.Name);
            }
            base.DestroyInstance(instance);
        }

        protected override object SetItems(object editValue, object[] value)
        {
            foreach (var plotDesigner in ((PlotCollection)editValue).Where(designer => !value.Contains(designer)))
            {
                RemovedPlot?.Invoke(plotDesigner?.Component.Name, plotDesigner?.Parent.Name);
            }
            return base.SetItems(editValue, value);
        }
    }

    sealed class PlotCollection : HostedDesignCollection<Plot, PlotDesigner>
    {
        private const string PlotName = "Plot";
        private DvChartDesigner _chart;
        readonly Chart _parent;

        public PlotCollection(Collection<Plot> plots, Chart parent, DvChartDesigner chart)
        {
            _chart = chart;
            _parent = parent;
            Initialize(plots);
        }

        protected override Plot CreateItem(Type _)
        {
            var pn = PlotName;
            for (var i = 1; i <= Count + 1; i++)
            {
                pn = PlotName + i;
                if (this.All(designer => designer.Component.Name != pn))
                    break;
            }

            var plot = new Plot().SetDefault();
            plot.Name = pn;
            plot.PlotChartType = PlotChartType.Column;
            return plot;
        }

        public override PlotDesigner CreateDesigner(Plot plot)
        {
            var designerHost = _chart.DesignerHost;
            var pn = _parent.Site.Name + "_Plots" + Count.ToString();
            var designer = designerHost.CreateComponent(typeof (PlotDesigner), pn) as PlotDesigner;
            designer.Initialize(plot, _parent, _chart.Verbs);
            return designer;
        }
    }

    sealed class DesignColorExpressionCollection : DesignCollection<ExpressionInfo, ColorExpressionDesigner>
    {
        readonly ExpressionInfoCollection _expressions;
        readonly ReportItem _parent;

        internal DesignColorExpressionCollection(ExpressionInfoCollection expressions, ReportItem parent)
        {
            _parent = parent;
            _expressions = expressions ?? throw new ArgumentNullException(nameof(expressions));
            Initialize(expressions);
        }

        protected override ExpressionInfo CreateItem(Type _)
        {
            return ExpressionInfo.FromString(ColorExpressionDesigner.DefaultPaletteColor);
        }

        public override ColorExpressionDesigner CreateDesigner(ExpressionInfo value)
        {
            return new ColorExpressionDesigner(_expressions, value, _parent);
        }

        public void AddItem(ExpressionInfo value, IDesignerHost host)
        {
            var designer = CreateDesigner(value);
            Add(designer);
            host.Container.Add(designer);
        }
    }

    sealed class DvChartItemDesigner : ItemDesignerBase<Chart>
    {
        DvChartDesigner _chart;
        readonly Chart _chartModel;

        public DvChartItemDesigner(Chart component, DvChartDesigner designer) : base(component)
        {
            _chartModel = component;
            _chart = designer;
            Site = component.Site;

            designer.NotificationService.ComponentChanged += ComponentChanged;

            ComponentProperty(m => m.Palette);

            CustomPalette = new DesignColorExpressionCollection(component.CustomPalette, component);
            AddProperty(this, x => x.CustomPalette, new EditorAttribute(typeof(DisplayTextCollectionEditor), typeof(UITypeEditor)));
            
            PlotArea = new PlotAreaDesigner(component.PlotArea, component, _chart);
            
            var headerName = Component.Site.Name + "_Header";
            var header = (_chart.DesignerHost.CreateComponent(typeof (HeaderFooterDesigner), headerName)) as HeaderFooterDesigner;
            header.Initialize(component.Header, component, _chart.Verbs, true);
            Header = header;

            var footerName = Component.Site.Name + "_Footer";
            var footer = (_chart.DesignerHost.CreateComponent(typeof (HeaderFooterDesigner), footerName)) as HeaderFooterDesigner;
            footer.Initialize(component.Footer, component, _chart.Verbs, false);
            Footer = footer;

            Plots = new PlotCollection(component.Plots, component, designer);

            var legendName = Component.Site.Name + "_GlobalLegend";
            var legend = designer.DesignerHost.CreateComponent(typeof (GlobalLegendDesigner), legendName) as GlobalLegendDesigner;
            legend.Initialize(component.Legend, component, _chart.Verbs);
            GlobalLegend = legend;

            Bar = new BarDesigner(component.Bar);

            AddProperty(this, x => x.PlotArea, new DescriptionAttribute(Resources.Ddr.Resources.PropertyDvChartPlotAreaDescription), new DisplayNameAttribute(Resources.Ddr.Resources.PropertyDvChartPlotArea));
            AddProperty(this, x => x.Header, new DescriptionAttribute(Resources.Ddr.Resources.PropertyDvChartHeaderDescription), new DisplayNameAttribute(Resources.Ddr.Resources.PropertyDvChartHeader));
            AddProperty(this, x => x.Footer, new DescriptionAttribute(Resources.Ddr.Resources.PropertyDvChartFooterDescription), new DisplayNameAttribute(Resources.Ddr.Resources.PropertyDvChartFooter));
            AddProperty(this, x => x.Plots, new DescriptionAttribute(Resources.Ddr.Resources.PropertyDvChartPlotsDescription), new DisplayNameAttribute(Resources.Ddr.Resources.PropertyDvChartPlots), new EditorAttribute(typeof(PlotCollectionEditor), typeof(UITypeEditor)));
            AddProperty(this, x => x.GlobalLegend);
            AddProperty(this, x => x.Bar, Categories.Design);

            AddProperty(component, x => x.DataSetName, Categories.Data, ItemDesignerBase.Attributes.Get<TypeConverterAttribute>(typeof(DataSetNameConverter)));

            DataSetParameters = new DatasetParameterCollection(component.DataSetParameters);
            AddProperty(this, x => x.DataSetParameters, Categories.Data);

            Filters = component.Filters.ToList();
            AddProperty(this, x => x.Filters, Categories.Data,
                new EditorAttribute(typeof (FiltersUiTypeEditor<ReportItem>), typeof (UITypeEditor)), new DescriptionAttribute(CommonResources.PropertyFiltersDescription),
                new DisplayNameAttribute(CommonResources.PropertyFilters));

            if (!ReportDesignHelpers.IsDashboardReport(component))
            {
                AddProperty(component, x => x.PageBreakAtStart, new DescriptionAttribute(Resources.Ddr.Resources.PropertyPageBreakAtDVChartStartDescription), Categories.Layout);
                AddProperty(component, x => x.PageBreakAtEnd, new DescriptionAttribute(Resources.Ddr.Resources.PropertyPageBreakAtDVChartEndDescription), Categories.Layout);
            }

            AddProperty(component, x => x.NewPage, new DisplayNameAttribute(Resources.Ddr.Resources.PropertyNewPage), new DescriptionAttribute(Resources.Ddr.Resources.PropertyNewPageDescription), Categories.Layout);

            NoRows = new NoRowsDesigner(component);
            AddProperty(this, x => x.NoRows, Categories.Data);

            AddProperty(component, x => x.AccessibleDescription, Categories.Misc, new DescriptionAttribute(Resources.Ddr.Resources.PropertyAccessibleDescriptionDescription));

            GrabProperties(new StyleDesigner(component.Style, new[] { Styles.BackgroundColor, Styles.BorderColor, Styles.BorderStyle, Styles.BorderWidth, Styles.BackgroundGradientEndColor, Styles.BackgroundGradientType, Styles.BackgroundImage, Styles.Direction, Styles.WritingMode, Styles.Language, Styles.UnicodeBiDi, Styles.Calendar, Styles.NumeralLanguage, Styles.NumeralVariant }, false));
        }

       
        public PlotCollection Plots { get; }

        public HeaderFooterDesigner Header { get; }

        public HeaderFooterDesigner Footer { get; }

        public PlotAreaDesigner PlotArea { get; }

        public GlobalLegendDesigner GlobalLegend { get; }

        public BarDesigner Bar { get; }

        public DesignColorExpressionCollection CustomPalette { get; private set; }

        public DatasetParameterCollection DataSetParameters { get; }

        public List<Filter> Filters { get; private set; }

        public NoRowsDesigner NoRows { get; }
        
        void ComponentChanged(object sender, EventArgs e)
        {
            CustomPalette = new DesignColorExpressionCollection(_chartModel.CustomPalette, _chartModel);
        }

        public override void Dispose()
        {
            _chart.NotificationService.ComponentChanged -= ComponentChanged;
            base.Dispose();
        }
    }


    class BarDesigner : ItemDesignerBase<BarOption>
    {
        public BarDesigner(BarOption component) : base(component)
        {
            ComponentProperty(x => x.BottomWidth, new TypeConverterAttribute(typeof(PercentageConverter)));
            ComponentProperty(x => x.NeckHeight, new TypeConverterAttribute(typeof(PercentageConverter)));
            ComponentProperty(x => x.Overlap, new TypeConverterAttribute(typeof(OverlapConverter)));
            ComponentProperty(x => x.TopWidth, new TypeConverterAttribute(typeof(PercentageConverter)));
            ComponentProperty(x => x.Width, new DescriptionAttribute(Resources.Ddr.Resources.PropertyDvChartBarWidthDescription), new DisplayNameAttribute(Resources.Ddr.Resources.PropertyDvChartBarWidth), new TypeConverterAttribute(typeof(PercentageConverter)) );
        }
    }
}
