/*
 * Edits one Marker through a panel of controls for its shape, size, label alignment, label format
 * and, optionally, label distance factor. The constructor fills the combo boxes and starts the
 * panel disabled; assigning DisplayedObject calls displayMarkerData, which copies the marker's
 * values into the controls and enables the panel only for a non-null marker. Each control's change
 * handler then writes its value back to the held marker. The isSelectionChanging flag is raised
 * while displayMarkerData fills the controls, so the change events it triggers are ignored rather
 * than written back.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Chart.Base;
using GrapeCity.ActiveReports.Chart.Extensions;
using GrapeCity.ActiveReports.Chart.Extensibility;
using System.Drawing;
using GrapeCity.ActiveReports.Chart.Win.Targets;
using GrapeCity.ActiveReports.Chart.Win.Designer.Controls;
using GrapeCity.ActiveReports.Chart.Win.Designer.Shapes;
using GrapeCity.ActiveReports.Chart.Win.Designer.Theme;
using GrapeCity.ActiveReports.Chart.Win.Extensions;
using GrapeCity.ActiveReports.Chart.Win.GridSelection;
using GrapeCity.ActiveReports.Chart.Win.Globalization;

namespace GrapeCity.ActiveReports.Chart.Win.Designer.PropertyEditors
{
    /// <summary>
    /// This control is used to edit a Marker object.
    /// </summary>
    internal partial class MarkerEditor : UserControl, IDisplayHost
    {
        /// <summary>
        /// True only inside displayMarkerData; every write-back handler returns early while it is
        /// set.
        /// </summary>
        private bool isSelectionChanging = false;
        private Marker markerData;
        /// <summary>
        /// Constructs form. 
        /// </summary>
        public MarkerEditor(bool showDistanceFactor)
        {
            InitializeComponent();
            // hide distance factor if it is not requested
            if (!showDistanceFactor)
            {
                // Shrinks the panel by the distance-factor row, e.g. height 200, spin box 20 high
                // with top and bottom margins of 3 gives 174.
                Size = new Size(Size.Width, Size.Height - nudDistanceFactor.Height - nudDistanceFactor.Margin.Top -
                    nudDistanceFactor.Margin.Bottom);
            }
            nudDistanceFactor.Visible = showDistanceFactor;
            labelDistanceFactor.Visible = showDistanceFactor;
            labelFactor.Visible = showDistanceFactor;
            Font = DefaultFontFactory.DefaultWinFormsFont;
            LocalizeComponent();
            //
            // fill shapes combo by possible values from marker shapes
            //
            Array markerStyleValuesArray = Enum.GetValues(typeof(MarkerStyle));
            // Adds one entry for every MarkerStyle enum value, in the order Enum.GetValues returns
            // them.
            comboBoxMarkersShape.Items.Clear();
            foreach (MarkerStyle markerStyle in markerStyleValuesArray)
            {
                comboBoxMarkersShape.Items.Add(new CollectionHelper.LocalizableListItem(
                    markerStyle, typeof(MarkerStyle)));
            }
            //
            // fill alignment combo by possible values from marker labels
            //
            Alignment[] alignmentValuesArray = new Alignment[] { Alignment.TopLeft,
                    Alignment.TopCenter, Alignment.TopRight, Alignment.MiddleLeft,
                    Alignment.MiddleCenter, Alignment.MiddleRight, Alignment.BottomLeft,
                    Alignment.BottomCenter, Alignment.BottomRight};
            comboBoxMarkerAlign.Items.Clear();
            foreach (Alignment alignment in alignmentValuesArray)
            {
                comboBoxMarkerAlign.Items.Add(new CollectionHelper.LocalizableListItem(
                    alignment, typeof(Alignment)));
            }
            //
            // fill marker Format combo by possible values; user still can 
            // enter his own value
            //
            fcbLabelFormat.Items.Clear();
            // The standard formats are only suggestions; typed text is applied through
            // fcbLabelFormat_Validating.
            fcbLabelFormat.Items.AddRange(CollectionHelper.GetStdLabelFormats());
            // Stays disabled until a non-null marker is displayed.
            Enabled = false;
        }

        #region IDisplayHost support

        public object DisplayedObject
        {
            get { return markerData; }
            // Any value that is not a Marker becomes null through the as cast, which clears the
            // controls and disables the panel.
            set { displayMarkerData(value as Marker); }
        }
        #endregion
        /// <summary>
        /// Binds distance factor with marker.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void nudDistanceFactor_ValueChanged(object sender, EventArgs e)
        {
            if (isSelectionChanging) return;
            // The designer limits this spin box to 0 through 100 in steps of one tenth.
            markerData.LabelDistanceFactor = (float)nudDistanceFactor.Value;
        }

        /// <summary>
        /// Binds marker align.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void comboBoxMarkerAlign_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (isSelectionChanging) return;
            CollectionHelper.LocalizableListItem item = (CollectionHelper.LocalizableListItem)comboBoxMarkerAlign.SelectedItem;
            markerData.Label.Alignment = (Alignment)item.Item;
        }

        /// <summary>
        /// Binds marker size.
        /// </summary>
        private void nudMarkerShapeSize_ValueChanged(object sender, EventArgs e)
        {
            if (isSelectionChanging) return;
            // The handler is also wired to Validated; the int cast drops the fraction, so 5.7
            // becomes 5.
            markerData.Size = (int)nudMarkerShapeSize.Value;
        }

        /// <summary>
        /// Binds marker style.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void comboBoxMarkersShape_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (isSelectionChanging) return;
            CollectionHelper.LocalizableListItem item = (CollectionHelper.LocalizableListItem)comboBoxMarkersShape.SelectedItem;
            markerData.Style = (MarkerStyle)item.Item;
        }

        /// <summary>
        /// Binds the selected marker label format.
        /// </summary>
       private void fcbLabelFormat_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (isSelectionChanging) return;
            try
            {
                // A chosen list entry takes its text from ToString; any exception from applying it
                // is shown on the combo box instead of being thrown.
                markerData.Label.Format = fcbLabelFormat.SelectedItem.ToString();
                CollectionHelper.ForceUpdateMarker(markerData);
            }
            catch (Exception ex)
            {
                errorProvider1.SetError(sender as Control, ex.Message);
            }
        }

        /// <summary>
        /// Performs validation of marker format text box.
        /// </summary>
        private void fcbLabelFormat_Validating(object sender, CancelEventArgs e)
        {
            if (isSelectionChanging) return;
            try
            {
                // Applies the typed text, which may be a custom format not in the list.
                markerData.Label.Format = fcbLabelFormat.Text;
                CollectionHelper.ForceUpdateMarker(markerData);
            }
            catch (Exception ex)
            {
                errorProvider1.SetError(sender as Control, ex.Message);
                // Cancelling keeps focus on the combo box until the format is accepted or
                // corrected.
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Clears the validation error of marker format text box.
        /// </summary>
        private void fcbLabelFormat_Validated(object sender, EventArgs e)
        {
            // Runs only after validation succeeds, removing an error icon left by an earlier
            // failure.
            errorProvider1.SetError(sender as Control, string.Empty);
        }

        /// <summary>
        ///  Updates values of controls in accordance with selected marker.
        /// </summary>
        /// <param name="markerData"></param>
        private void displayMarkerData(Marker markerData)
        {
            // Must be raised before any control is touched, or filling the controls would write
            // the same values back into the marker.
            isSelectionChanging = true;
            this.markerData = markerData;
            if (markerData != null)
            {
                // ComboBox matches SelectedItem through Equals, so these new list items select an
                // existing entry only if LocalizableListItem compares equal to it.
                comboBoxMarkerAlign.SelectedItem = new CollectionHelper.LocalizableListItem(
                    this.markerData.Label.Alignment, typeof(Alignment));

                comboBoxMarkersShape.SelectedItem = new CollectionHelper.LocalizableListItem(
                    this.markerData.Style, typeof(MarkerStyle));

                nudMarkerShapeSize.Value = this.markerData.Size;

                fcbLabelFormat.Text = this.markerData.Label.Format;
                // NumericUpDown.Value throws if the marker's factor lies outside the 0 to 100
                // range.
                nudDistanceFactor.Value = (decimal)this.markerData.LabelDistanceFactor;
            }
            else
            {
                // With no marker, the text fields are emptied and the size reset, so nothing from
                // the previous marker stays visible.
                comboBoxMarkerAlign.Text = comboBoxMarkersShape.Text =
                    fcbLabelFormat.Text = string.Empty;
                nudMarkerShapeSize.Value = 0;
            }
            Enabled = markerData != null;
            // Cleared only after every control is set, so user edits are written back again from
            // here on.
            isSelectionChanging = false;
        }
    }
}
