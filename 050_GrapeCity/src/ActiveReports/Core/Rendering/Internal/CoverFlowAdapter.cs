/*
 * Exposes a cover flow as an ICoverFlow made of a navigation item and a slider. The parts are
 * either converted from a PageReportModel.CoverFlow definition or taken ready-made from the
 * caller.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Tablix;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	[Obsolete("This is not used anywhere, and should be removed")]
	internal class CoverFlowAdapter : ICoverFlow
	{
		INavigationItem navigationItem;
		ISlider slider;
		/// <summary>
		/// The navigation item needs the rendering context and data scope because it creates a
		/// report item; the slider is converted from its definition alone.
		/// </summary>
		public CoverFlowAdapter(IReportRenderingContext context, PageReportModel.CoverFlow coverFlow, IDataScopeInternal dataScope) {
			this.NavigationItem = new NavigationItemAdapter(context, coverFlow.NavigationItem, dataScope);
			this.Slider = new SliderAdapter(coverFlow.Slider);
		}

		/// <summary>
		/// Stores the given parts as they are, with no null checks.
		/// </summary>
		public CoverFlowAdapter(INavigationItem navigationItem, ISlider slider) {
			this.NavigationItem = navigationItem;
			this.Slider = slider;
		}

		///<inheritdoc />
		public INavigationItem NavigationItem {
			get {
				return this.navigationItem;
			}
			private set {
				this.navigationItem = value;
			}
		}

		///<inheritdoc />
		public ISlider Slider {
			get {
				return this.slider;
			}
			private set {
				this.slider = value;
			}
		}
	}
}
