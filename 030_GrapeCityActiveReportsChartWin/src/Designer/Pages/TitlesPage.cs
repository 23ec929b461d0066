/*
 * Edits one chart Title at a time inside the chart designer. The host passes in the chart control,
 * the collection editor and selection changes through the IDesignerItemHost members.
 * OnSelectionChange copies the selected title's values into the controls and enables the page, and
 * each control's event handler writes edits straight back to that title. The dock-area combo box
 * is rebuilt from the chart's areas whenever the control is assigned or the area collection
 * changes, and it always keeps "(none)" at index 0. New titles get a name that the collection
 * editor reports as unique, and that name is also used as their caption.
 */
using GrapeCity.ActiveReports.Chart.Win.Designer.Controls;
using System;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Chart.Win.Designer.Toolbars;
using GrapeCity.ActiveReports.Chart.Win.Globalization;
using GrapeCity.ActiveReports.Chart.Win.GridSelection;
using static GrapeCity.ActiveReports.Chart.Win.GridSelection.ChartCollectionHelper;
namespace GrapeCity.ActiveReports.Chart.Win.Designer.Pages
{
	internal class TitlesPage : System.Windows.Forms.UserControl, Internal2.IDesignerItemHost
	{
		/// <summary>
		/// This is the first entry of comboBoxDockTo; because it is a string and not a ChartArea,
		/// selecting it makes comboBoxDockTo_SelectedIndexChanged set DockArea to null.
		/// </summary>
		private const string CCHARTAREA_NONE = "(none)";

		#region Components
		private ToolBarFont tbarFont;
		private System.Windows.Forms.CheckBox cbVisible;
		private FlatTextBox textBoxCaption;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label labelName;
		private FlatTextBox textBoxName;
		private FlatComboBox comboBoxDockAlign;
		private FlatComboBox comboBoxDockTo;
		private GrapeCity.ActiveReports.Chart.Win.Designer.Controls.YaPanel panelPosition;
		private GrapeCity.ActiveReports.Chart.Win.Designer.Controls.YaPanel panelCaption;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.Label label3;
		private ToolBarBorderStyle toolBarBorder;
		private ToolBarFillStyle toolBarBackdrop;
		#endregion
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		private SharpGraph graphControl;
		private CollectionEditor collMgr;
		/// <summary>
		/// This is the title being edited; it is null whenever no item, or a non-Title item, is
		/// selected, and the page is disabled at those times.
		/// </summary>
		private Title currentTitle;

		public TitlesPage()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			this.Font = DefaultFontFactory.DefaultWinFormsFont;
			LocalizeComponent();
			// The page stays disabled until OnSelectionChange receives a Title.
			this.Enabled = false;

			// fill dockarea collection
			comboBoxDockAlign.Items.Clear();
			// One entry is added per DockType value; OnSelectionChange later selects an entry by
			// passing a new LocalizableListItem, so the match depends on how that type compares
			// items.
			foreach( DockType dockType in Enum.GetValues( typeof( DockType ) ) )
			{
				comboBoxDockAlign.Items.Add( new LocalizableListItem( dockType, typeof( DockType ) ) );
			}
		}


		/// <summary>
		/// This runs after InitializeComponent, so these localized texts override the ones set by
		/// ApplyResources.
		/// </summary>
		private void LocalizeComponent()
		{
			labelName.Text = ResourceStrings.blv;
			label2.Text    = ResourceStrings.blt;
			label1.Text    = ResourceStrings.bls;
			cbVisible.Text = ResourceStrings.blq;
			panelPosition.Text = ResourceStrings.blx;
			panelCaption.Text = ResourceStrings.blw;
			label10.Text = ResourceStrings.blr;
			label3.Text = ResourceStrings.blu;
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
			this.panelPosition.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(45)))), ((int)(((byte)(150)))));
			this.panelPosition.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panelPosition.BorderWidth = 1;
			this.panelPosition.Controls.Add(this.comboBoxDockAlign);
			this.panelPosition.Controls.Add(this.label2);
			this.panelPosition.Controls.Add(this.label1);
			this.panelPosition.Controls.Add(this.comboBoxDockTo);
			this.panelPosition.EndColor = System.Drawing.Color.FromArgb(((int)(((byte)(3)))), ((int)(((byte)(56)))), ((int)(((byte)(147)))));
			this.panelPosition.Expandable = false;
			this.panelPosition.GradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
			this.panelPosition.Name = "panelPosition";
			this.panelPosition.PanelState = GrapeCity.ActiveReports.Chart.Win.Designer.Controls.PanelState.Expanded;
			this.panelPosition.StartColor = System.Drawing.Color.FromArgb(((int)(((byte)(89)))), ((int)(((byte)(135)))), ((int)(((byte)(214)))));
			this.panelPosition.TabStop = false;
			this.panelPosition.TitleColor = System.Drawing.Color.White;
			// 
			// panelCaption
			// 
			resources.ApplyResources(this.panelCaption, "panelCaption");
			this.panelCaption.BackColor = System.Drawing.Color.Transparent;
			this.panelCaption.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(45)))), ((int)(((byte)(150)))));
			this.panelCaption.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panelCaption.BorderWidth = 1;
			this.panelCaption.Controls.Add(this.toolBarBorder);
			this.panelCaption.Controls.Add(this.label10);
			this.panelCaption.Controls.Add(this.label3);
			this.panelCaption.Controls.Add(this.toolBarBackdrop);
			this.panelCaption.Controls.Add(this.textBoxCaption);
			this.panelCaption.Controls.Add(this.tbarFont);
			this.panelCaption.EndColor = System.Drawing.Color.FromArgb(((int)(((byte)(3)))), ((int)(((byte)(56)))), ((int)(((byte)(147)))));
			this.panelCaption.Expandable = false;
			this.panelCaption.GradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
			this.panelCaption.Name = "panelCaption";
			this.panelCaption.PanelState = GrapeCity.ActiveReports.Chart.Win.Designer.Controls.PanelState.Expanded;
			this.panelCaption.StartColor = System.Drawing.Color.FromArgb(((int)(((byte)(89)))), ((int)(((byte)(135)))), ((int)(((byte)(214)))));
			this.panelCaption.TabStop = false;
			this.panelCaption.TitleColor = System.Drawing.Color.White;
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
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.panelPosition.ResumeLayout(false);
			this.panelPosition.PerformLayout();
			this.panelCaption.ResumeLayout(false);
			this.panelCaption.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		#region Page Interface Realization

		public ChartDesignerForm Form
		{
			// The form is accepted but not stored.
			set{}
		}

		public CollectionEditor CollMgr
		{
			set { collMgr = value; }
		}

		public SharpGraph Control
		{
			// Assigning the chart immediately rebuilds the dock-area list from its ChartAreas.
			set { graphControl = value; ReloadAreaList(); ; }
		}
		/// <summary>
		/// Reaction on standart events of list box
		/// </summary>
		/// <param name="type">Uniform event type</param>
		public void OnCollectionChange( CollectionType type )
		{
			switch( type )
			{
				// Only a change of the chart areas rebuilds the area list; every other change type is ignored.
				case CollectionType.ChartAreas:
					ReloadAreaList();
					break;
				default:
					break;
			}
		}

		public void OnSelectionChange( object selectedItem )
		{
			// Any non-Title selection clears currentTitle and disables the page, and the controls
			// keep showing the last title's values.
			this.currentTitle = selectedItem as Title;
			this.Enabled = ( currentTitle != null );

			if( currentTitle != null )
			{
				// Setting these controls raises their change handlers, which write the same values
				// back; currentTitle must already be assigned, because textBoxCaption_TextChanged
				// dereferences it without a null check.
				cbVisible.Checked = currentTitle.Visible;
				textBoxName.Text = currentTitle.Name;
				textBoxCaption.Text = currentTitle.Text;
				tbarFont.InitFrom( currentTitle );
				toolBarBackdrop.AttachObject( currentTitle.Backdrop );
				toolBarBorder.AttachObject( currentTitle.Border );

				comboBoxDockAlign.SelectedItem =
					new LocalizableListItem( currentTitle.Docking, typeof( DockType ) );

				// A dock area that is missing from the list falls back to "(none)"; if this
				// changes the index, the handler then sets the title's DockArea to null.
				if( currentTitle.DockArea == null ||
					!comboBoxDockTo.Items.Contains( currentTitle.DockArea ) )
					comboBoxDockTo.SelectedIndex = 0;
				else
					comboBoxDockTo.SelectedItem = currentTitle.DockArea;
			}
		}

		public void OnItemAddEvent( out object newItem )
		{
			Title title = new Title();

			// The generated name is unique among the collection editor's items, and the caption
			// starts out equal to it.
			title.Name = GridSelection.ChartCollectionHelper.GenerateUniqCollectionItemName( "Title", collMgr );
			title.Text = title.Name;
			title.Visible = true;

			newItem = title;
		}

		/// <summary>
		/// Activates the title possibly pointed at by the contents of the parentCollection 
		/// (of a property value item). 
		/// </summary>
		public bool ActivateItem( System.Collections.ArrayList parentCollection )
		{
			// An empty path is treated as handled without changing the selection; otherwise only
			// the last element is inspected, and only an exact Title type (not a subclass) is
			// selected.
			int count = parentCollection.Count;
			if( count == 0 )
				return true;

			// if property value item doesn't contain a title, we'll not do any reaction
			if( parentCollection[count - 1].GetType() != typeof( Title ) )
				return false;

			// set selected item in collection manager
			if( collMgr != null )
			{
				collMgr.SelectedItem = parentCollection[count - 1];
			}

			return true;
		}
		#endregion

		#region Implementation
		/// <summary>
		/// Reloads a list of chart areas assigned for docking.
		/// </summary>
		public void ReloadAreaList()
		{
			// The title's area is captured before the list is cleared so that the selection can be
			// restored after the rebuild; without a chart, the list holds only "(none)" and no
			// selection is set.
			ChartArea defArea = currentTitle != null ? currentTitle.DockArea : null;

			// reloading area list
			comboBoxDockTo.Items.Clear();
			comboBoxDockTo.Items.Add( CCHARTAREA_NONE );

			if( graphControl != null )
			{
				foreach( object area in graphControl.ChartAreas )
					comboBoxDockTo.Items.Add( area );

				// The previous dock area is reselected if the chart still contains it; otherwise
				// "(none)" is selected, which through the handler can clear the title's DockArea.
				if( defArea != null && graphControl.ChartAreas.Contains( defArea ) )
					comboBoxDockTo.SelectedItem = defArea;
				else
					comboBoxDockTo.SelectedIndex = 0;
			}
		}


		/// <summary>
		/// Display the message box with errror description
		/// </summary>
		/// <param name="e">Excepion to show</param>
		private void ErrorHandling( Exception e )
		{
			// This walks up the parent chain to the nearest Form so its caption can title the
			// message box, and uses an empty caption if there is none.
			System.Windows.Forms.Control parentForm = this;
			while( !( parentForm is System.Windows.Forms.Form ) && parentForm != null )
				parentForm = parentForm.Parent;

			MessageBox.Show( this, e.Message,
				( parentForm != null && parentForm.Text != null ? parentForm.Text : string.Empty ), MessageBoxButtons.OK, MessageBoxIcon.Error );
		}
		#endregion

		private void textBoxName_Validating( object sender, System.ComponentModel.CancelEventArgs e )
		{
			try
			{
				// If setting the name throws, e.Cancel keeps focus in the box and the error is
				// shown, so an unaccepted name cannot be left behind.
				currentTitle.Name = ( sender as TextBox ).Text;

				if( collMgr != null )
				{
					collMgr.UpdateItemName( currentTitle );
				}
			}
			catch( Exception ex )
			{
				e.Cancel = true;
				ErrorHandling( ex );
			}
		}

		private void textBoxCaption_TextChanged( object sender, System.EventArgs e )
		{
			// This runs on every keystroke, and it also refreshes the name that the collection
			// editor shows for the title.
			currentTitle.Text = ( sender as TextBox ).Text;
			if( collMgr != null )
			{
				collMgr.UpdateItemName(currentTitle);
			}
		}

		private void comboBoxDockAlign_SelectedIndexChanged( object sender, System.EventArgs e )
		{
			// The cast relies on every item being a LocalizableListItem, which the constructor
			// guarantees.
			LocalizableListItem item = (LocalizableListItem) comboBoxDockAlign.SelectedItem;
			currentTitle.Docking = (DockType) item.Item;
		}

		private void comboBoxDockTo_SelectedIndexChanged( object sender, System.EventArgs e )
		{
			// The "(none)" string becomes null through the as cast; comparing first avoids
			// reassigning an unchanged area.
			ChartArea area = comboBoxDockTo.SelectedItem as ChartArea;

			if( currentTitle != null && currentTitle.DockArea != area )
				currentTitle.DockArea = area;
		}

		private void cbVisible_CheckedChanged( object sender, EventArgs e )
		{
			if( currentTitle != null )
			{
				currentTitle.Visible = ( sender as CheckBox ).Checked;
			}
		}
	}
}
