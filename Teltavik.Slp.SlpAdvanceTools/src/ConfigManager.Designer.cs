using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Resources;
using Teltavik.Slp.UI;
using Teltavik.Slp.UI.CommandBars;
using Teltavik.Slp.UI.Menus;
using Teltavik.Slp.Resource;

namespace Teltavik.Slp.SlpAdvanceTools
{
	public partial class ConfigManager : System.Windows.Forms.Form

	{
        /// <summary>
        /// Designer-built layout: toolbar ImageListIndex values point into imageList1/imageList2
        /// slots, and menu ImageIndex values into SmallimageList, so reordering images breaks
        /// icons.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConfigManager));
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.SmallimageList = new System.Windows.Forms.ImageList(this.components);
            this.statusBar = new System.Windows.Forms.StatusBar();
            this.imageList2 = new System.Windows.Forms.ImageList(this.components);
            this.SmallimageList1 = new System.Windows.Forms.ImageList(this.components);
            this.reBar1 = new Teltavik.Slp.UI.CommandBars.ReBar();
            this.toolBarEx1 = new Teltavik.Slp.UI.CommandBars.ToolBarEx();
            this.toolBarFileOpen = new Teltavik.Slp.UI.CommandBars.ToolBarItem();
            this.toolBarFileSave = new Teltavik.Slp.UI.CommandBars.ToolBarItem();
            this.toolBarCfgLib = new Teltavik.Slp.UI.CommandBars.ToolBarItem();
            this.toolBarSeparator1 = new Teltavik.Slp.UI.CommandBars.ToolBarItem();
            this.toolBarCommsStatus = new Teltavik.Slp.UI.CommandBars.ToolBarItem();
            this.toolBarErrLog = new Teltavik.Slp.UI.CommandBars.ToolBarItem();
            this.toolBarBackup = new Teltavik.Slp.UI.CommandBars.ToolBarItem();
            this.toolBarProgUpdate = new Teltavik.Slp.UI.CommandBars.ToolBarItem();
            this.toolBarJournal = new Teltavik.Slp.UI.CommandBars.ToolBarItem();
            this.toolBarSeparator2 = new Teltavik.Slp.UI.CommandBars.ToolBarItem();
            this.toolBarNewLabel = new Teltavik.Slp.UI.CommandBars.ToolBarItem();
            this.toolBarEditLabel = new Teltavik.Slp.UI.CommandBars.ToolBarItem();
            this.toolBarListUnit = new Teltavik.Slp.UI.CommandBars.ToolBarItem();
            this.toolBarNewLogo = new Teltavik.Slp.UI.CommandBars.ToolBarItem();
            this.toolBarEditLogo = new Teltavik.Slp.UI.CommandBars.ToolBarItem();
            this.toolBarListLogo = new Teltavik.Slp.UI.CommandBars.ToolBarItem();
            this.toolBarSend = new Teltavik.Slp.UI.CommandBars.ToolBarItem();
            this.toolBarReceive = new Teltavik.Slp.UI.CommandBars.ToolBarItem();
            this.toolBarSeparator3 = new Teltavik.Slp.UI.CommandBars.ToolBarItem();
            this.toolBarSetup = new Teltavik.Slp.UI.CommandBars.ToolBarItem();
            this.toolBarNewTitle = new Teltavik.Slp.UI.CommandBars.ToolBarItem();
            this.toolBarEditTitle = new Teltavik.Slp.UI.CommandBars.ToolBarItem();
            this.toolBarEx2 = new Teltavik.Slp.UI.CommandBars.ToolBarEx();
            this.toolBarSubLabel1 = new Teltavik.Slp.UI.CommandBars.ToolBarItem();
            this.toolBarSubLabel2 = new Teltavik.Slp.UI.CommandBars.ToolBarItem();
            this.toolBarSubLabel3 = new Teltavik.Slp.UI.CommandBars.ToolBarItem();
            this.toolBarSubLabel4 = new Teltavik.Slp.UI.CommandBars.ToolBarItem();
            this.toolBarSubLabel5 = new Teltavik.Slp.UI.CommandBars.ToolBarItem();
            this.toolBarSubLabel6 = new Teltavik.Slp.UI.CommandBars.ToolBarItem();
            this.toolBarSubLabel7 = new Teltavik.Slp.UI.CommandBars.ToolBarItem();
            this.toolBarSubLabel8 = new Teltavik.Slp.UI.CommandBars.ToolBarItem();
            this.toolBarSubLabelAll = new Teltavik.Slp.UI.CommandBars.ToolBarItem();
            this.mainMenu1 = new System.Windows.Forms.MainMenu(this.components);
            this.menuItemFile = new Teltavik.Slp.UI.Menus.MenuItemEx();
            this.menuChangeDb = new Teltavik.Slp.UI.Menus.MenuItemEx();
            this.menuOpenLib = new Teltavik.Slp.UI.Menus.MenuItemEx();
            this.menuSaveLib = new Teltavik.Slp.UI.Menus.MenuItemEx();
            this.menuSaveAsLib = new Teltavik.Slp.UI.Menus.MenuItemEx();
            this.menuCopyToMaster = new Teltavik.Slp.UI.Menus.MenuItemEx();
            this.menuOpenConfigFile = new Teltavik.Slp.UI.Menus.MenuItemEx();
            this.menuRefreshSetup = new Teltavik.Slp.UI.Menus.MenuItemEx();
            this.menuClose = new Teltavik.Slp.UI.Menus.MenuItemEx();
            this.menuItem9 = new Teltavik.Slp.UI.Menus.MenuItemEx();
            this.menuExit = new Teltavik.Slp.UI.Menus.MenuItemEx();
            this.menuItemEdit = new Teltavik.Slp.UI.Menus.MenuItemEx();
            this.menuUndo = new Teltavik.Slp.UI.Menus.MenuItemEx();
            this.menuRedo = new Teltavik.Slp.UI.Menus.MenuItemEx();
            this.menuEditSep1 = new Teltavik.Slp.UI.Menus.MenuItemEx();
            this.menuCut = new Teltavik.Slp.UI.Menus.MenuItemEx();
            this.menuCopy = new Teltavik.Slp.UI.Menus.MenuItemEx();
            this.menuPaste = new Teltavik.Slp.UI.Menus.MenuItemEx();
            this.menuDelete = new Teltavik.Slp.UI.Menus.MenuItemEx();
            this.menuEditSep2 = new Teltavik.Slp.UI.Menus.MenuItemEx();
            this.menuViewUnitList1 = new Teltavik.Slp.UI.Menus.MenuItemEx();
            this.menuEditField = new Teltavik.Slp.UI.Menus.MenuItemEx();
            this.menuEditProperty = new Teltavik.Slp.UI.Menus.MenuItemEx();
            this.menuDisableField = new Teltavik.Slp.UI.Menus.MenuItemEx();
            this.menuEditDisabled = new Teltavik.Slp.UI.Menus.MenuItemEx();
            this.menuEditSep3 = new Teltavik.Slp.UI.Menus.MenuItemEx();
            this.menuDumpLblContent1 = new Teltavik.Slp.UI.Menus.MenuItemEx();
            this.menuItemView = new Teltavik.Slp.UI.Menus.MenuItemEx();
            this.menuViewSubLabels = new Teltavik.Slp.UI.Menus.MenuItemEx();
            this.menuSubLabelAll = new Teltavik.Slp.UI.Menus.MenuItemEx();
            this.menuSubLabel1 = new Teltavik.Slp.UI.Menus.MenuItemEx();
            this.menuSubLabel2 = new Teltavik.Slp.UI.Menus.MenuItemEx();
            this.menuSubLabel3 = new Teltavik.Slp.UI.Menus.MenuItemEx();
            this.menuSubLabel4 = new Teltavik.Slp.UI.Menus.MenuItemEx();
            this.menuSubLabel5 = new Teltavik.Slp.UI.Menus.MenuItemEx();
            this.menuSubLabel6 = new Teltavik.Slp.UI.Menus.MenuItemEx();
            this.menuSubLabel7 = new Teltavik.Slp.UI.Menus.MenuItemEx();
            this.menuSubLabel8 = new Teltavik.Slp.UI.Menus.MenuItemEx();
            this.menuSubLabelDefine = new Teltavik.Slp.UI.Menus.MenuItemEx();
            this.menuViewSep1 = new Teltavik.Slp.UI.Menus.MenuItemEx();
            this.menuViewEventLog = new Teltavik.Slp.UI.Menus.MenuItemEx();
            this.menuViewSep2 = new Teltavik.Slp.UI.Menus.MenuItemEx();
            this.menuIconView = new Teltavik.Slp.UI.Menus.MenuItemEx();
            this.menuLstView = new Teltavik.Slp.UI.Menus.MenuItemEx();
            this.menuViewSep3 = new Teltavik.Slp.UI.Menus.MenuItemEx();
            this.menuZoom = new Teltavik.Slp.UI.Menus.MenuItemEx();
            this.menuGrid = new Teltavik.Slp.UI.Menus.MenuItemEx();
            this.menuToolbar = new Teltavik.Slp.UI.Menus.MenuItemEx();
            this.menuToolbarSubLabel = new Teltavik.Slp.UI.Menus.MenuItemEx();
            this.menuStatusBar = new Teltavik.Slp.UI.Menus.MenuItemEx();
            this.menuItemLabel = new Teltavik.Slp.UI.Menus.MenuItemEx();
            this.menuNewLabel = new Teltavik.Slp.UI.Menus.MenuItemEx();
            this.menuEditLabel = new Teltavik.Slp.UI.Menus.MenuItemEx();
            this.menuEditLblProperty = new Teltavik.Slp.UI.Menus.MenuItemEx();
            this.menuViewUnitList = new Teltavik.Slp.UI.Menus.MenuItemEx();
            this.menuDumpLblContent = new Teltavik.Slp.UI.Menus.MenuItemEx();
            this.menuItemLogo = new Teltavik.Slp.UI.Menus.MenuItemEx();
            this.menuNewLogo = new Teltavik.Slp.UI.Menus.MenuItemEx();
            this.menuEditLogo = new Teltavik.Slp.UI.Menus.MenuItemEx();
            this.menuSaveBMP = new Teltavik.Slp.UI.Menus.MenuItemEx();
            this.menuLogoList = new Teltavik.Slp.UI.Menus.MenuItemEx();
            this.menuItemTitles = new Teltavik.Slp.UI.Menus.MenuItemEx();
            this.menuNewTitle = new Teltavik.Slp.UI.Menus.MenuItemEx();
            this.menuEditTitle = new Teltavik.Slp.UI.Menus.MenuItemEx();
            this.menuDeleteTitle = new Teltavik.Slp.UI.Menus.MenuItemEx();
            this.menuItemImportTitle = new Teltavik.Slp.UI.Menus.MenuItemEx();
            this.menuTitleSep1 = new Teltavik.Slp.UI.Menus.MenuItemEx();
            this.menuProductTitle = new Teltavik.Slp.UI.Menus.MenuItemEx();
            this.menuAllTitle = new Teltavik.Slp.UI.Menus.MenuItemEx();
            this.menuItemInsert = new Teltavik.Slp.UI.Menus.MenuItemEx();
            this.menuTextField = new Teltavik.Slp.UI.Menus.MenuItemEx();
            this.menuNumeric = new Teltavik.Slp.UI.Menus.MenuItemEx();
            this.menuDate = new Teltavik.Slp.UI.Menus.MenuItemEx();
            this.menuBarcode = new Teltavik.Slp.UI.Menus.MenuItemEx();
            this.menuFieldTitle = new Teltavik.Slp.UI.Menus.MenuItemEx();
            this.menuImage = new Teltavik.Slp.UI.Menus.MenuItemEx();
            this.menuLineBox = new Teltavik.Slp.UI.Menus.MenuItemEx();
            this.menuTime = new Teltavik.Slp.UI.Menus.MenuItemEx();
            this.menuUserDefined = new Teltavik.Slp.UI.Menus.MenuItemEx();
            this.menuItemComms = new Teltavik.Slp.UI.Menus.MenuItemEx();
            this.menuScaleMonitor = new Teltavik.Slp.UI.Menus.MenuItemEx();
            this.menuSendToScale = new Teltavik.Slp.UI.Menus.MenuItemEx();
            this.menuSendCurrentLab = new Teltavik.Slp.UI.Menus.MenuItemEx();
            this.menuSendAllLabInDb = new Teltavik.Slp.UI.Menus.MenuItemEx();
            this.menuSendAllLogosInDb = new Teltavik.Slp.UI.Menus.MenuItemEx();
            this.menuSendAllTitlesInDb = new Teltavik.Slp.UI.Menus.MenuItemEx();
            this.menuSendAllDataInDb = new Teltavik.Slp.UI.Menus.MenuItemEx();
            this.menuRecFromScale = new Teltavik.Slp.UI.Menus.MenuItemEx();
            this.menuCommsTab1 = new Teltavik.Slp.UI.Menus.MenuItemEx();
            this.menuDelLabOnScale = new Teltavik.Slp.UI.Menus.MenuItemEx();
            this.menuDelTitleOnScale = new Teltavik.Slp.UI.Menus.MenuItemEx();
            this.menuItemTools = new Teltavik.Slp.UI.Menus.MenuItemEx();
            this.menuConfigLib = new Teltavik.Slp.UI.Menus.MenuItemEx();
            this.menuErrorLog = new Teltavik.Slp.UI.Menus.MenuItemEx();
            this.menuBackupRestore = new Teltavik.Slp.UI.Menus.MenuItemEx();
            this.menuScalePrgUpdate = new Teltavik.Slp.UI.Menus.MenuItemEx();
            this.menuJournal = new Teltavik.Slp.UI.Menus.MenuItemEx();
            this.menuSetupUtility = new Teltavik.Slp.UI.Menus.MenuItemEx();
            this.menuCassettes = new Teltavik.Slp.UI.Menus.MenuItemEx();
            this.menuLabelSpec = new Teltavik.Slp.UI.Menus.MenuItemEx();
            this.menuRemoteOperation = new Teltavik.Slp.UI.Menus.MenuItemEx();
            this.menuItemWindow = new Teltavik.Slp.UI.Menus.MenuItemEx();
            this.menuCascade = new Teltavik.Slp.UI.Menus.MenuItemEx();
            this.menuTileHorizontal = new Teltavik.Slp.UI.Menus.MenuItemEx();
            this.menuTileVertical = new Teltavik.Slp.UI.Menus.MenuItemEx();
            this.menuArrangeIcon = new Teltavik.Slp.UI.Menus.MenuItemEx();
            this.menuItemHelp = new Teltavik.Slp.UI.Menus.MenuItemEx();
            this.menuIndex = new Teltavik.Slp.UI.Menus.MenuItemEx();
            this.menuItem21 = new Teltavik.Slp.UI.Menus.MenuItemEx();
            this.menuAbout = new Teltavik.Slp.UI.Menus.MenuItemEx();
            this.SuspendLayout();
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "");
            this.imageList1.Images.SetKeyName(1, "LoadLibFile.png");
            this.imageList1.Images.SetKeyName(2, "SaveLibFile.png");
            this.imageList1.Images.SetKeyName(3, "ConfigLib.png");
            this.imageList1.Images.SetKeyName(4, "CommStatus.png");
            this.imageList1.Images.SetKeyName(5, "ScaleErr.png");
            this.imageList1.Images.SetKeyName(6, "BackupRestore.png");
            this.imageList1.Images.SetKeyName(7, "ProgUpdate.png");
            this.imageList1.Images.SetKeyName(8, "ServiceJournal.png");
            this.imageList1.Images.SetKeyName(9, "NewLabel.png");
            this.imageList1.Images.SetKeyName(10, "LabelFormat.png");
            this.imageList1.Images.SetKeyName(11, "ListUnit.png");
            this.imageList1.Images.SetKeyName(12, "Logo.png");
            this.imageList1.Images.SetKeyName(13, "EditLogo.png");
            this.imageList1.Images.SetKeyName(14, "LogoList.png");
            this.imageList1.Images.SetKeyName(15, "SendToScale.png");
            this.imageList1.Images.SetKeyName(16, "RcvFrScale.png");
            this.imageList1.Images.SetKeyName(17, "Setup Utility.png");
            // 
            // SmallimageList
            // 
            this.SmallimageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("SmallimageList.ImageStream")));
            this.SmallimageList.TransparentColor = System.Drawing.Color.Transparent;
            this.SmallimageList.Images.SetKeyName(0, "");
            this.SmallimageList.Images.SetKeyName(1, "LoadLibFile.png");
            this.SmallimageList.Images.SetKeyName(2, "SaveLibFile.png");
            this.SmallimageList.Images.SetKeyName(3, "ConfigLib.png");
            this.SmallimageList.Images.SetKeyName(4, "");
            this.SmallimageList.Images.SetKeyName(5, "CommStatus.png");
            this.SmallimageList.Images.SetKeyName(6, "ScaleErr.png");
            this.SmallimageList.Images.SetKeyName(7, "BackupRestore.png");
            this.SmallimageList.Images.SetKeyName(8, "ProgUpdate.png");
            this.SmallimageList.Images.SetKeyName(9, "ConfigLib.png");
            this.SmallimageList.Images.SetKeyName(10, "");
            this.SmallimageList.Images.SetKeyName(11, "NewLabel.png");
            this.SmallimageList.Images.SetKeyName(12, "LabelFormat.png");
            this.SmallimageList.Images.SetKeyName(13, "ListUnit.png");
            this.SmallimageList.Images.SetKeyName(14, "Logo.png");
            this.SmallimageList.Images.SetKeyName(15, "EditLogo.png");
            this.SmallimageList.Images.SetKeyName(16, "LogoList.png");
            this.SmallimageList.Images.SetKeyName(17, "SendToScale.png");
            this.SmallimageList.Images.SetKeyName(18, "RcvFrScale.png");
            this.SmallimageList.Images.SetKeyName(19, "");
            this.SmallimageList.Images.SetKeyName(20, "Setup Utility.png");
            this.SmallimageList.Images.SetKeyName(21, "");
            this.SmallimageList.Images.SetKeyName(22, "");
            this.SmallimageList.Images.SetKeyName(23, "");
            this.SmallimageList.Images.SetKeyName(24, "");
            this.SmallimageList.Images.SetKeyName(25, "");
            this.SmallimageList.Images.SetKeyName(26, "");
            this.SmallimageList.Images.SetKeyName(27, "");
            this.SmallimageList.Images.SetKeyName(28, "");
            this.SmallimageList.Images.SetKeyName(29, "");
            this.SmallimageList.Images.SetKeyName(30, "");
            this.SmallimageList.Images.SetKeyName(31, "");
            this.SmallimageList.Images.SetKeyName(32, "");
            this.SmallimageList.Images.SetKeyName(33, "");
            this.SmallimageList.Images.SetKeyName(34, "");
            this.SmallimageList.Images.SetKeyName(35, "");
            this.SmallimageList.Images.SetKeyName(36, "");
            this.SmallimageList.Images.SetKeyName(37, "");
            this.SmallimageList.Images.SetKeyName(38, "");
            this.SmallimageList.Images.SetKeyName(39, "");
            this.SmallimageList.Images.SetKeyName(40, "");
            this.SmallimageList.Images.SetKeyName(41, "");
            this.SmallimageList.Images.SetKeyName(42, "");
            this.SmallimageList.Images.SetKeyName(43, "");
            this.SmallimageList.Images.SetKeyName(44, "");
            this.SmallimageList.Images.SetKeyName(45, "");
            this.SmallimageList.Images.SetKeyName(46, "");
            this.SmallimageList.Images.SetKeyName(47, "");
            this.SmallimageList.Images.SetKeyName(48, "");
            this.SmallimageList.Images.SetKeyName(49, "");
            this.SmallimageList.Images.SetKeyName(50, "");
            this.SmallimageList.Images.SetKeyName(51, "");
            this.SmallimageList.Images.SetKeyName(52, "");
            this.SmallimageList.Images.SetKeyName(53, "");
            this.SmallimageList.Images.SetKeyName(54, "");
            this.SmallimageList.Images.SetKeyName(55, "");
            this.SmallimageList.Images.SetKeyName(56, "");
            this.SmallimageList.Images.SetKeyName(57, "");
            this.SmallimageList.Images.SetKeyName(58, "");
            this.SmallimageList.Images.SetKeyName(59, "");
            this.SmallimageList.Images.SetKeyName(60, "");
            this.SmallimageList.Images.SetKeyName(61, "");
            this.SmallimageList.Images.SetKeyName(62, "");
            this.SmallimageList.Images.SetKeyName(63, "");
            this.SmallimageList.Images.SetKeyName(64, "");
            this.SmallimageList.Images.SetKeyName(65, "");
            this.SmallimageList.Images.SetKeyName(66, "");
            this.SmallimageList.Images.SetKeyName(67, "");
            this.SmallimageList.Images.SetKeyName(68, "");
            this.SmallimageList.Images.SetKeyName(69, "");
            this.SmallimageList.Images.SetKeyName(70, "");
            this.SmallimageList.Images.SetKeyName(71, "");
            this.SmallimageList.Images.SetKeyName(72, "");
            // 
            // statusBar
            // 
            this.statusBar.Location = new System.Drawing.Point(0, -47);
            this.statusBar.Name = "statusBar";
            this.statusBar.Size = new System.Drawing.Size(685, 27);
            this.statusBar.TabIndex = 10;
            this.statusBar.Text = "Idle";
            // 
            // imageList2
            // 
            this.imageList2.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList2.ImageStream")));
            this.imageList2.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList2.Images.SetKeyName(0, "115_01_SubLabel_1_MaintenanceUtility.png");
            this.imageList2.Images.SetKeyName(1, "115_02_SubLabel_2_MaintenanceUtility.png");
            this.imageList2.Images.SetKeyName(2, "115_03_SubLabel_3_MaintenanceUtility.png");
            this.imageList2.Images.SetKeyName(3, "115_04_SubLabel_4_MaintenanceUtility.png");
            this.imageList2.Images.SetKeyName(4, "115_05_SubLabel_5_MaintenanceUtility.png");
            this.imageList2.Images.SetKeyName(5, "115_06_SubLabel_6_MaintenanceUtility.png");
            this.imageList2.Images.SetKeyName(6, "115_07_SubLabel_7_MaintenanceUtility.png");
            this.imageList2.Images.SetKeyName(7, "115_08_SubLabel_8_MaintenanceUtility.png");
            this.imageList2.Images.SetKeyName(8, "115_All_SubLabel_All_MaintenanceUtility.png");
            // 
            // SmallimageList1
            // 
            this.SmallimageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("SmallimageList1.ImageStream")));
            this.SmallimageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.SmallimageList1.Images.SetKeyName(0, "");
            this.SmallimageList1.Images.SetKeyName(1, "LoadLibFile.png");
            this.SmallimageList1.Images.SetKeyName(2, "SaveLibFile.png");
            this.SmallimageList1.Images.SetKeyName(3, "ConfigLib.png");
            this.SmallimageList1.Images.SetKeyName(4, "CommStatus.png");
            this.SmallimageList1.Images.SetKeyName(5, "ScaleErr.png");
            this.SmallimageList1.Images.SetKeyName(6, "BackupRestore.png");
            this.SmallimageList1.Images.SetKeyName(7, "ProgUpdate.png");
            this.SmallimageList1.Images.SetKeyName(8, "ServiceJournal.png");
            this.SmallimageList1.Images.SetKeyName(9, "NewLabel.png");
            this.SmallimageList1.Images.SetKeyName(10, "LabelFormat.png");
            this.SmallimageList1.Images.SetKeyName(11, "ListUnit.png");
            this.SmallimageList1.Images.SetKeyName(12, "Logo.png");
            this.SmallimageList1.Images.SetKeyName(13, "EditLogo.png");
            this.SmallimageList1.Images.SetKeyName(14, "LogoList.png");
            this.SmallimageList1.Images.SetKeyName(15, "SendToScale.png");
            this.SmallimageList1.Images.SetKeyName(16, "RcvFrScale.png");
            this.SmallimageList1.Images.SetKeyName(17, "Setup Utility.png");
            // 
            // reBar1
            // 
            this.reBar1.Bands.Add(this.toolBarEx1);
            this.reBar1.Bands.Add(this.toolBarEx2);
            this.reBar1.Dock = System.Windows.Forms.DockStyle.Top;
            this.reBar1.Location = new System.Drawing.Point(0, 0);
            this.reBar1.Name = "reBar1";
            this.reBar1.Size = new System.Drawing.Size(685, 82);
            this.reBar1.TabIndex = 12;
            this.reBar1.TabStop = false;
            this.reBar1.Text = "reBar1";
            // 
            // toolBarEx1
            // 
            this.toolBarEx1.BarType = Teltavik.Slp.UI.CommandBars.BarType.ToolBar;
            this.toolBarEx1.Dock = System.Windows.Forms.DockStyle.Top;
            this.toolBarEx1.ImageList = this.imageList1;
            this.toolBarEx1.Items.AddRange(new Teltavik.Slp.UI.CommandBars.ToolBarItem[] {
            this.toolBarFileOpen,
            this.toolBarFileSave,
            this.toolBarCfgLib,
            this.toolBarSeparator1,
            this.toolBarCommsStatus,
            this.toolBarErrLog,
            this.toolBarBackup,
            this.toolBarProgUpdate,
            this.toolBarJournal,
            this.toolBarSeparator2,
            this.toolBarNewLabel,
            this.toolBarEditLabel,
            this.toolBarListUnit,
            this.toolBarNewLogo,
            this.toolBarEditLogo,
            this.toolBarListLogo,
            this.toolBarSend,
            this.toolBarReceive,
            this.toolBarSeparator3,
            this.toolBarSetup,
            this.toolBarNewTitle,
            this.toolBarEditTitle});
            this.toolBarEx1.Location = new System.Drawing.Point(11, 2);
            this.toolBarEx1.Name = "toolBarEx1";
            this.toolBarEx1.Size = new System.Drawing.Size(657, 38);
            this.toolBarEx1.TabIndex = 0;
            this.toolBarEx1.TabStop = false;
            // 
            // toolBarFileOpen
            //
            this.toolBarFileOpen.Checked = false;
            this.toolBarFileOpen.ClickHandler = null;
            this.toolBarFileOpen.ComboBox = null;
            this.toolBarFileOpen.Dropped = false;
            this.toolBarFileOpen.Enabled = true;
            this.toolBarFileOpen.Image = null;
            this.toolBarFileOpen.ImageListIndex = 1;
            this.toolBarFileOpen.Index = 0;
            this.toolBarFileOpen.Shortcut = System.Windows.Forms.Keys.None;
            this.toolBarFileOpen.Style = Teltavik.Slp.UI.CommandBars.ToolBarItemStyle.PushButton;
            this.toolBarFileOpen.Tag = null;
            this.toolBarFileOpen.Text = null;
            this.toolBarFileOpen.ToolBar = this.toolBarEx1;
            this.toolBarFileOpen.ToolTip = "Open Library";
            this.toolBarFileOpen.Visible = true;
            this.toolBarFileOpen.Click += new System.EventHandler(this.toolBarFileOpen_Click);
            // 
            // toolBarFileSave
            //
            this.toolBarFileSave.Checked = false;
            this.toolBarFileSave.ClickHandler = null;
            this.toolBarFileSave.ComboBox = null;
            this.toolBarFileSave.Dropped = false;
            this.toolBarFileSave.Enabled = false;
            this.toolBarFileSave.Image = null;
            this.toolBarFileSave.ImageListIndex = 2;
            this.toolBarFileSave.Index = 1;
            this.toolBarFileSave.Shortcut = System.Windows.Forms.Keys.None;
            this.toolBarFileSave.Style = Teltavik.Slp.UI.CommandBars.ToolBarItemStyle.PushButton;
            this.toolBarFileSave.Tag = null;
            this.toolBarFileSave.Text = null;
            this.toolBarFileSave.ToolBar = this.toolBarEx1;
            this.toolBarFileSave.ToolTip = "Save Library";
            this.toolBarFileSave.Visible = true;
            this.toolBarFileSave.Click += new System.EventHandler(this.toolBarFileSave_Click);
            // 
            // toolBarCfgLib
            //
            this.toolBarCfgLib.Checked = false;
            this.toolBarCfgLib.ClickHandler = null;
            this.toolBarCfgLib.ComboBox = null;
            this.toolBarCfgLib.Dropped = false;
            this.toolBarCfgLib.Enabled = true;
            this.toolBarCfgLib.Image = null;
            this.toolBarCfgLib.ImageListIndex = 3;
            this.toolBarCfgLib.Index = 2;
            this.toolBarCfgLib.Shortcut = System.Windows.Forms.Keys.None;
            this.toolBarCfgLib.Style = Teltavik.Slp.UI.CommandBars.ToolBarItemStyle.PushButton;
            this.toolBarCfgLib.Tag = null;
            this.toolBarCfgLib.Text = null;
            this.toolBarCfgLib.ToolBar = this.toolBarEx1;
            this.toolBarCfgLib.ToolTip = "Configuration Library";
            this.toolBarCfgLib.Visible = true;
            this.toolBarCfgLib.Click += new System.EventHandler(this.toolBarCfgLib_Click);
            // 
            // toolBarSeparator1
            //
            this.toolBarSeparator1.Checked = false;
            this.toolBarSeparator1.ClickHandler = null;
            this.toolBarSeparator1.ComboBox = null;
            this.toolBarSeparator1.Dropped = false;
            this.toolBarSeparator1.Enabled = true;
            this.toolBarSeparator1.Image = null;
            this.toolBarSeparator1.ImageListIndex = -1;
            this.toolBarSeparator1.Index = 3;
            this.toolBarSeparator1.Shortcut = System.Windows.Forms.Keys.None;
            this.toolBarSeparator1.Style = Teltavik.Slp.UI.CommandBars.ToolBarItemStyle.Separator;
            this.toolBarSeparator1.Tag = null;
            this.toolBarSeparator1.Text = null;
            this.toolBarSeparator1.ToolBar = this.toolBarEx1;
            this.toolBarSeparator1.ToolTip = null;
            this.toolBarSeparator1.Visible = true;
            // 
            // toolBarCommsStatus
            //
            this.toolBarCommsStatus.Checked = false;
            this.toolBarCommsStatus.ClickHandler = null;
            this.toolBarCommsStatus.ComboBox = null;
            this.toolBarCommsStatus.Dropped = false;
            this.toolBarCommsStatus.Enabled = true;
            this.toolBarCommsStatus.Image = null;
            this.toolBarCommsStatus.ImageListIndex = 4;
            this.toolBarCommsStatus.Index = 4;
            this.toolBarCommsStatus.Shortcut = System.Windows.Forms.Keys.None;
            this.toolBarCommsStatus.Style = Teltavik.Slp.UI.CommandBars.ToolBarItemStyle.PushButton;
            this.toolBarCommsStatus.Tag = null;
            this.toolBarCommsStatus.Text = null;
            this.toolBarCommsStatus.ToolBar = this.toolBarEx1;
            this.toolBarCommsStatus.ToolTip = "Scale Comms Status Monitor";
            this.toolBarCommsStatus.Visible = true;
            this.toolBarCommsStatus.Click += new System.EventHandler(this.toolBarCommsStatus_Click);
            // 
            // toolBarErrLog
            //
            this.toolBarErrLog.Checked = false;
            this.toolBarErrLog.ClickHandler = null;
            this.toolBarErrLog.ComboBox = null;
            this.toolBarErrLog.Dropped = false;
            this.toolBarErrLog.Enabled = true;
            this.toolBarErrLog.Image = null;
            this.toolBarErrLog.ImageListIndex = 5;
            this.toolBarErrLog.Index = 5;
            this.toolBarErrLog.Shortcut = System.Windows.Forms.Keys.None;
            this.toolBarErrLog.Style = Teltavik.Slp.UI.CommandBars.ToolBarItemStyle.PushButton;
            this.toolBarErrLog.Tag = null;
            this.toolBarErrLog.Text = null;
            this.toolBarErrLog.ToolBar = this.toolBarEx1;
            this.toolBarErrLog.ToolTip = "Scale Error Log";
            this.toolBarErrLog.Visible = true;
            this.toolBarErrLog.Click += new System.EventHandler(this.toolBarErrLog_Click);
            // 
            // toolBarBackup
            //
            this.toolBarBackup.Checked = false;
            this.toolBarBackup.ClickHandler = null;
            this.toolBarBackup.ComboBox = null;
            this.toolBarBackup.Dropped = false;
            this.toolBarBackup.Enabled = true;
            this.toolBarBackup.Image = null;
            this.toolBarBackup.ImageListIndex = 6;
            this.toolBarBackup.Index = 6;
            this.toolBarBackup.Shortcut = System.Windows.Forms.Keys.None;
            this.toolBarBackup.Style = Teltavik.Slp.UI.CommandBars.ToolBarItemStyle.PushButton;
            this.toolBarBackup.Tag = null;
            this.toolBarBackup.Text = null;
            this.toolBarBackup.ToolBar = this.toolBarEx1;
            this.toolBarBackup.ToolTip = "Backup and Restore Scale Data";
            this.toolBarBackup.Visible = true;
            this.toolBarBackup.Click += new System.EventHandler(this.toolBarBackup_Click);
            // 
            // toolBarProgUpdate
            //
            this.toolBarProgUpdate.Checked = false;
            this.toolBarProgUpdate.ClickHandler = null;
            this.toolBarProgUpdate.ComboBox = null;
            this.toolBarProgUpdate.Dropped = false;
            this.toolBarProgUpdate.Enabled = true;
            this.toolBarProgUpdate.Image = null;
            this.toolBarProgUpdate.ImageListIndex = 7;
            this.toolBarProgUpdate.Index = 7;
            this.toolBarProgUpdate.Shortcut = System.Windows.Forms.Keys.None;
            this.toolBarProgUpdate.Style = Teltavik.Slp.UI.CommandBars.ToolBarItemStyle.PushButton;
            this.toolBarProgUpdate.Tag = null;
            this.toolBarProgUpdate.Text = null;
            this.toolBarProgUpdate.ToolBar = this.toolBarEx1;
            this.toolBarProgUpdate.ToolTip = "Update Scale Program";
            this.toolBarProgUpdate.Visible = true;
            this.toolBarProgUpdate.Click += new System.EventHandler(this.toolBarProgUpdate_Click);
            // 
            // toolBarJournal
            //
            this.toolBarJournal.Checked = false;
            this.toolBarJournal.ClickHandler = null;
            this.toolBarJournal.ComboBox = null;
            this.toolBarJournal.Dropped = false;
            this.toolBarJournal.Enabled = true;
            this.toolBarJournal.Image = null;
            this.toolBarJournal.ImageListIndex = 8;
            this.toolBarJournal.Index = 8;
            this.toolBarJournal.Shortcut = System.Windows.Forms.Keys.None;
            this.toolBarJournal.Style = Teltavik.Slp.UI.CommandBars.ToolBarItemStyle.PushButton;
            this.toolBarJournal.Tag = null;
            this.toolBarJournal.Text = null;
            this.toolBarJournal.ToolBar = this.toolBarEx1;
            this.toolBarJournal.ToolTip = "Service Journal";
            this.toolBarJournal.Visible = true;
            this.toolBarJournal.Click += new System.EventHandler(this.toolBarJournal_Click);
            // 
            // toolBarSeparator2
            //
            this.toolBarSeparator2.Checked = false;
            this.toolBarSeparator2.ClickHandler = null;
            this.toolBarSeparator2.ComboBox = null;
            this.toolBarSeparator2.Dropped = false;
            this.toolBarSeparator2.Enabled = true;
            this.toolBarSeparator2.Image = null;
            this.toolBarSeparator2.ImageListIndex = -1;
            this.toolBarSeparator2.Index = 9;
            this.toolBarSeparator2.Shortcut = System.Windows.Forms.Keys.None;
            this.toolBarSeparator2.Style = Teltavik.Slp.UI.CommandBars.ToolBarItemStyle.Separator;
            this.toolBarSeparator2.Tag = null;
            this.toolBarSeparator2.Text = null;
            this.toolBarSeparator2.ToolBar = this.toolBarEx1;
            this.toolBarSeparator2.ToolTip = null;
            this.toolBarSeparator2.Visible = true;
            // 
            // toolBarNewLabel
            //
            this.toolBarNewLabel.Checked = false;
            this.toolBarNewLabel.ClickHandler = null;
            this.toolBarNewLabel.ComboBox = null;
            this.toolBarNewLabel.Dropped = false;
            this.toolBarNewLabel.Enabled = true;
            this.toolBarNewLabel.Image = null;
            this.toolBarNewLabel.ImageListIndex = 9;
            this.toolBarNewLabel.Index = 10;
            this.toolBarNewLabel.Shortcut = System.Windows.Forms.Keys.None;
            this.toolBarNewLabel.Style = Teltavik.Slp.UI.CommandBars.ToolBarItemStyle.PushButton;
            this.toolBarNewLabel.Tag = null;
            this.toolBarNewLabel.Text = null;
            this.toolBarNewLabel.ToolBar = this.toolBarEx1;
            this.toolBarNewLabel.ToolTip = "New Label";
            this.toolBarNewLabel.Visible = true;
            this.toolBarNewLabel.Click += new System.EventHandler(this.toolBarNewLabel_Click);
            // 
            // toolBarEditLabel
            //
            this.toolBarEditLabel.Checked = false;
            this.toolBarEditLabel.ClickHandler = null;
            this.toolBarEditLabel.ComboBox = null;
            this.toolBarEditLabel.Dropped = false;
            this.toolBarEditLabel.Enabled = true;
            this.toolBarEditLabel.Image = null;
            this.toolBarEditLabel.ImageListIndex = 10;
            this.toolBarEditLabel.Index = 11;
            this.toolBarEditLabel.Shortcut = System.Windows.Forms.Keys.None;
            this.toolBarEditLabel.Style = Teltavik.Slp.UI.CommandBars.ToolBarItemStyle.PushButton;
            this.toolBarEditLabel.Tag = null;
            this.toolBarEditLabel.Text = null;
            this.toolBarEditLabel.ToolBar = this.toolBarEx1;
            this.toolBarEditLabel.ToolTip = "Edit Label";
            this.toolBarEditLabel.Visible = true;
            this.toolBarEditLabel.Click += new System.EventHandler(this.toolBarEditLabel_Click);
            // 
            // toolBarListUnit
            //
            this.toolBarListUnit.Checked = false;
            this.toolBarListUnit.ClickHandler = null;
            this.toolBarListUnit.ComboBox = null;
            this.toolBarListUnit.Dropped = false;
            this.toolBarListUnit.Enabled = true;
            this.toolBarListUnit.Image = null;
            this.toolBarListUnit.ImageListIndex = 11;
            this.toolBarListUnit.Index = 12;
            this.toolBarListUnit.Shortcut = System.Windows.Forms.Keys.None;
            this.toolBarListUnit.Style = Teltavik.Slp.UI.CommandBars.ToolBarItemStyle.PushButton;
            this.toolBarListUnit.Tag = null;
            this.toolBarListUnit.Text = null;
            this.toolBarListUnit.ToolBar = this.toolBarEx1;
            this.toolBarListUnit.ToolTip = "List Units";
            this.toolBarListUnit.Visible = true;
            this.toolBarListUnit.Click += new System.EventHandler(this.toolBarListUnit_Click);
            // 
            // toolBarNewLogo
            //
            this.toolBarNewLogo.Checked = false;
            this.toolBarNewLogo.ClickHandler = null;
            this.toolBarNewLogo.ComboBox = null;
            this.toolBarNewLogo.Dropped = false;
            this.toolBarNewLogo.Enabled = true;
            this.toolBarNewLogo.Image = null;
            this.toolBarNewLogo.ImageListIndex = 12;
            this.toolBarNewLogo.Index = 13;
            this.toolBarNewLogo.Shortcut = System.Windows.Forms.Keys.None;
            this.toolBarNewLogo.Style = Teltavik.Slp.UI.CommandBars.ToolBarItemStyle.PushButton;
            this.toolBarNewLogo.Tag = null;
            this.toolBarNewLogo.Text = null;
            this.toolBarNewLogo.ToolBar = this.toolBarEx1;
            this.toolBarNewLogo.ToolTip = "New Logo";
            this.toolBarNewLogo.Visible = true;
            this.toolBarNewLogo.Click += new System.EventHandler(this.toolBarNewLogo_Click);
            // 
            // toolBarEditLogo
            //
            this.toolBarEditLogo.Checked = false;
            this.toolBarEditLogo.ClickHandler = null;
            this.toolBarEditLogo.ComboBox = null;
            this.toolBarEditLogo.Dropped = false;
            this.toolBarEditLogo.Enabled = true;
            this.toolBarEditLogo.Image = null;
            this.toolBarEditLogo.ImageListIndex = 13;
            this.toolBarEditLogo.Index = 14;
            this.toolBarEditLogo.Shortcut = System.Windows.Forms.Keys.None;
            this.toolBarEditLogo.Style = Teltavik.Slp.UI.CommandBars.ToolBarItemStyle.PushButton;
            this.toolBarEditLogo.Tag = null;
            this.toolBarEditLogo.Text = null;
            this.toolBarEditLogo.ToolBar = this.toolBarEx1;
            this.toolBarEditLogo.ToolTip = "Edit Logo";
            this.toolBarEditLogo.Visible = true;
            this.toolBarEditLogo.Click += new System.EventHandler(this.toolBarEditLogo_Click);
            // 
            // toolBarListLogo
            //
            this.toolBarListLogo.Checked = false;
            this.toolBarListLogo.ClickHandler = null;
            this.toolBarListLogo.ComboBox = null;
            this.toolBarListLogo.Dropped = false;
            this.toolBarListLogo.Enabled = true;
            this.toolBarListLogo.Image = null;
            this.toolBarListLogo.ImageListIndex = 14;
            this.toolBarListLogo.Index = 15;
            this.toolBarListLogo.Shortcut = System.Windows.Forms.Keys.None;
            this.toolBarListLogo.Style = Teltavik.Slp.UI.CommandBars.ToolBarItemStyle.PushButton;
            this.toolBarListLogo.Tag = null;
            this.toolBarListLogo.Text = null;
            this.toolBarListLogo.ToolBar = this.toolBarEx1;
            this.toolBarListLogo.ToolTip = "Logo List";
            this.toolBarListLogo.Visible = true;
            this.toolBarListLogo.Click += new System.EventHandler(this.toolBarListLogo_Click);
            // 
            // toolBarSend
            //
            this.toolBarSend.Checked = false;
            this.toolBarSend.ClickHandler = null;
            this.toolBarSend.ComboBox = null;
            this.toolBarSend.Dropped = false;
            this.toolBarSend.Enabled = true;
            this.toolBarSend.Image = null;
            this.toolBarSend.ImageListIndex = 15;
            this.toolBarSend.Index = 16;
            this.toolBarSend.Shortcut = System.Windows.Forms.Keys.None;
            this.toolBarSend.Style = Teltavik.Slp.UI.CommandBars.ToolBarItemStyle.PushButton;
            this.toolBarSend.Tag = null;
            this.toolBarSend.Text = null;
            this.toolBarSend.ToolBar = this.toolBarEx1;
            this.toolBarSend.ToolTip = "Send to Scale";
            this.toolBarSend.Visible = true;
            this.toolBarSend.Click += new System.EventHandler(this.toolBarSend_Click);
            // 
            // toolBarReceive
            //
            this.toolBarReceive.Checked = false;
            this.toolBarReceive.ClickHandler = null;
            this.toolBarReceive.ComboBox = null;
            this.toolBarReceive.Dropped = false;
            this.toolBarReceive.Enabled = true;
            this.toolBarReceive.Image = null;
            this.toolBarReceive.ImageListIndex = 16;
            this.toolBarReceive.Index = 17;
            this.toolBarReceive.Shortcut = System.Windows.Forms.Keys.None;
            this.toolBarReceive.Style = Teltavik.Slp.UI.CommandBars.ToolBarItemStyle.PushButton;
            this.toolBarReceive.Tag = null;
            this.toolBarReceive.Text = null;
            this.toolBarReceive.ToolBar = this.toolBarEx1;
            this.toolBarReceive.ToolTip = "Receive from Scale";
            this.toolBarReceive.Visible = true;
            this.toolBarReceive.Click += new System.EventHandler(this.toolBarReceive_Click);
            // 
            // toolBarSeparator3
            //
            this.toolBarSeparator3.Checked = false;
            this.toolBarSeparator3.ClickHandler = null;
            this.toolBarSeparator3.ComboBox = null;
            this.toolBarSeparator3.Dropped = false;
            this.toolBarSeparator3.Enabled = true;
            this.toolBarSeparator3.Image = null;
            this.toolBarSeparator3.ImageListIndex = -1;
            this.toolBarSeparator3.Index = 18;
            this.toolBarSeparator3.Shortcut = System.Windows.Forms.Keys.None;
            this.toolBarSeparator3.Style = Teltavik.Slp.UI.CommandBars.ToolBarItemStyle.Separator;
            this.toolBarSeparator3.Tag = null;
            this.toolBarSeparator3.Text = null;
            this.toolBarSeparator3.ToolBar = this.toolBarEx1;
            this.toolBarSeparator3.ToolTip = null;
            this.toolBarSeparator3.Visible = true;
            // 
            // toolBarSetup
            //
            this.toolBarSetup.Checked = false;
            this.toolBarSetup.ClickHandler = null;
            this.toolBarSetup.ComboBox = null;
            this.toolBarSetup.Dropped = false;
            this.toolBarSetup.Enabled = true;
            this.toolBarSetup.Image = null;
            this.toolBarSetup.ImageListIndex = 17;
            this.toolBarSetup.Index = 19;
            this.toolBarSetup.Shortcut = System.Windows.Forms.Keys.None;
            this.toolBarSetup.Style = Teltavik.Slp.UI.CommandBars.ToolBarItemStyle.PushButton;
            this.toolBarSetup.Tag = null;
            this.toolBarSetup.Text = null;
            this.toolBarSetup.ToolBar = this.toolBarEx1;
            this.toolBarSetup.ToolTip = "Setup Utility";
            this.toolBarSetup.Visible = true;
            this.toolBarSetup.Click += new System.EventHandler(this.toolBarSetup_Click);
            // 
            // toolBarNewTitle
            //
            this.toolBarNewTitle.Checked = false;
            this.toolBarNewTitle.ClickHandler = null;
            this.toolBarNewTitle.ComboBox = null;
            this.toolBarNewTitle.Dropped = false;
            this.toolBarNewTitle.Enabled = true;
            this.toolBarNewTitle.Image = null;
            this.toolBarNewTitle.ImageListIndex = -1;
            this.toolBarNewTitle.Index = 20;
            this.toolBarNewTitle.Shortcut = System.Windows.Forms.Keys.None;
            this.toolBarNewTitle.Style = Teltavik.Slp.UI.CommandBars.ToolBarItemStyle.PushButton;
            this.toolBarNewTitle.Tag = null;
            this.toolBarNewTitle.Text = null;
            this.toolBarNewTitle.ToolBar = this.toolBarEx1;
            this.toolBarNewTitle.ToolTip = null;
            this.toolBarNewTitle.Visible = false;
            // 
            // toolBarEditTitle
            //
            this.toolBarEditTitle.Checked = false;
            this.toolBarEditTitle.ClickHandler = null;
            this.toolBarEditTitle.ComboBox = null;
            this.toolBarEditTitle.Dropped = false;
            this.toolBarEditTitle.Enabled = true;
            this.toolBarEditTitle.Image = null;
            this.toolBarEditTitle.ImageListIndex = -1;
            this.toolBarEditTitle.Index = 21;
            this.toolBarEditTitle.Shortcut = System.Windows.Forms.Keys.None;
            this.toolBarEditTitle.Style = Teltavik.Slp.UI.CommandBars.ToolBarItemStyle.PushButton;
            this.toolBarEditTitle.Tag = null;
            this.toolBarEditTitle.Text = null;
            this.toolBarEditTitle.ToolBar = this.toolBarEx1;
            this.toolBarEditTitle.ToolTip = null;
            this.toolBarEditTitle.Visible = false;
            // 
            // toolBarEx2
            // 
            this.toolBarEx2.BarType = Teltavik.Slp.UI.CommandBars.BarType.ToolBar;
            this.toolBarEx2.Dock = System.Windows.Forms.DockStyle.Top;
            this.toolBarEx2.ImageList = this.imageList2;
            this.toolBarEx2.Items.AddRange(new Teltavik.Slp.UI.CommandBars.ToolBarItem[] {
            this.toolBarSubLabel1,
            this.toolBarSubLabel2,
            this.toolBarSubLabel3,
            this.toolBarSubLabel4,
            this.toolBarSubLabel5,
            this.toolBarSubLabel6,
            this.toolBarSubLabel7,
            this.toolBarSubLabel8,
            this.toolBarSubLabelAll});
            this.toolBarEx2.Location = new System.Drawing.Point(11, 44);
            this.toolBarEx2.Name = "toolBarEx2";
            this.toolBarEx2.Size = new System.Drawing.Size(657, 36);
            this.toolBarEx2.TabIndex = 0;
            this.toolBarEx2.TabStop = false;
            // 
            // toolBarSubLabel1
            //
            this.toolBarSubLabel1.Checked = false;
            this.toolBarSubLabel1.ClickHandler = null;
            this.toolBarSubLabel1.ComboBox = null;
            this.toolBarSubLabel1.Dropped = true;
            this.toolBarSubLabel1.Enabled = true;
            this.toolBarSubLabel1.Image = null;
            this.toolBarSubLabel1.ImageListIndex = 0;
            this.toolBarSubLabel1.Index = 0;
            this.toolBarSubLabel1.Shortcut = System.Windows.Forms.Keys.None;
            this.toolBarSubLabel1.Style = Teltavik.Slp.UI.CommandBars.ToolBarItemStyle.PushButton;
            this.toolBarSubLabel1.Tag = null;
            this.toolBarSubLabel1.Text = null;
            this.toolBarSubLabel1.ToolBar = this.toolBarEx2;
            this.toolBarSubLabel1.ToolTip = "Sub-label 1";
            this.toolBarSubLabel1.Visible = true;
            this.toolBarSubLabel1.Click += new System.EventHandler(this.toolBarSubLabel1_Click);
            // 
            // toolBarSubLabel2
            //
            this.toolBarSubLabel2.Checked = false;
            this.toolBarSubLabel2.ClickHandler = null;
            this.toolBarSubLabel2.ComboBox = null;
            this.toolBarSubLabel2.Dropped = false;
            this.toolBarSubLabel2.Enabled = true;
            this.toolBarSubLabel2.Image = null;
            this.toolBarSubLabel2.ImageListIndex = 1;
            this.toolBarSubLabel2.Index = 1;
            this.toolBarSubLabel2.Shortcut = System.Windows.Forms.Keys.None;
            this.toolBarSubLabel2.Style = Teltavik.Slp.UI.CommandBars.ToolBarItemStyle.PushButton;
            this.toolBarSubLabel2.Tag = null;
            this.toolBarSubLabel2.Text = null;
            this.toolBarSubLabel2.ToolBar = this.toolBarEx2;
            this.toolBarSubLabel2.ToolTip = "Sub-label 2";
            this.toolBarSubLabel2.Visible = true;
            this.toolBarSubLabel2.Click += new System.EventHandler(this.toolBarSubLabel2_Click);
            // 
            // toolBarSubLabel3
            //
            this.toolBarSubLabel3.Checked = false;
            this.toolBarSubLabel3.ClickHandler = null;
            this.toolBarSubLabel3.ComboBox = null;
            this.toolBarSubLabel3.Dropped = false;
            this.toolBarSubLabel3.Enabled = true;
            this.toolBarSubLabel3.Image = null;
            this.toolBarSubLabel3.ImageListIndex = 2;
            this.toolBarSubLabel3.Index = 2;
            this.toolBarSubLabel3.Shortcut = System.Windows.Forms.Keys.None;
            this.toolBarSubLabel3.Style = Teltavik.Slp.UI.CommandBars.ToolBarItemStyle.PushButton;
            this.toolBarSubLabel3.Tag = null;
            this.toolBarSubLabel3.Text = null;
            this.toolBarSubLabel3.ToolBar = this.toolBarEx2;
            this.toolBarSubLabel3.ToolTip = "Sub-label 3";
            this.toolBarSubLabel3.Visible = true;
            this.toolBarSubLabel3.Click += new System.EventHandler(this.toolBarSubLabel3_Click);
            // 
            // toolBarSubLabel4
            //
            this.toolBarSubLabel4.Checked = false;
            this.toolBarSubLabel4.ClickHandler = null;
            this.toolBarSubLabel4.ComboBox = null;
            this.toolBarSubLabel4.Dropped = false;
            this.toolBarSubLabel4.Enabled = true;
            this.toolBarSubLabel4.Image = null;
            this.toolBarSubLabel4.ImageListIndex = 3;
            this.toolBarSubLabel4.Index = 3;
            this.toolBarSubLabel4.Shortcut = System.Windows.Forms.Keys.None;
            this.toolBarSubLabel4.Style = Teltavik.Slp.UI.CommandBars.ToolBarItemStyle.PushButton;
            this.toolBarSubLabel4.Tag = null;
            this.toolBarSubLabel4.Text = null;
            this.toolBarSubLabel4.ToolBar = this.toolBarEx2;
            this.toolBarSubLabel4.ToolTip = "Sub-label 4";
            this.toolBarSubLabel4.Visible = true;
            this.toolBarSubLabel4.Click += new System.EventHandler(this.toolBarSubLabel4_Click);
            // 
            // toolBarSubLabel5
            //
            this.toolBarSubLabel5.Checked = false;
            this.toolBarSubLabel5.ClickHandler = null;
            this.toolBarSubLabel5.ComboBox = null;
            this.toolBarSubLabel5.Dropped = false;
            this.toolBarSubLabel5.Enabled = true;
            this.toolBarSubLabel5.Image = null;
            this.toolBarSubLabel5.ImageListIndex = 4;
            this.toolBarSubLabel5.Index = 4;
            this.toolBarSubLabel5.Shortcut = System.Windows.Forms.Keys.None;
            this.toolBarSubLabel5.Style = Teltavik.Slp.UI.CommandBars.ToolBarItemStyle.PushButton;
            this.toolBarSubLabel5.Tag = null;
            this.toolBarSubLabel5.Text = null;
            this.toolBarSubLabel5.ToolBar = this.toolBarEx2;
            this.toolBarSubLabel5.ToolTip = "Sub-label 5";
            this.toolBarSubLabel5.Visible = true;
            this.toolBarSubLabel5.Click += new System.EventHandler(this.toolBarSubLabel5_Click);
            // 
            // toolBarSubLabel6
            //
            this.toolBarSubLabel6.Checked = false;
            this.toolBarSubLabel6.ClickHandler = null;
            this.toolBarSubLabel6.ComboBox = null;
            this.toolBarSubLabel6.Dropped = false;
            this.toolBarSubLabel6.Enabled = true;
            this.toolBarSubLabel6.Image = null;
            this.toolBarSubLabel6.ImageListIndex = 5;
            this.toolBarSubLabel6.Index = 5;
            this.toolBarSubLabel6.Shortcut = System.Windows.Forms.Keys.None;
            this.toolBarSubLabel6.Style = Teltavik.Slp.UI.CommandBars.ToolBarItemStyle.PushButton;
            this.toolBarSubLabel6.Tag = null;
            this.toolBarSubLabel6.Text = null;
            this.toolBarSubLabel6.ToolBar = this.toolBarEx2;
            this.toolBarSubLabel6.ToolTip = "Sub-label 6";
            this.toolBarSubLabel6.Visible = true;
            this.toolBarSubLabel6.Click += new System.EventHandler(this.toolBarSubLabel6_Click);
            // 
            // toolBarSubLabel7
            //
            this.toolBarSubLabel7.Checked = false;
            this.toolBarSubLabel7.ClickHandler = null;
            this.toolBarSubLabel7.ComboBox = null;
            this.toolBarSubLabel7.Dropped = false;
            this.toolBarSubLabel7.Enabled = true;
            this.toolBarSubLabel7.Image = null;
            this.toolBarSubLabel7.ImageListIndex = 6;
            this.toolBarSubLabel7.Index = 6;
            this.toolBarSubLabel7.Shortcut = System.Windows.Forms.Keys.None;
            this.toolBarSubLabel7.Style = Teltavik.Slp.UI.CommandBars.ToolBarItemStyle.PushButton;
            this.toolBarSubLabel7.Tag = null;
            this.toolBarSubLabel7.Text = null;
            this.toolBarSubLabel7.ToolBar = this.toolBarEx2;
            this.toolBarSubLabel7.ToolTip = "Sub-label 7";
            this.toolBarSubLabel7.Visible = true;
            this.toolBarSubLabel7.Click += new System.EventHandler(this.toolBarSubLabel7_Click);
            // 
            // toolBarSubLabel8
            //
            this.toolBarSubLabel8.Checked = false;
            this.toolBarSubLabel8.ClickHandler = null;
            this.toolBarSubLabel8.ComboBox = null;
            this.toolBarSubLabel8.Dropped = false;
            this.toolBarSubLabel8.Enabled = true;
            this.toolBarSubLabel8.Image = null;
            this.toolBarSubLabel8.ImageListIndex = 7;
            this.toolBarSubLabel8.Index = 7;
            this.toolBarSubLabel8.Shortcut = System.Windows.Forms.Keys.None;
            this.toolBarSubLabel8.Style = Teltavik.Slp.UI.CommandBars.ToolBarItemStyle.PushButton;
            this.toolBarSubLabel8.Tag = null;
            this.toolBarSubLabel8.Text = null;
            this.toolBarSubLabel8.ToolBar = this.toolBarEx2;
            this.toolBarSubLabel8.ToolTip = "Sub-label 8";
            this.toolBarSubLabel8.Visible = true;
            this.toolBarSubLabel8.Click += new System.EventHandler(this.toolBarSubLabel8_Click);
            // 
            // toolBarSubLabelAll
            //
            this.toolBarSubLabelAll.Checked = false;
            this.toolBarSubLabelAll.ClickHandler = null;
            this.toolBarSubLabelAll.ComboBox = null;
            this.toolBarSubLabelAll.Dropped = false;
            this.toolBarSubLabelAll.Enabled = true;
            this.toolBarSubLabelAll.Image = null;
            this.toolBarSubLabelAll.ImageListIndex = 8;
            this.toolBarSubLabelAll.Index = 8;
            this.toolBarSubLabelAll.Shortcut = System.Windows.Forms.Keys.None;
            this.toolBarSubLabelAll.Style = Teltavik.Slp.UI.CommandBars.ToolBarItemStyle.PushButton;
            this.toolBarSubLabelAll.Tag = null;
            this.toolBarSubLabelAll.Text = null;
            this.toolBarSubLabelAll.ToolBar = this.toolBarEx2;
            this.toolBarSubLabelAll.ToolTip = "All sub-labels";
            this.toolBarSubLabelAll.Visible = true;
            this.toolBarSubLabelAll.Click += new System.EventHandler(this.toolBarSubLabelAll_Click);
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemFile,
            this.menuItemEdit,
            this.menuItemView,
            this.menuItemLabel,
            this.menuItemLogo,
            this.menuItemTitles,
            this.menuItemInsert,
            this.menuItemComms,
            this.menuItemTools,
            this.menuItemWindow,
            this.menuItemHelp});
            // 
            // menuItemFile
            // 
            this.menuItemFile.ClickHandler = null;
            this.menuItemFile.Icon = null;
            this.menuItemFile.IconTransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.menuItemFile.ImageIndex = -1;
            this.menuItemFile.ImageList = null;
            this.menuItemFile.Index = 0;
            this.menuItemFile.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuChangeDb,
            this.menuOpenLib,
            this.menuSaveLib,
            this.menuSaveAsLib,
            this.menuCopyToMaster,
            this.menuOpenConfigFile,
            this.menuRefreshSetup,
            this.menuClose,
            this.menuItem9,
            this.menuExit});
            this.menuItemFile.Operation = null;
            this.menuItemFile.OwnerDraw = true;
            this.menuItemFile.ShortcutText = "";
            this.menuItemFile.Text = "&File";
            this.menuItemFile.Popup += new System.EventHandler(this.menuItemFile_Popup);
            // 
            // menuChangeDb
            // 
            this.menuChangeDb.ClickHandler = null;
            this.menuChangeDb.Icon = null;
            this.menuChangeDb.IconTransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.menuChangeDb.ImageIndex = 1;
            this.menuChangeDb.ImageList = this.SmallimageList;
            this.menuChangeDb.Index = 0;
            this.menuChangeDb.Operation = null;
            this.menuChangeDb.OwnerDraw = true;
            this.menuChangeDb.ShortcutText = "";
            this.menuChangeDb.Text = "Change Database";
            this.menuChangeDb.Click += new System.EventHandler(this.menuChangeDb_Click);
            // 
            // menuOpenLib
            // 
            this.menuOpenLib.ClickHandler = null;
            this.menuOpenLib.Icon = null;
            this.menuOpenLib.IconTransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.menuOpenLib.ImageIndex = 1;
            this.menuOpenLib.ImageList = this.SmallimageList;
            this.menuOpenLib.Index = 1;
            this.menuOpenLib.Operation = "menuOpenLib";
            this.menuOpenLib.OwnerDraw = true;
            this.menuOpenLib.ShortcutText = "";
            this.menuOpenLib.Text = "&Open Library";
            this.menuOpenLib.Click += new System.EventHandler(this.menuOpenLib_Click);
            // 
            // menuSaveLib
            // 
            this.menuSaveLib.ClickHandler = null;
            this.menuSaveLib.Icon = null;
            this.menuSaveLib.IconTransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.menuSaveLib.ImageIndex = 2;
            this.menuSaveLib.ImageList = this.SmallimageList;
            this.menuSaveLib.Index = 2;
            this.menuSaveLib.Operation = "menuSaveLib";
            this.menuSaveLib.OwnerDraw = true;
            this.menuSaveLib.ShortcutText = "";
            this.menuSaveLib.Text = "&Save Library";
            this.menuSaveLib.Click += new System.EventHandler(this.menuSaveLib_Click);
            // 
            // menuSaveAsLib
            // 
            this.menuSaveAsLib.ClickHandler = null;
            this.menuSaveAsLib.Icon = null;
            this.menuSaveAsLib.IconTransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.menuSaveAsLib.ImageIndex = 2;
            this.menuSaveAsLib.ImageList = this.SmallimageList;
            this.menuSaveAsLib.Index = 3;
            this.menuSaveAsLib.Operation = "menuSaveAsLib";
            this.menuSaveAsLib.OwnerDraw = true;
            this.menuSaveAsLib.ShortcutText = "";
            this.menuSaveAsLib.Text = "Save &As";
            this.menuSaveAsLib.Click += new System.EventHandler(this.menuSaveAsLib_Click);
            // 
            // menuCopyToMaster
            // 
            this.menuCopyToMaster.ClickHandler = null;
            this.menuCopyToMaster.Icon = null;
            this.menuCopyToMaster.IconTransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.menuCopyToMaster.ImageIndex = 2;
            this.menuCopyToMaster.ImageList = this.SmallimageList;
            this.menuCopyToMaster.Index = 4;
            this.menuCopyToMaster.Operation = "menuCopyToMaster";
            this.menuCopyToMaster.OwnerDraw = true;
            this.menuCopyToMaster.ShortcutText = "";
            this.menuCopyToMaster.Text = "Copy to &Master Library";
            this.menuCopyToMaster.Click += new System.EventHandler(this.menuCopyToMaster_Click);
            // 
            // menuOpenConfigFile
            // 
            this.menuOpenConfigFile.ClickHandler = null;
            this.menuOpenConfigFile.Icon = null;
            this.menuOpenConfigFile.IconTransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.menuOpenConfigFile.ImageIndex = 1;
            this.menuOpenConfigFile.ImageList = this.SmallimageList;
            this.menuOpenConfigFile.Index = 5;
            this.menuOpenConfigFile.Operation = "menuOpenConfigFile";
            this.menuOpenConfigFile.OwnerDraw = true;
            this.menuOpenConfigFile.ShortcutText = "";
            this.menuOpenConfigFile.Text = "Open Config.Data &File";
            this.menuOpenConfigFile.Click += new System.EventHandler(this.menuOpenConfigFile_Click);
            // 
            // menuRefreshSetup
            // 
            this.menuRefreshSetup.ClickHandler = null;
            this.menuRefreshSetup.Icon = null;
            this.menuRefreshSetup.IconTransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.menuRefreshSetup.ImageIndex = 4;
            this.menuRefreshSetup.ImageList = this.SmallimageList;
            this.menuRefreshSetup.Index = 6;
            this.menuRefreshSetup.Operation = "menuRefreshSetup";
            this.menuRefreshSetup.OwnerDraw = true;
            this.menuRefreshSetup.ShortcutText = "";
            this.menuRefreshSetup.Text = "&Refresh Setup";
            this.menuRefreshSetup.Click += new System.EventHandler(this.menuRefreshSetup_Click);
            // 
            // menuClose
            // 
            this.menuClose.ClickHandler = null;
            this.menuClose.Icon = null;
            this.menuClose.IconTransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.menuClose.ImageIndex = 10;
            this.menuClose.ImageList = this.SmallimageList;
            this.menuClose.Index = 7;
            this.menuClose.Operation = "menuClose";
            this.menuClose.OwnerDraw = true;
            this.menuClose.ShortcutText = "";
            this.menuClose.Text = "&Close";
            this.menuClose.Click += new System.EventHandler(this.menuClose_Click);
            // 
            // menuItem9
            // 
            this.menuItem9.ClickHandler = null;
            this.menuItem9.Icon = null;
            this.menuItem9.IconTransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.menuItem9.ImageIndex = -1;
            this.menuItem9.ImageList = null;
            this.menuItem9.Index = 8;
            this.menuItem9.Operation = null;
            this.menuItem9.OwnerDraw = true;
            this.menuItem9.ShortcutText = "";
            this.menuItem9.Text = "-";
            // 
            // menuExit
            // 
            this.menuExit.ClickHandler = null;
            this.menuExit.Icon = null;
            this.menuExit.IconTransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.menuExit.ImageIndex = 19;
            this.menuExit.ImageList = this.SmallimageList;
            this.menuExit.Index = 9;
            this.menuExit.Operation = "menuExit";
            this.menuExit.OwnerDraw = true;
            this.menuExit.ShortcutText = "";
            this.menuExit.Text = "E&xit";
            this.menuExit.Click += new System.EventHandler(this.menuExit_Click);
            // 
            // menuItemEdit
            // 
            this.menuItemEdit.ClickHandler = null;
            this.menuItemEdit.Icon = null;
            this.menuItemEdit.IconTransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.menuItemEdit.ImageIndex = -1;
            this.menuItemEdit.ImageList = null;
            this.menuItemEdit.Index = 1;
            this.menuItemEdit.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuUndo,
            this.menuRedo,
            this.menuEditSep1,
            this.menuCut,
            this.menuCopy,
            this.menuPaste,
            this.menuDelete,
            this.menuEditSep2,
            this.menuViewUnitList1,
            this.menuEditField,
            this.menuEditProperty,
            this.menuDisableField,
            this.menuEditDisabled,
            this.menuEditSep3,
            this.menuDumpLblContent1});
            this.menuItemEdit.Operation = null;
            this.menuItemEdit.ShortcutText = "";
            this.menuItemEdit.Text = "&Edit";
            this.menuItemEdit.Popup += new System.EventHandler(this.menuItemEdit_Popup);
            // 
            // menuUndo
            // 
            this.menuUndo.ClickHandler = null;
            this.menuUndo.Icon = null;
            this.menuUndo.IconTransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.menuUndo.ImageIndex = 36;
            this.menuUndo.ImageList = this.SmallimageList;
            this.menuUndo.Index = 0;
            this.menuUndo.Operation = "menuUndo";
            this.menuUndo.OwnerDraw = true;
            this.menuUndo.Shortcut = System.Windows.Forms.Shortcut.CtrlZ;
            this.menuUndo.ShortcutText = "Ctrl+Z";
            this.menuUndo.Text = "&Undo";
            this.menuUndo.Click += new System.EventHandler(this.menuUndo_Click);
            // 
            // menuRedo
            // 
            this.menuRedo.ClickHandler = null;
            this.menuRedo.Icon = null;
            this.menuRedo.IconTransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.menuRedo.ImageIndex = 37;
            this.menuRedo.ImageList = this.SmallimageList;
            this.menuRedo.Index = 1;
            this.menuRedo.Operation = "menuRedo";
            this.menuRedo.OwnerDraw = true;
            this.menuRedo.Shortcut = System.Windows.Forms.Shortcut.CtrlY;
            this.menuRedo.ShortcutText = "Ctrl+Y";
            this.menuRedo.Text = "&Redo";
            this.menuRedo.Click += new System.EventHandler(this.menuRedo_Click);
            // 
            // menuEditSep1
            // 
            this.menuEditSep1.ClickHandler = null;
            this.menuEditSep1.Icon = null;
            this.menuEditSep1.IconTransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.menuEditSep1.ImageIndex = -1;
            this.menuEditSep1.ImageList = null;
            this.menuEditSep1.Index = 2;
            this.menuEditSep1.Operation = null;
            this.menuEditSep1.OwnerDraw = true;
            this.menuEditSep1.ShortcutText = "";
            this.menuEditSep1.Text = "-";
            // 
            // menuCut
            // 
            this.menuCut.ClickHandler = null;
            this.menuCut.Icon = null;
            this.menuCut.IconTransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.menuCut.ImageIndex = 38;
            this.menuCut.ImageList = this.SmallimageList;
            this.menuCut.Index = 3;
            this.menuCut.Operation = "menuCut";
            this.menuCut.OwnerDraw = true;
            this.menuCut.Shortcut = System.Windows.Forms.Shortcut.CtrlX;
            this.menuCut.ShortcutText = "Ctrl+X";
            this.menuCut.Text = "Cu&t";
            this.menuCut.Click += new System.EventHandler(this.menuCut_Click);
            // 
            // menuCopy
            // 
            this.menuCopy.ClickHandler = null;
            this.menuCopy.Icon = null;
            this.menuCopy.IconTransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.menuCopy.ImageIndex = 39;
            this.menuCopy.ImageList = this.SmallimageList;
            this.menuCopy.Index = 4;
            this.menuCopy.Operation = "menuCopy";
            this.menuCopy.OwnerDraw = true;
            this.menuCopy.Shortcut = System.Windows.Forms.Shortcut.CtrlC;
            this.menuCopy.ShortcutText = "Ctrl+C";
            this.menuCopy.Text = "&Copy";
            this.menuCopy.Click += new System.EventHandler(this.menuCopy_Click);
            // 
            // menuPaste
            // 
            this.menuPaste.ClickHandler = null;
            this.menuPaste.Icon = null;
            this.menuPaste.IconTransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.menuPaste.ImageIndex = 40;
            this.menuPaste.ImageList = this.SmallimageList;
            this.menuPaste.Index = 5;
            this.menuPaste.Operation = "menuPaste";
            this.menuPaste.OwnerDraw = true;
            this.menuPaste.Shortcut = System.Windows.Forms.Shortcut.CtrlV;
            this.menuPaste.ShortcutText = "Ctrl+V";
            this.menuPaste.Text = "&Paste";
            this.menuPaste.Click += new System.EventHandler(this.menuPaste_Click);
            // 
            // menuDelete
            // 
            this.menuDelete.ClickHandler = null;
            this.menuDelete.Icon = null;
            this.menuDelete.IconTransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.menuDelete.ImageIndex = 41;
            this.menuDelete.ImageList = this.SmallimageList;
            this.menuDelete.Index = 6;
            this.menuDelete.Operation = "menuDelete";
            this.menuDelete.OwnerDraw = true;
            this.menuDelete.ShortcutText = "";
            this.menuDelete.Text = "&Delete";
            this.menuDelete.Click += new System.EventHandler(this.menuDelete_Click);
            // 
            // menuEditSep2
            // 
            this.menuEditSep2.ClickHandler = null;
            this.menuEditSep2.Icon = null;
            this.menuEditSep2.IconTransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.menuEditSep2.ImageIndex = -1;
            this.menuEditSep2.ImageList = null;
            this.menuEditSep2.Index = 7;
            this.menuEditSep2.Operation = null;
            this.menuEditSep2.OwnerDraw = true;
            this.menuEditSep2.ShortcutText = "";
            this.menuEditSep2.Text = "-";
            // 
            // menuViewUnitList1
            // 
            this.menuViewUnitList1.ClickHandler = null;
            this.menuViewUnitList1.Icon = null;
            this.menuViewUnitList1.IconTransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.menuViewUnitList1.ImageIndex = 13;
            this.menuViewUnitList1.ImageList = this.SmallimageList;
            this.menuViewUnitList1.Index = 8;
            this.menuViewUnitList1.Operation = "menuViewUnitList";
            this.menuViewUnitList1.OwnerDraw = true;
            this.menuViewUnitList1.ShortcutText = "";
            this.menuViewUnitList1.Text = "&View Unit List...";
            this.menuViewUnitList1.Click += new System.EventHandler(this.menuViewUnitList_Click);
            // 
            // menuEditField
            // 
            this.menuEditField.ClickHandler = null;
            this.menuEditField.Icon = null;
            this.menuEditField.IconTransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.menuEditField.ImageIndex = 42;
            this.menuEditField.ImageList = this.SmallimageList;
            this.menuEditField.Index = 9;
            this.menuEditField.Operation = "menuEditField";
            this.menuEditField.OwnerDraw = true;
            this.menuEditField.ShortcutText = "";
            this.menuEditField.Text = "Edit Field &Titles...";
            this.menuEditField.Click += new System.EventHandler(this.menuEditField_Click);
            // 
            // menuEditProperty
            // 
            this.menuEditProperty.ClickHandler = null;
            this.menuEditProperty.Icon = null;
            this.menuEditProperty.IconTransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.menuEditProperty.ImageIndex = 43;
            this.menuEditProperty.ImageList = this.SmallimageList;
            this.menuEditProperty.Index = 10;
            this.menuEditProperty.Operation = "menuEditProperty";
            this.menuEditProperty.OwnerDraw = true;
            this.menuEditProperty.ShortcutText = "";
            this.menuEditProperty.Text = "&Edit Properties...";
            this.menuEditProperty.Click += new System.EventHandler(this.menuEditProperty_Click);
            // 
            // menuDisableField
            // 
            this.menuDisableField.ClickHandler = null;
            this.menuDisableField.Icon = null;
            this.menuDisableField.IconTransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.menuDisableField.ImageIndex = 44;
            this.menuDisableField.ImageList = this.SmallimageList;
            this.menuDisableField.Index = 11;
            this.menuDisableField.Operation = "menuDisableField";
            this.menuDisableField.OwnerDraw = true;
            this.menuDisableField.ShortcutText = "";
            this.menuDisableField.Text = "Disa&ble Field";
            this.menuDisableField.Click += new System.EventHandler(this.menuDisableField_Click);
            // 
            // menuEditDisabled
            // 
            this.menuEditDisabled.ClickHandler = null;
            this.menuEditDisabled.Icon = null;
            this.menuEditDisabled.IconTransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.menuEditDisabled.ImageIndex = 45;
            this.menuEditDisabled.ImageList = this.SmallimageList;
            this.menuEditDisabled.Index = 12;
            this.menuEditDisabled.Operation = "menuEditDisabled";
            this.menuEditDisabled.OwnerDraw = true;
            this.menuEditDisabled.ShortcutText = "";
            this.menuEditDisabled.Text = "Edit Disabled &Fields...";
            this.menuEditDisabled.Click += new System.EventHandler(this.menuEditDisabled_Click);
            // 
            // menuEditSep3
            // 
            this.menuEditSep3.ClickHandler = null;
            this.menuEditSep3.Icon = null;
            this.menuEditSep3.IconTransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.menuEditSep3.ImageIndex = -1;
            this.menuEditSep3.ImageList = null;
            this.menuEditSep3.Index = 13;
            this.menuEditSep3.Operation = null;
            this.menuEditSep3.OwnerDraw = true;
            this.menuEditSep3.ShortcutText = "";
            this.menuEditSep3.Text = "-";
            // 
            // menuDumpLblContent1
            // 
            this.menuDumpLblContent1.ClickHandler = null;
            this.menuDumpLblContent1.Icon = null;
            this.menuDumpLblContent1.IconTransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.menuDumpLblContent1.ImageIndex = 46;
            this.menuDumpLblContent1.ImageList = this.SmallimageList;
            this.menuDumpLblContent1.Index = 14;
            this.menuDumpLblContent1.Operation = "menuDumpLabel";
            this.menuDumpLblContent1.OwnerDraw = true;
            this.menuDumpLblContent1.ShortcutText = "";
            this.menuDumpLblContent1.Text = "&Dump Label Contents";
            this.menuDumpLblContent1.Click += new System.EventHandler(this.menuDumpLblContent1_Click);
            // 
            // menuItemView
            // 
            this.menuItemView.ClickHandler = null;
            this.menuItemView.Icon = null;
            this.menuItemView.IconTransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.menuItemView.ImageIndex = -1;
            this.menuItemView.ImageList = null;
            this.menuItemView.Index = 2;
            this.menuItemView.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuViewSubLabels,
            this.menuViewSep1,
            this.menuViewEventLog,
            this.menuViewSep2,
            this.menuIconView,
            this.menuLstView,
            this.menuViewSep3,
            this.menuZoom,
            this.menuGrid,
            this.menuToolbar,
            this.menuToolbarSubLabel,
            this.menuStatusBar});
            this.menuItemView.Operation = null;
            this.menuItemView.ShortcutText = "";
            this.menuItemView.Text = "&View";
            this.menuItemView.Popup += new System.EventHandler(this.menuItemView_Popup);
            // 
            // menuViewSubLabels
            // 
            this.menuViewSubLabels.ClickHandler = null;
            this.menuViewSubLabels.Icon = null;
            this.menuViewSubLabels.IconTransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.menuViewSubLabels.ImageIndex = 47;
            this.menuViewSubLabels.ImageList = this.SmallimageList;
            this.menuViewSubLabels.Index = 0;
            this.menuViewSubLabels.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuSubLabelAll,
            this.menuSubLabel1,
            this.menuSubLabel2,
            this.menuSubLabel3,
            this.menuSubLabel4,
            this.menuSubLabel5,
            this.menuSubLabel6,
            this.menuSubLabel7,
            this.menuSubLabel8,
            this.menuSubLabelDefine});
            this.menuViewSubLabels.Operation = "menuViewSubLabels";
            this.menuViewSubLabels.OwnerDraw = true;
            this.menuViewSubLabels.ShortcutText = "";
            this.menuViewSubLabels.Text = "Sub-&Labels";
            // 
            // menuSubLabelAll
            // 
            this.menuSubLabelAll.ClickHandler = null;
            this.menuSubLabelAll.Icon = null;
            this.menuSubLabelAll.IconTransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.menuSubLabelAll.ImageIndex = -1;
            this.menuSubLabelAll.ImageList = null;
            this.menuSubLabelAll.Index = 0;
            this.menuSubLabelAll.Operation = "0";
            this.menuSubLabelAll.OwnerDraw = true;
            this.menuSubLabelAll.ShortcutText = "";
            this.menuSubLabelAll.Text = "&All";
            this.menuSubLabelAll.Click += new System.EventHandler(this.SubLabel_Click);
            // 
            // menuSubLabel1
            // 
            this.menuSubLabel1.ClickHandler = null;
            this.menuSubLabel1.Icon = null;
            this.menuSubLabel1.IconTransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.menuSubLabel1.ImageIndex = -1;
            this.menuSubLabel1.ImageList = null;
            this.menuSubLabel1.Index = 1;
            this.menuSubLabel1.Operation = "1";
            this.menuSubLabel1.OwnerDraw = true;
            this.menuSubLabel1.ShortcutText = "";
            this.menuSubLabel1.Text = "Sub-Label 1";
            this.menuSubLabel1.Click += new System.EventHandler(this.SubLabel_Click);
            // 
            // menuSubLabel2
            // 
            this.menuSubLabel2.ClickHandler = null;
            this.menuSubLabel2.Icon = null;
            this.menuSubLabel2.IconTransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.menuSubLabel2.ImageIndex = -1;
            this.menuSubLabel2.ImageList = null;
            this.menuSubLabel2.Index = 2;
            this.menuSubLabel2.Operation = "2";
            this.menuSubLabel2.OwnerDraw = true;
            this.menuSubLabel2.ShortcutText = "";
            this.menuSubLabel2.Text = "Sub-Label 2";
            this.menuSubLabel2.Click += new System.EventHandler(this.SubLabel_Click);
            // 
            // menuSubLabel3
            // 
            this.menuSubLabel3.ClickHandler = null;
            this.menuSubLabel3.Icon = null;
            this.menuSubLabel3.IconTransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.menuSubLabel3.ImageIndex = -1;
            this.menuSubLabel3.ImageList = null;
            this.menuSubLabel3.Index = 3;
            this.menuSubLabel3.Operation = "3";
            this.menuSubLabel3.OwnerDraw = true;
            this.menuSubLabel3.ShortcutText = "";
            this.menuSubLabel3.Text = "Sub-Label 3";
            this.menuSubLabel3.Click += new System.EventHandler(this.SubLabel_Click);
            // 
            // menuSubLabel4
            // 
            this.menuSubLabel4.ClickHandler = null;
            this.menuSubLabel4.Icon = null;
            this.menuSubLabel4.IconTransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.menuSubLabel4.ImageIndex = -1;
            this.menuSubLabel4.ImageList = null;
            this.menuSubLabel4.Index = 4;
            this.menuSubLabel4.Operation = "4";
            this.menuSubLabel4.OwnerDraw = true;
            this.menuSubLabel4.ShortcutText = "";
            this.menuSubLabel4.Text = "Sub-Label 4";
            this.menuSubLabel4.Click += new System.EventHandler(this.SubLabel_Click);
            // 
            // menuSubLabel5
            // 
            this.menuSubLabel5.ClickHandler = null;
            this.menuSubLabel5.Icon = null;
            this.menuSubLabel5.IconTransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.menuSubLabel5.ImageIndex = -1;
            this.menuSubLabel5.ImageList = null;
            this.menuSubLabel5.Index = 5;
            this.menuSubLabel5.Operation = "5";
            this.menuSubLabel5.OwnerDraw = true;
            this.menuSubLabel5.ShortcutText = "";
            this.menuSubLabel5.Text = "Sub-Label 5";
            this.menuSubLabel5.Click += new System.EventHandler(this.SubLabel_Click);
            // 
            // menuSubLabel6
            // 
            this.menuSubLabel6.ClickHandler = null;
            this.menuSubLabel6.Icon = null;
            this.menuSubLabel6.IconTransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.menuSubLabel6.ImageIndex = -1;
            this.menuSubLabel6.ImageList = null;
            this.menuSubLabel6.Index = 6;
            this.menuSubLabel6.Operation = "6";
            this.menuSubLabel6.OwnerDraw = true;
            this.menuSubLabel6.ShortcutText = "";
            this.menuSubLabel6.Text = "Sub-Label 6";
            this.menuSubLabel6.Click += new System.EventHandler(this.SubLabel_Click);
            // 
            // menuSubLabel7
            // 
            this.menuSubLabel7.ClickHandler = null;
            this.menuSubLabel7.Icon = null;
            this.menuSubLabel7.IconTransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.menuSubLabel7.ImageIndex = -1;
            this.menuSubLabel7.ImageList = null;
            this.menuSubLabel7.Index = 7;
            this.menuSubLabel7.Operation = "7";
            this.menuSubLabel7.OwnerDraw = true;
            this.menuSubLabel7.ShortcutText = "";
            this.menuSubLabel7.Text = "Sub-Label 7";
            this.menuSubLabel7.Click += new System.EventHandler(this.SubLabel_Click);
            // 
            // menuSubLabel8
            // 
            this.menuSubLabel8.ClickHandler = null;
            this.menuSubLabel8.Icon = null;
            this.menuSubLabel8.IconTransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.menuSubLabel8.ImageIndex = -1;
            this.menuSubLabel8.ImageList = null;
            this.menuSubLabel8.Index = 8;
            this.menuSubLabel8.Operation = "8";
            this.menuSubLabel8.OwnerDraw = true;
            this.menuSubLabel8.ShortcutText = "";
            this.menuSubLabel8.Text = "Sub-Label 8";
            this.menuSubLabel8.Click += new System.EventHandler(this.SubLabel_Click);
            // 
            // menuSubLabelDefine
            // 
            this.menuSubLabelDefine.ClickHandler = null;
            this.menuSubLabelDefine.Icon = null;
            this.menuSubLabelDefine.IconTransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.menuSubLabelDefine.ImageIndex = -1;
            this.menuSubLabelDefine.ImageList = null;
            this.menuSubLabelDefine.Index = 9;
            this.menuSubLabelDefine.Operation = "menuSubLabelDefine";
            this.menuSubLabelDefine.OwnerDraw = true;
            this.menuSubLabelDefine.ShortcutText = "";
            this.menuSubLabelDefine.Text = "&Define...";
            this.menuSubLabelDefine.Click += new System.EventHandler(this.menuSubLabelDefine_Click);
            // 
            // menuViewSep1
            // 
            this.menuViewSep1.ClickHandler = null;
            this.menuViewSep1.Icon = null;
            this.menuViewSep1.IconTransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.menuViewSep1.ImageIndex = -1;
            this.menuViewSep1.ImageList = null;
            this.menuViewSep1.Index = 1;
            this.menuViewSep1.Operation = null;
            this.menuViewSep1.OwnerDraw = true;
            this.menuViewSep1.ShortcutText = "";
            this.menuViewSep1.Text = "-";
            // 
            // menuViewEventLog
            // 
            this.menuViewEventLog.ClickHandler = null;
            this.menuViewEventLog.Icon = null;
            this.menuViewEventLog.IconTransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.menuViewEventLog.ImageIndex = 48;
            this.menuViewEventLog.ImageList = this.SmallimageList;
            this.menuViewEventLog.Index = 2;
            this.menuViewEventLog.Operation = "menuViewEventLog";
            this.menuViewEventLog.OwnerDraw = true;
            this.menuViewEventLog.ShortcutText = "";
            this.menuViewEventLog.Text = "&View Event Log";
            this.menuViewEventLog.Click += new System.EventHandler(this.menuViewEventLog_Click);
            // 
            // menuViewSep2
            // 
            this.menuViewSep2.ClickHandler = null;
            this.menuViewSep2.Icon = null;
            this.menuViewSep2.IconTransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.menuViewSep2.ImageIndex = -1;
            this.menuViewSep2.ImageList = null;
            this.menuViewSep2.Index = 3;
            this.menuViewSep2.Operation = null;
            this.menuViewSep2.OwnerDraw = true;
            this.menuViewSep2.ShortcutText = "";
            this.menuViewSep2.Text = "-";
            // 
            // menuIconView
            // 
            this.menuIconView.ClickHandler = null;
            this.menuIconView.Icon = null;
            this.menuIconView.IconTransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.menuIconView.ImageIndex = -1;
            this.menuIconView.ImageList = null;
            this.menuIconView.Index = 4;
            this.menuIconView.Operation = "menuIconView";
            this.menuIconView.OwnerDraw = true;
            this.menuIconView.ShortcutText = "";
            this.menuIconView.Text = "&Icon View";
            this.menuIconView.Click += new System.EventHandler(this.menuIconView_Click);
            // 
            // menuLstView
            // 
            this.menuLstView.ClickHandler = null;
            this.menuLstView.Icon = null;
            this.menuLstView.IconTransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.menuLstView.ImageIndex = -1;
            this.menuLstView.ImageList = null;
            this.menuLstView.Index = 5;
            this.menuLstView.Operation = "menuLstView";
            this.menuLstView.OwnerDraw = true;
            this.menuLstView.ShortcutText = "";
            this.menuLstView.Text = "&List View";
            this.menuLstView.Click += new System.EventHandler(this.menuLstView_Click);
            // 
            // menuViewSep3
            // 
            this.menuViewSep3.ClickHandler = null;
            this.menuViewSep3.Icon = null;
            this.menuViewSep3.IconTransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.menuViewSep3.ImageIndex = -1;
            this.menuViewSep3.ImageList = null;
            this.menuViewSep3.Index = 6;
            this.menuViewSep3.Operation = null;
            this.menuViewSep3.OwnerDraw = true;
            this.menuViewSep3.ShortcutText = "";
            this.menuViewSep3.Text = "-";
            // 
            // menuZoom
            // 
            this.menuZoom.ClickHandler = null;
            this.menuZoom.Icon = null;
            this.menuZoom.IconTransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.menuZoom.ImageIndex = 49;
            this.menuZoom.ImageList = this.SmallimageList;
            this.menuZoom.Index = 7;
            this.menuZoom.Operation = "menuZoom";
            this.menuZoom.OwnerDraw = true;
            this.menuZoom.ShortcutText = "";
            this.menuZoom.Text = "&Zoom...";
            this.menuZoom.Click += new System.EventHandler(this.menuZoom_Click);
            // 
            // menuGrid
            // 
            this.menuGrid.ClickHandler = null;
            this.menuGrid.Icon = null;
            this.menuGrid.IconTransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.menuGrid.ImageIndex = 50;
            this.menuGrid.ImageList = this.SmallimageList;
            this.menuGrid.Index = 8;
            this.menuGrid.Operation = "menuGrid";
            this.menuGrid.OwnerDraw = true;
            this.menuGrid.ShortcutText = "";
            this.menuGrid.Text = "&Grid...";
            this.menuGrid.Click += new System.EventHandler(this.menuGrid_Click);
            // 
            // menuToolbar
            // 
            this.menuToolbar.Checked = true;
            this.menuToolbar.ClickHandler = null;
            this.menuToolbar.Icon = null;
            this.menuToolbar.IconTransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.menuToolbar.ImageIndex = -1;
            this.menuToolbar.ImageList = null;
            this.menuToolbar.Index = 9;
            this.menuToolbar.Operation = "menuToolbar";
            this.menuToolbar.OwnerDraw = true;
            this.menuToolbar.ShortcutText = "";
            this.menuToolbar.Text = "&Toolbar";
            this.menuToolbar.Click += new System.EventHandler(this.menuToolbar_Click);
            // 
            // menuToolbarSubLabel
            // 
            this.menuToolbarSubLabel.ClickHandler = null;
            this.menuToolbarSubLabel.Icon = null;
            this.menuToolbarSubLabel.IconTransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.menuToolbarSubLabel.ImageIndex = -1;
            this.menuToolbarSubLabel.ImageList = null;
            this.menuToolbarSubLabel.Index = 10;
            this.menuToolbarSubLabel.Operation = "menuToolbarSubLabel";
            this.menuToolbarSubLabel.OwnerDraw = true;
            this.menuToolbarSubLabel.ShortcutText = "";
            this.menuToolbarSubLabel.Text = "Toolbar2(&Sub-Labels)";
            this.menuToolbarSubLabel.Click += new System.EventHandler(this.menuToolbarSubLabel_Click);
            // 
            // menuStatusBar
            // 
            this.menuStatusBar.Checked = true;
            this.menuStatusBar.ClickHandler = null;
            this.menuStatusBar.Icon = null;
            this.menuStatusBar.IconTransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.menuStatusBar.ImageIndex = -1;
            this.menuStatusBar.ImageList = null;
            this.menuStatusBar.Index = 11;
            this.menuStatusBar.Operation = "menuStatusBar";
            this.menuStatusBar.OwnerDraw = true;
            this.menuStatusBar.ShortcutText = "";
            this.menuStatusBar.Text = "&Status Bar";
            this.menuStatusBar.Click += new System.EventHandler(this.menuStatusBar_Click);
            // 
            // menuItemLabel
            // 
            this.menuItemLabel.ClickHandler = null;
            this.menuItemLabel.Icon = null;
            this.menuItemLabel.IconTransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.menuItemLabel.ImageIndex = -1;
            this.menuItemLabel.ImageList = null;
            this.menuItemLabel.Index = 3;
            this.menuItemLabel.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuNewLabel,
            this.menuEditLabel,
            this.menuEditLblProperty,
            this.menuViewUnitList,
            this.menuDumpLblContent});
            this.menuItemLabel.Operation = "menuLabel";
            this.menuItemLabel.OwnerDraw = true;
            this.menuItemLabel.ShortcutText = "";
            this.menuItemLabel.Text = "&Label";
            this.menuItemLabel.Popup += new System.EventHandler(this.menuItemLabel_Popup);
            // 
            // menuNewLabel
            // 
            this.menuNewLabel.ClickHandler = null;
            this.menuNewLabel.Icon = null;
            this.menuNewLabel.IconTransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.menuNewLabel.ImageIndex = 11;
            this.menuNewLabel.ImageList = this.SmallimageList;
            this.menuNewLabel.Index = 0;
            this.menuNewLabel.Operation = null;
            this.menuNewLabel.OwnerDraw = true;
            this.menuNewLabel.ShortcutText = "";
            this.menuNewLabel.Text = "&New Label";
            this.menuNewLabel.Click += new System.EventHandler(this.menuNewLabel_Click);
            // 
            // menuEditLabel
            // 
            this.menuEditLabel.ClickHandler = null;
            this.menuEditLabel.Icon = null;
            this.menuEditLabel.IconTransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.menuEditLabel.ImageIndex = 12;
            this.menuEditLabel.ImageList = this.SmallimageList;
            this.menuEditLabel.Index = 1;
            this.menuEditLabel.Operation = "menuEditLabel";
            this.menuEditLabel.OwnerDraw = true;
            this.menuEditLabel.ShortcutText = "";
            this.menuEditLabel.Text = "&Edit Label...";
            this.menuEditLabel.Click += new System.EventHandler(this.menuEditLabel_Click);
            // 
            // menuEditLblProperty
            // 
            this.menuEditLblProperty.ClickHandler = null;
            this.menuEditLblProperty.Icon = null;
            this.menuEditLblProperty.IconTransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.menuEditLblProperty.ImageIndex = 43;
            this.menuEditLblProperty.ImageList = this.SmallimageList;
            this.menuEditLblProperty.Index = 2;
            this.menuEditLblProperty.Operation = "menuEditLblProperty";
            this.menuEditLblProperty.OwnerDraw = true;
            this.menuEditLblProperty.ShortcutText = "";
            this.menuEditLblProperty.Text = "Edit &Label Properties...";
            this.menuEditLblProperty.Click += new System.EventHandler(this.menuEditLblProperty_Click);
            // 
            // menuViewUnitList
            // 
            this.menuViewUnitList.ClickHandler = null;
            this.menuViewUnitList.Icon = null;
            this.menuViewUnitList.IconTransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.menuViewUnitList.ImageIndex = 13;
            this.menuViewUnitList.ImageList = this.SmallimageList;
            this.menuViewUnitList.Index = 3;
            this.menuViewUnitList.Operation = "menuViewUnitList";
            this.menuViewUnitList.OwnerDraw = true;
            this.menuViewUnitList.ShortcutText = "";
            this.menuViewUnitList.Text = "&View Unit List...";
            this.menuViewUnitList.Click += new System.EventHandler(this.menuViewUnitList_Click);
            // 
            // menuDumpLblContent
            // 
            this.menuDumpLblContent.ClickHandler = null;
            this.menuDumpLblContent.Icon = null;
            this.menuDumpLblContent.IconTransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.menuDumpLblContent.ImageIndex = 46;
            this.menuDumpLblContent.ImageList = this.SmallimageList;
            this.menuDumpLblContent.Index = 4;
            this.menuDumpLblContent.Operation = "menuDumpLblContent";
            this.menuDumpLblContent.OwnerDraw = true;
            this.menuDumpLblContent.ShortcutText = "";
            this.menuDumpLblContent.Text = "&Dump Label Contents";
            this.menuDumpLblContent.Click += new System.EventHandler(this.menuDumpLblContent_Click);
            // 
            // menuItemLogo
            // 
            this.menuItemLogo.ClickHandler = null;
            this.menuItemLogo.Icon = null;
            this.menuItemLogo.IconTransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.menuItemLogo.ImageIndex = -1;
            this.menuItemLogo.ImageList = null;
            this.menuItemLogo.Index = 4;
            this.menuItemLogo.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuNewLogo,
            this.menuEditLogo,
            this.menuSaveBMP,
            this.menuLogoList});
            this.menuItemLogo.Operation = null;
            this.menuItemLogo.ShortcutText = "";
            this.menuItemLogo.Text = "Lo&go";
            this.menuItemLogo.Popup += new System.EventHandler(this.menuItemLogo_Popup);
            // 
            // menuNewLogo
            // 
            this.menuNewLogo.ClickHandler = null;
            this.menuNewLogo.Icon = null;
            this.menuNewLogo.IconTransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.menuNewLogo.ImageIndex = 14;
            this.menuNewLogo.ImageList = this.SmallimageList;
            this.menuNewLogo.Index = 0;
            this.menuNewLogo.Operation = "menuNewLogo";
            this.menuNewLogo.OwnerDraw = true;
            this.menuNewLogo.ShortcutText = "";
            this.menuNewLogo.Text = "&New Logo...";
            this.menuNewLogo.Click += new System.EventHandler(this.menuNewLogo_Click);
            // 
            // menuEditLogo
            // 
            this.menuEditLogo.ClickHandler = null;
            this.menuEditLogo.Icon = null;
            this.menuEditLogo.IconTransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.menuEditLogo.ImageIndex = 15;
            this.menuEditLogo.ImageList = this.SmallimageList;
            this.menuEditLogo.Index = 1;
            this.menuEditLogo.Operation = "menuEditLogo";
            this.menuEditLogo.OwnerDraw = true;
            this.menuEditLogo.ShortcutText = "";
            this.menuEditLogo.Text = "&Edit Logo...";
            this.menuEditLogo.Click += new System.EventHandler(this.menuEditLogo_Click);
            // 
            // menuSaveBMP
            // 
            this.menuSaveBMP.ClickHandler = null;
            this.menuSaveBMP.Icon = null;
            this.menuSaveBMP.IconTransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.menuSaveBMP.ImageIndex = 70;
            this.menuSaveBMP.ImageList = this.SmallimageList;
            this.menuSaveBMP.Index = 2;
            this.menuSaveBMP.Operation = "menuSaveBMP";
            this.menuSaveBMP.OwnerDraw = true;
            this.menuSaveBMP.ShortcutText = "";
            this.menuSaveBMP.Text = "&Save as BMP";
            this.menuSaveBMP.Click += new System.EventHandler(this.menuSaveBMP_Click);
            // 
            // menuLogoList
            // 
            this.menuLogoList.ClickHandler = null;
            this.menuLogoList.Icon = null;
            this.menuLogoList.IconTransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.menuLogoList.ImageIndex = 16;
            this.menuLogoList.ImageList = this.SmallimageList;
            this.menuLogoList.Index = 3;
            this.menuLogoList.Operation = "menuLogoList";
            this.menuLogoList.OwnerDraw = true;
            this.menuLogoList.ShortcutText = "";
            this.menuLogoList.Text = "&Logo List";
            this.menuLogoList.Click += new System.EventHandler(this.menuLogoList_Click);
            // 
            // menuItemTitles
            // 
            this.menuItemTitles.ClickHandler = null;
            this.menuItemTitles.Icon = null;
            this.menuItemTitles.IconTransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.menuItemTitles.ImageIndex = -1;
            this.menuItemTitles.ImageList = null;
            this.menuItemTitles.Index = 5;
            this.menuItemTitles.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuNewTitle,
            this.menuEditTitle,
            this.menuDeleteTitle,
            this.menuItemImportTitle,
            this.menuTitleSep1,
            this.menuProductTitle,
            this.menuAllTitle});
            this.menuItemTitles.Operation = null;
            this.menuItemTitles.ShortcutText = "";
            this.menuItemTitles.Text = "T&itles";
            this.menuItemTitles.Popup += new System.EventHandler(this.menuItemTitles_Popup);
            // 
            // menuNewTitle
            // 
            this.menuNewTitle.ClickHandler = null;
            this.menuNewTitle.Icon = null;
            this.menuNewTitle.IconTransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.menuNewTitle.ImageIndex = 60;
            this.menuNewTitle.ImageList = this.SmallimageList;
            this.menuNewTitle.Index = 0;
            this.menuNewTitle.Operation = "menuNewTitle";
            this.menuNewTitle.OwnerDraw = true;
            this.menuNewTitle.ShortcutText = "";
            this.menuNewTitle.Text = "&New Titles...";
            this.menuNewTitle.Click += new System.EventHandler(this.menuNewTitle_Click);
            // 
            // menuEditTitle
            // 
            this.menuEditTitle.ClickHandler = null;
            this.menuEditTitle.Icon = null;
            this.menuEditTitle.IconTransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.menuEditTitle.ImageIndex = 42;
            this.menuEditTitle.ImageList = this.SmallimageList;
            this.menuEditTitle.Index = 1;
            this.menuEditTitle.Operation = "menuEditTitle";
            this.menuEditTitle.OwnerDraw = true;
            this.menuEditTitle.ShortcutText = "";
            this.menuEditTitle.Text = "&Edit Titles...";
            this.menuEditTitle.Click += new System.EventHandler(this.menuEditTitle_Click);
            // 
            // menuDeleteTitle
            // 
            this.menuDeleteTitle.ClickHandler = null;
            this.menuDeleteTitle.Icon = null;
            this.menuDeleteTitle.IconTransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.menuDeleteTitle.ImageIndex = 61;
            this.menuDeleteTitle.ImageList = this.SmallimageList;
            this.menuDeleteTitle.Index = 2;
            this.menuDeleteTitle.Operation = "menuDeleteTitle";
            this.menuDeleteTitle.OwnerDraw = true;
            this.menuDeleteTitle.ShortcutText = "";
            this.menuDeleteTitle.Text = "&Delete Title";
            this.menuDeleteTitle.Click += new System.EventHandler(this.menuDeleteTitle_Click);
            // 
            // menuItemImportTitle
            // 
            this.menuItemImportTitle.ClickHandler = null;
            this.menuItemImportTitle.Icon = null;
            this.menuItemImportTitle.IconTransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.menuItemImportTitle.ImageIndex = 62;
            this.menuItemImportTitle.ImageList = this.SmallimageList;
            this.menuItemImportTitle.Index = 3;
            this.menuItemImportTitle.Operation = "menuItemImportTitle";
            this.menuItemImportTitle.OwnerDraw = true;
            this.menuItemImportTitle.ShortcutText = "";
            this.menuItemImportTitle.Text = "&Import from File";
            this.menuItemImportTitle.Click += new System.EventHandler(this.menuItemImportTitle_Click);
            // 
            // menuTitleSep1
            // 
            this.menuTitleSep1.ClickHandler = null;
            this.menuTitleSep1.Icon = null;
            this.menuTitleSep1.IconTransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.menuTitleSep1.ImageIndex = -1;
            this.menuTitleSep1.ImageList = null;
            this.menuTitleSep1.Index = 4;
            this.menuTitleSep1.Operation = null;
            this.menuTitleSep1.OwnerDraw = true;
            this.menuTitleSep1.ShortcutText = "";
            this.menuTitleSep1.Text = "-";
            this.menuTitleSep1.Visible = false;
            // 
            // menuProductTitle
            // 
            this.menuProductTitle.Checked = true;
            this.menuProductTitle.ClickHandler = null;
            this.menuProductTitle.Icon = null;
            this.menuProductTitle.IconTransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.menuProductTitle.ImageIndex = -1;
            this.menuProductTitle.ImageList = null;
            this.menuProductTitle.Index = 5;
            this.menuProductTitle.Operation = null;
            this.menuProductTitle.OwnerDraw = true;
            this.menuProductTitle.ShortcutText = "";
            this.menuProductTitle.Text = "&Product Label Titles Only";
            this.menuProductTitle.Visible = false;
            this.menuProductTitle.Click += new System.EventHandler(this.menuProductTitle_Click);
            // 
            // menuAllTitle
            // 
            this.menuAllTitle.ClickHandler = null;
            this.menuAllTitle.Icon = null;
            this.menuAllTitle.IconTransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.menuAllTitle.ImageIndex = -1;
            this.menuAllTitle.ImageList = null;
            this.menuAllTitle.Index = 6;
            this.menuAllTitle.Operation = null;
            this.menuAllTitle.OwnerDraw = true;
            this.menuAllTitle.ShortcutText = "";
            this.menuAllTitle.Text = "&All Titles";
            this.menuAllTitle.Visible = false;
            this.menuAllTitle.Click += new System.EventHandler(this.menuAllTitle_Click);
            // 
            // menuItemInsert
            // 
            this.menuItemInsert.ClickHandler = null;
            this.menuItemInsert.Icon = null;
            this.menuItemInsert.IconTransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.menuItemInsert.ImageIndex = 51;
            this.menuItemInsert.ImageList = this.SmallimageList;
            this.menuItemInsert.Index = 6;
            this.menuItemInsert.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuTextField,
            this.menuNumeric,
            this.menuDate,
            this.menuBarcode,
            this.menuFieldTitle,
            this.menuImage,
            this.menuLineBox,
            this.menuTime,
            this.menuUserDefined});
            this.menuItemInsert.Operation = "";
            this.menuItemInsert.ShortcutText = "";
            this.menuItemInsert.Text = "&Insert";
            this.menuItemInsert.Popup += new System.EventHandler(this.menuItemInsert_Popup);
            // 
            // menuTextField
            // 
            this.menuTextField.ClickHandler = null;
            this.menuTextField.Icon = null;
            this.menuTextField.IconTransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.menuTextField.ImageIndex = 51;
            this.menuTextField.ImageList = this.SmallimageList;
            this.menuTextField.Index = 0;
            this.menuTextField.Operation = null;
            this.menuTextField.OwnerDraw = true;
            this.menuTextField.ShortcutText = "";
            this.menuTextField.Text = "Te&xt Field";
            // 
            // menuNumeric
            // 
            this.menuNumeric.ClickHandler = null;
            this.menuNumeric.Icon = null;
            this.menuNumeric.IconTransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.menuNumeric.ImageIndex = 52;
            this.menuNumeric.ImageList = this.SmallimageList;
            this.menuNumeric.Index = 1;
            this.menuNumeric.Operation = "menuNumeric";
            this.menuNumeric.OwnerDraw = true;
            this.menuNumeric.ShortcutText = "";
            this.menuNumeric.Text = "&Numeric";
            // 
            // menuDate
            // 
            this.menuDate.ClickHandler = null;
            this.menuDate.Icon = null;
            this.menuDate.IconTransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.menuDate.ImageIndex = 53;
            this.menuDate.ImageList = this.SmallimageList;
            this.menuDate.Index = 2;
            this.menuDate.Operation = "menuDate";
            this.menuDate.OwnerDraw = true;
            this.menuDate.ShortcutText = "";
            this.menuDate.Text = "&Date";
            // 
            // menuBarcode
            // 
            this.menuBarcode.ClickHandler = null;
            this.menuBarcode.Icon = null;
            this.menuBarcode.IconTransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.menuBarcode.ImageIndex = 54;
            this.menuBarcode.ImageList = this.SmallimageList;
            this.menuBarcode.Index = 3;
            this.menuBarcode.Operation = "menuBarcode";
            this.menuBarcode.OwnerDraw = true;
            this.menuBarcode.ShortcutText = "";
            this.menuBarcode.Text = "&Bar Code";
            // 
            // menuFieldTitle
            // 
            this.menuFieldTitle.ClickHandler = null;
            this.menuFieldTitle.Icon = null;
            this.menuFieldTitle.IconTransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.menuFieldTitle.ImageIndex = 55;
            this.menuFieldTitle.ImageList = this.SmallimageList;
            this.menuFieldTitle.Index = 4;
            this.menuFieldTitle.Operation = "menuFieldTitle";
            this.menuFieldTitle.OwnerDraw = true;
            this.menuFieldTitle.ShortcutText = "";
            this.menuFieldTitle.Text = "&Filed Title";
            // 
            // menuImage
            // 
            this.menuImage.ClickHandler = null;
            this.menuImage.Icon = null;
            this.menuImage.IconTransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.menuImage.ImageIndex = 56;
            this.menuImage.ImageList = this.SmallimageList;
            this.menuImage.Index = 5;
            this.menuImage.Operation = "menuImage";
            this.menuImage.OwnerDraw = true;
            this.menuImage.ShortcutText = "";
            this.menuImage.Text = "&Image";
            // 
            // menuLineBox
            // 
            this.menuLineBox.ClickHandler = null;
            this.menuLineBox.Icon = null;
            this.menuLineBox.IconTransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.menuLineBox.ImageIndex = 57;
            this.menuLineBox.ImageList = this.SmallimageList;
            this.menuLineBox.Index = 6;
            this.menuLineBox.Operation = "menuLineBox";
            this.menuLineBox.OwnerDraw = true;
            this.menuLineBox.ShortcutText = "";
            this.menuLineBox.Text = "&Line or Box";
            // 
            // menuTime
            // 
            this.menuTime.ClickHandler = null;
            this.menuTime.Icon = null;
            this.menuTime.IconTransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.menuTime.ImageIndex = 58;
            this.menuTime.ImageList = this.SmallimageList;
            this.menuTime.Index = 7;
            this.menuTime.Operation = "menuTime";
            this.menuTime.OwnerDraw = true;
            this.menuTime.ShortcutText = "";
            this.menuTime.Text = "&Time";
            // 
            // menuUserDefined
            // 
            this.menuUserDefined.ClickHandler = null;
            this.menuUserDefined.Icon = null;
            this.menuUserDefined.IconTransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.menuUserDefined.ImageIndex = 59;
            this.menuUserDefined.ImageList = this.SmallimageList;
            this.menuUserDefined.Index = 8;
            this.menuUserDefined.Operation = "menuUserDefined";
            this.menuUserDefined.OwnerDraw = true;
            this.menuUserDefined.ShortcutText = "";
            this.menuUserDefined.Text = "&User-Defined";
            // 
            // menuItemComms
            // 
            this.menuItemComms.ClickHandler = null;
            this.menuItemComms.Icon = null;
            this.menuItemComms.IconTransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.menuItemComms.ImageIndex = -1;
            this.menuItemComms.ImageList = null;
            this.menuItemComms.Index = 7;
            this.menuItemComms.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuScaleMonitor,
            this.menuSendToScale,
            this.menuRecFromScale,
            this.menuCommsTab1,
            this.menuDelLabOnScale,
            this.menuDelTitleOnScale});
            this.menuItemComms.Operation = null;
            this.menuItemComms.ShortcutText = "";
            this.menuItemComms.Text = "&Comms";
            this.menuItemComms.Popup += new System.EventHandler(this.menuItemComms_Popup);
            // 
            // menuScaleMonitor
            // 
            this.menuScaleMonitor.ClickHandler = null;
            this.menuScaleMonitor.Icon = null;
            this.menuScaleMonitor.IconTransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.menuScaleMonitor.ImageIndex = 5;
            this.menuScaleMonitor.ImageList = this.SmallimageList;
            this.menuScaleMonitor.Index = 0;
            this.menuScaleMonitor.Operation = "menuScaleMonitor";
            this.menuScaleMonitor.OwnerDraw = true;
            this.menuScaleMonitor.ShortcutText = "";
            this.menuScaleMonitor.Text = "Scale Status &Monitor";
            this.menuScaleMonitor.Click += new System.EventHandler(this.menuScaleMonitor_Click);
            // 
            // menuSendToScale
            // 
            this.menuSendToScale.ClickHandler = null;
            this.menuSendToScale.Icon = null;
            this.menuSendToScale.IconTransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.menuSendToScale.ImageIndex = 17;
            this.menuSendToScale.ImageList = this.SmallimageList;
            this.menuSendToScale.Index = 1;
            this.menuSendToScale.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuSendCurrentLab,
            this.menuSendAllLabInDb,
            this.menuSendAllLogosInDb,
            this.menuSendAllTitlesInDb,
            this.menuSendAllDataInDb});
            this.menuSendToScale.Operation = null;
            this.menuSendToScale.OwnerDraw = true;
            this.menuSendToScale.ShortcutText = "";
            this.menuSendToScale.Text = "&Send to Scale...";
            this.menuSendToScale.Popup += new System.EventHandler(this.menuSendToScale_Popup);
            // 
            // menuSendCurrentLab
            // 
            this.menuSendCurrentLab.ClickHandler = null;
            this.menuSendCurrentLab.Icon = null;
            this.menuSendCurrentLab.IconTransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.menuSendCurrentLab.ImageIndex = 65;
            this.menuSendCurrentLab.ImageList = this.SmallimageList;
            this.menuSendCurrentLab.Index = 0;
            this.menuSendCurrentLab.Operation = null;
            this.menuSendCurrentLab.OwnerDraw = true;
            this.menuSendCurrentLab.ShortcutText = "";
            this.menuSendCurrentLab.Text = "&Current Label Only";
            this.menuSendCurrentLab.Click += new System.EventHandler(this.menuSendCurrentLab_Click);
            // 
            // menuSendAllLabInDb
            // 
            this.menuSendAllLabInDb.ClickHandler = null;
            this.menuSendAllLabInDb.Icon = null;
            this.menuSendAllLabInDb.IconTransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.menuSendAllLabInDb.ImageIndex = 66;
            this.menuSendAllLabInDb.ImageList = this.SmallimageList;
            this.menuSendAllLabInDb.Index = 1;
            this.menuSendAllLabInDb.Operation = null;
            this.menuSendAllLabInDb.OwnerDraw = true;
            this.menuSendAllLabInDb.ShortcutText = "";
            this.menuSendAllLabInDb.Text = "All &Labels in Database";
            this.menuSendAllLabInDb.Click += new System.EventHandler(this.menuSendAllLabInDb_Click);
            // 
            // menuSendAllLogosInDb
            // 
            this.menuSendAllLogosInDb.ClickHandler = null;
            this.menuSendAllLogosInDb.Icon = null;
            this.menuSendAllLogosInDb.IconTransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.menuSendAllLogosInDb.ImageIndex = 67;
            this.menuSendAllLogosInDb.ImageList = this.SmallimageList;
            this.menuSendAllLogosInDb.Index = 2;
            this.menuSendAllLogosInDb.Operation = null;
            this.menuSendAllLogosInDb.OwnerDraw = true;
            this.menuSendAllLogosInDb.ShortcutText = "";
            this.menuSendAllLogosInDb.Text = "All &Logos in Database";
            this.menuSendAllLogosInDb.Click += new System.EventHandler(this.menuSendAllLogosInDb_Click);
            // 
            // menuSendAllTitlesInDb
            // 
            this.menuSendAllTitlesInDb.ClickHandler = null;
            this.menuSendAllTitlesInDb.Icon = null;
            this.menuSendAllTitlesInDb.IconTransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.menuSendAllTitlesInDb.ImageIndex = 68;
            this.menuSendAllTitlesInDb.ImageList = this.SmallimageList;
            this.menuSendAllTitlesInDb.Index = 3;
            this.menuSendAllTitlesInDb.Operation = null;
            this.menuSendAllTitlesInDb.OwnerDraw = true;
            this.menuSendAllTitlesInDb.ShortcutText = "";
            this.menuSendAllTitlesInDb.Text = "All &Titles in Database";
            this.menuSendAllTitlesInDb.Click += new System.EventHandler(this.menuSendAllTitlesInDb_Click);
            // 
            // menuSendAllDataInDb
            // 
            this.menuSendAllDataInDb.ClickHandler = null;
            this.menuSendAllDataInDb.Icon = null;
            this.menuSendAllDataInDb.IconTransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.menuSendAllDataInDb.ImageIndex = 69;
            this.menuSendAllDataInDb.ImageList = this.SmallimageList;
            this.menuSendAllDataInDb.Index = 4;
            this.menuSendAllDataInDb.Operation = null;
            this.menuSendAllDataInDb.OwnerDraw = true;
            this.menuSendAllDataInDb.ShortcutText = "";
            this.menuSendAllDataInDb.Text = "&All Data in Database";
            this.menuSendAllDataInDb.Click += new System.EventHandler(this.menuSendAllDataInDb_Click);
            // 
            // menuRecFromScale
            // 
            this.menuRecFromScale.ClickHandler = null;
            this.menuRecFromScale.Icon = null;
            this.menuRecFromScale.IconTransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.menuRecFromScale.ImageIndex = 18;
            this.menuRecFromScale.ImageList = this.SmallimageList;
            this.menuRecFromScale.Index = 2;
            this.menuRecFromScale.Operation = null;
            this.menuRecFromScale.OwnerDraw = true;
            this.menuRecFromScale.ShortcutText = "";
            this.menuRecFromScale.Text = "&Receive from Scale...";
            this.menuRecFromScale.Click += new System.EventHandler(this.menuRecFromScale_Click);
            // 
            // menuCommsTab1
            // 
            this.menuCommsTab1.ClickHandler = null;
            this.menuCommsTab1.Icon = null;
            this.menuCommsTab1.IconTransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.menuCommsTab1.ImageIndex = -1;
            this.menuCommsTab1.ImageList = null;
            this.menuCommsTab1.Index = 3;
            this.menuCommsTab1.Operation = null;
            this.menuCommsTab1.OwnerDraw = true;
            this.menuCommsTab1.ShortcutText = "";
            this.menuCommsTab1.Text = "-";
            // 
            // menuDelLabOnScale
            // 
            this.menuDelLabOnScale.ClickHandler = null;
            this.menuDelLabOnScale.Icon = null;
            this.menuDelLabOnScale.IconTransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.menuDelLabOnScale.ImageIndex = 63;
            this.menuDelLabOnScale.ImageList = this.SmallimageList;
            this.menuDelLabOnScale.Index = 4;
            this.menuDelLabOnScale.Operation = null;
            this.menuDelLabOnScale.OwnerDraw = true;
            this.menuDelLabOnScale.ShortcutText = "";
            this.menuDelLabOnScale.Text = "Delete &Labels on Scale";
            this.menuDelLabOnScale.Click += new System.EventHandler(this.menuDelLabOnScale_Click);
            // 
            // menuDelTitleOnScale
            // 
            this.menuDelTitleOnScale.ClickHandler = null;
            this.menuDelTitleOnScale.Icon = null;
            this.menuDelTitleOnScale.IconTransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.menuDelTitleOnScale.ImageIndex = 64;
            this.menuDelTitleOnScale.ImageList = this.SmallimageList;
            this.menuDelTitleOnScale.Index = 5;
            this.menuDelTitleOnScale.Operation = null;
            this.menuDelTitleOnScale.OwnerDraw = true;
            this.menuDelTitleOnScale.ShortcutText = "";
            this.menuDelTitleOnScale.Text = "Delete Field &Titles on Scale";
            this.menuDelTitleOnScale.Click += new System.EventHandler(this.menuDelTitleOnScale_Click);
            // 
            // menuItemTools
            // 
            this.menuItemTools.ClickHandler = null;
            this.menuItemTools.Icon = null;
            this.menuItemTools.IconTransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.menuItemTools.ImageIndex = -1;
            this.menuItemTools.ImageList = null;
            this.menuItemTools.Index = 8;
            this.menuItemTools.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuConfigLib,
            this.menuErrorLog,
            this.menuBackupRestore,
            this.menuScalePrgUpdate,
            this.menuJournal,
            this.menuSetupUtility,
            this.menuCassettes,
            this.menuLabelSpec,
            this.menuRemoteOperation});
            this.menuItemTools.Operation = null;
            this.menuItemTools.ShortcutText = "";
            this.menuItemTools.Text = "&Tools";
            this.menuItemTools.Popup += new System.EventHandler(this.menuItemTools_Popup);
            // 
            // menuConfigLib
            // 
            this.menuConfigLib.ClickHandler = null;
            this.menuConfigLib.Icon = null;
            this.menuConfigLib.IconTransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.menuConfigLib.ImageIndex = 3;
            this.menuConfigLib.ImageList = this.SmallimageList;
            this.menuConfigLib.Index = 0;
            this.menuConfigLib.Operation = "menuConfigLib";
            this.menuConfigLib.OwnerDraw = true;
            this.menuConfigLib.RadioCheck = true;
            this.menuConfigLib.ShortcutText = "";
            this.menuConfigLib.Text = "Configuration &Library";
            this.menuConfigLib.Click += new System.EventHandler(this.menuConfigLib_Click);
            // 
            // menuErrorLog
            // 
            this.menuErrorLog.ClickHandler = null;
            this.menuErrorLog.Icon = null;
            this.menuErrorLog.IconTransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.menuErrorLog.ImageIndex = 6;
            this.menuErrorLog.ImageList = this.SmallimageList;
            this.menuErrorLog.Index = 1;
            this.menuErrorLog.Operation = "menuErrorLog";
            this.menuErrorLog.OwnerDraw = true;
            this.menuErrorLog.ShortcutText = "";
            this.menuErrorLog.Text = "&Error Log";
            this.menuErrorLog.Click += new System.EventHandler(this.menuErrorLog_Click);
            // 
            // menuBackupRestore
            // 
            this.menuBackupRestore.ClickHandler = null;
            this.menuBackupRestore.Icon = null;
            this.menuBackupRestore.IconTransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.menuBackupRestore.ImageIndex = 7;
            this.menuBackupRestore.ImageList = this.SmallimageList;
            this.menuBackupRestore.Index = 2;
            this.menuBackupRestore.Operation = "menuBackupRestore";
            this.menuBackupRestore.OwnerDraw = true;
            this.menuBackupRestore.ShortcutText = "";
            this.menuBackupRestore.Text = "&Backup && Restore";
            this.menuBackupRestore.Click += new System.EventHandler(this.menuBackupRestore_Click);
            // 
            // menuScalePrgUpdate
            // 
            this.menuScalePrgUpdate.ClickHandler = null;
            this.menuScalePrgUpdate.Icon = null;
            this.menuScalePrgUpdate.IconTransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.menuScalePrgUpdate.ImageIndex = 8;
            this.menuScalePrgUpdate.ImageList = this.SmallimageList;
            this.menuScalePrgUpdate.Index = 3;
            this.menuScalePrgUpdate.Operation = "menuScalePrgUpdate";
            this.menuScalePrgUpdate.OwnerDraw = true;
            this.menuScalePrgUpdate.ShortcutText = "";
            this.menuScalePrgUpdate.Text = "Scale &Program Update";
            this.menuScalePrgUpdate.Click += new System.EventHandler(this.menuScalePrgUpdate_Click);
            // 
            // menuJournal
            // 
            this.menuJournal.ClickHandler = null;
            this.menuJournal.Icon = null;
            this.menuJournal.IconTransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.menuJournal.ImageIndex = 9;
            this.menuJournal.ImageList = this.SmallimageList;
            this.menuJournal.Index = 4;
            this.menuJournal.Operation = "menuJournal";
            this.menuJournal.OwnerDraw = true;
            this.menuJournal.ShortcutText = "";
            this.menuJournal.Text = "Maintenance &Journal";
            this.menuJournal.Click += new System.EventHandler(this.menuJournal_Click);
            // 
            // menuSetupUtility
            // 
            this.menuSetupUtility.ClickHandler = null;
            this.menuSetupUtility.Icon = null;
            this.menuSetupUtility.IconTransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.menuSetupUtility.ImageIndex = 20;
            this.menuSetupUtility.ImageList = this.SmallimageList;
            this.menuSetupUtility.Index = 5;
            this.menuSetupUtility.Operation = "menuSetupUtility";
            this.menuSetupUtility.OwnerDraw = true;
            this.menuSetupUtility.ShortcutText = "";
            this.menuSetupUtility.Text = "Setup &Utility";
            this.menuSetupUtility.Click += new System.EventHandler(this.menuSetupUtility_Click);
            // 
            // menuCassettes
            // 
            this.menuCassettes.ClickHandler = null;
            this.menuCassettes.Icon = null;
            this.menuCassettes.IconTransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.menuCassettes.ImageIndex = 71;
            this.menuCassettes.ImageList = this.SmallimageList;
            this.menuCassettes.Index = 6;
            this.menuCassettes.Operation = null;
            this.menuCassettes.OwnerDraw = true;
            this.menuCassettes.ShortcutText = "";
            this.menuCassettes.Text = "&Cassettes";
            this.menuCassettes.Click += new System.EventHandler(this.menuCassettes_Click);
            // 
            // menuLabelSpec
            // 
            this.menuLabelSpec.ClickHandler = null;
            this.menuLabelSpec.Icon = null;
            this.menuLabelSpec.IconTransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.menuLabelSpec.ImageIndex = 72;
            this.menuLabelSpec.ImageList = this.SmallimageList;
            this.menuLabelSpec.Index = 7;
            this.menuLabelSpec.Operation = null;
            this.menuLabelSpec.OwnerDraw = true;
            this.menuLabelSpec.ShortcutText = "";
            this.menuLabelSpec.Text = "Label &Specifications";
            this.menuLabelSpec.Click += new System.EventHandler(this.menuLabelSpec_Click);
            // 
            // menuRemoteOperation
            // 
            this.menuRemoteOperation.ClickHandler = null;
            this.menuRemoteOperation.Icon = null;
            this.menuRemoteOperation.IconTransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.menuRemoteOperation.ImageIndex = -1;
            this.menuRemoteOperation.ImageList = null;
            this.menuRemoteOperation.Index = 8;
            this.menuRemoteOperation.Operation = null;
            this.menuRemoteOperation.ShortcutText = "";
            this.menuRemoteOperation.Text = "&Remote Operation";
            this.menuRemoteOperation.Click += new System.EventHandler(this.menuRemoteOperation_Click);
            // 
            // menuItemWindow
            // 
            this.menuItemWindow.ClickHandler = null;
            this.menuItemWindow.Icon = null;
            this.menuItemWindow.IconTransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.menuItemWindow.ImageIndex = -1;
            this.menuItemWindow.ImageList = null;
            this.menuItemWindow.Index = 9;
            this.menuItemWindow.MdiList = true;
            this.menuItemWindow.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuCascade,
            this.menuTileHorizontal,
            this.menuTileVertical,
            this.menuArrangeIcon});
            this.menuItemWindow.Operation = null;
            this.menuItemWindow.OwnerDraw = true;
            this.menuItemWindow.ShortcutText = "";
            this.menuItemWindow.Text = "&Window";
            // 
            // menuCascade
            // 
            this.menuCascade.ClickHandler = null;
            this.menuCascade.Icon = null;
            this.menuCascade.IconTransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.menuCascade.ImageIndex = 30;
            this.menuCascade.ImageList = this.SmallimageList;
            this.menuCascade.Index = 0;
            this.menuCascade.Operation = "menuCascade";
            this.menuCascade.OwnerDraw = true;
            this.menuCascade.ShortcutText = "";
            this.menuCascade.Text = "&Cascade";
            this.menuCascade.Click += new System.EventHandler(this.menuCascade_Click);
            // 
            // menuTileHorizontal
            // 
            this.menuTileHorizontal.ClickHandler = null;
            this.menuTileHorizontal.Icon = null;
            this.menuTileHorizontal.IconTransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.menuTileHorizontal.ImageIndex = 31;
            this.menuTileHorizontal.ImageList = this.SmallimageList;
            this.menuTileHorizontal.Index = 1;
            this.menuTileHorizontal.Operation = "menuTileHorizontal";
            this.menuTileHorizontal.OwnerDraw = true;
            this.menuTileHorizontal.ShortcutText = "";
            this.menuTileHorizontal.Text = "Tile &Horizontal";
            this.menuTileHorizontal.Click += new System.EventHandler(this.menuTileHorizontal_Click);
            // 
            // menuTileVertical
            // 
            this.menuTileVertical.ClickHandler = null;
            this.menuTileVertical.Icon = null;
            this.menuTileVertical.IconTransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.menuTileVertical.ImageIndex = 32;
            this.menuTileVertical.ImageList = this.SmallimageList;
            this.menuTileVertical.Index = 2;
            this.menuTileVertical.Operation = "menuTileVertical";
            this.menuTileVertical.OwnerDraw = true;
            this.menuTileVertical.ShortcutText = "";
            this.menuTileVertical.Text = "Tile &Vertical";
            this.menuTileVertical.Click += new System.EventHandler(this.menuTileVertical_Click);
            // 
            // menuArrangeIcon
            // 
            this.menuArrangeIcon.ClickHandler = null;
            this.menuArrangeIcon.Icon = null;
            this.menuArrangeIcon.IconTransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.menuArrangeIcon.ImageIndex = 33;
            this.menuArrangeIcon.ImageList = this.SmallimageList;
            this.menuArrangeIcon.Index = 3;
            this.menuArrangeIcon.Operation = "menuTileVertical";
            this.menuArrangeIcon.OwnerDraw = true;
            this.menuArrangeIcon.ShortcutText = "";
            this.menuArrangeIcon.Text = "&Arrange Icons";
            this.menuArrangeIcon.Click += new System.EventHandler(this.menuArrangeIcon_Click);
            // 
            // menuItemHelp
            // 
            this.menuItemHelp.ClickHandler = null;
            this.menuItemHelp.Icon = null;
            this.menuItemHelp.IconTransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.menuItemHelp.ImageIndex = -1;
            this.menuItemHelp.ImageList = null;
            this.menuItemHelp.Index = 10;
            this.menuItemHelp.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuIndex,
            this.menuItem21,
            this.menuAbout});
            this.menuItemHelp.Operation = null;
            this.menuItemHelp.ShortcutText = "";
            this.menuItemHelp.Text = "&Help";
            // 
            // menuIndex
            // 
            this.menuIndex.ClickHandler = null;
            this.menuIndex.Icon = null;
            this.menuIndex.IconTransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.menuIndex.ImageIndex = 34;
            this.menuIndex.ImageList = this.SmallimageList;
            this.menuIndex.Index = 0;
            this.menuIndex.Operation = "menuIndex";
            this.menuIndex.OwnerDraw = true;
            this.menuIndex.ShortcutText = "";
            this.menuIndex.Text = "&Index";
            this.menuIndex.Click += new System.EventHandler(this.menuIndex_Click);
            // 
            // menuItem21
            // 
            this.menuItem21.ClickHandler = null;
            this.menuItem21.Icon = null;
            this.menuItem21.IconTransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.menuItem21.ImageIndex = -1;
            this.menuItem21.ImageList = null;
            this.menuItem21.Index = 1;
            this.menuItem21.Operation = null;
            this.menuItem21.OwnerDraw = true;
            this.menuItem21.ShortcutText = "";
            this.menuItem21.Text = "-";
            // 
            // menuAbout
            // 
            this.menuAbout.ClickHandler = null;
            this.menuAbout.Icon = null;
            this.menuAbout.IconTransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.menuAbout.ImageIndex = 35;
            this.menuAbout.ImageList = this.SmallimageList;
            this.menuAbout.Index = 2;
            this.menuAbout.Operation = "menuAbout";
            this.menuAbout.OwnerDraw = true;
            this.menuAbout.ShortcutText = "";
            this.menuAbout.Text = "&About ScaleLink Pro 5 Maintenance Utility";
            this.menuAbout.Click += new System.EventHandler(this.menuAbout_Click);
            // 
            // ConfigManager
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
            this.ClientSize = new System.Drawing.Size(685, -20);
            this.Controls.Add(this.reBar1);
            this.Controls.Add(this.statusBar);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.IsMdiContainer = true;
            this.Menu = this.mainMenu1;
            this.Name = "ConfigManager";
            this.Text = "Scale Maintenance Utility";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.Closed += new System.EventHandler(this.ConfigManager_Closed);
            this.Load += new System.EventHandler(this.ConfigManager_Load);
            this.ResumeLayout(false);
        }
	}
}
