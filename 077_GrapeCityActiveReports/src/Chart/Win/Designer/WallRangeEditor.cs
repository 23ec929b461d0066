/*
 * A designer panel that edits one WallRange chosen in a collection editor. OnSelectionChange first
 * fills both axis lists from the owning chart area. It then copies the item's visibility, name,
 * primary axis, draw-on-top flag, backdrop, border line, start and end values and adjacent axes
 * into the controls. Each control handler writes its change straight back to that item. The panel
 * is disabled whenever the selection is not a WallRange, and the numeric fields are committed only
 * when they parse.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Chart.Win.Designer.Controls;
using GrapeCity.ActiveReports.Chart.Win.Designer.Toolbars;
using GrapeCity.ActiveReports.Chart.Win.Internal2;

namespace GrapeCity.ActiveReports.Chart.Win.Designer
{
	internal class WallRangeEditor : System.Windows.Forms.UserControl, IDesignerItemHost
	{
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
		private System.ComponentModel.IContainer components;
		
		private SharpGraph graphControl;
		/// <summary>
		/// Supplied through CollMgr; it is used to refresh the item's name in the list and to
		/// select the parent chart area.
		/// </summary>
		private CollectionEditor collMgr;
		/// <summary>
		/// Set only by OnSelectionChange, and every handler below writes to it; the panel is
		/// disabled while it is null.
		/// </summary>
		private WallRange currentItem;
		
		public WallRangeEditor()
		{
			InitializeComponent();
			LocalizeComponent();
		}

		private void LocalizeComponent()
		{
			this.label1.Text = Globalization.strings.WallRangeEditorLabel1Text;
			this.label8.Text = Globalization.strings.WallRangeEditorLabel8Text;
			this.label9.Text = Globalization.strings.WallRangeEditorLabel9Text;
			this.label11.Text = Globalization.strings.WallRangeEditorLabel11Text;
			this.label12.Text = Globalization.strings.WallRangeEditorLabel12Text;
			this.label13.Text = Globalization.strings.WallRangeEditorLabel13Text;
			this.label14.Text = Globalization.strings.WallRangeEditorLabel14Text;
			this.checkBoxWallRangeDrawOnTop.Text = Globalization.strings.WallRangeEditorCheckBoxWallRangeDrawOnTopText;
			this.checkBoxWallRangeVisible.Text = Globalization.strings.WallRangeEditorCheckBoxWallRangeVisibleText;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
					components.Dispose();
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

		public CollectionEditor CollMgr
		{
			set
			{
				collMgr = value;
			}
		}

		public ChartDesignerForm Form
		{
			set
			{}
		}

		public SharpGraph Control
		{
			set
			{
				graphControl = value;
			}
		}

		public void OnCollectionChange(CollectionType type)
		{}

		public void OnSelectionChange(Object selectedItem)
		{
			currentItem = selectedItem as WallRange;
			Enabled = (currentItem != null);
			if (currentItem != null)
			{
				// The axis lists are rebuilt before the primary axis is selected and the adjacent
				// axes are checked, because both steps look up axes already in the lists.
				// Rebuilding also leaves every adjacent-axis entry unchecked.
				updateAxesList();
				// Setting these controls raises their change handlers, which write the same values
				// back to the item.
				checkBoxWallRangeVisible.Checked = currentItem.Visible;
				textBoxWallRangeName.Text = currentItem.Name;
				comboBoxWallRangeAxis.SelectedItem = currentItem.PrimaryAxis;
				checkBoxWallRangeDrawOnTop.Checked = currentItem.DrawOnTopOfGridLines;

				toolBarFillStyleWallRange.AttachObject(currentItem.Backdrop);
				toolBarLineStyleWallRange.AttachObject(currentItem.Border.Line);
				
				textBoxWallRangeStartValue.Text = currentItem.StartValue.ToString();
				textBoxWallRangeEndValue.Text = currentItem.EndValue.ToString();

				lbAdjacentWallRanges.ClearSelected();
				foreach (AxisBase axis in currentItem.AdjacentAxes)
				{
					int index = lbAdjacentWallRanges.Items.IndexOf(axis);
					// SetItemChecked raises ItemCheck, whose Contains test keeps the axis from
					// being added to AdjacentAxes twice. Axes not found in the list are skipped.
					if (index >=0)
						lbAdjacentWallRanges.SetItemChecked(index, true);
				}
			}
		}

		private void updateAxesList()
		{
			ArrayList parents = currentItem.InternalGetParents();
			// The chart area is taken as the second entry of the item's parent chain. With fewer
			// than two parents, or another type in that slot, both lists stay empty.
			ChartArea chart = parents.Count > 1 ? parents[1] as ChartArea : null;
			comboBoxWallRangeAxis.Items.Clear();
			lbAdjacentWallRanges.Items.Clear();
			if (chart != null)
			{
				comboBoxWallRangeAxis.Items.AddRange(chart.Axes.ToArray());
				lbAdjacentWallRanges.Items.AddRange(chart.Axes.ToArray());
			}
		}

		public void OnItemAddEvent(out Object newItem)
		{
			newItem = null;
		}
		/// <summary>
		/// Accepts an empty parent chain and rejects one whose last entry is not exactly a
		/// ChartArea; the GetType test excludes subclasses. Otherwise it selects that chart area in
		/// the collection editor when one is attached.
		/// </summary>
		public bool ActivateItem(ArrayList parentCollection)
		{
			int count = parentCollection.Count;
			if (count == 0)
				return true;
			if (parentCollection[count-1].GetType() != typeof(ChartArea))
				return false;
			if (collMgr != null)
				collMgr.SelectedItem = parentCollection[count-1];
			return true;
		}

		private void checkBoxWallRangeVisible_CheckedChanged(object sender, System.EventArgs e)
		{
			currentItem.Visible = checkBoxWallRangeVisible.Checked;
		}

		private void textBoxWallRangeName_Validated(object sender, System.EventArgs e)
		{
			currentItem.Name = textBoxWallRangeName.Text;
			// UpdateItemName lets the collection editor show the new name for this item.
			collMgr.UpdateItemName(currentItem);
		}

		private void comboBoxWallRangeAxis_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// The as cast means a selection that is not an AxisBase, or no selection, sets
			// PrimaryAxis to null.
			currentItem.PrimaryAxis = comboBoxWallRangeAxis.SelectedItem as AxisBase;
		}

		private void textBoxWallRangeStartValue_Validated(object sender, System.EventArgs e)
		{
			errorProvider1.SetError(sender as Control, string.Empty);
		}

		/// <summary>
		/// Parses with the current culture, stores the value, then rewrites the text from the
		/// stored value, so "1e3" becomes "1000". A failure in parsing or in the setter cancels
		/// validation, keeping focus in the box and showing the exception message. Validated clears
		/// that message once a valid value is accepted.
		/// </summary>
		private void textBoxWallRangeStartValue_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{
			try
			{
				currentItem.StartValue = double.Parse(textBoxWallRangeStartValue.Text);
				((TextBox)sender).Text = currentItem.StartValue.ToString();
			}
			catch(Exception ex)
			{
				e.Cancel = true;
				errorProvider1.SetError(sender as Control, ex.Message);			
			}
		}

		private void textBoxWallRangeEndValue_Validated(object sender, System.EventArgs e)
		{
			errorProvider1.SetError(sender as Control, string.Empty);
		}

		/// <summary>
		/// Same flow as the start value, applied to EndValue.
		/// </summary>
		private void textBoxWallRangeEndValue_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{
			try
			{
				currentItem.EndValue = double.Parse(textBoxWallRangeEndValue.Text);
				((TextBox)sender).Text = currentItem.EndValue.ToString();
			}
			catch(Exception ex)
			{
				e.Cancel = true;
				errorProvider1.SetError(sender as Control, ex.Message);			
			}
		}

		private void checkBoxWallRangeDrawOnTop_CheckedChanged(object sender, System.EventArgs e)
		{
			currentItem.DrawOnTopOfGridLines = checkBoxWallRangeDrawOnTop.Checked;		
		}

		/// <summary>
		/// ItemCheck fires before the check state changes, so the new state is read from NewValue.
		/// The Contains tests make adding and removing idempotent, and an Indeterminate state
		/// changes nothing.
		/// </summary>
		private void lbAdjacentWallRanges_ItemCheck(object sender, System.Windows.Forms.ItemCheckEventArgs e)
		{
			AxisBase axis = (AxisBase)lbAdjacentWallRanges.Items[e.Index];
			if (e.NewValue == CheckState.Checked)
			{
				if (!currentItem.AdjacentAxes.Contains(axis))
					currentItem.AdjacentAxes.Add(axis);
				return;
			}
			if (e.NewValue == CheckState.Unchecked)
			{
				if (currentItem.AdjacentAxes.Contains(axis))
					currentItem.AdjacentAxes.Remove(axis);
			}
		}
	}
}
