/*
 * A side panel that holds a two-page tab control: page 0 has a property grid with a sort toolbar,
 * and page 1 has a reports library with add, clear and hide buttons. The constructor builds the
 * controls, sets tooltips and colors the library's background elements. It also subscribes to the
 * library's focused-node event, which toggles the hide button; Dispose removes that subscription.
 * Hosts pick a page with EnablePropertyGrid or EnableLibraryPanel, read the current page with
 * GetActiveTab, and call SizeUpdate to fit the panel to the host. ReportDesigner passes the
 * designer on to the library.
 */
using System;
using System.Drawing;
using System.CodeDom;
using System.ComponentModel;
using System.Windows.Forms;

using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Viewer.Win.Controls;
using GrapeCity.ActiveReports.Viewer.Win.Theming;
using GrapeCity.ActiveReports.Design.ReportsLibrary;
using GrapeCity.ActiveReports.Design.Properties;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Viewer;

namespace GrapeCity.ActiveReports.Design.Advanced.Controls
{
    using TabControlTitleless = GrapeCity.ActiveReports.Advanced.Win.Internal.TabSwitchControl;
	/// <summary>
	/// Class containing a flat tabs control.
	/// </summary>
	internal class FlatTabsControl : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// Backing field for ReportDesigner, null until a host assigns one.
		/// </summary>
		private Designer reportDesigner = null;
		/// <summary>
		/// Set by the SizeChanged handler and read by SizeUpdate for right-alignment; hosts can
		/// also set it directly.
		/// </summary>
		public int PanelWidth { get; set; } = 0;

		private System.ComponentModel.IContainer components;
		private FlatReportsLibrary reportsLibrary;
		private System.Windows.Forms.PropertyGrid propertyGrid;
		private System.Windows.Forms.Panel pgToolbarPanel;
		private GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton categorizedSortButton;
		private GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton alphabeticalSortButton;
		private System.Windows.Forms.ToolTip tooltip;
		private System.Windows.Forms.Panel libraryToolbarPanel;
		private GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton clearLibraryBtn;
		private GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton addLibraryBtn;
		private GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton hideLibraryBtn;
		private TabControlTitleless _tabControl;
		private System.Windows.Forms.TabPage tabPage1;
		private System.Windows.Forms.TabPage tabPage2;
		private Panel _splitter1;
		private Panel panel1;
		private Panel panel2;
		private Panel panel3;
		/// <summary>
		/// Fixed vertical space that SizeUpdate subtracts from the host height.
		/// </summary>
		private int heigthOffset = 101;

		private void UnboundEvents()
		{
			// Detaches the handler added in the constructor so the library does not keep calling
			// into a disposed panel.
			reportsLibrary.FocusedNodeChanged -= SetHideFromLibraryVisibility;
		}

		public FlatTabsControl()
		{
			// Must run first, because every field used below is created inside
			// InitializeComponent.
			InitializeComponent();
			tooltip.SetToolTip(categorizedSortButton, AdvancedResources.Categorized);
			tooltip.SetToolTip(alphabeticalSortButton, AdvancedResources.Alphabetical);
			tooltip.SetToolTip(addLibraryBtn, AdvancedResources.Add);
			tooltip.SetToolTip(clearLibraryBtn, AdvancedResources.Clear);
			tooltip.SetToolTip(hideLibraryBtn, AdvancedResources.Hide);
			// Categorized starts active, so clicking it first is ignored by
			// CategorizedSortPropertyGrid and only the alphabetical button changes the sort.
			categorizedSortButton.Active = true;
			// Keeps PanelWidth in step with the actual width so SizeUpdate can right-align; until
			// the first resize it stays 0.
			SizeChanged += (sender, e) =>
			{
				PanelWidth = Size.Width;
			};

			// Only Background elements get the light gray; other element types keep their colors.
			foreach (ColorableElement element in reportsLibrary.GetElements())
			{
				if (element.ElementType == ElementType.Background)
				{
					element.ApplyColor(Color.FromArgb((int)0xf1, 0xf1, 0xf1));
				}
			}

			// Hidden until the library reports a focused node change that shows it.
			hideLibraryBtn.Visible = false;
			reportsLibrary.FocusedNodeChanged += SetHideFromLibraryVisibility;
		}

		public PropertyGrid PropertyGrid => propertyGrid;

		public void SizeUpdate(int width, int height)
		{
			// heigthOffset (101) is subtracted from the host height, so a host 800 high gives this
			// panel a height of 699; a host shorter than 101 gives a negative height.
			Height = height - heigthOffset;
			// Right-aligns the panel against the host's right edge using the width cached by
			// SizeChanged, e.g. host width 1200 and PanelWidth 300 put the left edge at 900; Y is
			// left unchanged.
			Location = new Point(width - PanelWidth, Location.Y);
		}

		public void EnablePropertyGrid(bool isVisible)
		{
			// Index 0 is the property grid tab and 1 the library tab; false selects the other tab
			// rather than hiding anything.
			_tabControl.SelectedIndex = isVisible ? 0 : 1;
		}

		/// <summary>
		/// Mirror of EnablePropertyGrid: true selects the library tab and false the property grid
		/// tab.
		/// </summary>
		public void EnableLibraryPanel(bool isVisible)
		{
			_tabControl.SelectedIndex = isVisible ? 1 : 0;
		}

		internal ActiveTab GetActiveTab()
		{
			if (_tabControl.SelectedIndex == 0)
				return ActiveTab.PropertyGrid;
			if (_tabControl.SelectedIndex == 1)
				return ActiveTab.LibraryEditor;
			// Any index other than 0 or 1, such as -1 with no selection, reports None.
			return ActiveTab.None;
		}

		public Designer ReportDesigner
		{
			get
			{
				return reportDesigner;
			}
			set
			{
				reportDesigner = value;
				// The library receives the same designer, including null.
				reportsLibrary.ReportDesigner = reportDesigner;
			}
		}

		private void CategorizedSortPropertyGrid(object sender, EventArgs e)
		{
			// Clicking the already active sort button does nothing, so the two buttons stay
			// mutually exclusive and the grid is not re-sorted.
			if (!categorizedSortButton.Active)
			{
				categorizedSortButton.Active = true;
				alphabeticalSortButton.Active = false;
				propertyGrid.PropertySort = System.Windows.Forms.PropertySort.CategorizedAlphabetical;
			}
		}

		/// <summary>
		/// Same toggle as the categorized handler, with the roles swapped, so exactly one sort
		/// button stays active.
		/// </summary>
		private void AlphabeticalSortPropertyGrid(object sender, EventArgs e)
		{
			if (!alphabeticalSortButton.Active)
			{
				alphabeticalSortButton.Active = true;
				categorizedSortButton.Active = false;
				propertyGrid.PropertySort = System.Windows.Forms.PropertySort.Alphabetical;
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Container-owned components are disposed first, then the library handler is detached,
			// and base disposal then releases the child controls.
			if (disposing && components != null)
			{
				components.Dispose();
			}
			if (disposing)
			{
				UnboundEvents();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Creates every child control, suspends layout, applies resource and color settings, then
		/// resumes layout without forcing a pass. tabPage1 is added before tabPage2, which makes
		/// index 0 the property grid and index 1 the library, as the selection methods expect.
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(FlatTabsControl));
			propertyGrid = new PropertyGrid();
			pgToolbarPanel = new Panel();
			alphabeticalSortButton = new HoverButton();
			categorizedSortButton = new HoverButton();
			libraryToolbarPanel = new Panel();
			hideLibraryBtn = new HoverButton();
			clearLibraryBtn = new GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton();
			addLibraryBtn = new GrapeCity.ActiveReports.Viewer.Win.Controls.HoverButton();
			tooltip = new System.Windows.Forms.ToolTip();
			_tabControl = new TabControlTitleless();
			tabPage1 = new System.Windows.Forms.TabPage();
			panel1 = new Panel();
			tabPage2 = new System.Windows.Forms.TabPage();
			reportsLibrary = new FlatReportsLibrary();
			panel3 = new Panel();
			_splitter1 = new Panel();
			pgToolbarPanel.SuspendLayout();
			libraryToolbarPanel.SuspendLayout();
			_tabControl.SuspendLayout();
			tabPage1.SuspendLayout();
			tabPage2.SuspendLayout();
			SuspendLayout();
			// 
			// propertyGrid
			// 
			propertyGrid.BackColor = Color.FromArgb((int)(byte)0xf1, (int)(byte)0xf1, (int)(byte)0xf1);
			propertyGrid.CategorySplitterColor = Color.FromArgb((int)(byte)224, (int)(byte)224, (int)(byte)224);
			propertyGrid.CommandsActiveLinkColor = System.Drawing.Color.Red;
			propertyGrid.CommandsBackColor = Color.FromArgb((int)(byte)241, (int)(byte)241, (int)(byte)241);
			propertyGrid.CommandsBorderColor = Color.FromArgb((int)(byte)241, (int)(byte)241, (int)(byte)241);
			resources.ApplyResources(propertyGrid, "propertyGrid");
			propertyGrid.HelpBackColor = Color.FromArgb((int)(byte)241, (int)(byte)241, (int)(byte)241);
			propertyGrid.HelpBorderColor = Color.FromArgb((int)(byte)241, (int)(byte)241, (int)(byte)241);
			propertyGrid.LineColor = Color.FromArgb((int)(byte)224, (int)(byte)224, (int)(byte)224);
			propertyGrid.Name = "propertyGrid";
			propertyGrid.ToolbarVisible = false;
			propertyGrid.ViewBackColor = Color.FromArgb((int)(byte)241, (int)(byte)241, (int)(byte)241);
			propertyGrid.ViewBorderColor = Color.FromArgb((int)(byte)241, (int)(byte)241, (int)(byte)241);
			// 
			// pgToolbarPanel
			// 
			pgToolbarPanel.BackColor = Color.FromArgb((int)(byte)241, (int)(byte)241, (int)(byte)241);
			pgToolbarPanel.Controls.Add(alphabeticalSortButton);
			pgToolbarPanel.Controls.Add(categorizedSortButton);
			resources.ApplyResources(pgToolbarPanel, "pgToolbarPanel");
			pgToolbarPanel.Name = "pgToolbarPanel";
			// 
			// alphabeticalSortButton
			// 
			alphabeticalSortButton.Active = false;
			alphabeticalSortButton.ActiveColor = System.Drawing.Color.FromArgb((int)(byte)224, (int)(byte)224, (int)(byte)224);
			alphabeticalSortButton.ActiveFontColor = System.Drawing.Color.Empty;
			resources.ApplyResources(alphabeticalSortButton, "alphabeticalSortButton");
			alphabeticalSortButton.HoverColor = System.Drawing.Color.FromArgb((int)(byte)216, (int)(byte)216, (int)(byte)216);
			alphabeticalSortButton.HoverFontColor = System.Drawing.Color.Empty;
			alphabeticalSortButton.IsTextShown = false;
			alphabeticalSortButton.Name = "alphabeticalSortButton";
			alphabeticalSortButton.NonActiveColor = System.Drawing.Color.FromArgb((int)(byte)241, (int)(byte)241, (int)(byte)241);
			alphabeticalSortButton.NonActiveFontColor = System.Drawing.Color.Empty;
			alphabeticalSortButton.Click += new EventHandler(AlphabeticalSortPropertyGrid);
			// 
			// categorizedSortButton
			// 
			categorizedSortButton.Active = false;
			categorizedSortButton.ActiveColor = System.Drawing.Color.FromArgb((int)(byte)224, (int)(byte)224, (int)(byte)224);
			categorizedSortButton.ActiveFontColor = System.Drawing.Color.Empty;
			resources.ApplyResources(categorizedSortButton, "categorizedSortButton");
			categorizedSortButton.HoverColor = System.Drawing.Color.FromArgb((int)(byte)216, (int)(byte)216, (int)(byte)216);
			categorizedSortButton.HoverFontColor = System.Drawing.Color.Empty;
			categorizedSortButton.IsTextShown = false;
			categorizedSortButton.Name = "categorizedSortButton";
			categorizedSortButton.NonActiveColor = System.Drawing.Color.FromArgb((int)(byte)241, (int)(byte)241, (int)(byte)241);
			categorizedSortButton.NonActiveFontColor = System.Drawing.Color.Empty;
			categorizedSortButton.UseVisualStyleBackColor = false;
			categorizedSortButton.Click += new EventHandler(CategorizedSortPropertyGrid);
			// 
			// libraryToolbarPanel
			// 
			libraryToolbarPanel.BackColor = Color.FromArgb((int)(byte)241, (int)(byte)241, (int)(byte)241);
			libraryToolbarPanel.Controls.Add(hideLibraryBtn);
			libraryToolbarPanel.Controls.Add(clearLibraryBtn);
			libraryToolbarPanel.Controls.Add(addLibraryBtn);
			resources.ApplyResources(libraryToolbarPanel, "libraryToolbarPanel");
			libraryToolbarPanel.Name = "libraryToolbarPanel";
			// 
			// hideLibraryBtn
			// 
			hideLibraryBtn.Active = false;
			hideLibraryBtn.ActiveColor = System.Drawing.Color.FromArgb((int)(byte)224, (int)(byte)224, (int)(byte)224);
			hideLibraryBtn.ActiveFontColor = System.Drawing.Color.Empty;
			resources.ApplyResources(hideLibraryBtn, "hideLibraryBtn");
			hideLibraryBtn.HoverColor = System.Drawing.Color.FromArgb((int)(byte)216, (int)(byte)216, (int)(byte)216);
			hideLibraryBtn.HoverFontColor = System.Drawing.Color.Empty;
			hideLibraryBtn.IsTextShown = false;
			hideLibraryBtn.Name = "hideLibraryBtn";
			hideLibraryBtn.NonActiveColor = System.Drawing.Color.FromArgb((int)(byte)241, (int)(byte)241, (int)(byte)241);
			hideLibraryBtn.NonActiveFontColor = System.Drawing.Color.Empty;
			// 
			// clearLibraryBtn
			// 
			clearLibraryBtn.Active = false;
			clearLibraryBtn.ActiveColor = Color.FromArgb((int)(byte)224, (int)(byte)224, (int)(byte)224);
			clearLibraryBtn.ActiveFontColor = System.Drawing.Color.Empty;
			resources.ApplyResources(clearLibraryBtn, "clearLibraryBtn");
			clearLibraryBtn.HoverColor = Color.FromArgb((int)(byte)216, (int)(byte)216, (int)(byte)216);
			clearLibraryBtn.HoverFontColor = System.Drawing.Color.Empty;
			clearLibraryBtn.IsTextShown = false;
			clearLibraryBtn.Name = "clearLibraryBtn";
			clearLibraryBtn.NonActiveColor = System.Drawing.Color.FromArgb((int)(byte)241, (int)(byte)241, (int)(byte)241);
			clearLibraryBtn.NonActiveFontColor = System.Drawing.Color.Empty;
			// 
			// addLibraryBtn
			// 
			addLibraryBtn.Active = false;
			addLibraryBtn.ActiveColor = Color.FromArgb((int)(byte)224, (int)(byte)224, (int)(byte)224);
			addLibraryBtn.ActiveFontColor = System.Drawing.Color.Empty;
			resources.ApplyResources(addLibraryBtn, "addLibraryBtn");
			addLibraryBtn.HoverColor = Color.FromArgb((int)(byte)216, (int)(byte)216, (int)(byte)216);
			addLibraryBtn.HoverFontColor = System.Drawing.Color.Empty;
			addLibraryBtn.IsTextShown = false;
			addLibraryBtn.Name = "addLibraryBtn";
			addLibraryBtn.NonActiveColor = System.Drawing.Color.FromArgb((int)(byte)241, (int)(byte)241, (int)(byte)241);
			addLibraryBtn.NonActiveFontColor = System.Drawing.Color.Empty;
			addLibraryBtn.UseVisualStyleBackColor = false;
			// 
			// _tabControl
			// 
			_tabControl.Controls.Add(tabPage1);
			_tabControl.Controls.Add(tabPage2);
			resources.ApplyResources(_tabControl, "_tabControl");
			_tabControl.Name = "_tabControl";
			_tabControl.SelectedIndex = 0;
			_tabControl.SizeMode = TabSizeMode.Fixed;
			// 
			// tabPage1
			// 
			tabPage1.Controls.Add(propertyGrid);
			tabPage1.Controls.Add(panel1);
			tabPage1.Controls.Add(pgToolbarPanel);
			resources.ApplyResources(tabPage1, "tabPage1");
			tabPage1.Name = "tabPage1";
			tabPage1.UseVisualStyleBackColor = true;
			// 
			// panel1
			// 
			panel1.BackColor = Color.FromArgb((int)(byte)224, (int)(byte)224, (int)(byte)224);
			resources.ApplyResources(panel1, "panel1");
			panel1.Name = "panel1";
			// 
			// tabPage2
			// 
			tabPage2.Controls.Add(reportsLibrary);
			tabPage2.Controls.Add(panel3);
			tabPage2.Controls.Add(_splitter1);
			tabPage2.Controls.Add(libraryToolbarPanel);
			resources.ApplyResources(tabPage2, "tabPage2");
			tabPage2.Name = "tabPage2";
			tabPage2.UseVisualStyleBackColor = true;
			// 
			// reportsLibrary
			// 
			resources.ApplyResources(reportsLibrary, "reportsLibrary");
			reportsLibrary.Name = "reportsLibrary";
			reportsLibrary.ReportDesigner = null;
			// 
			// panel3
			// 
			panel3.BackColor = Color.FromArgb((int)(byte)241, (int)(byte)241, (int)(byte)241);
			resources.ApplyResources(panel3, "panel3");
			panel3.Name = "panel3";
			// 
			// _splitter1
			// 
			_splitter1.BackColor = Color.FromArgb((int)(byte)224, (int)(byte)224, (int)(byte)224);
			resources.ApplyResources(_splitter1, "_splitter1");
			_splitter1.Name = "_splitter1";
			// 
			// FlatTabsControl
			// 
			resources.ApplyResources(this, "$this");
			AutoScaleMode = AutoScaleMode.Dpi;
			BackColor = Color.FromArgb((int)(byte)241, (int)(byte)241, (int)(byte)241);
			Controls.Add(_tabControl);
			Name = "FlatTabsControl";
			pgToolbarPanel.ResumeLayout(false);
			libraryToolbarPanel.ResumeLayout(false);
			_tabControl.ResumeLayout(false);
			tabPage1.ResumeLayout(false);
			tabPage2.ResumeLayout(false);
			ResumeLayout(false);
		}

		/// <summary>
		/// Handler for the library's FocusedNodeChanged; the bool it receives sets the hide
		/// button's visibility directly.
		/// </summary>
		private void SetHideFromLibraryVisibility(bool value)
		{
			hideLibraryBtn.Visible = value;
		}


	}
}
