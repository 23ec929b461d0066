/*
 * Implements ITabStrip as a holder of a navigation item and a slider. They are either wrapped from
 * a report-model TabStrip through adapters or taken as ready-made components. Both properties are
 * set only in the constructors.
 */
using System;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Tablix;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;
using GrapeCity.ActiveReports.Rendering.IO;
using GrapeCity.ActiveReports.Rendering;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    [Obsolete("This is not used anywhere, and should be removed")]
    internal class LegacyTabStrip : ITabStrip
    {
        /// <summary>
        /// The model's navigation item is wrapped together with the rendering context and data
        /// scope. The slider adapter needs only the model slider.
        /// </summary>
        public LegacyTabStrip(IReportRenderingContext context, TabStrip tabStrip, IDataScopeInternal dataScope)
        {
            this.NavigationItem = new NavigationItemAdapter(context, tabStrip.NavigationItem, dataScope);
            this.Slider = new SliderAdapter(tabStrip.Slider);
        }

        /// <summary>
        /// The given components are stored as they are, without adapting.
        /// </summary>
        public LegacyTabStrip(INavigationItem navigationItem, ISlider slider)
        {
            this.NavigationItem = navigationItem;
            this.Slider = slider;
        }

        public INavigationItem NavigationItem { get; private set; }

        public ISlider Slider { get; private set; }
    }
}
