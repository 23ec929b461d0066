using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Chart.Win.Designer.Controls;
using GrapeCity.ActiveReports.Chart.Win.Internal2;
using GrapeCity.ActiveReports.Chart.Win.Globalization;

namespace GrapeCity.ActiveReports.Chart.Win.Designer.Toolbars
{
	/// <summary>
	/// ToolBarLabelInfo is a UserControl that allows the user to customize the labels in a ChartControl:
	/// LabelInfo.Alignment and LabelInfo.Format.
	/// 
	/// Although many other designer windows are named "ToolBarSomething," this 
	/// base class is not a toolbar or tool strip, it is just a UserControl that you can embed anywhere
	/// you like.
	/// </summary>
	internal class ToolBarLabelInfo : UserControl, IDisplayedObjectHost
	{

		/// <summary>
		/// Builds the alignment list itself, replacing any items set up in the designer.
		/// </summary>
		public ToolBarLabelInfo()
		{
			InitializeComponent();
			Font = DefaultFontFactory.DefaultWinFormsFont;
			LocalizeComponent();

			comboBoxAlignment.Items.Clear();
			// Items go in 3×3 grid order, top row first and left to right.
			foreach (Alignment alignment in
				new Alignment[]{
					Alignment.TopLeft, Alignment.Top, Alignment.TopRight,
					Alignment.Left, Alignment.Center, Alignment.Right,
					Alignment.BottomLeft, Alignment.Bottom, Alignment.BottomRight})
				comboBoxAlignment.Items.Add(new GridSelection.ChartCollectionHelper.LocalizableListItem(alignment, typeof(Alignment)));
			// set drop-down lists of formats for the following properties
			fcbLabelFormat.Items.Clear();
			// The format list is replaced with the standard label formats. Any other text can
			// still be typed and is checked on validation.
			fcbLabelFormat.Items.AddRange(GridSelection.ChartCollectionHelper.GetStdLabelFormats());
		}

		private void LocalizeComponent()
		{
			this.label1.Text = strings.ToolBarLabelInfoLabel1Text;
			this.label2.Text = strings.ToolBarLabelInfoLabel2Text;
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ToolBarLabelInfo));
			this.panel1 = new System.Windows.Forms.Panel();
			this.fcbLabelFormat = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatComboBox();
			this.label1 = new System.Windows.Forms.Label();
			this.comboBoxAlignment = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatComboBox();
			this.label2 = new System.Windows.Forms.Label();
			this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
			this.panel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
			this.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.fcbLabelFormat);
			this.panel1.Controls.Add(this.label1);
			this.panel1.Controls.Add(this.comboBoxAlignment);
			this.panel1.Controls.Add(this.label2);
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.Name = "panel1";
			// 
			// fcbLabelFormat
			// 
			resources.ApplyResources(this.fcbLabelFormat, "fcbLabelFormat");
			this.fcbLabelFormat.Name = "fcbLabelFormat";
			this.fcbLabelFormat.Validating += new System.ComponentModel.CancelEventHandler(this.fcbLabelFormat_Validating);
			this.fcbLabelFormat.SelectedIndexChanged += new System.EventHandler(this.fcbLabelFormat_SelectedIndexChanged);
			this.fcbLabelFormat.Validated += new System.EventHandler(this.fcbLabelFormat_Validated);
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// comboBoxAlignment
			// 
			this.comboBoxAlignment.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this.comboBoxAlignment, "comboBoxAlignment");
			this.comboBoxAlignment.Name = "comboBoxAlignment";
			this.comboBoxAlignment.SelectedIndexChanged += new System.EventHandler(this.comboBoxAlignment_SelectedIndexChanged);
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// errorProvider1
			// 
			this.errorProvider1.ContainerControl = this;
			resources.ApplyResources(this.errorProvider1, "errorProvider1");
			// 
			// ToolBarLabelInfo
			// 
			this.Controls.Add(this.panel1);
			this.Name = "ToolBarLabelInfo";
			resources.ApplyResources(this, "$this");
			this.panel1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.ResumeLayout(false);
		}
		#endregion

		#region LabelInfo connection:  AttachObject and DisplayedObject
		/// <summary>
		/// Attach a LabelInfo object to this ToolBarLabelInfo
		/// </summary>
		/// <param name="label">The object to attach</param>
		/// <remarks>
		/// See the DisplayedObject property.
		/// </remarks>
		public void AttachObject(LabelInfo label)
		{
			currentObject = label;
			// With no LabelInfo the whole panel is disabled. The fields keep their last values.
			Enabled = currentObject != null;
			if (currentObject != null)
			{
				redisplayObject();
			}
		}
		/// <summary>
		/// Get or set the object to display.
		/// This object can be null otherwise it must be an LabelInfo object 
		/// or the call will be ignored.
		/// </summary>
		/// <remarks>
		/// This tool bar edits user-level properties of the LabelInfo class: Format and Alignment, as
		/// listed in the combo boxes.
		/// 
		/// CAUTION: this tool bar does not automatically update its display when 
		/// the underlying LabelInfo properties are changed externally.  For example, you
		/// might change the alignment property using an external control and you will not
		/// see this change reflected in the ToolBarLabelInfo control.  Another example:
		/// if you use the ToolBarLabelInfo control to change the alignment, this takes
		/// effect immediately in any chart control that is manipulating the LabelInfo.
		/// HOWEVER the new alignment will not show up in the ToolBarLabelInfo control's
		///	display until you call "AttachObject()" again.
		/// </remarks>
		/// 
		[System.ComponentModel.Browsable(false)]
		[System.ComponentModel.DesignerSerializationVisibility(
			System.ComponentModel.DesignerSerializationVisibility.Hidden)]
		public object DisplayedObject
		{
			get
			{
				return currentObject;
			}
			set
			{
				// A value that is not a LabelInfo becomes null and disables the panel.
				AttachObject(value as LabelInfo);
			}
		}

		/// <summary>
		/// update tool bar display from LabelInfo properties
		/// </summary>
		private void redisplayObject()
		{
			// While set, the format handlers do not write the displayed text back to the label.
			isSelectionChanging = true;

			// A new list item is selected only if LocalizableListItem compares equal to an
			// existing item. Setting it also runs the alignment handler, which writes the same
			// alignment back.
			comboBoxAlignment.SelectedItem = new GridSelection.ChartCollectionHelper.LocalizableListItem(currentObject.Alignment, typeof(Alignment));
			fcbLabelFormat.Text = currentObject.Format;
			isSelectionChanging = false;
		}
		#endregion
		#region handle ToolStrip contols changed events

		private void comboBoxAlignment_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (currentObject != null)
			{
				GridSelection.ChartCollectionHelper.LocalizableListItem selected = (GridSelection.ChartCollectionHelper.LocalizableListItem)comboBoxAlignment.SelectedItem;
				currentObject.Alignment = (Alignment)selected.Item;
			}
		}

		private void fcbLabelFormat_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (isSelectionChanging)
				return;
			try
			{
				// An invalid format from the list is shown next to the field instead of being
				// thrown.
				currentObject.Format = fcbLabelFormat.SelectedItem.ToString();
			}
			catch (Exception ex)
			{
				errorProvider1.SetError(sender as Control, ex.Message);
			}
		}
		private void fcbLabelFormat_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if (isSelectionChanging)
				return;
			try
			{
				// Typed text is applied when the field loses focus. A rejected format sets Cancel,
				// which keeps focus in the field until it is corrected.
				currentObject.Format = fcbLabelFormat.Text;
			}
			catch (Exception ex)
			{
				errorProvider1.SetError(sender as Control, ex.Message);
				e.Cancel = true;
			}
		}
		private void fcbLabelFormat_Validated(object sender, EventArgs e)
		{
			// Validated fires only when Validating did not cancel, so this clears the error once a
			// format is accepted.
			errorProvider1.SetError(sender as Control, string.Empty);
		}
		#endregion

		#region Fields

		private bool isSelectionChanging = false;
		private LabelInfo currentObject;

		#endregion

		#region Designer Fields
		System.Windows.Forms.Panel panel1;
		GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatComboBox comboBoxAlignment;
		System.Windows.Forms.Label label1;
		System.Windows.Forms.Label label2;
		System.Windows.Forms.ErrorProvider errorProvider1;
		GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatComboBox fcbLabelFormat;

		System.ComponentModel.IContainer components;
		#endregion
	}
}
