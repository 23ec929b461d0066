/*
 * Wraps a slider as an ISlider that holds a hidden flag and its label data, either converted from
 * a PageReportModel.Slider or supplied directly.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Tablix;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	[Obsolete("This is not used anywhere, and should be removed")]
	internal class SliderAdapter : ISlider
	{
		bool hidden;
		ILabelData labelData;
		/// <summary>
		/// The label data is always wrapped in a new LabelDataAdapter. If the definition's
		/// LabelData is null, that constructor throws NullReferenceException when it reads
		/// DataSetName.
		/// </summary>
		public SliderAdapter(PageReportModel.Slider slider) {
			this.Hidden = slider.Hidden;
			this.LabelData = new LabelDataAdapter(slider.LabelData);
		}

		public SliderAdapter(bool hidden, ILabelData labelData) {
			this.Hidden = hidden;
			this.LabelData = labelData;
		}

		///<inheritdoc />
		public bool Hidden {
			get {
				return this.hidden;
			}
			private set {
				this.hidden = value;
			}
		}

		///<inheritdoc />
		public ILabelData LabelData {
			get {
				return this.labelData;
			}
			private set {
				this.labelData = value;
			}
		}
	}
}
