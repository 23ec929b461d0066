/*
 * Provides the designer panel that edits one chart wall range. The host passes in the collection
 * editor and chart control through setters, then calls OnSelectionChange, which stores the
 * selection in currentItem, enables the panel only for a wall range, refills both axis lists from
 * the owning chart area, and copies the item's values into the controls. Each control handler
 * writes its value straight back to currentItem: check boxes and the combo on change, the name and
 * numbers when the box is validated. ActivateItem accepts activation only when the nearest parent
 * is a ChartArea.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Chart.Win.Globalization;
using GrapeCity.ActiveReports.Chart.Win.Dpi;

namespace GrapeCity.ActiveReports.Chart.Win.Designer
{
	/// <summary>
	/// Wall range editing UI
	/// </summary>
	internal class WallRangeEditor : UserControl, Internal2.IDesignerItemHost
	{
		/// <summary>
		/// Holds the chart area's axes; the check marks mirror currentItem.AdjacentAxes.
		/// </summary>
		private System.Windows.Forms.CheckedListBox lbAdjacentWallRanges;
		private GrapeCity.ActiveReports.Chart.Win.Designer.Toolbars.ToolBarFillStyle toolBarFillStyleWallRange;
		private GrapeCity.ActiveReports.Chart.Win.Designer.Toolbars.ToolBarLineStyle toolBarLineStyleWallRange;
		private GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatComboBox comboBoxWallRangeAxis;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.CheckBox checkBoxWallRangeDrawOnTop;
		private System.Windows.Forms.Label label11;
		private System.Windows.Forms.Label label12;
		private System.Windows.Forms.Label label13;
		private GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatTextBox textBoxWallRangeStartValue;
		private System.Windows.Forms.CheckBox checkBoxWallRangeVisible;
		private GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatTextBox textBoxWallRangeName;
		private System.Windows.Forms.Label label14;
		private System.Windows.Forms.Label label9;
		private GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatTextBox textBoxWallRangeEndValue;
		private System.Windows.Forms.ErrorProvider errorProvider1;
		private System.Windows.Forms.Label label1;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		private GrapeCity.ActiveReports.Chart.Win.SharpGraph graphControl;
		/// <summary>
		/// Used by ActivateItem, which checks it for null, and by the name handler to refresh the
		/// shown name.
		/// </summary>
		private GrapeCity.ActiveReports.Chart.Win.Designer.CollectionEditor collMgr;
		/// <summary>
		/// Set only in OnSelectionChange; every change handler below writes into this object.
		/// </summary>
		private GrapeCity.ActiveReports.Chart.WallRange currentItem;

		public WallRangeEditor() : base()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
            // Localized text is applied after InitializeComponent so it replaces the text loaded
            // from resources.
            LocalizeComponent();
		}

        /// <summary>
        /// Only labels and check boxes get localized text; the text boxes, combo and list show
        /// values taken from the item.
        /// </summary>
        private void LocalizeComponent()
        {
            label1.Text = strings.bnef;
            label8.Text = strings.bneg;
            label9.Text = strings.bneh;
            label11.Text = strings.bneb;
            label12.Text = strings.bnec;
            label13.Text = strings.bned;
            label14.Text = strings.bnee;
            checkBoxWallRangeDrawOnTop.Text = strings.bndz;
            checkBoxWallRangeVisible.Text = strings.bnea;
        }

		/// <summary>
		/// The components container owns errorProvider1, because it was created with
		/// this.components, so disposing the container disposes it too.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WallRangeEditor));
            this.lbAdjacentWallRanges = new System.Windows.Forms.CheckedListBox();
            this.toolBarFillStyleWallRange = new GrapeCity.ActiveReports.Chart.Win.Designer.Toolbars.ToolBarFillStyle();
            this.toolBarLineStyleWallRange = new GrapeCity.ActiveReports.Chart.Win.Designer.Toolbars.ToolBarLineStyle();
            this.comboBoxWallRangeAxis = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatComboBox();
            this.label8 = new System.Windows.Forms.Label();
            this.checkBoxWallRangeDrawOnTop = new System.Windows.Forms.CheckBox();
            this.label11 = new System.Windows.Forms.Label();
            this.label12 = new System.Windows.Forms.Label();
            this.label13 = new System.Windows.Forms.Label();
            this.textBoxWallRangeStartValue = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatTextBox();
            this.checkBoxWallRangeVisible = new System.Windows.Forms.CheckBox();
            this.textBoxWallRangeName = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatTextBox();
            this.label14 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.textBoxWallRangeEndValue = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatTextBox();
            this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
            this.label1 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
            this.SuspendLayout();
            // 
            // lbAdjacentWallRanges
            // 
            resources.ApplyResources(this.lbAdjacentWallRanges, "lbAdjacentWallRanges");
            this.lbAdjacentWallRanges.CheckOnClick = true;
            this.lbAdjacentWallRanges.Name = "lbAdjacentWallRanges";
            this.lbAdjacentWallRanges.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.lbAdjacentWallRanges_ItemCheck);
            // 
            // toolBarFillStyleWallRange
            // 
            resources.ApplyResources(this.toolBarFillStyleWallRange, "toolBarFillStyleWallRange");
            this.toolBarFillStyleWallRange.IsStyleAvailable = true;
            this.toolBarFillStyleWallRange.Name = "toolBarFillStyleWallRange";
            // 
            // toolBarLineStyleWallRange
            // 
            resources.ApplyResources(this.toolBarLineStyleWallRange, "toolBarLineStyleWallRange");
            this.toolBarLineStyleWallRange.IsStyleAvailable = true;
            this.toolBarLineStyleWallRange.Name = "toolBarLineStyleWallRange";
            // 
            // comboBoxWallRangeAxis
            // 
            resources.ApplyResources(this.comboBoxWallRangeAxis, "comboBoxWallRangeAxis");
            this.comboBoxWallRangeAxis.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxWallRangeAxis.Name = "comboBoxWallRangeAxis";
            this.comboBoxWallRangeAxis.SelectedIndexChanged += new System.EventHandler(this.comboBoxWallRangeAxis_SelectedIndexChanged);
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // checkBoxWallRangeDrawOnTop
            // 
            resources.ApplyResources(this.checkBoxWallRangeDrawOnTop, "checkBoxWallRangeDrawOnTop");
            this.checkBoxWallRangeDrawOnTop.Name = "checkBoxWallRangeDrawOnTop";
            this.checkBoxWallRangeDrawOnTop.CheckedChanged += new System.EventHandler(this.checkBoxWallRangeDrawOnTop_CheckedChanged);
            // 
            // label11
            // 
            resources.ApplyResources(this.label11, "label11");
            this.label11.Name = "label11";
            // 
            // label12
            // 
            resources.ApplyResources(this.label12, "label12");
            this.label12.Name = "label12";
            // 
            // label13
            // 
            resources.ApplyResources(this.label13, "label13");
            this.label13.Name = "label13";
            // 
            // textBoxWallRangeStartValue
            // 
            resources.ApplyResources(this.textBoxWallRangeStartValue, "textBoxWallRangeStartValue");
            this.textBoxWallRangeStartValue.Name = "textBoxWallRangeStartValue";
            this.textBoxWallRangeStartValue.Validating += new System.ComponentModel.CancelEventHandler(this.textBoxWallRangeStartValue_Validating);
            this.textBoxWallRangeStartValue.Validated += new System.EventHandler(this.textBoxWallRangeStartValue_Validated);
            // 
            // checkBoxWallRangeVisible
            // 
            resources.ApplyResources(this.checkBoxWallRangeVisible, "checkBoxWallRangeVisible");
            this.checkBoxWallRangeVisible.Name = "checkBoxWallRangeVisible";
            this.checkBoxWallRangeVisible.CheckedChanged += new System.EventHandler(this.checkBoxWallRangeVisible_CheckedChanged);
            // 
            // textBoxWallRangeName
            // 
            resources.ApplyResources(this.textBoxWallRangeName, "textBoxWallRangeName");
            this.textBoxWallRangeName.Name = "textBoxWallRangeName";
            this.textBoxWallRangeName.Validated += new System.EventHandler(this.textBoxWallRangeName_Validated);
            // 
            // label14
            // 
            resources.ApplyResources(this.label14, "label14");
            this.label14.Name = "label14";
            // 
            // label9
            // 
            resources.ApplyResources(this.label9, "label9");
            this.label9.Name = "label9";
            // 
            // textBoxWallRangeEndValue
            // 
            resources.ApplyResources(this.textBoxWallRangeEndValue, "textBoxWallRangeEndValue");
            this.textBoxWallRangeEndValue.Name = "textBoxWallRangeEndValue";
            this.textBoxWallRangeEndValue.Validating += new System.ComponentModel.CancelEventHandler(this.textBoxWallRangeEndValue_Validating);
            this.textBoxWallRangeEndValue.Validated += new System.EventHandler(this.textBoxWallRangeEndValue_Validated);
            // 
            // errorProvider1
            // 
            this.errorProvider1.ContainerControl = this;
            resources.ApplyResources(this.errorProvider1, "errorProvider1");
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // WallRangeEditor
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.lbAdjacentWallRanges);
            this.Controls.Add(this.toolBarFillStyleWallRange);
            this.Controls.Add(this.toolBarLineStyleWallRange);
            this.Controls.Add(this.comboBoxWallRangeAxis);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.checkBoxWallRangeDrawOnTop);
            this.Controls.Add(this.label11);
            this.Controls.Add(this.label12);
            this.Controls.Add(this.label13);
            this.Controls.Add(this.textBoxWallRangeStartValue);
            this.Controls.Add(this.checkBoxWallRangeVisible);
            this.Controls.Add(this.textBoxWallRangeName);
            this.Controls.Add(this.label14);
            this.Controls.Add(this.label9);
            this.Controls.Add(this.textBoxWallRangeEndValue);
            this.Controls.Add(this.label1);
            this.Name = "WallRangeEditor";
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion
		#region ActiveReports Specific
		/// <summary>
		/// Write-only; the host supplies the collection editor here.
		/// </summary>
		public GrapeCity.ActiveReports.Chart.Win.Designer.CollectionEditor CollMgr
		{
			set
			{
				collMgr = value;
			}
		}

		/// <summary>
		/// The form is not needed; the setter exists only to satisfy IDesignerItemHost.
		/// </summary>
		public GrapeCity.ActiveReports.Chart.Win.Designer.ChartDesignerForm Form
		{
			set
			{
			}
		}

		public GrapeCity.ActiveReports.Chart.Win.SharpGraph Control
		{
			set
			{
				graphControl = value;
			}
		}

		/// <summary>
		/// Nothing to do here, because the axis lists are rebuilt on every selection change.
		/// </summary>
		public void OnCollectionChange(CollectionType type)
		{
		}

		/// <summary>
		/// The panel is disabled when the selection is not a WallRange. This keeps the handlers,
		/// which use currentItem without checking it, from running on null.
		/// </summary>
		public void OnSelectionChange(object selectedItem)
		{
			currentItem = selectedItem as GrapeCity.ActiveReports.Chart.WallRange;
			this.Enabled = currentItem != null;

			if(currentItem != null)
			{
				// The axis lists are refilled first, so the selected axis and the checked items
				// below can be matched against them.
				updateAxesList();
				// Setting these controls raises their change handlers, which write the same values
				// back to currentItem.
				checkBoxWallRangeVisible.Checked = currentItem.Visible;
				textBoxWallRangeName.Text = currentItem.Name;
				comboBoxWallRangeAxis.SelectedItem = currentItem.PrimaryAxis;
				checkBoxWallRangeDrawOnTop.Checked = currentItem.DrawOnTopOfGridLines;
				// The toolbars edit the backdrop and border line objects themselves, so style
				// changes reach the item without a handler here.
				toolBarFillStyleWallRange.AttachObject(currentItem.Backdrop);
				toolBarLineStyleWallRange.AttachObject(currentItem.Border.Line);
				// ToString and the Double.Parse in the validators both use the current culture, so
				// the shown text parses back to the same value.
				textBoxWallRangeStartValue.Text = currentItem.StartValue.ToString();
				textBoxWallRangeEndValue.Text = currentItem.EndValue.ToString();
				// ClearSelected only removes the highlight, not the check marks. A fresh list from
				// updateAxesList has no checks anyway.
				lbAdjacentWallRanges.ClearSelected();

				foreach(AxisBase axis in currentItem.AdjacentAxes)
				{
					// An adjacent axis not found among this chart area's axes gets IndexOf -1 and
					// is left unshown.
					int index = lbAdjacentWallRanges.Items.IndexOf(axis);
					if(index >= 0)
						lbAdjacentWallRanges.SetItemChecked(index, true);
				}
			}
		}

		/// <summary>
		/// Fills both axis lists from the chart area found at index 1 of the item's parent chain.
		/// If there is no such chart area, both lists are left empty.
		/// </summary>
		private void updateAxesList()
		{
			System.Collections.ArrayList par = currentItem.InternalGetParents();
			ChartArea chartArea = null;

			// With only one parent, for example [area], index 1 does not exist, so no chart area
			// is used and both lists stay empty.
			if(par.Count > 1)
			{
				chartArea = par[1] as ChartArea;
			}

			// Clearing first stops axes of a previously selected wall range from staying in the
			// lists.
			comboBoxWallRangeAxis.Items.Clear();
			lbAdjacentWallRanges.Items.Clear();

			if(chartArea != null)
			{
				// Both lists get the same axis objects in the same order, so IndexOf here and
				// Items[e.Index] in ItemCheck refer to real AxisBase instances.
				comboBoxWallRangeAxis.Items.AddRange(chartArea.Axes.ToArray());
				lbAdjacentWallRanges.Items.AddRange(chartArea.Axes.ToArray());
			}
		}

		/// <summary>
		/// This editor never creates items, so the out value is always null.
		/// </summary>
		public void OnItemAddEvent(out object newItem)
		{
			newItem = null;
		}

		/// <summary>
		/// Accepts activation only when the nearest parent is a ChartArea, and then selects that
		/// area in the collection editor. An empty parent list is accepted and nothing is selected.
		/// </summary>
		public bool ActivateItem(System.Collections.ArrayList parentCollection)
		{
			int i = parentCollection.Count;
			if(i != 0)
			{
				// The type must match exactly, so an instance of a class derived from ChartArea is
				// rejected.
				if(parentCollection[i - 1].GetType() != typeof(ChartArea))
					return false;

				if(collMgr != null)
				{
					collMgr.SelectedItem = parentCollection[i - 1];
				}
			}
			return true;
		}
		#endregion

		private void checkBoxWallRangeVisible_CheckedChanged(object sender, System.EventArgs e)
		{
			// Applied on every toggle, with no separate commit step.
			currentItem.Visible = checkBoxWallRangeVisible.Checked;
		}

		private void textBoxWallRangeName_Validated(object sender, System.EventArgs e)
		{
			// Validated fires when focus leaves the box, so the name is applied then and not on
			// every keystroke.
			currentItem.Name = textBoxWallRangeName.Text;
			// Tells the collection editor so the list shows the new name.
			collMgr.UpdateItemName(currentItem);
		}

		private void comboBoxWallRangeAxis_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			currentItem.PrimaryAxis = comboBoxWallRangeAxis.SelectedItem as AxisBase;
		}

		private void textBoxWallRangeStartValue_Validated(object sender, System.EventArgs e)
		{
			// Validated runs only when Validating was not cancelled, so this clears the icon after
			// a good parse.
			errorProvider1.SetError((Control)sender, string.Empty);
		}

		/// <summary>
		/// A bad number cancels validation, which keeps focus in the box and shows the parse
		/// message. When the value parses, the box is rewritten in the canonical format.
		/// </summary>
		private void textBoxWallRangeStartValue_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{
			try
			{
				// The parse runs before the assignment, so text such as "abc" throws and
				// StartValue keeps its old value.
				currentItem.StartValue = System.Double.Parse(textBoxWallRangeStartValue.Text);
				((TextBox)sender).Text = currentItem.StartValue.ToString();
			}
			catch(Exception ex)
			{
				e.Cancel = true;
				errorProvider1.SetError((Control)sender, ex.Message);
			}
		}

		private void textBoxWallRangeEndValue_Validated(object sender, System.EventArgs e)
		{
			errorProvider1.SetError((Control)sender, string.Empty);
		}

		/// <summary>
		/// Works like the start value handler: a failed parse cancels validation, keeps EndValue
		/// and shows the error.
		/// </summary>
		private void textBoxWallRangeEndValue_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{
			try
			{
				currentItem.EndValue = System.Double.Parse(textBoxWallRangeEndValue.Text);
				((TextBox)sender).Text = currentItem.EndValue.ToString();
			}
			catch(Exception ex)
			{
				e.Cancel = true;
				errorProvider1.SetError((Control)sender, ex.Message);
			}
		}

		private void checkBoxWallRangeDrawOnTop_CheckedChanged(object sender, System.EventArgs e)
		{
			// Applied on every toggle, like the Visible check box.
			currentItem.DrawOnTopOfGridLines = checkBoxWallRangeDrawOnTop.Checked;
		}

		/// <summary>
		/// ItemCheck fires before the check state changes, so e.NewValue is used rather than the
		/// current state. The Contains checks stop duplicate adds when the list is filled during
		/// selection.
		/// </summary>
		private void lbAdjacentWallRanges_ItemCheck(object sender, System.Windows.Forms.ItemCheckEventArgs e)
		{
			// Items come from chartArea.Axes in updateAxesList, so the cast matches what was
			// added.
			AxisBase axis = (AxisBase)lbAdjacentWallRanges.Items[e.Index];

			// An Indeterminate new value matches neither branch and leaves AdjacentAxes unchanged.
			if(e.NewValue == CheckState.Checked)
			{
				if(!currentItem.AdjacentAxes.Contains(axis))
					currentItem.AdjacentAxes.Add(axis);
			}
			else if(e.NewValue == CheckState.Unchecked)
			{
				if(currentItem.AdjacentAxes.Contains(axis))
					currentItem.AdjacentAxes.Remove(axis);
			}
		}
	}
}
