/*
 * Edits one chart title at a time. The host calls OnSelectionChange with the selected item; the
 * page is enabled only when that item is a Title, and the title's visibility, name, caption, font,
 * backdrop, border, docking side and dock area are then copied into the controls. From then on,
 * each control's event handler writes the user's edit straight back to that title. Name and
 * caption edits are also passed to the collection editor so its list stays in step. Setting
 * Control, or a List collection change, rebuilds the dock-area combo from the graph's chart areas.
 */
using GrapeCity.ActiveReports.Chart.Win.Dpi;
using GrapeCity.ActiveReports.Chart.Win.Designer.Controls;
using GrapeCity.ActiveReports.Chart.Win.Designer.Toolbars;
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Chart.Win.Designer.Pages
{
	internal class TitlesPage : System.Windows.Forms.UserControl, IDesignerHost2
	{
		/// <summary>
		/// First entry of the dock-to combo. It is not a ChartArea, so when it is selected the
		/// handler's `as` cast yields null and the title's DockArea is cleared.
		/// </summary>
		private const string CCHARTAREA_NONE = "(none)";

		private GrapeCity.ActiveReports.Chart.Win.Designer.Toolbars.ToolBarFont tbarFont;
		private System.Windows.Forms.CheckBox cbVisible;
		private GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatTextBox textBoxCaption;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label labelName;
		private GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatTextBox textBoxName;
		private GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatComboBox comboBoxDockAlign;
		private GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatComboBox comboBoxDockTo;
		private GrapeCity.ActiveReports.Chart.Win.Designer.Controls.YaPanel panelPosition;
		private GrapeCity.ActiveReports.Chart.Win.Designer.Controls.YaPanel panelCaption;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.Label label3;
		private GrapeCity.ActiveReports.Chart.Win.Designer.Toolbars.ToolBarBorderStyle toolBarBorder;
		private GrapeCity.ActiveReports.Chart.Win.Designer.Toolbars.ToolBarFillStyle toolBarBackdrop;
		private System.ComponentModel.Container components = null;

		private SharpGraph graphControl;
		private CollectionEditor collMgr;
		/// <summary>
		/// The title being edited. It is null when the selection is not a Title, and the page is
		/// disabled then.
		/// </summary>
		private Title currentTitle;

		public TitlesPage()
		{
			this.InitializeComponent();
			this.Font = DefaultFontFactory.DefaultWinFormsFont;

			this.LocalizeComponent();

			// The page stays disabled until a Title is selected, so user input can't reach
			// handlers that dereference currentTitle.
			this.Enabled = false;
			this.comboBoxDockAlign.Items.Clear();
			// Adds one TypedItem per DockType value. OnSelectionChange selects by building a new
			// TypedItem, so the match relies on the combo comparing items with Equals.
			Array enumArr = Enum.GetValues(typeof(DockType));
			for( int i = 0;  i < enumArr.Length; i ++ )
				this.comboBoxDockAlign.Items.Add(new UiHelpers.TypedItem(
					enumArr.GetValue(i),
					typeof(DockType)));
		}

		private void LocalizeComponent()
		{
			//General
			this.labelName.Text = GrapeCity.ActiveReports.Chart.Win.Globalization.strings.bnby;
			this.label2.Text = GrapeCity.ActiveReports.Chart.Win.Globalization.strings.bnbw;
			this.label1.Text = GrapeCity.ActiveReports.Chart.Win.Globalization.strings.bnbv;
			this.cbVisible.Text = GrapeCity.ActiveReports.Chart.Win.Globalization.strings.bnbt;

			//Position
			this.panelPosition.Text = GrapeCity.ActiveReports.Chart.Win.Globalization.strings.bnca;

			//Caption
			this.panelCaption.Text = GrapeCity.ActiveReports.Chart.Win.Globalization.strings.bnbz;
			this.label10.Text = GrapeCity.ActiveReports.Chart.Win.Globalization.strings.bnbu;
			this.label3.Text = GrapeCity.ActiveReports.Chart.Win.Globalization.strings.bnbx;
		}
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TitlesPage));
			this.textBoxName = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatTextBox();
			this.labelName = new System.Windows.Forms.Label();
			this.textBoxCaption = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatTextBox();
			this.tbarFont = new GrapeCity.ActiveReports.Chart.Win.Designer.Toolbars.ToolBarFont();
			this.comboBoxDockTo = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatComboBox();
			this.comboBoxDockAlign = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatComboBox();
			this.label2 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.cbVisible = new System.Windows.Forms.CheckBox();
			this.panelPosition = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.YaPanel();
			this.panelCaption = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.YaPanel();
			this.toolBarBorder = new GrapeCity.ActiveReports.Chart.Win.Designer.Toolbars.ToolBarBorderStyle();
			this.label10 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.toolBarBackdrop = new GrapeCity.ActiveReports.Chart.Win.Designer.Toolbars.ToolBarFillStyle();
			this.panelPosition.SuspendLayout();
			this.panelCaption.SuspendLayout();
			this.SuspendLayout();
			// 
			// textBoxName
			// 
			resources.ApplyResources(this.textBoxName, "textBoxName");
			this.textBoxName.Name = "textBoxName";
			this.textBoxName.Validating += new System.ComponentModel.CancelEventHandler(this.textBoxName_Validating);
			// 
			// labelName
			// 
			resources.ApplyResources(this.labelName, "labelName");
			this.labelName.Name = "labelName";
			// 
			// textBoxCaption
			// 
			resources.ApplyResources(this.textBoxCaption, "textBoxCaption");
			this.textBoxCaption.Name = "textBoxCaption";
			this.textBoxCaption.TextChanged += new System.EventHandler(this.textBoxCaption_TextChanged);
			// 
			// tbarFont
			// 
			resources.ApplyResources(this.tbarFont, "tbarFont");
			this.tbarFont.IsStyleAvailable = false;
			this.tbarFont.Name = "tbarFont";
			// 
			// comboBoxDockTo
			// 
			this.comboBoxDockTo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this.comboBoxDockTo, "comboBoxDockTo");
			this.comboBoxDockTo.Name = "comboBoxDockTo";
			this.comboBoxDockTo.SelectedIndexChanged += new System.EventHandler(this.comboBoxDockTo_SelectedIndexChanged);
			// 
			// comboBoxDockAlign
			// 
			this.comboBoxDockAlign.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this.comboBoxDockAlign, "comboBoxDockAlign");
			this.comboBoxDockAlign.Name = "comboBoxDockAlign";
			this.comboBoxDockAlign.SelectedIndexChanged += new System.EventHandler(this.comboBoxDockAlign_SelectedIndexChanged);
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// cbVisible
			// 
			resources.ApplyResources(this.cbVisible, "cbVisible");
			this.cbVisible.Name = "cbVisible";
			this.cbVisible.CheckedChanged += new System.EventHandler(this.cbVisible_CheckedChanged);
			// 
			// panelPosition
			// 
			resources.ApplyResources(this.panelPosition, "panelPosition");
			this.panelPosition.BackColor = System.Drawing.Color.Transparent;
			this.panelPosition.BorderColor = System.Drawing.Color.FromArgb(((int) (((byte) (0)))), ((int) (((byte) (45)))), ((int) (((byte) (150)))));
			this.panelPosition.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panelPosition.BorderWidth = 1;
			this.panelPosition.Controls.Add(this.comboBoxDockAlign);
			this.panelPosition.Controls.Add(this.label2);
			this.panelPosition.Controls.Add(this.label1);
			this.panelPosition.Controls.Add(this.comboBoxDockTo);
			this.panelPosition.EndColor = System.Drawing.Color.FromArgb(((int) (((byte) (3)))), ((int) (((byte) (56)))), ((int) (((byte) (147)))));
			this.panelPosition.Expandable = false;
			this.panelPosition.GradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
			this.panelPosition.Name = "panelPosition";
			this.panelPosition.PanelState = GrapeCity.ActiveReports.Chart.Win.Designer.Controls.PanelState.Expanded;
			this.panelPosition.StartColor = System.Drawing.Color.FromArgb(((int) (((byte) (89)))), ((int) (((byte) (135)))), ((int) (((byte) (214)))));
			this.panelPosition.TabStop = false;
			this.panelPosition.TitleColor = System.Drawing.Color.White;
			this.panelPosition.TitleFont = DefaultFontFactory.GetDefaultWinFormsFont(8F, System.Drawing.FontStyle.Regular);
			// 
			// panelCaption
			// 
			resources.ApplyResources(this.panelCaption, "panelCaption");
			this.panelCaption.BackColor = System.Drawing.Color.Transparent;
			this.panelCaption.BorderColor = System.Drawing.Color.FromArgb(((int) (((byte) (0)))), ((int) (((byte) (45)))), ((int) (((byte) (150)))));
			this.panelCaption.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panelCaption.BorderWidth = 1;
			this.panelCaption.Controls.Add(this.toolBarBorder);
			this.panelCaption.Controls.Add(this.label10);
			this.panelCaption.Controls.Add(this.label3);
			this.panelCaption.Controls.Add(this.toolBarBackdrop);
			this.panelCaption.Controls.Add(this.textBoxCaption);
			this.panelCaption.Controls.Add(this.tbarFont);
			this.panelCaption.EndColor = System.Drawing.Color.FromArgb(((int) (((byte) (3)))), ((int) (((byte) (56)))), ((int) (((byte) (147)))));
			this.panelCaption.Expandable = false;
			this.panelCaption.GradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
			this.panelCaption.Name = "panelCaption";
			this.panelCaption.PanelState = GrapeCity.ActiveReports.Chart.Win.Designer.Controls.PanelState.Expanded;
			this.panelCaption.StartColor = System.Drawing.Color.FromArgb(((int) (((byte) (89)))), ((int) (((byte) (135)))), ((int) (((byte) (214)))));
			this.panelCaption.TabStop = false;
			this.panelCaption.TitleColor = System.Drawing.Color.White;
			this.panelCaption.TitleFont = DefaultFontFactory.GetDefaultWinFormsFont(8F, System.Drawing.FontStyle.Regular);
			// 
			// toolBarBorder
			// 
			resources.ApplyResources(this.toolBarBorder, "toolBarBorder");
			this.toolBarBorder.IsStyleAvailable = false;
			this.toolBarBorder.Name = "toolBarBorder";
			// 
			// label10
			// 
			resources.ApplyResources(this.label10, "label10");
			this.label10.Name = "label10";
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// toolBarBackdrop
			// 
			resources.ApplyResources(this.toolBarBackdrop, "toolBarBackdrop");
			this.toolBarBackdrop.IsStyleAvailable = false;
			this.toolBarBackdrop.Name = "toolBarBackdrop";
			// 
			// TitlesPage
			// 
			this.Controls.Add(this.panelCaption);
			this.Controls.Add(this.panelPosition);
			this.Controls.Add(this.labelName);
			this.Controls.Add(this.cbVisible);
			this.Controls.Add(this.textBoxName);
			this.Name = "TitlesPage";
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Font;
			this.panelPosition.ResumeLayout(false);
			this.panelPosition.PerformLayout();
			this.panelCaption.ResumeLayout(false);
			this.panelCaption.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		public ChartDesignerForm Form
		{
			set{}
		}
		public CollectionEditor CollMgr
		{
			set{collMgr = value;}
		}
		public SharpGraph Control
		{
			// Assigning the graph rebuilds the dock-area list at once.
			set{graphControl = value; ReloadAreaList();}
		}

		public void OnCollectionChange(CollectionType type)
		{
			if( type == CollectionType.List )
				ReloadAreaList();
		}
		public void OnSelectionChange(object selectedItem)
		{
			// Any non-Title selection, including null, gives null here and disables the page.
			this.currentTitle = selectedItem as Title;
			this.Enabled = this.currentTitle != null;
			if( this.currentTitle != null )
			{
				this.cbVisible.Checked = currentTitle.Visible;
				this.textBoxName.Text = currentTitle.Name;
				this.textBoxCaption.Text = currentTitle.Text;
				this.tbarFont.InitFrom(currentTitle);
				this.toolBarBackdrop.AttachObject(currentTitle.Backdrop);
				this.toolBarBorder.AttachObject(currentTitle.Border);

				// Assigning the controls fires their change handlers, which write the same values
				// back to the title and, for the caption, refresh the editor's item name.
				this.comboBoxDockAlign.SelectedItem =
					new UiHelpers.TypedItem(
					currentTitle.Docking, typeof(DockType));
				// The title's area is selected only if it is in the combo. Otherwise index 0,
				// "(none)", is chosen, and if that changes the selection the dock-to handler sets
				// DockArea to null.
				if( currentTitle.DockArea != null && 
					this.comboBoxDockTo.Items.Contains(currentTitle.DockArea) )
					this.comboBoxDockTo.SelectedItem = 
						currentTitle.DockArea;
				else
					this.comboBoxDockTo.SelectedIndex = 0;
			}
		}
		public void OnItemAddEvent(out object newItem)
		{
			// The name comes from a localized base made unique through collMgr, and the caption
			// starts equal to the name.
			newItem = new Title();	
			Title t = newItem as Title;
			t.Name = UiHelpers.MakeUniqueNameFromEditor(GrapeCity.ActiveReports.Chart.Win.Globalization.strings.bnbs, collMgr);
			t.Text = t.Name;
			t.Visible = true;
			
		}

		/// <summary>
		/// Returns true for an empty collection. Returns false when the last item's exact type is
		/// not Title, so a subclass fails too. Otherwise it selects that last item in the
		/// collection editor, for example a title just added at the end.
		/// </summary>
		public bool ActivateItem(ArrayList parentCollection)
		{			
			int count = parentCollection.Count;
			if( count == 0 )
				return true;
			if( parentCollection[count-1].GetType() != typeof(Title) )
				return false;
			if( this.collMgr != null )
			{
				this.collMgr.SelectedItem = parentCollection[count-1];
			}
			return true;
		}
		public void ReloadAreaList()
		{
			// The title's area is captured before the items are rebuilt so it can be reselected
			// afterwards.
			ChartArea area = null;
			if( this.currentTitle != null )
				area = this.currentTitle.DockArea;

			this.comboBoxDockTo.Items.Clear();
			this.comboBoxDockTo.Items.Add(CCHARTAREA_NONE);
			// With no graph the list holds only "(none)", and no selection is set.
			if( graphControl != null )
			{
				foreach( object o in this.graphControl.ChartAreas )
					this.comboBoxDockTo.Items.Add(o);
				
				// Reselects the remembered area if the graph still has it. Otherwise it falls back
				// to "(none)" at index 0.
				if( area != null &&
					this.graphControl.ChartAreas.Contains(area) )
					this.comboBoxDockTo.SelectedItem = area;
				else
					this.comboBoxDockTo.SelectedIndex = 0;
			}
		}
		/// <summary>
		/// If the name setter or UpdateItemName throws, the edit is cancelled so focus stays in the
		/// box, and the error is shown.
		/// </summary>
		private void textBoxName_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{
			try
			{
				currentTitle.Name = (sender as TextBox).Text;
				if( collMgr != null )
					collMgr.UpdateItemName(this.currentTitle);
			}
			catch (Exception ex)
			{
				e.Cancel = true;
				System.Windows.Forms.Control control = this;
				// Walks up the parents to the containing Form and uses its text as the message box
				// caption, or an empty caption if there is none.
				while (control as System.Windows.Forms.Form == null && control != null)
				{
					control = control.Parent;
				}
				MessageBox.Show(this, ex.Message, (control != null) ? control.Text : string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Hand);
				return;
			}
		}

		private void textBoxCaption_TextChanged(object sender, System.EventArgs e)
		{
			currentTitle.Text = (sender as TextBox).Text;
			if( collMgr != null )
				collMgr.UpdateItemName(this.currentTitle);
		}

		private void comboBoxDockAlign_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// The combo holds only TypedItem entries, so this cast matches whatever is selected.
			UiHelpers.TypedItem item = (UiHelpers.TypedItem)this.comboBoxDockAlign.SelectedItem;
			currentTitle.Docking = (DockType)item.Value;
		}

		private void comboBoxDockTo_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			ChartArea area = this.comboBoxDockTo.SelectedItem as ChartArea;
			// Compares references and assigns only on a real change. Selecting "(none)" gives area
			// null, which clears a set DockArea.
			if( currentTitle != null && (object)this.currentTitle.DockArea != (object)area )
				this.currentTitle.DockArea = area;
		}

		private void cbVisible_CheckedChanged(object sender, System.EventArgs e)
		{
			// Guards against a check change arriving while no title is selected.
			if( this.currentTitle != null )
				this.currentTitle.Visible = (sender as CheckBox).Checked;
		}
	}
}
