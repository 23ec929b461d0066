/*
 * Presents a play axis as an IPlayAxis made of a slider and a docking option string. It is built
 * from a PageReportModel.PlayAxis or from parts supplied by the caller.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Tablix;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	[Obsolete("This is not used anywhere, and should be removed")]
	internal class PlayAxisAdapter : IPlayAxis
	{
		ISlider slider;
		string dockingOption;
		/// <summary>
		/// The slider goes through SliderAdapter, which in turn wraps its label data; the docking
		/// option is copied as plain text.
		/// </summary>
		public PlayAxisAdapter(PageReportModel.PlayAxis playAxis) {
			this.Slider = new SliderAdapter(playAxis.Slider);
			this.DockingOption = playAxis.DockingOption;
		}

		public PlayAxisAdapter(ISlider slider, string dockingOption) {
			this.Slider = slider;
			this.DockingOption = dockingOption;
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

		///<inheritdoc />
		public string DockingOption {
			get {
				return this.dockingOption;
			}
			private set {
				this.dockingOption = value;
			}
		}
	}
}
