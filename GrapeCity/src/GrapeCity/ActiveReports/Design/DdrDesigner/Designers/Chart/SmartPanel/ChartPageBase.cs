/*
 * Base class shared by the chart's smart panel pages. It passes the chart's site and a help topic
 * name to DesignerActionPage and caches the designer, its Chart report item and a
 * PropertyItemProvider created for that chart. The two-argument constructor always creates a
 * vertical StackLayoutManager and registers it in ComponentsToDispose. The Legend property
 * descriptor is looked up lazily and reused.
 */
using System.ComponentModel;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Design.Controls;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel
{
    /// <summary>
    /// The base class of chart pages used by Chart's Smart Panel.
    /// </summary>
    internal class ChartPageBase : Services.UI.DesignerActionUI.DesignerActionPage
    {
        private readonly ChartDesigner _chartDesigner;
        private readonly PageReportModel.Chart _chart;
        private readonly PropertyItemProvider _properties;

        /// <summary>
        /// Descriptor for the Chart type's Legend property, shared by pages when binding legend
        /// editors.
        /// </summary>
        private PropertyDescriptor _legendDescriptor;

        #region Ctors
        protected ChartPageBase(ChartDesigner designer, bool createLayoutManager, string helpTopicName)
            : base(designer.ReportItem.Site, helpTopicName)
        {
            _chartDesigner = designer;
            _chart = designer.ReportItem;
            _properties = PropertyItemProvider.Create(_chart);

            // Only the three-argument constructor with false skips the vertical stacking of child
            // controls.
            if (createLayoutManager)
            {
                var layoutManager = new StackLayoutManager(this, ServiceProvider);
                layoutManager.Direction = StackLayoutDirection.Vertical;
                // Registering the manager ties its disposal to the page's.
                ComponentsToDispose.Add(layoutManager);
            }
        }

        protected ChartPageBase(ChartDesigner designer, string helpTopicName)
            : this(designer, true, helpTopicName)
        {
        }
        #endregion    // Ctors

        #region Protected Properties
        /// <summary>
        /// Gets the associated Chart instance.
        /// </summary>
        protected PageReportModel.Chart Chart => _chart;

        /// <summary>
        /// Gets the associated ChartDesigner instance.
        /// </summary>
        protected ChartDesigner ChartDesigner => _chartDesigner;

        /// <summary>
        /// Gets the Legend property descriptor.
        /// </summary>
        protected PropertyDescriptor LegendDescriptor
        {
            get
            {
                if (_legendDescriptor == null)
                {
                    // The lookup is by type, not instance, so the result is the same for any
                    // chart. If no Legend property is found it stays null and the lookup repeats
                    // on each get.
                    _legendDescriptor = TypeDescriptor.GetProperties(typeof(PageReportModel.Chart))["Legend"];
                }
                return _legendDescriptor;
            }
        }
        protected PropertyItemProvider Properties => _properties;
        #endregion    // Protected Properties
    }

}
