/*
 * A Windows Forms main window whose fields hold a client object, a buffered tree node, clipboard
 * and paste lists, boolean status flags for labels, logos and titles, and the menu, toolbar and
 * status bar controls. The constructor first lets InitializeComponent build the controls. It then
 * attaches a click handler to each toolbar button. Last, it passes the two toolbar item
 * collections, the main menu items and the form's controls on for text changes. Dispose releases
 * the component container before handing off to the base form.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing.Imaging;
using System.Windows.Forms;
using Teltavik.Slp.UI.CommandBars;
using Teltavik.Slp.UI.Menus;
using Teltavik.Slp.AppLogic;
using Teltavik.Slp.Resource;


namespace Teltavik.Slp.SlpAdvanceTools
{
	public partial class ConfigManager : System.Windows.Forms.Form
	{
		// class variable define
		public SlpClient m_SlpClient = null;
		/// <summary>
		/// Starts null and nothing in the constructor sets it, so any code that reads it must
		/// handle the null case.
		/// </summary>
		public TreeNode m_bufferTreeNode = null;
		/// <summary>
		/// Created empty at construction, so it is not null right after the form is built; as a
		/// non-generic ArrayList it stores entries as object, and readers must cast them back.
		/// </summary>
		public ArrayList clipBoardList = new System.Collections.ArrayList();
		/// <summary>
		/// Same lifetime as the clipboard list: empty but non-null from construction, holding
		/// untyped entries.
		/// </summary>
		public ArrayList m_aPasteTreeNodes = new System.Collections.ArrayList();
		/// <summary>
		/// These eight flags cover show, edit and delete states for labels and logos, and edit and
		/// delete states for titles; every one starts false, so each state is off until some code
		/// turns it on.
		/// </summary>
		private bool bShowLabelSts = false;
		private bool bEditLabelSts = false;
		private bool bDelLabelSts  = false;
		private bool bShowLogoSts  = false;
		private bool bEditLogoSts  = false;
		private bool bDelLogoSts   = false;
		private bool bEditTitleSts = false;
		private bool bDelTitleSts  = false;

		//event log file handler && application log file handler
		private string m_sEvntLogFile = "Logview.txt";
		/// <summary>
		/// Both log names are plain strings with no directory part, so they are not combined with a
		/// folder here.
		/// </summary>
		private string m_sAppLogFile  = ".log.txt";
		/// <summary>
		/// Starts false, so a freshly built form reports no unsaved change.
		/// </summary>
		private bool m_bModified = false;
		/// <summary>
		/// Public and false by default, so any outside code can read or flip it.
		/// </summary>
		public  bool m_bIsTestLink = false;
		public  bool b_showChangeDB = false;

		//-----------------------------------------------------------
		// variable define of menuitem.
		//-----------------------------------------------------------
		// designer auto-generated.

		private System.Windows.Forms.ImageList imageList1;

		/// <summary>
		/// Public, so other classes can reach the status bar directly.
		/// </summary>
		public StatusBar statusBar;

		/// <summary>
		/// Its MenuItems collection is handed to ResourceManage at the end of the constructor, so
		/// items added to this menu by InitializeComponent go through that text pass.
		/// </summary>
		private MainMenu mainMenu1;
		private MenuItemEx menuItem9;
		private MenuItemEx menuExit;
		private MenuItemEx menuItem21;
		private MenuItemEx menuSetupUtility;
		private MenuItemEx menuItemFile;
		private MenuItemEx menuOpenLib;
		private MenuItemEx menuSaveLib;
		private MenuItemEx menuSaveAsLib;
		private MenuItemEx menuClose;
		public MenuItemEx menuUndo;
		public MenuItemEx menuRedo;
		public MenuItemEx menuCut;
		public MenuItemEx menuCopy;
		public MenuItemEx menuPaste;
		public MenuItemEx menuDelete;
		private MenuItemEx menuItemView;
		private MenuItemEx menuViewEventLog;
		public MenuItemEx menuLstView;
		public MenuItemEx menuIconView;
		private MenuItemEx menuToolbar;
		private MenuItemEx menuStatusBar;
		private MenuItemEx menuTextField;
		private MenuItemEx menuNumeric;
		private MenuItemEx menuDate;
		private MenuItemEx menuBarcode;
		private MenuItemEx menuFieldTitle;
		private MenuItemEx menuImage;
		private MenuItemEx menuLineBox;
		private MenuItemEx menuTime;
		private MenuItemEx menuUserDefined;
		private MenuItemEx menuItemComms;
		private MenuItemEx menuScaleMonitor;
		public MenuItemEx menuScalePrgUpdate;
		private MenuItemEx menuItemTools;
		private MenuItemEx menuConfigLib;
		public MenuItemEx menuErrorLog;
		public MenuItemEx menuBackupRestore;
		public MenuItemEx menuJournal;
		private MenuItemEx menuItemWindow;
		private MenuItemEx menuCascade;
		private MenuItemEx menuArrangeIcon;
		private MenuItemEx menuItemHelp;
		private MenuItemEx menuIndex;
		private MenuItemEx menuAbout;
		private MenuItemEx menuTileHorizontal;
		private MenuItemEx menuTileVertical;
		private MenuItemEx menuRefreshSetup;
		public MenuItemEx menuItemEdit;
		public MenuItemEx menuItemInsert;
		public MenuItemEx menuItemLabel;
		public MenuItemEx menuItemLogo;
		public MenuItemEx menuItemTitles;
		private MenuItemEx menuViewSubLabels;
		private MenuItemEx menuSubLabelAll;
		private MenuItemEx menuSubLabel1;
		private MenuItemEx menuSubLabel2;
		private MenuItemEx menuSubLabel3;
		private MenuItemEx menuSubLabel4;
		private MenuItemEx menuSubLabel5;
		private MenuItemEx menuSubLabel6;
		private MenuItemEx menuSubLabel7;
		private MenuItemEx menuSubLabel8;
		private MenuItemEx menuSubLabelDefine;
		public MenuItemEx menuNewLabel;
		public MenuItemEx menuEditLabel;
		public MenuItemEx menuEditLblProperty;
		public MenuItemEx menuViewUnitList;
		public MenuItemEx menuDumpLblContent;
		public MenuItemEx menuNewLogo;
		public MenuItemEx menuEditLogo;
		public MenuItemEx menuLogoList;
		public MenuItemEx menuNewTitle;
		public MenuItemEx menuEditTitle;
		public MenuItemEx menuDeleteTitle;
		public MenuItemEx menuItemImportTitle;
		public MenuItemEx menuDelLabOnScale;
		public MenuItemEx menuDelTitleOnScale;
		public MenuItemEx menuEditDisabled;
		private MenuItemEx menuZoom;
		private MenuItemEx menuGrid;
		public MenuItemEx menuSendToScale;
		public MenuItemEx menuRecFromScale;
		public MenuItemEx menuSendCurrentLab;
		public MenuItemEx menuSendAllLabInDb;
		public MenuItemEx menuSendAllLogosInDb;
		public MenuItemEx menuSendAllTitlesInDb;
		public MenuItemEx menuSendAllDataInDb;
		
		
		// designer auto-generated.

		//-----------------------------------------------------------------------------
		// new variable define of toolbar.
		//-----------------------------------------------------------------------------
		// designer auto-generated variable define.
		public ReBar  reBar1;
		/// <summary>
		/// The Items of toolBarEx1 and toolBarEx2 are both passed through ChangeToolBarItemTipText
		/// in the constructor, so a button placed on either bar gets the same tip text treatment.
		/// </summary>
		private ToolBarEx toolBarEx1;
		public  ToolBarItem toolBarSend;

		public  ToolBarEx toolBarEx2;
		public  ToolBarItem toolBarSubLabel1;
		public  ToolBarItem toolBarSubLabel2;
		public  ToolBarItem toolBarSubLabel3;
		public  ToolBarItem toolBarSubLabel4;
		public  ToolBarItem toolBarSubLabel5;
		public  ToolBarItem toolBarSubLabel6;
		public  ToolBarItem toolBarSubLabel7;
		public  ToolBarItem toolBarSubLabel8;

		private ToolBarItem toolBarFileOpen;
		public ToolBarItem toolBarFileSave;
		private ToolBarItem toolBarCfgLib;
		private ToolBarItem toolBarSeparator1;
		private ToolBarItem toolBarCommsStatus;
		private ToolBarItem toolBarErrLog;
		private ToolBarItem toolBarBackup;
		private ToolBarItem toolBarProgUpdate;
		private ToolBarItem toolBarJournal;
		private ToolBarItem toolBarSeparator2;
		public  ToolBarItem toolBarNewLabel;
		public  ToolBarItem toolBarEditLabel;
		public  ToolBarItem toolBarListUnit;
		public  ToolBarItem toolBarNewLogo;
		public  ToolBarItem toolBarEditLogo;
		public  ToolBarItem toolBarListLogo;
		public  ToolBarItem toolBarReceive;
		private ToolBarItem toolBarSeparator3;
		// designer auto-generated variable define for toolbar.
		
		public MenuItemEx menuEditProperty;
		public MenuItemEx menuDisableField;

		/// <summary>
		/// Wired to toolBarSubLabelAll_Click in the constructor, after the eight single sub-label
		/// buttons.
		/// </summary>
		public ToolBarItem toolBarSubLabelAll;

		public ToolBarItem toolBarSetup;

		public MenuItemEx menuToolbarSubLabel;

		#region sublabel index definition
		/// <summary>
		/// Index 0 stands for all sub-labels together, and 1 to 8 each stand for one sub-label, so
		/// the number matches the sub-label it names; for example, OPERATION_SUBLABEL3 is 3.
		/// </summary>
		private const int OPERATION_ALLSUBLABELS= 0;
		private const int OPERATION_SUBLABEL1	= 1;
		private const int OPERATION_SUBLABEL2	= 2;
		private const int OPERATION_SUBLABEL3	= 3;
		private const int OPERATION_SUBLABEL4	= 4;
		private const int OPERATION_SUBLABEL5	= 5;
		private const int OPERATION_SUBLABEL6	= 6;
		private const int OPERATION_SUBLABEL7	= 7;
		private const int OPERATION_SUBLABEL8	= 8;
		#endregion sublabel index definition

		private System.Windows.Forms.ImageList SmallimageList;

		public MenuItemEx menuDumpLblContent1;
		public MenuItemEx menuCommsTab1;



		public MenuItemEx menuProductTitle;
		public MenuItemEx menuAllTitle;

		public ToolBarItem toolBarNewTitle;
		public ToolBarItem toolBarEditTitle;
		public MenuItemEx menuTitleSep1;
		public MenuItemEx menuEditSep1;
		public MenuItemEx menuEditSep2;
		public MenuItemEx menuEditSep3;
		public MenuItemEx menuEditField;
		public MenuItemEx menuViewUnitList1;
		public MenuItemEx menuViewSep2;
		public MenuItemEx menuViewSep3;
		public MenuItemEx menuViewSep1;
		public MenuItemEx menuSaveBMP;
		private System.Windows.Forms.ImageList imageList2;
		private MenuItemEx menuOpenConfigFile;
        private MenuItemEx menuCopyToMaster;
		private MenuItemEx menuCassettes;
		private MenuItemEx menuLabelSpec;
		private MenuItemEx menuChangeDb;
		private System.Windows.Forms.ImageList SmallimageList1;
        private MenuItemEx menuRemoteOperation;

		// designer auto-generated.
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Public event with the standard EventHandler signature, so subscribers receive a sender
		/// and an EventArgs.
		/// </summary>
		public event EventHandler RefreshSetup;

		#region construct function

		//-----------------------------------------------------------------------------------
		// construct function
		public ConfigManager()
		{
			// Must run first because the toolbar and menu fields are not assigned in their
			// declarations; wiring handlers before this call would dereference null and throw.
			InitializeComponent();

			// ClickHandler is assigned with = rather than +=, so each assignment replaces any
			// handler the item already had instead of adding a second one.
			toolBarFileOpen.ClickHandler       = new EventHandler(this.toolBarFileOpen_Click);
			toolBarFileSave.ClickHandler       = new EventHandler(this.toolBarFileSave_Click);
			toolBarCfgLib.ClickHandler         = new EventHandler(this.toolBarCfgLib_Click);

			toolBarCommsStatus.ClickHandler    = new EventHandler(this.toolBarCommsStatus_Click);
			toolBarErrLog.ClickHandler         = new EventHandler(this.toolBarErrLog_Click);
			toolBarBackup.ClickHandler         = new EventHandler(this.toolBarBackup_Click);
			toolBarProgUpdate.ClickHandler     = new EventHandler(this.toolBarProgUpdate_Click);

			toolBarJournal.ClickHandler				= new EventHandler(this.toolBarJournal_Click);

			toolBarNewLabel.ClickHandler       = new EventHandler(this.toolBarNewLabel_Click);
			toolBarEditLabel.ClickHandler      = new EventHandler(this.toolBarEditLabel_Click);
			toolBarListUnit.ClickHandler       = new EventHandler(this.toolBarListUnit_Click);
			toolBarNewLogo.ClickHandler        = new EventHandler(this.toolBarNewLogo_Click);
			toolBarEditLogo.ClickHandler       = new EventHandler(this.toolBarEditLogo_Click);
			toolBarListLogo.ClickHandler       = new EventHandler(this.toolBarListLogo_Click);

			toolBarSend.ClickHandler           = new EventHandler(this.toolBarSend_Click);
			toolBarReceive.ClickHandler        = new EventHandler(this.toolBarReceive_Click);
			toolBarSetup.ClickHandler          = new EventHandler(this.toolBarSetup_Click);


			// Each of the eight sub-label buttons gets its own handler, and the all-sub-labels
			// button follows last.
			toolBarSubLabel1.ClickHandler      = new EventHandler(this.toolBarSubLabel1_Click);
			toolBarSubLabel2.ClickHandler      = new EventHandler(this.toolBarSubLabel2_Click);
			toolBarSubLabel3.ClickHandler      = new EventHandler(this.toolBarSubLabel3_Click);
			toolBarSubLabel4.ClickHandler      = new EventHandler(this.toolBarSubLabel4_Click);
			toolBarSubLabel5.ClickHandler      = new EventHandler(this.toolBarSubLabel5_Click);
			toolBarSubLabel6.ClickHandler      = new EventHandler(this.toolBarSubLabel6_Click);
			toolBarSubLabel7.ClickHandler      = new EventHandler(this.toolBarSubLabel7_Click);
			toolBarSubLabel8.ClickHandler      = new EventHandler(this.toolBarSubLabel8_Click);
			toolBarSubLabelAll.ClickHandler    = new EventHandler(this.toolBarSubLabelAll_Click);

			// Runs after InitializeComponent has filled both toolbars and after the handlers are
			// set, so every item present at this point goes through the tip text change.
			ChangeToolBarItemTipText(this.toolBarEx1.Items);
			ChangeToolBarItemTipText(this.toolBarEx2.Items);

			// Menu text changes come first, then the form's Controls collection, both after all
			// controls exist.
			ResourceManage.ChangeMenuText(this.mainMenu1.MenuItems);
            ResourceManage.ChangeControlText(this.Controls);
        }

        /// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// disposing is true when called through Dispose() and false from the finalizer. The
			// component container is only released in the first case, because otherwise other
			// managed objects may already have been finalized.
			if( disposing )
			{
				// The null check covers the case where the container was never created, so Dispose
				// does not throw.
				if(components != null)
				{
					components.Dispose();
				}
			}
			// Always reached, so the base Form releases its own resources in both the disposing
			// and the finalizer path.
			base.Dispose( disposing );
		}
		#endregion construct function
    }
}
