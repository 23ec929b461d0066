/*
 * Hosts a two-page side panel for the report designer: one page holds a property grid with
 * categorized and alphabetical sort buttons, the other a reports library with add, clear and hide
 * buttons. The owner places it with SizeUpdate, which right-aligns it using PanelWidth, a value
 * the SizeChanged handler keeps equal to the control's width. EnablePropertyGrid and
 * EnableLibraryPanel switch pages, and GetActiveTab reads which page is showing. Setting
 * ReportDesigner passes the designer on to the library. Focus changes in the library show or hide
 * the hide button, and that subscription is removed on dispose.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Advanced.Win.Internal;
using GrapeCity.ActiveReports.Advanced.Win.Resources;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Viewer.Win.Controls;
using GrapeCity.ActiveReports.Viewer.Win.Theming;

namespace GrapeCity.ActiveReports.Advanced.Win.Controls
{
    using ActiveTab = GrapeCity.ActiveReports.Design.Advanced.Controls.ActiveTab;
	class FlatTabsControl : UserControl
	{
		private Designer reportDesigner;

		public FlatTabsControl()
		{
			// Must run first, because every child control used below is created here.
			InitializeComponent();

			tooltip.SetToolTip(categorizedSortButton, AdvancedResources.Categorized);
			tooltip.SetToolTip(alphabeticalSortButton, AdvancedResources.Alphabetical);

			tooltip.SetToolTip(addLibraryBtn, AdvancedResources.Add);
			tooltip.SetToolTip(clearLibraryBtn, AdvancedResources.Clear);
			tooltip.SetToolTip(hideLibraryBtn, AdvancedResources.Hide);

			// InitializeComponent leaves both sort buttons inactive and never sets PropertySort,
			// so this marks the categorized button active to match the grid's default categorized
			// sort.
			categorizedSortButton.Active = true;
			SizeChanged += (_, __) => PanelWidth = Size.Width;

			foreach (var element in reportsLibrary.GetElements())
			{
				if (element.ElementType == ElementType.Background)
				{
					// Tints the library's background (panel) elements with the same colour the rest
					// of the control uses.
					element.ApplyColor(Color.FromArgb(241, 241, 241));
				}
			}

			// Stays hidden until the library raises FocusedNodeChanged with true.
			hideLibraryBtn.Visible = false;
			reportsLibrary.FocusedNodeChanged += SetHideFromLibraryVisibility;
			ScaleToCurrentDpi();
		}

		private void UnboundEvents()
		{
			// Called from Dispose so the library no longer holds a handler pointing at this
			// control.
			reportsLibrary.FocusedNodeChanged -= SetHideFromLibraryVisibility;
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public int PanelWidth { get; set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public Designer ReportDesigner
		{
			get
			{
				return reportDesigner;
			}
			set
			{
				reportDesigner = value;

				reportsLibrary.ReportDesigner = reportDesigner;
			}
		}

		public PropertyGrid PropertyGrid => propertyGrid;

		private int heigthOffset = 101;
		/// <summary>
		/// Anchors the panel to the right edge of the window. For example, a 1200x800 window with
		/// PanelWidth 300 gives X = 900 and Height = 699; Y is left unchanged.
		/// </summary>
		public void SizeUpdate(int windowWidth, int windowHeight)
		{
			Height = windowHeight - heigthOffset;
			Location = new Point(windowWidth - PanelWidth, Location.Y);
		}

		/// <summary>
		/// Page 0 is the property grid and page 1 the library, so passing false shows the library
		/// instead.
		/// </summary>
		public void EnablePropertyGrid(bool enable)
		{
			_tabControl.SelectedIndex = enable ? 0 : 1;
		}

		public void EnableLibraryPanel(bool enable)
		{
			_tabControl.SelectedIndex = enable ? 1 : 0;
		}

		internal ActiveTab GetActiveTab()
		{
			if (_tabControl.SelectedIndex == 0) return ActiveTab.PropertyGrid;
			if (_tabControl.SelectedIndex == 1) return ActiveTab.LibraryEditor;
			// Covers any other index, such as -1 when no page is selected.
			return ActiveTab.None;
		}

		private void CategorizedSortPropertyGrid(object sender, EventArgs e)
		{
			// Clicking the button that is already active does nothing; otherwise the two sort
			// buttons swap states so only one is active at a time.
			if (!categorizedSortButton.Active)
			{
				categorizedSortButton.Active = true;
				alphabeticalSortButton.Active = false;

				propertyGrid.PropertySort = PropertySort.CategorizedAlphabetical;
			}
		}

		private void AlphabeticalSortPropertyGrid(object sender, EventArgs e)
		{
			if (!alphabeticalSortButton.Active)
			{
				alphabeticalSortButton.Active = true;
				categorizedSortButton.Active = false;

				propertyGrid.PropertySort = PropertySort.Alphabetical;
			}
		}

		private void SetHideFromLibraryVisibility(bool visible)
		{
			hideLibraryBtn.Visible = visible;
		}

		private void ScaleToCurrentDpi()
		{
			DpiScaling.ScaleImageToCurrentDpi(alphabeticalSortButton);
			DpiScaling.ScaleImageToCurrentDpi(categorizedSortButton);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			// The unsubscribe runs only on an explicit dispose, not during finalization.
			if(disposing)
			{
				UnboundEvents();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		void InitializeComponent()
		{
			var resources = new System.ComponentModel.ComponentResourceManager(typeof(FlatTabsControl));
			this.propertyGrid = new System.Windows.Forms.PropertyGrid();
			this.pgToolbarPanel = new System.Windows.Forms.Panel();
			this.alphabeticalSortButton = new HoverButton();
			this.categorizedSortButton = new HoverButton();
			this.libraryToolbarPanel = new System.Windows.Forms.Panel();
			this.hideLibraryBtn = new HoverButton();
			this.clearLibraryBtn = new HoverButton();
			this.addLibraryBtn = new HoverButton();
			this.tooltip = new System.Windows.Forms.ToolTip();
			this._tabControl= new	GrapeCity.ActiveReports.Advanced.Win.Internal.TabSwitchControl();
			this.tabPage1 = new System.Windows.Forms.TabPage();
			this.panel1 = new System.Windows.Forms.Panel();
			this.tabPage2 = new System.Windows.Forms.TabPage();
			this.reportsLibrary = new global::GrapeCity.ActiveReports.Design.ReportsLibrary.FlatReportsLibrary();
			this.panel3 = new System.Windows.Forms.Panel();
			this._splitter1 = new System.Windows.Forms.Panel();
			this.pgToolbarPanel.SuspendLayout();
			this.libraryToolbarPanel.SuspendLayout();
			this._tabControl.SuspendLayout();
			this.tabPage1.SuspendLayout();
			this.tabPage2.SuspendLayout();
			this.SuspendLayout();
			// 
			// propertyGrid
			// 
			this.propertyGrid.BackColor = System.Drawing.Color.FromArgb(241, 241, 241);
			this.propertyGrid.CategorySplitterColor = System.Drawing.Color.FromArgb(224, 224, 224);
			this.propertyGrid.CommandsActiveLinkColor = System.Drawing.Color.Red;
			this.propertyGrid.CommandsBackColor = System.Drawing.Color.FromArgb(241, 241, 241);
			this.propertyGrid.CommandsBorderColor = System.Drawing.Color.FromArgb(241, 241, 241);
			resources.ApplyResources(this.propertyGrid, "propertyGrid");
			this.propertyGrid.HelpBackColor = System.Drawing.Color.FromArgb(241, 241, 241);
			this.propertyGrid.HelpBorderColor = System.Drawing.Color.FromArgb(241, 241, 241);
			this.propertyGrid.LineColor = System.Drawing.Color.FromArgb(224, 224, 224);
			this.propertyGrid.Name = "propertyGrid";
			this.propertyGrid.ToolbarVisible = false;
			this.propertyGrid.ViewBackColor = System.Drawing.Color.FromArgb(241, 241, 241);
			this.propertyGrid.ViewBorderColor = System.Drawing.Color.FromArgb(241, 241, 241);
			// 
			// pgToolbarPanel
			// 
			this.pgToolbarPanel.BackColor = System.Drawing.Color.FromArgb(241, 241, 241);
			this.pgToolbarPanel.Controls.Add(this.alphabeticalSortButton);
			this.pgToolbarPanel.Controls.Add(this.categorizedSortButton);
			resources.ApplyResources(this.pgToolbarPanel, "pgToolbarPanel");
			this.pgToolbarPanel.Name = "pgToolbarPanel";
			// 
			// alphabeticalSortButton
			// 
			this.alphabeticalSortButton.Active = false;
			this.alphabeticalSortButton.ActiveColor = System.Drawing.Color.FromArgb(224, 224, 224);
			this.alphabeticalSortButton.ActiveFontColor = System.Drawing.Color.Empty;
			resources.ApplyResources(this.alphabeticalSortButton, "alphabeticalSortButton");
			this.alphabeticalSortButton.HoverColor = System.Drawing.Color.FromArgb(216, 216, 216);
			this.alphabeticalSortButton.HoverFontColor = System.Drawing.Color.Empty;
			this.alphabeticalSortButton.IsTextShown = false;
			this.alphabeticalSortButton.Name = "alphabeticalSortButton";
			this.alphabeticalSortButton.NonActiveColor = System.Drawing.Color.FromArgb(241, 241, 241);
			this.alphabeticalSortButton.NonActiveFontColor = System.Drawing.Color.Empty;
			this.alphabeticalSortButton.Click += new EventHandler(this.AlphabeticalSortPropertyGrid);
			// 
			// categorizedSortButton
			// 
			this.categorizedSortButton.Active = false;
			this.categorizedSortButton.ActiveColor = System.Drawing.Color.FromArgb(224, 224, 224);
			this.categorizedSortButton.ActiveFontColor = System.Drawing.Color.Empty;
			resources.ApplyResources(this.categorizedSortButton, "categorizedSortButton");
			this.categorizedSortButton.HoverColor = System.Drawing.Color.FromArgb(216, 216, 216);
			this.categorizedSortButton.HoverFontColor = System.Drawing.Color.Empty;
			this.categorizedSortButton.IsTextShown = false;
			this.categorizedSortButton.Name = "categorizedSortButton";
			this.categorizedSortButton.NonActiveColor = System.Drawing.Color.FromArgb(241, 241, 241);
			this.categorizedSortButton.NonActiveFontColor = System.Drawing.Color.Empty;
			this.categorizedSortButton.UseVisualStyleBackColor = false;
			this.categorizedSortButton.Click += new EventHandler(this.CategorizedSortPropertyGrid);
			// 
			// libraryToolbarPanel
			// 
			this.libraryToolbarPanel.BackColor = System.Drawing.Color.FromArgb(241, 241, 241);
			this.libraryToolbarPanel.Controls.Add(this.hideLibraryBtn);
			this.libraryToolbarPanel.Controls.Add(this.clearLibraryBtn);
			this.libraryToolbarPanel.Controls.Add(this.addLibraryBtn);
			resources.ApplyResources(this.libraryToolbarPanel, "libraryToolbarPanel");
			this.libraryToolbarPanel.Name = "libraryToolbarPanel";
			// 
			// hideLibraryBtn
			// 
			this.hideLibraryBtn.Active = false;
			this.hideLibraryBtn.ActiveColor = System.Drawing.Color.FromArgb(224, 224, 224);
			this.hideLibraryBtn.ActiveFontColor = System.Drawing.Color.Empty;
			resources.ApplyResources(this.hideLibraryBtn, "hideLibraryBtn");
			this.hideLibraryBtn.HoverColor = System.Drawing.Color.FromArgb(216, 216, 216);
			this.hideLibraryBtn.HoverFontColor = System.Drawing.Color.Empty;
			this.hideLibraryBtn.IsTextShown = false;
			this.hideLibraryBtn.Name = "hideLibraryBtn";
			this.hideLibraryBtn.NonActiveColor = System.Drawing.Color.FromArgb(241, 241, 241);
			this.hideLibraryBtn.NonActiveFontColor = System.Drawing.Color.Empty;
			// 
			// clearLibraryBtn
			// 
			this.clearLibraryBtn.Active = false;
			this.clearLibraryBtn.ActiveColor = System.Drawing.Color.FromArgb(224, 224, 224);
			this.clearLibraryBtn.ActiveFontColor = System.Drawing.Color.Empty;
			resources.ApplyResources(this.clearLibraryBtn, "clearLibraryBtn");
			this.clearLibraryBtn.HoverColor = System.Drawing.Color.FromArgb(216, 216, 216);
			this.clearLibraryBtn.HoverFontColor = System.Drawing.Color.Empty;
			this.clearLibraryBtn.IsTextShown = false;
			this.clearLibraryBtn.Name = "clearLibraryBtn";
			this.clearLibraryBtn.NonActiveColor = System.Drawing.Color.FromArgb(241, 241, 241);
			this.clearLibraryBtn.NonActiveFontColor = System.Drawing.Color.Empty;
			// 
			// addLibraryBtn
			// 
			this.addLibraryBtn.Active = false;
			this.addLibraryBtn.ActiveColor = System.Drawing.Color.FromArgb(224, 224, 224);
			this.addLibraryBtn.ActiveFontColor = System.Drawing.Color.Empty;
			resources.ApplyResources(this.addLibraryBtn, "addLibraryBtn");
			this.addLibraryBtn.HoverColor = System.Drawing.Color.FromArgb(216, 216, 216);
			this.addLibraryBtn.HoverFontColor = System.Drawing.Color.Empty;
			this.addLibraryBtn.IsTextShown = false;
			this.addLibraryBtn.Name = "addLibraryBtn";
			this.addLibraryBtn.NonActiveColor = System.Drawing.Color.FromArgb(241, 241, 241);
			this.addLibraryBtn.NonActiveFontColor = System.Drawing.Color.Empty;
			this.addLibraryBtn.UseVisualStyleBackColor = false;
			// 
			// _tabControl
			// 
			this._tabControl.Controls.Add(this.tabPage1);
			this._tabControl.Controls.Add(this.tabPage2);
			resources.ApplyResources(this._tabControl, "_tabControl");
			this._tabControl.Name = "_tabControl";
			this._tabControl.SelectedIndex = 0;
			this._tabControl.SizeMode = System.Windows.Forms.TabSizeMode.Fixed;
			// 
			// tabPage1
			// 
			this.tabPage1.Controls.Add(this.propertyGrid);
			this.tabPage1.Controls.Add(this.panel1);
			this.tabPage1.Controls.Add(this.pgToolbarPanel);
			resources.ApplyResources(this.tabPage1, "tabPage1");
			this.tabPage1.Name = "tabPage1";
			this.tabPage1.UseVisualStyleBackColor = true;
			// 
			// panel1
			// 
			this.panel1.BackColor = System.Drawing.Color.FromArgb(224, 224, 224);
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.Name = "panel1";
			// 
			// tabPage2
			// 
			this.tabPage2.Controls.Add(this.reportsLibrary);
			this.tabPage2.Controls.Add(this.panel3);
			this.tabPage2.Controls.Add(this._splitter1);
			this.tabPage2.Controls.Add(this.libraryToolbarPanel);
			resources.ApplyResources(this.tabPage2, "tabPage2");
			this.tabPage2.Name = "tabPage2";
			this.tabPage2.UseVisualStyleBackColor = true;
			// 
			// reportsLibrary
			// 
			resources.ApplyResources(this.reportsLibrary, "reportsLibrary");
			this.reportsLibrary.Name = "reportsLibrary";
			this.reportsLibrary.ReportDesigner = null;
			// 
			// panel3
			// 
			this.panel3.BackColor = System.Drawing.Color.FromArgb(241, 241, 241);
			resources.ApplyResources(this.panel3, "panel3");
			this.panel3.Name = "panel3";
			// 
			// _splitter1
			// 
			this._splitter1.BackColor = System.Drawing.Color.FromArgb(224, 224, 224);
			resources.ApplyResources(this._splitter1, "_splitter1");
			this._splitter1.Name = "_splitter1";
			// 
			// FlatTabsControl
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.BackColor = System.Drawing.Color.FromArgb(241, 241, 241);
			this.Controls.Add(this._tabControl);
			this.Name = "FlatTabsControl";
			this.pgToolbarPanel.ResumeLayout(false);
			this.libraryToolbarPanel.ResumeLayout(false);
			this._tabControl.ResumeLayout(false);
			this.tabPage1.ResumeLayout(false);
			this.tabPage2.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		private GrapeCity.ActiveReports.Design.ReportsLibrary.FlatReportsLibrary reportsLibrary;
		private PropertyGrid propertyGrid;
		private Panel pgToolbarPanel;
		private GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton categorizedSortButton;
		private GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton alphabeticalSortButton;
		private IContainer components;
		private ToolTip tooltip;
		private Panel libraryToolbarPanel;
		private HoverButton clearLibraryBtn;
		private HoverButton addLibraryBtn;
		private HoverButton hideLibraryBtn;
    /// <summary>
    /// Switches between tabPage1, the property grid, and tabPage2, the library.
    /// </summary>
    private GrapeCity.ActiveReports.Advanced.Win.Internal.TabSwitchControl _tabControl;
    private TabPage tabPage1;
    private TabPage tabPage2;
    private Panel _splitter1;
    private Panel panel1;
    private Panel panel3;
    #endregion
  }
}
