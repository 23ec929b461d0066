/*
 * Builds the main window's navigation tree from a Menu.xml file in the startup folder, supplies
 * the tree's icons, and forwards server host and port settings to the form's SlpClient. The
 * constructor fills the tree view's image list by index from embedded bitmaps, and the numeric
 * icon attribute of each XML element later picks an image from that list. ImportXml clears the
 * tree, loads the XML and walks its elements recursively. Each element becomes a NodeInfo kept in
 * the node's Tag, and functions that IsSupported rejects are dropped. When the setup's
 * SysTypeOnlyExist check for IZ7000 passes and at least one scale is defined, the second menu
 * level is also filtered by IsSupportedIZOnly. m_bIsInitialize is true while the tree is being
 * rebuilt.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;

using Teltavik.Slp.UI;
using Teltavik.Slp.UI.Behavior;
using Teltavik.Slp.UI.WinControls;
using Teltavik.Slp.AppLogic;
using Teltavik.Slp.Setup;
using Teltavik.Slp.Resource;
using SlpMain.Properties;

namespace SlpMain
{
	public partial class MainForm : FormEx, IParentForm
	{

        // ================ Member Variable ================

        public SlpClient m_SlpClient;

        bool m_bHaveAlarm = false;

        private Form m_ActiveForm;

        private Form m_PreviousForm;

        private bool m_bIsError;

        private Bitmap m_bmpLogo;

        private bool m_IsMenuChange;

        private ArrayList m_aEnabledMessages = new ArrayList();

        private TreeNode m_TreeNode = new TreeNode();

        /// <summary>
        /// Starts true at construction, is set true again while ImportXml rebuilds the menu, and
        /// becomes false only once a rebuild finishes, so the form counts as initializing until the
        /// first ImportXml completes.
        /// </summary>
        private bool m_bIsInitialize = true;

        private string m_sLogTaitle = "";

        private List<Form> monitoringFormList = new List<Form>();

        #region --- Designer ---

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.SplitContainer splitContainerMenu;
        private System.Windows.Forms.Timer timerAlarm;
        private TreeViewEx treeViewMenu;
        private LabelTitleEx labelAlarm;
        private Splitter splitter1;
        private ButtonEx buttonClose;
        /// <summary>
        /// Only the number of images in this designer list is used: the constructor makes one entry
        /// per index but takes each bitmap from ResizeBitmap, not from this list.
        /// </summary>
        private ImageList imageListMenu;
        private PictureBox pictureBox1;
        private Timer timerCheckScaleStatus;

        #endregion

        // ==================================================

        #region --- Constructor ---
        //-------------------------
        // Constructor
        //-------------------------

		public MainForm()
		{
			// Must run first, because it creates imageListMenu and treeViewMenu, which the lines
			// below use.
			InitializeComponent();
            Closing += new CancelEventHandler(MainForm_Closing);
            this.BackColor = SlpColor.DefaultBackColor;

            // A fresh ImageList replaces any the designer assigned, so the menu icons come only
            // from ResizeBitmap. Example: with 150 images in imageListMenu, indices 0 to 149 are
            // filled, and index 5 becomes ACBCXT_Preset.
            treeViewMenu.ImageList = new ImageList();
            for(int i = 0; i < imageListMenu.Images.Count; i++)
            {
                treeViewMenu.ImageList.Images.Add(this.ResizeBitmap(i));
            }
            // Images in this list are drawn at 20 by 20 pixels, which matches the 20-pixel
            // ItemHeight that ImportXml sets on the tree.
            treeViewMenu.ImageList.ImageSize = new Size(20, 20);
        }

        /// <summary>
        /// Maps a menu image index to an embedded bitmap; no scaling happens here, and the size
        /// comes from the image list the bitmap is added to. The index must agree with the icon
        /// attribute in Menu.xml. Indices without a case, such as 27, 28, 64 to 83, anything above
        /// 149 or anything below zero, fall back to Resources.Free. Some bitmaps sit under more
        /// than one index: icon3020 at 2, 26 and 84, and NET4_Image at 141, 148 and 149.
        /// </summary>
        private Bitmap ResizeBitmap(int nIdx)
        {
            Bitmap resized = Resources.Free;

            switch (nIdx)
            {
                case 0:
                    resized = Resources.icon3010;
                    break;
                case 1:
                    resized = Resources.Price_Change;
                    break;
                case 2:
                    resized = Resources.icon3020;
                    break;
                case 3:
                    resized = Resources.Price_Bach_Change;
                    break;
                case 4:
                    resized = Resources.Batch_mode;
                    break;
                case 5:
                    resized = Resources.ACBCXT_Preset;
                    break;
                case 6:
                    resized = Resources.Memo_Preset;
                    break;
                case 7:
                    resized = Resources.Category_Presets;
                    break;
                case 8:
                    resized = Resources.SR_Preset;
                    break;
                case 9:
                    resized = Resources.SR_Image;
                    break;
                case 10:
                    resized = Resources.UNI_3_Preset;
                    break;
                case 11:
                    resized = Resources.UNI_7_Image;
                    break;
                case 12:
                    resized = Resources.icon3080;
                    break;
                case 13:
                    resized = Resources.icon3120;
                    break;
                case 14:
                    resized = Resources.icon32100;
                    break;
                case 15:
                    resized = Resources.icon3110;
                    break;
                case 16:
                    resized = Resources.icon4180;
                    break;
                case 17:
                    resized = Resources.Strage_Temperature;
                    break;
                case 18:
                    resized = Resources.Strage_Instructions;
                    break;
                case 19:
                    resized = Resources.icon3150;
                    break;
                case 20:
                    resized = Resources.Origin;
                    break;
                case 21:
                    resized = Resources.icon3050;
                    break;
                case 22:
                    resized = Resources.icon3060;
                    break;
                case 23:
                    resized = Resources.icon3030;
                    break;
                case 24:
                    resized = Resources.icon3130;
                    break;
                case 25:
                    resized = Resources.icon3140;
                    break;
                case 26:
                    resized = Resources.icon3020;
                    break;
                case 29:
                    resized = Resources.PLU_Production;
                    break;
                case 30:
                    resized = Resources.Dept___Group_Totals;
                    break;
                case 31:
                    resized = Resources.icon2010;
                    break;
                case 32:
                    resized = Resources.Weekly_Totals;
                    break;
                case 33:
                    resized = Resources.Hourly_Totals;
                    break;
                case 34:
                    resized = Resources.Operator_Totals;
                    break;
                case 35:
                    resized = Resources.Scale_Totals;
                    break;
                case 36:
                    resized = Resources.PLU_List;
                    break;
                case 37:
                    resized = Resources.Message_List;
                    break;
                case 38:
                    resized = Resources.PLU_by_Price_Zone;
                    break;
                case 39:
                    resized = Resources.PLU_Profit_List;
                    break;
                case 40:
                    resized = Resources.Scale_Network_Status2;
                    break;
                case 41:
                    resized = Resources.Send___Receive;
                    break;
                case 42:
                    resized = Resources.Receive_Totals_from_Scale;
                    break;
                case 43:
                    resized = Resources.icon2050;
                    break;
                case 44:
                    resized = Resources.Delete_Totals_from_DB;
                    break;
                case 45:
                    resized = Resources.icon1030;
                    break;
                case 46:
                    resized = Resources.Import_from_Text_File;
                    break;
                case 47:
                    resized = Resources.Export_to_Text_File;
                    break;
                case 48:
                    resized = Resources.Schedular;
                    break;
                case 49:
                    resized = Resources.icon4050;
                    break;
                case 50:
                    resized = Resources.icon5010;
                    break;
                case 51:
                    resized = Resources.icon33500;
                    break;
                case 52:
                    resized = Resources.icon4030;
                    break;
                case 53:
                    resized = Resources.icon3170;
                    break;
                case 54:
                    resized = Resources.icon3180;
                    break;
                case 55:
                    resized = Resources.icon3190;
                    break;
                case 56:
                    resized = Resources.icon3200;
                    break;
                case 57:
                    resized = Resources.Mince_Traceability_Data;
                    break;

                case 58:
                    resized = Resources.Server_Settings4;
                    break;

                case 59:
                    resized = Resources.icon4060;
                    break;

                case 60:
                    resized = Resources.icon4020;
                    break;

                case 61:
                    resized = Resources.icon4190;
                    break;

                case 62:
                    resized = Resources.help;
                    break;

                case 63:
                    resized = Resources.Information;
                    break;

                case 84:
                    resized = Resources.icon3020;
                    break;

                case 85:
                    resized = Resources.Label_Batch_Printing;
                    break;

                case 86:
                    resized = Resources.UNI_7_Preset;
                    break;

                case 87:
                    resized = Resources.Trays;
                    break;

                
                // Indices 88 to 108 hold the IZ_ bitmap series in order, including the lettered
                // variants such as IZ_10s and IZ_15a to IZ_15d.
                case 88:
                    resized = Resources.IZ_01;
                    break;
                case 89:
                    resized = Resources.IZ_02;
                    break;
                case 90:
                    resized = Resources.IZ_03;
                    break;
                case 91:
                    resized = Resources.IZ_04;
                    break;
                case 92:
                    resized = Resources.IZ_05;
                    break;
                case 93:
                    resized = Resources.IZ_06;
                    break;
                case 94:
                    resized = Resources.IZ_07;
                    break;
                case 95:
                    resized = Resources.IZ_08;
                    break;
                case 96:
                    resized = Resources.IZ_09;
                    break;
                case 97:
                    resized = Resources.IZ_10;
                    break;
                case 98:
                    resized = Resources.IZ_10s;
                    break;
                case 99:
                    resized = Resources.IZ_11;
                    break;
                case 100:
                    resized = Resources.IZ_11s;
                    break;
                case 101:
                    resized = Resources.IZ_12;
                    break;
                case 102:
                    resized = Resources.IZ_13;
                    break;
                case 103:
                    resized = Resources.IZ_13b;
                    break;
                case 104:
                    resized = Resources.IZ_14;
                    break;
                case 105:
                    resized = Resources.IZ_15a;
                    break;
                case 106:
                    resized = Resources.IZ_15b;
                    break;
                case 107:
                    resized = Resources.IZ_15c;
                    break;
                case 108:
                    resized = Resources.IZ_15d;
                    break;
                case 109:
                    resized = Resources.Currency;
                    break;
                case 110:
                    resized = Resources.StampPrice;
                    break;
                case 111:
                    resized = Resources.Tax;
                    break;
                case 112:
                    resized = Resources.ReceiptSettings;
                    break;
                case 113:
                    resized = Resources.Traceability_Total;
                    break;
                case 114:
                    resized = Resources.Discounted_PLU_Totals;
                    break;
                case 115:
                    resized = Resources.DepositReturnedTotal;
                    break;
                case 116:
                    resized = Resources.ReturnedPLUTotal;
                    break;
                case 117:
                    resized = Resources.Paid_In_Out01;
                    break;
                case 118:
                    resized = Resources.VATTotal;
                    break;
                case 119:
                    resized = Resources.Drawer_Total;
                    break;
                case 120:
                    resized = Resources.Operator_Void_Total;
                    break;
                case 121:
                    resized = Resources.PLU_Void_Total;
                    break;
                case 122:
                    resized = Resources.StampPriceTotal;
                    break;
                case 123:
                    resized = Resources.SR___UNI_7_Preset_Image;
                    break;
                case 124:
                    resized = Resources.Receive_Transaction_Data;
                    break;
                case 125:
                    resized = Resources.VirtualReceipt;
                    break;
                case 126:
                    resized = Resources.icon9010;
                    break;
                case 127:
                    resized = Resources.icon9020;
                    break;
                case 128:
                    resized = Resources.icon9030;
                    break;
                case 129:
                    resized = Resources.icon9040;
                    break;
                case 130:
                    resized = Resources._114;
                    break;
                case 131:
                    resized = Resources._icon7040;
                    break;
                case 132:
                    resized = Resources.icon0002;
                    break;
                case 133:
                    resized = Resources.icon3040;
                    break;
                case 134:
                    resized = Resources.BatchDaily;
                    break;
                case 135:
                    resized = Resources.BatchTotal;
                    break;
                case 136:
                    resized = Resources.BatchWeekly;
                    break;
                case 137:
                    resized = Resources.Open;
                    break;
                case 138:
                    resized = Resources.icon7660;
                    break;
                case 139:
                    resized = Resources.icon7661;
                    break;
                case 140:
                    resized = Resources.icon8840;
                    break;

                case 141:
                    resized = Resources.NET4_Image;
                    break;
                case 142:
                    resized = Resources.NET4_Preset;
                    break;

                case 143:
                    resized = Resources.Setup_Utility;
                    break;
                case 144:
                    resized = Resources.PricerEANCodeList;
                    break;
                case 145:
                    resized = Resources.UpdateAllPLUStoPricer_Server;
                    break;

                case 146:
                    resized = Resources.AllergenSetting;
                    break;
                case 147:
                    resized = Resources.Customer_master;
                    break;
                case 148:
                    resized = Resources.NET4_Image;
                    break;

                case 149:
                    resized = Resources.NET4_Image;
                    break;

            }
            return resized;
        }

        public Form PreviousForm
        {
            get { return m_PreviousForm; }
        }
        /// <summary>
        /// ServerHost and ServerPort hold no state of their own; they read and write fields on
        /// m_SlpClient, so that client must be assigned before either is used, or a
        /// NullReferenceException follows.
        /// </summary>
        public string ServerHost
        {
            get { return m_SlpClient.m_sServerHost; }
            set { m_SlpClient.m_sServerHost = value; }
        }
        public int ServerPort
        {
            get { return m_SlpClient.m_nServerPort; }
            set { m_SlpClient.m_nServerPort = value; }
        }

        /// <summary>
        /// Rebuilds the whole menu from Menu.xml. Nodes already shown are discarded first, so a
        /// second call yields a fresh tree rather than duplicates. If Menu.xml is missing or not
        /// well formed, XmlDocument.Load throws and the exception leaves this method before the
        /// view settings below are applied.
        /// </summary>
        private void ImportXml()
        {
            // メニュー情報
            m_bIsInitialize = true;

            // 現在のインデントを取得しとく
            int nCurrentIndent = treeViewMenu.Indent;

            // Tree項目クリア
            treeViewMenu.Nodes.Clear();

            // XML定義読込
            XmlDocument XMLDoc = new XmlDocument();
            // The path is resolved against Application.StartupPath rather than the current
            // directory, so the result does not depend on where the process was launched from.
            XMLDoc.Load(System.IO.Path.Combine(Application.StartupPath, "Menu.xml"));

            // ルートノード取得
            XmlNode xmlNodeRoot = XMLDoc.DocumentElement;

            // 現有リソースからTreeNodeクラスを動的に追加する
            CreateTreeNode(xmlNodeRoot);

            // メニューリストビューの設定変更
            treeViewMenu.ItemHeight = 20;
            // Lines between nodes are hidden and the whole row is highlighted on selection; the
            // 20-pixel item height set just above fits the 20-pixel icons.
            treeViewMenu.ShowLines = false;
            treeViewMenu.FullRowSelect = true;
            // Taken with the next line, Indent ends at the value read before Nodes.Clear; for
            // example, 19 stays 19.
            treeViewMenu.Indent *= 2;
            treeViewMenu.Indent = nCurrentIndent;
            // Cleared only after the tree and its view settings are complete.
            m_bIsInitialize = false;
        }

        /// <summary>
        /// Turns one XML node into a NodeInfo: the element name gives the type, and the name,
        /// function, expand and icon attributes fill the rest. Every child of the menu root and of
        /// its containers must be an XmlElement, because the casts below throw InvalidCastException
        /// for a comment or other non-element node. GetAttribute returns an empty string for a
        /// missing attribute, so an absent function becomes empty rather than null.
        /// </summary>
        private NodeInfo CreateNodeInfo(XmlNode xmlNode)
        {
            NodeInfo Info = new NodeInfo();
            // Only the exact, case-sensitive names group and item are recognised; any other
            // element name becomes None, which the builders treat as a container.
            switch (xmlNode.Name)
            {
                case "group":
                    Info.Type = NodeInfo.NodeType.Group;
                    break;
                case "item":
                    Info.Type = NodeInfo.NodeType.Item;
                    break;
                default:
                    Info.Type = NodeInfo.NodeType.None;
                    break;
            }
            Info.Name = ((XmlElement)xmlNode).GetAttribute("name");
            Info.Function = ((XmlElement)xmlNode).GetAttribute("function");
            // Only the exact string true expands the node; True, 1 or a missing attribute all give
            // false.
            if (((XmlElement)xmlNode).GetAttribute("expand") == "true")
            {
                Info.Expand = true;
            }
            else
            {
                Info.Expand = false;
            }
            // TryParse writes its out value on every call, and it writes 0 when the icon attribute
            // is missing or not a number. Such a node therefore shows image 0 (icon3010), while
            // icon="12" yields 12 and the icon3080 bitmap.
            int nImageIndex = -1;
            Int32.TryParse(((XmlElement)xmlNode).GetAttribute("icon"), out nImageIndex);
            Info.ImageIndex = nImageIndex;
            
            return Info;
        }

        /// <summary>
        /// Builds the top level of the menu directly in treeViewMenu from the children of the root
        /// element. Before the loop, it decides once whether second-level nodes go through the
        /// IZ-only filter. A root with no child nodes leaves the view empty. Unlike the nested
        /// overload, this level judges a None node by the children it actually received after
        /// filtering, not by its XML.
        /// </summary>
        private void CreateTreeNode(XmlNode xmlNodeParent)
        {
            if (!xmlNodeParent.HasChildNodes) return;
            this.SuspendLayout();
            // IZ-only mode applies when the only system type present is IZ7000.
            bool bIZOnly = Teltavik.Slp.SlpApp.theApp.theSetup.SysTypeOnlyExist(SlpScaleModel.IZ7000);
            // With no scale definitions the IZ-only filter is turned off, whatever
            // SysTypeOnlyExist returned, so an empty setup gets the full menu.
            if (Teltavik.Slp.SlpApp.theApp.theSetup.m_ScaleSettings.m_aScaleDefs.Count == 0)
            {
                bIZOnly = false;
            }
            foreach (XmlNode xmlNodeChild in xmlNodeParent.ChildNodes)
            {
                NodeInfo Info = CreateNodeInfo(xmlNodeChild);

                // サポート外のファンクション設定の場合は無視する
                if (NodeInfo.NodeType.None == Info.Type || IsSupported(Info.Function))
                {
                    // Reached only by None nodes, which skip the IsSupported check, or by group
                    // and item nodes whose function attribute passed it.
                    TreeNode tree = new TreeNode();
                    // Normal and selected image use the same index, so the icon does not change
                    // when the node is selected.
                    tree.ImageIndex = Info.ImageIndex;
                    tree.SelectedImageIndex = Info.ImageIndex;
                    SetTreeNodeProperty(tree, Info.Type);
                    // The NodeInfo rides along in Tag, so the node's type, function and expand
                    // flag stay attached to the TreeNode itself.
                    tree.Tag = Info;
                    
                    // Info.Name is a resource key, not display text; ResourceManage.GetString
                    // turns it into the shown label.
                    tree.Text = ResourceManage.GetString(Info.Name);
                    // In the Lite build, the node keyed TreeItemTitle2 takes its label from a
                    // different resource key.
                    if(Teltavik.Slp.SlpApp.theApp.m_bIsLiteVersion && Info.Name == "TreeItemTitle2")
                    {
                        tree.Text = ResourceManage.GetString("About ScaleLink Pro 5 Lite");
                    }
                   // In IZ-only mode the extra filter applies to this node's children only; deeper
                   // levels go back to the regular overload.
                   if (bIZOnly)
                    {
                        CreateTreeNodeIZOnly(xmlNodeChild, ref tree);
                    }
                    else
                    {
                        CreateTreeNode(xmlNodeChild, ref tree);
                    }
                    // Only item nodes, and None nodes that ended up with at least one child, are
                    // attached to the view. A None container whose children were all filtered out
                    // is dropped here.
                    if (NodeInfo.NodeType.Item == Info.Type || (NodeInfo.NodeType.None == Info.Type && 0 < tree.Nodes.Count))
                    {
                        treeViewMenu.Nodes.Add(tree);
                    }
                }
            }
            // Pairs with the SuspendLayout above. The nested builders suspend and resume too, and
            // because suspends nest, the form lays out when the outermost ResumeLayout runs.
            this.ResumeLayout(true);
        }

        /// <summary>
        /// Recursively adds the children of one XML node under treeNodeParent. Only item elements,
        /// and None-typed elements that have XML child nodes, are attached. A None child is
        /// attached even if all its children are later filtered out, because the check looks at the
        /// XML before its subtree is built.
        /// </summary>
        private void CreateTreeNode(XmlNode xmlNodeParent, ref TreeNode treeNodeParent)
        {
            this.SuspendLayout();
            foreach (XmlNode xmlNodeChild in xmlNodeParent.ChildNodes)
            {
                NodeInfo Info = CreateNodeInfo(xmlNodeChild);

                // サポート外のファンクション設定の場合は無視する
                if (NodeInfo.NodeType.None == Info.Type || IsSupported(Info.Function))
                {
                    TreeNode tree = new TreeNode();
                    tree.ImageIndex = Info.ImageIndex;
                    tree.SelectedImageIndex = Info.ImageIndex;
                    SetTreeNodeProperty(tree, Info.Type);
                    tree.Tag = Info;
                    
                    tree.Text = ResourceManage.GetString(Info.Name);
                    if(Teltavik.Slp.SlpApp.theApp.m_bIsLiteVersion && Info.Name == "TreeItemTitle2")
                    {
                        tree.Text = ResourceManage.GetString("About ScaleLink Pro 5 Lite");
                    }

                    // 再帰呼びだし
                    if (NodeInfo.NodeType.Item == Info.Type || (NodeInfo.NodeType.None == Info.Type && xmlNodeChild.HasChildNodes))
                    {
                        // The node is attached before its own children are built, so the recursive
                        // call fills a node that already sits under its parent.
                        treeNodeParent.Nodes.Add(tree);
                        CreateTreeNode(xmlNodeChild, ref tree);
                    }
                }
            }
            // Runs once every child of this parent, with its whole subtree, has been attached.
            ExpandTreeNode(treeNodeParent);
            this.ResumeLayout(true);
        }
        /// <summary>
        /// Builder for the second menu level in IZ-only mode. A child must first pass
        /// IsSupportedIZOnly and then the usual IsSupported and attach rules. Its own children are
        /// built by the regular CreateTreeNode, so the IZ filter reaches only one level.
        /// IsSupportedIZOnly receives the function attribute even for None containers, so
        /// containers are checked here too.
        /// </summary>
        private void CreateTreeNodeIZOnly(XmlNode xmlNodeParent, ref TreeNode treeNodeParent)
        {
            this.SuspendLayout();
            foreach (XmlNode xmlNodeChild in xmlNodeParent.ChildNodes)
            {
                NodeInfo Info = CreateNodeInfo(xmlNodeChild);

                // サポート外のファンクション設定の場合は無視する
                if (IsSupportedIZOnly(Info.Function))
                {
                    if (NodeInfo.NodeType.None == Info.Type || IsSupported(Info.Function))
                    {
                        TreeNode tree = new TreeNode();
                        tree.ImageIndex = Info.ImageIndex;
                        tree.SelectedImageIndex = Info.ImageIndex;
                        SetTreeNodeProperty(tree, Info.Type);
                        tree.Tag = Info;
                        tree.Text = ResourceManage.GetString(Info.Name);
                        if (Teltavik.Slp.SlpApp.theApp.m_bIsLiteVersion && Info.Name == "TreeItemTitle2")
                        {
                            tree.Text = ResourceManage.GetString("About ScaleLink Pro 5 Lite");
                        }

                        // 再帰呼びだし
                        if (NodeInfo.NodeType.Item == Info.Type || (NodeInfo.NodeType.None == Info.Type && xmlNodeChild.HasChildNodes))
                        {
                            treeNodeParent.Nodes.Add(tree);
                            CreateTreeNode(xmlNodeChild, ref tree);
                        }
                    }
                }
            }
            // Expands every node currently in treeViewMenu, instead of calling ExpandTreeNode on
            // this parent as the regular builder does.
            treeViewMenu.ExpandAll();
            this.ResumeLayout(true);
        }
        /// <summary>
        /// Returns true when at least one Slp4000ScaleDef has model UNI7 with
        /// m_bWM_NANO set, and the server also supports the PluInfoWMNANO data view. With no scale
        /// definitions, the result is false.
        /// </summary>
        private bool bExistWMNANO()
        {
            bool bResult = false;
            // Entries that are not Slp4000ScaleDef are skipped. The loop does not stop at the
            // first match, which leaves the result unchanged because bResult is only ever set to
            // true inside it.
            for (int i = 0; i < Teltavik.Slp.SlpApp.theApp.theSetup.m_ScaleSettings.m_aScaleDefs.Count; i++)
            {
                if (Teltavik.Slp.SlpApp.theApp.theSetup.m_ScaleSettings.m_aScaleDefs[i] is Slp4000ScaleDef)
                {
                    Slp4000ScaleDef Def = (Slp4000ScaleDef)Teltavik.Slp.SlpApp.theApp.theSetup.m_ScaleSettings.m_aScaleDefs[i];
                    if (Def.m_nModel == SlpScaleModel.UNI7 && Def.m_bWM_NANO)
                    {
                        bResult = true;
                    }
                }
            }
            if (bResult == true)
            {
                // The server is asked only when some scale qualifies, so no server call happens
                // otherwise. The table id queried is WMNANOTray, and m_SlpClient must be assigned
                // by then.
                bResult = m_SlpClient.IsDataViewSupported(Teltavik.Slp.Setup.SlpDataTableId.WMNANOTray);

            }
            return bResult;
        }
        #endregion
    }

}
