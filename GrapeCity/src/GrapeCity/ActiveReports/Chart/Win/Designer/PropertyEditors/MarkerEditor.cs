/*
 * Edits one Marker through a panel of controls. The constructor fills the shape, alignment and
 * label-format lists, optionally hides the distance-factor row, and leaves the panel disabled.
 * Assigning DisplayedObject loads the marker's values into the controls under the
 * isSelectionChanging flag. After that, each control's change handler writes its value back to the
 * same marker. Label-format errors are caught and shown beside the combo box through
 * errorProvider1.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Chart.Win.Designer.Controls;
using GrapeCity.ActiveReports.Chart.Win.Globalization;
using GrapeCity.ActiveReports.Chart.Win.Dpi;


namespace GrapeCity.ActiveReports.Chart.Win.Designer.PropertyEditors
{
	internal partial class MarkerEditor : UserControl, IDisplayedObjectHolder
	{
		/// <summary>
		/// Initializes a new instance of the MarkerEditor class.
		/// </summary>
		public MarkerEditor(bool showDistanceFactor)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// When the distance-factor row is hidden, the panel shrinks by that control's height
			// plus its top and bottom margins, so no empty gap is left.
			if (!showDistanceFactor)
			{
				this.Size = new System.Drawing.Size(
					this.Size.Width,
					this.Size.Height - nudDistanceFactor.Height - nudDistanceFactor.Margin.Top - nudDistanceFactor.Margin.Bottom);
			}
			nudDistanceFactor.Visible = showDistanceFactor;
			labelDistanceFactor.Visible = showDistanceFactor;
			labelFactor.Visible = showDistanceFactor;

			// The controls don't inherit the form font, so setting explicitly.
			this.Font = DefaultFontFactory.DefaultWinFormsFont;

			// Localize
			LocalizeComponent();

			Array markerStyles = Enum.GetValues(typeof(MarkerStyle));

		    comboBoxMarkersShape.Items.Clear();
		    // One TypedItem is added for every MarkerStyle value, in the enum's declared order.
		    foreach (MarkerStyle markerStyle in markerStyles)
		    {
                comboBoxMarkersShape.Items.Add(
                    new UiHelpers.TypedItem(markerStyle, typeof(MarkerStyle)));
			}

			// These nine alignments are listed in reading order, top row first, so the list runs
			// TopLeft to BottomRight.
			Alignment[] alignments = new Alignment[]
				{ 
					Alignment.TopLeft,
					Alignment.Top,
					Alignment.TopRight,
					Alignment.Left,
					Alignment.Center,
					Alignment.Right,
					Alignment.BottomLeft,
					Alignment.Bottom,
					Alignment.BottomRight
				};

            this.comboBoxMarkerAlign.Items.Clear();

			foreach (Alignment align in alignments)
			{
                this.comboBoxMarkerAlign.Items.Add(
                    new UiHelpers.TypedItem(align, typeof(Alignment)));
			}

            this.fcbLabelFormat.Items.Clear();
            this.fcbLabelFormat.Items.AddRange(UiHelpers.GetLabelFormats());

		    // The panel stays disabled until displayMarkerData receives a non-null marker.
		    this.Enabled = false;
		}

		void LocalizeComponent()
		{
			fcbLabelFormat.Text = strings.MarkerEditor_NumberFormat;
			labelDistanceFactor.Text = strings.MarkerEditor_LabelDistanceFactor;
			labelFactor.Text = strings.MarkerEditor_DistanceFactorPercentFactor;
			labelMarkerAlign.Text = strings.MarkerEditor_LabelAlignment;
			labelMarkerLabelFmt.Text = strings.MarkerEditor_LabelLabel;
			labelMarkerShape.Text = strings.MarkerEditor_MarkerShapeLabel;
			labelMarkerSize.Text = strings.MarkerEditor_ShapeSize;
		}

		/// <summary>
		/// nudDistanceFactor_ValueChanged the specified sender.
		/// </summary>
		private void nudDistanceFactor_ValueChanged(object sender, EventArgs e)
		{
			// Loading a marker sets these controls, which raises this event; the flag stops those
			// loads from being written back to the marker.
			if (isSelectionChanging)
			{
				return;
			}
			// The designer limits this control to 0–100 in steps of 0.1, so a value such as 2.5 is
			// stored as the float 2.5.
			this.markerData.LabelDistanceFactor = (float)this.nudDistanceFactor.Value;
		}

		/// <summary>
		/// comboBoxMarkerAlign_SelectedIndexChanged the specified sender.
		/// </summary>
		private void comboBoxMarkerAlign_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (isSelectionChanging)
			{
				return;
			}
			UiHelpers.TypedItem item = (UiHelpers.TypedItem)this.comboBoxMarkerAlign.SelectedItem;
			this.markerData.Label.Alignment = (Alignment)item.Value;
		}

		/// <summary>
		/// nudMarkerShapeSize_ValueChanged the specified sender.
		/// </summary>
		private void nudMarkerShapeSize_ValueChanged(object sender, EventArgs e)
		{
			if (isSelectionChanging)
			{
				return;
			}
			// The cast to int drops any fractional part of the decimal value.
			this.markerData.Size = (int)this.nudMarkerShapeSize.Value;
		}

		/// <summary>
		/// comboBoxMarkersShape_SelectedIndexChanged the specified sender.
		/// </summary>
		private void comboBoxMarkersShape_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (isSelectionChanging)
			{
				return;
			}
			UiHelpers.TypedItem item = (UiHelpers.TypedItem)this.comboBoxMarkersShape.SelectedItem;
			this.markerData.Style = (MarkerStyle)item.Value;
		}

		/// <summary>
		/// fcbLabelFormat_SelectedIndexChanged the specified sender.
		/// </summary>
		private void fcbLabelFormat_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (isSelectionChanging)
			{
				return;
			}
			// Assigning the format can throw, so the message is shown on the combo box instead of
			// escaping the handler.
			try
			{
				markerData.Label.Format = fcbLabelFormat.SelectedItem.ToString();
				UiHelpers.ForceMarkerRefresh(markerData);
			}
			catch (Exception exc)
			{
				errorProvider1.SetError(sender as Control, exc.Message);
			}
		}

		/// <summary>
		/// fcbLabelFormat_Validating
		/// </summary>
		private void fcbLabelFormat_Validating(object sender, CancelEventArgs e)
		{
			if (isSelectionChanging)
			{
				return;
			}
			try
			{
				// Validating also covers free-typed text, not only list picks; setting e.Cancel
				// keeps focus in the box while the format is rejected.
				markerData.Label.Format = fcbLabelFormat.Text;
				UiHelpers.ForceMarkerRefresh(markerData);
			}
			catch (Exception exc)
			{
				errorProvider1.SetError(sender as Control, exc.Message);
				e.Cancel = true;
			}
		}

		private void fcbLabelFormat_Validated(object sender, EventArgs e)
		{
			// Once validation passes, any earlier format error icon is cleared.
			errorProvider1.SetError(sender as Control, string.Empty);
		}

		public object DisplayedObject
		{
			get { return markerData; }
			set
			{
				displayMarkerData(value as Marker);
			}
		}

		private void displayMarkerData(Marker markerData)
		{
			// The flag is set before any control changes and is cleared at the end, so every
			// handler ignores the events these assignments raise.
			this.isSelectionChanging = true;
			this.markerData = markerData;
			if (markerData != null)
			{
				// The combo box searches its list for an item equal to this newly built TypedItem
				// and selects it.
				this.comboBoxMarkerAlign.SelectedItem =
					new UiHelpers.TypedItem(this.markerData.Label.Alignment, typeof(Alignment));
				this.comboBoxMarkersShape.SelectedItem =
					new UiHelpers.TypedItem(this.markerData.Style, typeof(MarkerStyle));
				this.nudMarkerShapeSize.Value = this.markerData.Size;
				this.fcbLabelFormat.Text = this.markerData.Label.Format;
				// NumericUpDown throws if the value lies outside its 0–100 range.
				this.nudDistanceFactor.Value = (decimal)this.markerData.LabelDistanceFactor;
			}
			else
			{
				// With no marker, the combo texts and shape size are cleared, but the distance
				// factor keeps its last value.
				this.comboBoxMarkerAlign.Text
					= this.comboBoxMarkersShape.Text
					= this.fcbLabelFormat.Text
					= string.Empty;
				this.nudMarkerShapeSize.Value = 0;
			}
			this.Enabled = (markerData != null);
			this.isSelectionChanging = false;
		}
	}
}
