/*
 * Edits the preview chart's titles. The collection editor lists them, and selecting one loads its
 * text, font, backdrop, border, docking, visibility and name into the page's controls, whose
 * change handlers write the new values back to that title. The selected title is kept in
 * _currentTitle, and each write-back handler for text, docking, visibility and name returns early
 * while it is null. Nothing is listed until the WizardForm setter binds the editor to the
 * preview's Titles.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using GrapeCity.ActiveReports.Chart.Win.Designer;
using GrapeCity.ActiveReports.Chart.Win.Designer.Controls;
using GrapeCity.ActiveReports.Chart.Win.Designer.Toolbars;
using GrapeCity.ActiveReports.Chart.Win.Globalization;
using GrapeCity.ActiveReports.Chart.Win.Dpi;
using GrapeCity.ActiveReports.Chart.Win.Wizard;

namespace GrapeCity.ActiveReports.Chart.Win.Wizard
{
	/// <summary>
	/// Summary description for WizardTitlesPage.
	/// </summary>
	internal class WizardTitlesPage : System.Windows.Forms.UserControl, Internal2.IWizardDatasourceListener
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private ToolBarFillStyle toolBarHeaderBackdrop;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label10;
		private CollectionEditor collectionEditor;
		private YaPanel yaPanelTitles;
		private System.Windows.Forms.Label labelGapH;
		private FlatComboBox comboBoxDockAlign;
		private YaPanel panelPosition;
		private System.Windows.Forms.CheckBox cbVisible;
		private YaPanel yaPanel1;
		private System.Windows.Forms.Label labelName;
		private FlatTextBox textBoxName;
		private System.Windows.Forms.Label labelDock;
		private ToolBarBorderStyle toolBarHeaderBorder;
		private FlatTextBox textBoxTitle;
		private ToolBarFont toolBarFontTitle;
		private WizardForm _wizardForm;
		/// <summary>
		/// The title being edited, or null when the editor's selection is not a Title.
		/// </summary>
		private Title _currentTitle;
		private YaPanel panelTitle;

		/// <summary>
		/// Wizard page that edits the preview chart's Titles collection; the property panels stay
		/// disabled until a title is selected.
		/// </summary>
		public WizardTitlesPage()
		{
			InitializeComponent();
			Font = DefaultFontFactory.DefaultWinFormsFont;
			collectionEditor.Font = Font;
			panelPosition.Font = Font;
			panelTitle.Font = Font;
			
			// Runs after InitializeComponent, so the localized strings replace any texts that
			// ApplyResources set.
			LocalizeComponent();

			// Panels start disabled because no title is selected yet; SelectionChange enables
			// them.
			panelPosition.Enabled = panelTitle.Enabled = false;
			// Clearing first drops any items applied from resources, so each DockType value
			// appears exactly once.
			this.comboBoxDockAlign.Items.Clear();
			// One combo item per DockType value, so the combo always covers every docking option.
			DockType [] dockTypes = ((DockType [] )Enum.GetValues(typeof(DockType)));
			foreach( DockType dockType in dockTypes )
				this.comboBoxDockAlign.Items.Add( new GridSelection.ChartCollectionHelper.LocalizableListItem(dockType, typeof(DockType)) );
		}

		private void LocalizeComponent()
		{
			this.labelName.Text = strings.TitlesPage_LabelName;
			// The watermark text stays only until SelectionChange replaces it with the selected
			// title's name or an empty string.
			this.textBoxName.Text = strings.TitlesPage_Name_Watermark;
			this.cbVisible.Text = strings.TitlesPage_Visible;
			this.labelDock.Text = strings.TitlesPage_LabelDock;
			this.yaPanelTitles.Text = strings.TitlesPage_Collection;
			this.label10.Text = strings.TitlesPage_Text;
			this.label2.Text = strings.TitlesPage_Appearance;
			this.panelTitle.Text = strings.TitlesPage_TitleProperties;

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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WizardTitlesPage));
			this.labelGapH = new System.Windows.Forms.Label();
			this.yaPanelTitles = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.YaPanel();
			this.yaPanel1 = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.YaPanel();
			this.collectionEditor = new GrapeCity.ActiveReports.Chart.Win.Designer.CollectionEditor();
			this.panelPosition = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.YaPanel();
			this.labelName = new System.Windows.Forms.Label();
			this.textBoxName = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatTextBox();
			this.cbVisible = new System.Windows.Forms.CheckBox();
			this.labelDock = new System.Windows.Forms.Label();
			this.comboBoxDockAlign = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatComboBox();
			this.panelTitle = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.YaPanel();
			this.toolBarHeaderBorder = new GrapeCity.ActiveReports.Chart.Win.Designer.Toolbars.ToolBarBorderStyle();
			this.label10 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.toolBarHeaderBackdrop = new GrapeCity.ActiveReports.Chart.Win.Designer.Toolbars.ToolBarFillStyle();
			this.toolBarFontTitle = new GrapeCity.ActiveReports.Chart.Win.Designer.Toolbars.ToolBarFont();
			this.textBoxTitle = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.FlatTextBox();
			this.yaPanelTitles.SuspendLayout();
			this.yaPanel1.SuspendLayout();
			this.panelPosition.SuspendLayout();
			this.panelTitle.SuspendLayout();
			this.SuspendLayout();
			// 
			// labelGapH
			// 
			this.labelGapH.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.labelGapH, "labelGapH");
			this.labelGapH.Name = "labelGapH";
			// 
			// yaPanelTitles
			// 
			this.yaPanelTitles.BackColor = System.Drawing.Color.AliceBlue;
			this.yaPanelTitles.BorderColor = System.Drawing.Color.FromArgb(((System.Byte)(89)), ((System.Byte)(135)), ((System.Byte)(214)));
			this.yaPanelTitles.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.yaPanelTitles.BorderWidth = 1;
			this.yaPanelTitles.Controls.Add(this.yaPanel1);
			this.yaPanelTitles.Controls.Add(this.panelPosition);
			resources.ApplyResources(this.yaPanelTitles, "yaPanelTitles");
			this.yaPanelTitles.EndColor = System.Drawing.Color.FromArgb(((System.Byte)(3)), ((System.Byte)(56)), ((System.Byte)(147)));
			this.yaPanelTitles.Expandable = false;
			this.yaPanelTitles.GradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
			this.yaPanelTitles.Name = "yaPanelTitles";
			this.yaPanelTitles.PanelState = GrapeCity.ActiveReports.Chart.Win.Designer.Controls.PanelState.Expanded;
			this.yaPanelTitles.StartColor = System.Drawing.Color.FromArgb(((System.Byte)(89)), ((System.Byte)(135)), ((System.Byte)(214)));
			this.yaPanelTitles.TabStop = false;
			this.yaPanelTitles.TitleColor = System.Drawing.Color.White;
			this.yaPanelTitles.TitleFont = DefaultFontFactory.GetDefaultWinFormsFont(8f, FontStyle.Regular);
			// 
			// yaPanel1
			// 
			resources.ApplyResources(this.yaPanel1, "yaPanel1");
			this.yaPanel1.BackColor = System.Drawing.Color.AliceBlue;
			this.yaPanel1.BorderColor = System.Drawing.Color.FromArgb(((System.Byte)(89)), ((System.Byte)(135)), ((System.Byte)(214)));
			this.yaPanel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.yaPanel1.BorderWidth = 1;
			this.yaPanel1.Controls.Add(this.collectionEditor);
			this.yaPanel1.EndColor = System.Drawing.Color.FromArgb(((System.Byte)(3)), ((System.Byte)(56)), ((System.Byte)(147)));
			this.yaPanel1.Expandable = false;
			this.yaPanel1.GradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
			this.yaPanel1.Name = "yaPanel1";
			this.yaPanel1.PanelState = GrapeCity.ActiveReports.Chart.Win.Designer.Controls.PanelState.Expanded;
			this.yaPanel1.StartColor = System.Drawing.Color.FromArgb(((System.Byte)(89)), ((System.Byte)(135)), ((System.Byte)(214)));
			this.yaPanel1.TabStop = false;
			this.yaPanel1.TitleColor = System.Drawing.Color.White;
			this.yaPanel1.TitleFont = DefaultFontFactory.GetDefaultWinFormsFont(8f, FontStyle.Regular);
			// 
			// collectionEditor
			// 
			this.collectionEditor.BackColor = System.Drawing.SystemColors.Control;
			resources.ApplyResources(this.collectionEditor, "collectionEditor");
			this.collectionEditor.ItemList = null;
			this.collectionEditor.Name = "collectionEditor";
			this.collectionEditor.SelectedItem = null;
			this.collectionEditor.SelectionChange += new CollectionEditor.SelectionChangeEvent(this.collectionEditor_SelectionChange);
			this.collectionEditor.ItemAdd += new CollectionEditor.ItemAddEvent(this.collectionEditor_ItemAdd);
			// 
			// panelPosition
			// 
			resources.ApplyResources(this.panelPosition, "panelPosition");
			this.panelPosition.BackColor = System.Drawing.Color.AliceBlue;
			this.panelPosition.BorderColor = System.Drawing.Color.FromArgb(((System.Byte)(89)), ((System.Byte)(135)), ((System.Byte)(214)));
			this.panelPosition.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panelPosition.BorderWidth = 1;
			this.panelPosition.Controls.Add(this.labelName);
			this.panelPosition.Controls.Add(this.textBoxName);
			this.panelPosition.Controls.Add(this.cbVisible);
			this.panelPosition.Controls.Add(this.labelDock);
			this.panelPosition.Controls.Add(this.comboBoxDockAlign);
			this.panelPosition.EndColor = System.Drawing.Color.FromArgb(((System.Byte)(3)), ((System.Byte)(56)), ((System.Byte)(147)));
			this.panelPosition.Expandable = false;
			this.panelPosition.GradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
			this.panelPosition.Name = "panelPosition";
			this.panelPosition.PanelState = GrapeCity.ActiveReports.Chart.Win.Designer.Controls.PanelState.Expanded;
			this.panelPosition.StartColor = System.Drawing.Color.FromArgb(((System.Byte)(89)), ((System.Byte)(135)), ((System.Byte)(214)));
			this.panelPosition.TabStop = false;
			this.panelPosition.TitleColor = System.Drawing.Color.White;
			this.panelPosition.TitleFont = DefaultFontFactory.GetDefaultWinFormsFont(8f, FontStyle.Regular);
			// 
			// labelName
			// 
			resources.ApplyResources(this.labelName, "labelName");
			this.labelName.Name = "labelName";
			// 
			// textBoxName
			// 
			resources.ApplyResources(this.textBoxName, "textBoxName");
			this.textBoxName.Name = "textBoxName";
			this.textBoxName.Validating += new System.ComponentModel.CancelEventHandler(this.textBoxName_Validating);
			// 
			// cbVisible
			// 
			resources.ApplyResources(this.cbVisible, "cbVisible");
			this.cbVisible.Name = "cbVisible";
			this.cbVisible.CheckedChanged += new System.EventHandler(this.cbVisible_CheckedChanged);
			// 
			// labelDock
			// 
			resources.ApplyResources(this.labelDock, "labelDock");
			this.labelDock.Name = "labelDock";
			// 
			// comboBoxDockAlign
			// 
			this.comboBoxDockAlign.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this.comboBoxDockAlign, "comboBoxDockAlign");
			this.comboBoxDockAlign.Name = "comboBoxDockAlign";
			this.comboBoxDockAlign.SelectedIndexChanged += new System.EventHandler(this.comboBoxDockAlign_SelectedIndexChanged);
			// 
			// panelTitle
			// 
			this.panelTitle.BackColor = System.Drawing.Color.AliceBlue;
			this.panelTitle.BorderColor = System.Drawing.Color.FromArgb(((System.Byte)(89)), ((System.Byte)(135)), ((System.Byte)(214)));
			this.panelTitle.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panelTitle.BorderWidth = 1;
			this.panelTitle.Controls.Add(this.toolBarHeaderBorder);
			this.panelTitle.Controls.Add(this.label10);
			this.panelTitle.Controls.Add(this.label2);
			this.panelTitle.Controls.Add(this.toolBarHeaderBackdrop);
			this.panelTitle.Controls.Add(this.toolBarFontTitle);
			this.panelTitle.Controls.Add(this.textBoxTitle);
			resources.ApplyResources(this.panelTitle, "panelTitle");
			this.panelTitle.EndColor = System.Drawing.Color.FromArgb(((System.Byte)(3)), ((System.Byte)(56)), ((System.Byte)(147)));
			this.panelTitle.Expandable = false;
			this.panelTitle.GradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
			this.panelTitle.Name = "panelTitle";
			this.panelTitle.PanelState = PanelState.Expanded;
			this.panelTitle.StartColor = System.Drawing.Color.FromArgb(((System.Byte)(89)), ((System.Byte)(135)), ((System.Byte)(214)));
			this.panelTitle.TabStop = false;
			this.panelTitle.TitleColor = System.Drawing.Color.White;
			this.panelTitle.TitleFont = DefaultFontFactory.GetDefaultWinFormsFont(8f, FontStyle.Regular);
			// 
			// toolBarHeaderBorder
			// 
			resources.ApplyResources(this.toolBarHeaderBorder, "toolBarHeaderBorder");
			this.toolBarHeaderBorder.IsStyleAvailable = false;
			this.toolBarHeaderBorder.Name = "toolBarHeaderBorder";
			// 
			// label10
			// 
			resources.ApplyResources(this.label10, "label10");
			this.label10.Name = "label10";
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// toolBarHeaderBackdrop
			// 
			resources.ApplyResources(this.toolBarHeaderBackdrop, "toolBarHeaderBackdrop");
			this.toolBarHeaderBackdrop.IsStyleAvailable = false;
			this.toolBarHeaderBackdrop.Name = "toolBarHeaderBackdrop";
			// 
			// toolBarFontTitle
			// 
			resources.ApplyResources(this.toolBarFontTitle, "toolBarFontTitle");
			this.toolBarFontTitle.IsStyleAvailable = false;
			this.toolBarFontTitle.Name = "toolBarFontTitle";
			// 
			// textBoxTitle
			// 
			resources.ApplyResources(this.textBoxTitle, "textBoxTitle");
			this.textBoxTitle.Name = "textBoxTitle";
			this.textBoxTitle.TextChanged += new System.EventHandler(this.textBoxTitle_TextChanged);
			this.textBoxTitle.Validated += new System.EventHandler(this.textBoxTitle_Validated);
			// 
			// WizardTitlesPage
			// 
			this.BackColor = System.Drawing.Color.AliceBlue;
			this.Controls.Add(this.yaPanelTitles);
			this.Controls.Add(this.labelGapH);
			this.Controls.Add(this.panelTitle);
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.Name = "WizardTitlesPage";
			this.yaPanelTitles.ResumeLayout(false);
			this.yaPanel1.ResumeLayout(false);
			this.panelPosition.ResumeLayout(false);
			this.panelPosition.PerformLayout();
			this.panelTitle.ResumeLayout(false);
			this.panelTitle.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Binds the collection editor straight to the preview's Titles, so edits on this page
		/// change the live preview.
		/// </summary>
		public WizardForm WizardForm
		{
			set
			{
				_wizardForm = value;
				// The value must be non-null and have a PreviewControl, because both are
				// dereferenced here.
				this.collectionEditor.ItemList = _wizardForm.PreviewControl.Titles ;
			}
		}

		/// <summary>
		/// Required by the data source listener interface. This page does nothing when the data
		/// source changes.
		/// </summary>
		public void OnDatasourceChanged()
		{
		}

		private void collectionEditor_ItemAdd(out object newItem)
		{
			// The editor calls this when the user adds an item, and it takes whatever title is
			// returned through newItem.
			Title newTitle = new Title();
			// Automatically set a valid name
			newTitle.Name = GridSelection.ChartCollectionHelper.GenerateUniqCollectionItemName("Title", this.collectionEditor);
			// Automatically set a valid title
			newTitle.Text = newTitle.Name;
			// New titles start visible, so the preview shows them without a further step.
			newTitle.Visible = true;
			newItem = newTitle;
		}

		private void collectionEditor_SelectionChange(object selectedItem)
		{
			// _currentTitle is assigned before the controls are filled. The handlers fired by
			// filling them therefore write the same values back to this title, not to the previous
			// one.
			_currentTitle = selectedItem as Title;
			if (_currentTitle != null)
			{
				textBoxTitle.Text = _currentTitle.Text;
				toolBarFontTitle.InitFrom(_currentTitle);
				toolBarHeaderBackdrop.AttachObject(_currentTitle.Backdrop);
				toolBarHeaderBorder.AttachObject(_currentTitle.Border);
				// A new TypedItem is assigned, so selection relies on TypedItem comparing equal by
				// value rather than by reference.
				this.comboBoxDockAlign.SelectedItem = new GridSelection.ChartCollectionHelper.LocalizableListItem(_currentTitle.Docking, typeof(DockType));
				// Setting Checked raises CheckedChanged only when the value actually changes.
				cbVisible.Checked = _currentTitle.Visible;
				textBoxName.Text = _currentTitle.Name;
			}
			else
			{
				textBoxTitle.Text = string.Empty;
				// The cast picks which InitFrom overload receives the null.
				toolBarFontTitle.InitFrom((FontInfo)null);
				toolBarHeaderBackdrop.AttachObject(null);
				toolBarHeaderBorder.AttachObject(null);
				// Clearing the docking selection while _currentTitle is null makes
				// SelectedIndexChanged return before it casts the selected item.
				this.comboBoxDockAlign.SelectedItem = null;
				cbVisible.Checked = false;
				textBoxName.Text = string.Empty;
			}

			// Enabled is only written when it changes, which avoids redundant enable/disable
			// passes over both panels.
			if (panelTitle.Enabled != (_currentTitle != null))
				panelPosition.Enabled = panelTitle.Enabled = (_currentTitle != null);
		}

		private void textBoxTitle_TextChanged(object sender, System.EventArgs e)
		{
			// Also guards against TextChanged raised while the boxes are cleared with no title
			// selected.
			if (_currentTitle == null)
			{
				return;
			}

			// Each text change goes to the title immediately, while the list caption is refreshed
			// later on Validated.
			_currentTitle.Text = (sender as TextBox).Text;
		}

		private void textBoxTitle_Validated(object sender, System.EventArgs e)
		{
			// The list caption is refreshed on Validated rather than on every keystroke.
			this.collectionEditor.UpdateItemName(_currentTitle);
		}

		private void comboBoxDockAlign_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if ( _currentTitle == null )
			{
				return;
			}

			// Assumes SelectedItem is a TypedItem; it is only reached with a title selected, where
			// SelectionChange always sets one.
			GridSelection.ChartCollectionHelper.LocalizableListItem v = (GridSelection.ChartCollectionHelper.LocalizableListItem) this.comboBoxDockAlign.SelectedItem;
			// Item holds the DockType boxed as an object, and this cast unboxes it.
			_currentTitle.Docking = (DockType) v.Item;
		}

		private void cbVisible_CheckedChanged(object sender, System.EventArgs e)
		{
			if (_currentTitle == null)
			{
				return;
			}

			// The preview title's visibility follows the checkbox directly.
			_currentTitle.Visible = cbVisible.Checked;
		}

		private void textBoxName_Validating(object sender, CancelEventArgs e)
		{
			if (_currentTitle == null)
			{
				return;
			}

			// Setting Name may throw, for example on a rejected name; the exception is shown and
			// validation is cancelled so focus stays in the box.
			try
			{
				// Name is assigned before the caption is refreshed. If the assignment throws,
				// UpdateItemName is skipped and the list keeps the old caption.
				_currentTitle.Name = (sender as TextBox).Text;
				collectionEditor.UpdateItemName(_currentTitle);
			}
			catch (Exception ex)
			{
				e.Cancel = true;
				// Walks up to the hosting form so the message box caption matches its title; if
				// none is found the caption is empty.
				Control parent = this;
				while (!(parent is Form) && parent != null)
					parent = parent.Parent;
				// The null-conditional operator yields an empty caption when no Form is found
				// among the ancestors.
				MessageBox.Show(this, ex.Message, parent?.Text ?? string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}
	}

}
