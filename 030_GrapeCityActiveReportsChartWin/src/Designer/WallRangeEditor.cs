/*
 * Edits the WallRange selected in a collection editor. OnSelectionChange stores the item and
 * enables the pane only for a WallRange. It then refills the axis combo and the adjacent-axes
 * checklist from the ChartArea at index 1 of the item's parents, and loads the item's fields into
 * the controls. From then on, each control event writes straight back to currentItem. Start and
 * end values are committed in Validating: text that cannot be parsed cancels the focus change and
 * shows the exception message through the error provider, and Validated clears that message.
 * ActivateItem lets the collection editor step back up to an owning ChartArea.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Chart.Win.Designer.Controls;
using GrapeCity.ActiveReports.Chart.Win.Designer.Toolbars;
using GrapeCity.ActiveReports.Chart.Win.Globalization;
using GrapeCity.ActiveReports.Chart.Win.GridSelection;

namespace GrapeCity.ActiveReports.Chart.Win.Designer
{
    /// <summary>
	/// Summary description for WallRangeEditor.
	/// </summary>
	internal class WallRangeEditor : System.Windows.Forms.UserControl, IDesignerPane
	{
		private System.Windows.Forms.CheckedListBox lbAdjacentWallRanges;
		private ToolBarFillStyle toolBarFillStyleWallRange;
		private ToolBarLineStyle toolBarLineStyleWallRange;
		private FlatComboBox comboBoxWallRangeAxis;
		private Label label8;
		private CheckBox checkBoxWallRangeDrawOnTop;
		private Label label11;
		private Label label12;
		private Label label13;
		private FlatTextBox textBoxWallRangeStartValue;
		private CheckBox checkBoxWallRangeVisible;
		private FlatTextBox textBoxWallRangeName;
		private Label label14;
		private Label label9;
		private FlatTextBox textBoxWallRangeEndValue;
		private ErrorProvider errorProvider1;
		private Label label1;
		private System.ComponentModel.IContainer components;
		
		private SharpGraph graphControl;
		/// <summary>
		/// Set through CollMgr; used to refresh an item's displayed name and to select a parent
		/// ChartArea.
		/// </summary>
		private CollectionEditor collMgr;

		public WallRangeEditor()
		{
			InitializeComponent();
			LocalizeComponent();
		}

		private void LocalizeComponent()
		{
			this.label1.Text = ResourceStrings.boc;
			this.label8.Text = ResourceStrings.bod;
			this.label9.Text = ResourceStrings.boe;
			this.label11.Text = ResourceStrings.bny;
			this.label12.Text = ResourceStrings.bnz;
			this.label13.Text = ResourceStrings.boa;
			this.label14.Text = ResourceStrings.bob;
			this.checkBoxWallRangeDrawOnTop.Text = ResourceStrings.bnw;
			this.checkBoxWallRangeVisible.Text = ResourceStrings.bnx;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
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

		#region IDesignerPane Members

		// Summary:
		//     Sets the container (CollectionEditor that owns this ) for the item editor.
		public CollectionEditor CollMgr
		{
			set { collMgr = value; }
		}

		// Summary:
		//     Sets the Form context for the control.
		public ChartDesignerForm Form
		{
			set 
			{
			}
		}

		// Summary:
		//     Sets the SharpGraph context for the control.
		public SharpGraph Control
		{
			set { graphControl = value; }
		}

		public void OnCollectionChange(CollectionType type)
		{
		}

		/// <summary>
		/// The WallRange being edited, or null when the selection is something else.
		/// </summary>
		WallRange currentItem;
		public void OnSelectionChange(object selectedItem)
		{
			currentItem = selectedItem as WallRange;
		
			// A non-WallRange selection only disables the pane; the controls keep the previous
			// item's values.
			this.Enabled = currentItem != null;
			if (currentItem != null)
			{
				// The lists must be refilled first so that the combo's SelectedItem and the
				// checklist indexes below can find the axes.
				updateAxesList();
				// Setting these controls can raise their change handlers, which write the value
				// just read back into currentItem.
				this.checkBoxWallRangeVisible.Checked = currentItem.Visible;
				this.textBoxWallRangeName.Text = currentItem.Name;
				this.comboBoxWallRangeAxis.SelectedItem = currentItem.PrimaryAxis;
				this.checkBoxWallRangeDrawOnTop.Checked = currentItem.DrawOnTopOfGridLines;

				// The toolbars edit the backdrop and border line objects directly, so no handler
				// here copies fill or line changes.
				this.toolBarFillStyleWallRange.AttachObject(currentItem.Backdrop);
				this.toolBarLineStyleWallRange.AttachObject(currentItem.Border.Line);

				this.textBoxWallRangeStartValue.Text = currentItem.StartValue.ToString();
				this.textBoxWallRangeEndValue.Text = currentItem.EndValue.ToString();
				// Check marks were already removed when updateAxesList cleared the items; checking
				// an axis below raises ItemCheck, which finds it already in AdjacentAxes and
				// leaves the list unchanged.
				this.lbAdjacentWallRanges.ClearSelected();
				foreach (AxisBase os in currentItem.AdjacentAxes)
				{
					// Adjacent axes that are not among the listed ChartArea axes are skipped.
					int pos = this.lbAdjacentWallRanges.Items.IndexOf(os);
					if (pos >= 0)
						this.lbAdjacentWallRanges.SetItemChecked(pos, true);
				}
			}
		}

		private void updateAxesList()
		{
          ArrayList parents = currentItem.InternalGetParents();
		  // The ChartArea is expected second in the parent list; with fewer than two parents, or
		  // anything other than a ChartArea there, both lists stay empty.
		  ChartArea ca = parents.Count > 1 ? parents[1] as ChartArea : null;

          this.comboBoxWallRangeAxis.Items.Clear();
          this.lbAdjacentWallRanges.Items.Clear();
          if (ca != null)
          {
              // Both lists hold the same axis objects, so SelectedItem and IndexOf match the axes
              // stored on the WallRange.
              this.comboBoxWallRangeAxis.Items.AddRange(ca.Axes.ToArray());
              this.lbAdjacentWallRanges.Items.AddRange(ca.Axes.ToArray());
          }
		}

		// Summary:
		//     Enables Control to update if nessesary any UI data with info needed to create
		//     new NamedCollection item
		//  Parameters:
		//        newItem: new Collection item to create
		// Remarks:
		//     Existing Control implementation is advised to call the caller Control's event,
		//     which will create the new item automatically
		//    
		public void OnItemAddEvent(out object newItem)
		{
			// Returning null means this pane never supplies a new item.
			newItem = null;
		}

		// Summary:
		//     Notifies Control to update it's content if nessesary while colection depth
		//     reducing
        // Parameters:
        //     parentCollection: ChartComponentCollection with parents to the selected item. The 
        //                       parentCollection object must be non-null.
        public bool ActivateItem( ArrayList parentCollection )
        {
			// An empty parent list succeeds without changing anything. Otherwise the last parent
			// must be exactly of type ChartArea, since a derived type fails this exact comparison,
			// and that parent becomes the collection editor's selection when one is set.
			int cnt = parentCollection.Count;
			if (cnt == 0)
			{
				return true;
			}
			if (parentCollection[cnt-1].GetType() != typeof(ChartArea))
				return false;
			if (collMgr != null)
			{
				collMgr.SelectedItem = parentCollection[cnt-1];
			}
			return true;
        }
		#endregion

		private void checkBoxWallRangeVisible_CheckedChanged(object sender, System.EventArgs e)
		{
			this.currentItem.Visible = this.checkBoxWallRangeVisible.Checked;
		}

		private void textBoxWallRangeName_Validated(object sender, System.EventArgs e)
		{
			currentItem.Name = this.textBoxWallRangeName.Text;
			// After the rename, the collection editor refreshes the name it shows for this item.
			collMgr.UpdateItemName(currentItem);
		}

		private void comboBoxWallRangeAxis_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// The cast gives null when nothing is selected.
			currentItem.PrimaryAxis = this.comboBoxWallRangeAxis.SelectedItem as AxisBase;
		}

		private void textBoxWallRangeStartValue_Validated(object sender, System.EventArgs e)
		{
			// Runs only after Validating succeeded, so any earlier parse error is cleared.
			errorProvider1.SetError(sender as Control, string.Empty);
		} 

		private void textBoxWallRangeStartValue_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{
			try
			{
				// Parsing uses the current culture, and the box is rewritten from the stored
				// value, so "1.50" becomes "1.5". Exceptions from the property setter are caught
				// here as well.
				currentItem.StartValue = double.Parse(textBoxWallRangeStartValue.Text);
				(sender as TextBox).Text = currentItem.StartValue.ToString();
			}
			catch(Exception exc) 
			{
				// Cancelling keeps focus in the box until the text parses.
				e.Cancel = true;
				this.errorProvider1.SetError(sender as Control, exc.Message);
			}
		}

		private void textBoxWallRangeEndValue_Validated(object sender, System.EventArgs e)
		{
			errorProvider1.SetError(sender as Control, string.Empty);
		}

		private void textBoxWallRangeEndValue_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{
			try
			{
				// Same flow as the start value: parse, store, then rewrite the text from the
				// stored value.
				currentItem.EndValue = double.Parse(textBoxWallRangeEndValue.Text);
				(sender as TextBox).Text = currentItem.EndValue.ToString();
			}
			catch(Exception exc) 
			{
				e.Cancel = true;
				this.errorProvider1.SetError(sender as Control, exc.Message);
			}
		}

		private void checkBoxWallRangeDrawOnTop_CheckedChanged(object sender, System.EventArgs e)
		{
			this.currentItem.DrawOnTopOfGridLines = this.checkBoxWallRangeDrawOnTop.Checked;
		}

		private void lbAdjacentWallRanges_ItemCheck(object sender, System.Windows.Forms.ItemCheckEventArgs e)
		{
			// ItemCheck fires before the check state changes, so NewValue gives the state being
			// applied. The Contains tests keep AdjacentAxes free of duplicates, and an
			// Indeterminate state changes nothing.
			AxisBase item = (AxisBase)this.lbAdjacentWallRanges.Items[e.Index];
            if (e.NewValue == CheckState.Checked && !currentItem.AdjacentAxes.Contains(item))
			{
				currentItem.AdjacentAxes.Add(item);
			}
            else if (e.NewValue == CheckState.Unchecked && currentItem.AdjacentAxes.Contains(item))
			{
				currentItem.AdjacentAxes.Remove(item);
			}
		}		

	}
}
