/*
 * Shows the status of the devices in scaleStsList either as an icon grid or as a details list,
 * with only one of the two visible at a time. A GetScaleList overload fetches the list from
 * m_SlpClient into scaleStsList and hands the caller its own list. The caller then calls
 * RefreshScaleStatusIcon, or RefreshScaleStatusLst with text rows it has prepared itself. Each
 * refresh keeps a mirror list whose entry k pairs with row k of its view. It uses that mirror to
 * decide between a full rebuild and an in-place update, and it restores the selection by device
 * ID. The image index comes from the alarm, connection and enabled flags plus the model sets
 * below, and the status text comes from GetScaleStatusStr.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;

using Teltavik.Slp.AppLogic;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Setup;
using Teltavik.Slp.Resource;
using Teltavik.Slp.Utils;
using Teltavik.Slp.UI.WinControls;
using Teltavik.Slp.SlpClientTools;

namespace Teltavik.Slp.SlpAdvanceTools
{
    /// <summary>
    /// The control stacks both list views in one area. Each refresh method hides one view and shows
    /// the other, and both feed their selection changes into this control's Click event.
    /// </summary>
    public class ScaleStatusControlIView : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// The host must set this before any GetScaleList overload runs, because every overload
        /// calls GetScaleStatusList on it without a null check.
        /// </summary>
        public SlpClient m_SlpClient;

        /// <summary>
        /// Mirror of the icon view. RefreshScaleStatusIcon clears and appends it in step with the
        /// rows, and compares its IDs with scaleStsList to decide whether to rebuild.
        /// </summary>
        public SlpArrayList   m_scaleStsListIcon = new SlpArrayList();
        /// <summary>
        /// Mirror of the details view, kept the same way by RefreshScaleStatusLst. When sorting is
        /// on, it is cleared and refilled on every call.
        /// </summary>
        public SlpArrayList   m_scaleStsListLst = new SlpArrayList();
        /// <summary>
        /// Holds the latest status list, which each GetScaleList overload replaces. Both refresh
        /// methods loop over it, and unsorted selected row indexes are looked up in it, so a
        /// GetScaleList call has to come before the first refresh.
        /// </summary>
        private SlpArrayList  scaleStsList;
        /// <summary>
        /// Holds the resource keys for the details-view headers. RefreshScaleStatusLst stores the
        /// caller's list here before InitScaleStatusList reads it, and every entry must be a string
        /// for the ToArray conversion there.
        /// </summary>
        private ArrayList     aColHeadIvew = new ArrayList();
        /// <summary>
        /// Holds fixed column widths in pixels, set through SetColWidths. While it is empty,
        /// InitScaleStatusList shares the view width out evenly instead.
        /// </summary>
        private ArrayList     aColHeadWidth = new ArrayList();
        /// <summary>
        /// The icon view, filled only by RefreshScaleStatusIcon and drawn from imageListLarge.
        /// </summary>
        private ListViewEx	listScaleIcon;
        /// <summary>
        /// Small images for the details view. Like imageListLarge it has 21 entries, 0 to 20. The
        /// image choice depends on this layout: base indexes 0 to 6, the same icons 6 places higher
        /// for pole models and 12 places higher for wrappers, and 19 and 20 for the store-server
        /// model.
        /// </summary>
        private System.Windows.Forms.ImageList imageListScaleSts;
        /// <summary>
        /// The details view. Its column 0 is the item text, and columns 1 and up are sub-items
        /// taken from the caller's text array.
        /// </summary>
        private ListViewEx	listScaleLst;
        private System.Windows.Forms.ImageList imageListLarge;
        /// <summary>
        /// Read by InitScaleStatusList and RefreshScaleStatusLst. When set, the details path reads
        /// the selected ID from column 1 instead of by row index, and it rebuilds all rows on every
        /// call.
        /// </summary>
        private bool m_bSort;
        /// <summary>
        /// Stays true until the sorter has been installed. After that, InitScaleStatusList skips
        /// sorter set-up even when it rebuilds the headers.
        /// </summary>
        private bool m_bInitialize = true;
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Created only inside InitScaleStatusList while sorting is on. listScaleLst_ColumnClick
        /// writes its Column, and that handler is attached in the same step, so the handler never
        /// runs without a sorter.
        /// </summary>
        private ListViewItemComparer listViewItemSorter;

        private enum Net4FirmwareUpdateStatus
        {
            None = 0,
            In_Process,
            Completed,
            Fail
        }

        /// <summary>
        /// Values 0 to 9 line up with the status IDs the devices report. Unknown and the members
        /// after it are made up on the PC side, and GetScaleStatusId returns them. Their names are
        /// also resource keys, so keep the order and the names as they are.
        /// </summary>
        private enum ScaleStatusID
        {
            Normal_Mode = 0,
            In_Use,
            Reg_Mode,
            Setup_Mode,
            Subtraction_Mode,
            Total_Mode,
            Sub_Total_Mode,
            Test_Mode,
            Special_Mode,
            Print_Head_Fault,   // ST型に追加
            Unknown,			// これ以下は、PC側で作成した疑似ステータスID。
            /// <summary>
            /// Disabled is 11, Connected 12, Not_Connected 13 and InProduction_Mode 14.
            /// GetScaleStatusId returns these values, and GetScaleStatusStr(int) turns any of them
            /// into text through the member name.
            /// </summary>
            Disabled,
            Connected,
            Not_Connected,
            InProduction_Mode
        };

        // ステータスID:9
        private enum Wpl5000Sts
        {
            // 仕様 WPL5000_STATUS_SPECIALMODE = 8
            WPL5000_STATUS_INPRODMODE = 9,  // ID:9を一時的に上記に置き換える
            /// <summary>
            /// WPL5000_STATUS_INPRODMODE has the value 9, the same as
            /// ScaleStatusID.Print_Head_Fault. GetScaleStatusId tests a wrapper's ID against this
            /// member, and RefreshScaleStatusLst tests the same value through Print_Head_Fault.
            /// </summary>
            WPL5000_STATUS_END
        }

        // ステータスID:0～8
        private enum AstraXtSts
        {
            /// <summary>
            /// The icon rules use only two members, ASTRAXT_STATUS_OKBUSY (1) and
            /// ASTRAXT_STATUS_SPECIALMODE (8), as exclusive bounds on the device status ID.
            /// </summary>
            ASTRAXT_STATUS_OKIDLE,          /* OK IDLE */
            ASTRAXT_STATUS_OKBUSY,          /* OK BUSY */
            ASTRAXT_STATUS_REGMODE,         /* Register */
            ASTRAXT_STATUS_SETUPMODE,       /* Setup */
            ASTRAXT_STATUS_TOTALMODE,       /* Total */
            ASTRAXT_STATUS_SUBMODE,         /* Subtraction */
            ASTRAXT_STATUS_ERRORMODE,       /* Error */
            ASTRAXT_STATUS_TESTMODE,        /* Test */
            ASTRAXT_STATUS_SPECIALMODE,     /* Special */
            ASTRAXT_STATUS_END
        }

        /// <summary>
        /// InitializeComponent creates both inner list views. Every property below dereferences
        /// them, so none of them can be used before the constructor has finished.
        /// </summary>
        public ScaleStatusControlIView()
        {
            // この呼び出しは、Windows.Forms フォーム デザイナで必要です。
            InitializeComponent();
        }

        /// <summary>
        /// Disposes the two image lists registered with components, then lets the base class
        /// dispose the child list views.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Returns the icon view's own collection rather than a copy, so a later refresh changes
        /// what it holds. Its indexes match positions in m_scaleStsListIcon.
        /// </summary>
        public ListView.SelectedIndexCollection IconSelectedIndices
        {
            get
            {
                return listScaleIcon.SelectedIndices;
            }
        }

        public ListView.SelectedIndexCollection LstSelectedIndices
        {
            get
            {
                return listScaleLst.SelectedIndices;
            }
        }

        /// <summary>
        /// Null when no row in the icon view has focus.
        /// </summary>
        public ListViewItem IconFocusedItem
        {
            get
            {
                return listScaleIcon.FocusedItem;
            }
        }

        public ListViewItem LstFocusedItem
        {
            get
            {
                return listScaleLst.FocusedItem;
            }
        }

        /// <summary>
        /// Icon view rows hold only the device name and an image index, not the per-column texts.
        /// </summary>
        public ListView.ListViewItemCollection IconItems
        {
            get
            {
                return listScaleIcon.Items;
            }
        }

        /// <summary>
        /// Rows of the details view. Without sorting, row j pairs with entry j of
        /// m_scaleStsListLst.
        /// </summary>
        public ListView.ListViewItemCollection LstItems
        {
            get
            {
                return listScaleLst.Items;
            }
        }

        /// <summary>
        /// The getter reads only the details view, while the setter writes both views, so setting
        /// this property keeps the two views in step.
        /// </summary>
        [Category("Behavior")]
        [Description("Allows you to select multiple items.")]
        public bool MultiSelect
        {
            get
            {
                return listScaleLst.MultiSelect;
            }
            set
            {
                listScaleLst.MultiSelect = value;
                listScaleIcon.MultiSelect = value;
            }
        }

        /// <summary>
        /// Like MultiSelect, the getter reads the details view and the setter writes both views.
        /// </summary>
        [Category("Behavior")]
        [Description("Allows you to display grid lines.")]
        public bool GridLines
        {
            get
            {
                return listScaleLst.GridLines;
            }
            set
            {
                listScaleLst.GridLines = value;
                listScaleIcon.GridLines = value;
            }
        }

        /// <summary>
        /// Only stores the flag, which takes effect on the next RefreshScaleStatusLst. The sorter
        /// and the column-click handler are installed only the first time InitScaleStatusList runs
        /// with this flag on.
        /// </summary>
        [Category("Behavior"), DefaultValue(false)]
        [Description("Indicates whether sorting is enabled.")]
        public bool EnableSort
        {
            get { return m_bSort; }
            set { m_bSort = value; }
        }

        #region Component Designer generated code
        /// <summary>
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を 
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ScaleStatusControlIView));
            this.listScaleIcon = new Teltavik.Slp.UI.WinControls.ListViewEx();
            this.imageListLarge = new System.Windows.Forms.ImageList(this.components);
            this.imageListScaleSts = new System.Windows.Forms.ImageList(this.components);
            this.listScaleLst = new Teltavik.Slp.UI.WinControls.ListViewEx();
            this.SuspendLayout();
            // 
            // listScaleIcon
            // 
            resources.ApplyResources(this.listScaleIcon, "listScaleIcon");
            this.listScaleIcon.FullRowSelect = true;
            this.listScaleIcon.HideSelection = false;
            this.listScaleIcon.LargeImageList = this.imageListLarge;
            this.listScaleIcon.MultiSelect = false;
            this.listScaleIcon.Name = "listScaleIcon";
            this.listScaleIcon.UseCompatibleStateImageBehavior = false;
            this.listScaleIcon.SelectedIndexChanged += new System.EventHandler(this.listScaleIcon_SelectedIndexChanged);
            // 
            // imageListLarge
            // 
            this.imageListLarge.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListLarge.ImageStream")));
            this.imageListLarge.TransparentColor = System.Drawing.Color.Transparent;
            this.imageListLarge.Images.SetKeyName(0, "");
            this.imageListLarge.Images.SetKeyName(1, "");
            this.imageListLarge.Images.SetKeyName(2, "");
            this.imageListLarge.Images.SetKeyName(3, "");
            this.imageListLarge.Images.SetKeyName(4, "");
            this.imageListLarge.Images.SetKeyName(5, "");
            this.imageListLarge.Images.SetKeyName(6, "");
            this.imageListLarge.Images.SetKeyName(7, "");
            this.imageListLarge.Images.SetKeyName(8, "");
            this.imageListLarge.Images.SetKeyName(9, "");
            this.imageListLarge.Images.SetKeyName(10, "");
            this.imageListLarge.Images.SetKeyName(11, "");
            this.imageListLarge.Images.SetKeyName(12, "");
            this.imageListLarge.Images.SetKeyName(13, "");
            this.imageListLarge.Images.SetKeyName(14, "");
            this.imageListLarge.Images.SetKeyName(15, "");
            this.imageListLarge.Images.SetKeyName(16, "");
            this.imageListLarge.Images.SetKeyName(17, "");
            this.imageListLarge.Images.SetKeyName(18, "");
            this.imageListLarge.Images.SetKeyName(19, "IZ-10.png");
            this.imageListLarge.Images.SetKeyName(20, "IZ-11.png");
            // 
            // imageListScaleSts
            // 
            this.imageListScaleSts.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListScaleSts.ImageStream")));
            this.imageListScaleSts.TransparentColor = System.Drawing.Color.Transparent;
            this.imageListScaleSts.Images.SetKeyName(0, "");
            this.imageListScaleSts.Images.SetKeyName(1, "");
            this.imageListScaleSts.Images.SetKeyName(2, "");
            this.imageListScaleSts.Images.SetKeyName(3, "");
            this.imageListScaleSts.Images.SetKeyName(4, "");
            this.imageListScaleSts.Images.SetKeyName(5, "");
            this.imageListScaleSts.Images.SetKeyName(6, "");
            this.imageListScaleSts.Images.SetKeyName(7, "");
            this.imageListScaleSts.Images.SetKeyName(8, "");
            this.imageListScaleSts.Images.SetKeyName(9, "");
            this.imageListScaleSts.Images.SetKeyName(10, "");
            this.imageListScaleSts.Images.SetKeyName(11, "");
            this.imageListScaleSts.Images.SetKeyName(12, "");
            this.imageListScaleSts.Images.SetKeyName(13, "");
            this.imageListScaleSts.Images.SetKeyName(14, "");
            this.imageListScaleSts.Images.SetKeyName(15, "");
            this.imageListScaleSts.Images.SetKeyName(16, "");
            this.imageListScaleSts.Images.SetKeyName(17, "");
            this.imageListScaleSts.Images.SetKeyName(18, "");
            this.imageListScaleSts.Images.SetKeyName(19, "IZ-10.png");
            this.imageListScaleSts.Images.SetKeyName(20, "IZ-11.png");
            // 
            // listScaleLst
            // 
            resources.ApplyResources(this.listScaleLst, "listScaleLst");
            this.listScaleLst.FullRowSelect = true;
            this.listScaleLst.HideSelection = false;
            this.listScaleLst.MultiSelect = false;
            this.listScaleLst.Name = "listScaleLst";
            this.listScaleLst.SmallImageList = this.imageListScaleSts;
            this.listScaleLst.UseCompatibleStateImageBehavior = false;
            this.listScaleLst.View = System.Windows.Forms.View.Details;
            this.listScaleLst.SelectedIndexChanged += new System.EventHandler(this.listScaleLst_SelectedIndexChanged);
            // 
            // ScaleStatusControlIView
            // 
            this.Controls.Add(this.listScaleLst);
            this.Controls.Add(this.listScaleIcon);
            resources.ApplyResources(this, "$this");
            this.Name = "ScaleStatusControlIView";
            this.ResumeLayout(false);
        }
        #endregion

        #region icon view control
        /// <summary>
        /// Shows the icon view and fills it from scaleStsList. It first notes the selected device
        /// ID, then either rebuilds the rows or updates them in place, and finally selects the row
        /// with that ID again. In design mode it returns at once.
        /// </summary>
        public void RefreshScaleStatusIcon()
        {
            if( SlpUtils.IsInDesignMode() )
            {
                return;
            }
            // A value of 0 in nScaleId means nothing is selected. Only IDs above 0 are selected
            // again further down.
            bool	bUpdate = false;
            int     i, k;
            int     nScaleId = 0;
            bool	bFound;

            // Repainting waits until EndUpdate at the end of the method, so a rebuild is drawn
            // once instead of row by row.
            listScaleIcon.BeginUpdate();
            try
            {
                if( listScaleIcon.SelectedIndices.Count != 0 )
                {
                    // The selection is mapped back through scaleStsList by its index. This relies
                    // on the icon view rows being in the same order as scaleStsList. If the lookup
                    // goes out of range, the catch resets the selection to none.
                    nScaleId = ((SlpScaleSts)scaleStsList[listScaleIcon.SelectedIndices[0]]).m_nId;
                }
                // Only one view is visible at a time, so when the icon view has no selection the
                // ID is taken from the details view. This carries the choice over when switching
                // from list to icons.
                if( nScaleId == 0 )
                {
                    if( listScaleLst.SelectedIndices.Count != 0 )
                    {
                        nScaleId = ((SlpScaleSts)scaleStsList[listScaleLst.SelectedIndices[0]]).m_nId;
                    }
                }
            }
            catch
            {
                nScaleId = 0;
            }
            try
            {
                // A full rebuild happens when any device ID is new or when the count differs.
                // Otherwise the rows are kept and updated in place, which keeps the selection and
                // the scroll position.
                for(i=0; !bUpdate && i<scaleStsList.Count; i++)
                {
                    SlpScaleSts scaleSts = (SlpScaleSts)scaleStsList[i];
                    bFound = false;
                    for(k=0; !bFound && k<m_scaleStsListIcon.Count; k++)
                    {
                        if( ((SlpScaleSts)m_scaleStsListIcon[k]).m_nId == scaleSts.m_nId )
                        {
                            bFound = true;
                        }
                    }
                    if( !bFound )
                    {
                        bUpdate = true;
                    }
                }
                // A change in count causes a rebuild even when every current ID is found. For
                // example, a mirror with IDs 1, 2 and 3 and a new list with IDs 1 and 2 passes the
                // loop above but is rebuilt here.
                if( scaleStsList.Count != m_scaleStsListIcon.Count )
                {
                    bUpdate = true;
                }

                // ListView.Clear also removes the columns. The mirror is cleared in the same step,
                // so the index pairing used below stays valid.
                if( bUpdate )
                {
                    // clear all items
                    listScaleIcon.Clear();
                    m_scaleStsListIcon.Clear();
                }
                // Showing this view hides the details view, and RefreshScaleStatusLst does the
                // reverse, so the refresh that ran last decides which view is visible.
                listScaleIcon.Visible = true;
                listScaleLst.Visible = false;

                // After a rebuild the mirror is empty, so every device goes through the new-row
                // path. Otherwise each device is matched by ID and its existing row is updated.
                foreach(SlpScaleSts scaleSts in scaleStsList)
                {
                    bFound = false;
                    for(k=0; !bFound && k<m_scaleStsListIcon.Count; k++)
                    {
                        if( ((SlpScaleSts)m_scaleStsListIcon[k]).m_nId == scaleSts.m_nId )
                        {
                            // 前回のステータスと比較し、ステータスに変化があるか確認する
                            m_scaleStsListIcon[k] = scaleSts;
                            // This assumes row k of listScaleIcon pairs with entry k of
                            // m_scaleStsListIcon. Both are always cleared together and appended
                            // together.
                            ListViewItem listScaleStsItem = listScaleIcon.Items[k];
                            // Selected is only ever set to true here. Rows that do not hold the
                            // remembered device keep their current state.
                            if(nScaleId > 0)
                            {
                                if(nScaleId == scaleSts.m_nId)
                                {
                                    listScaleStsItem.Selected = true;
                                }
                            }
                            // The image is chosen in this order: an alarm first, even on a
                            // disabled device, then connected and enabled, then enabled only, then
                            // disabled. Example: a connected IsVectraScale model with a valid head
                            // status and m_nHeadErr above 0 gets 6 for status 3 and 5 for status
                            // 0.
                            if( scaleSts.m_bHasAlarm )
                            {
                                // Warning "!"
                                listScaleStsItem.ImageIndex = 0;
                            }
                            else if( scaleSts.m_bIsConnected && scaleSts.m_bIsEnabled )
                            {
                                // ScaleIcon for good status.
                                if( IsVectraScale(scaleSts.m_nModel) && scaleSts.m_ScaleInfo.m_bIsHeadStsValid && scaleSts.m_ScaleInfo.m_ThermConfig != null && scaleSts.m_ScaleInfo.m_ThermConfig.m_nHeadErr > 0 )
                                {
                                    // This holds only for status IDs 2 to 7, that is register
                                    // through test mode. OK idle, OK busy, special mode and
                                    // anything from 8 upward take the plain icon.
                                    if( (int)AstraXtSts.ASTRAXT_STATUS_OKBUSY < scaleSts.m_nStatusId && scaleSts.m_nStatusId < (int)AstraXtSts.ASTRAXT_STATUS_SPECIALMODE)
                                    {
                                        listScaleStsItem.ImageIndex = 6;
                                    }
                                    else
                                    {
                                        listScaleStsItem.ImageIndex = 5;
                                    }
                                }
                                else if( (int)AstraXtSts.ASTRAXT_STATUS_OKBUSY < scaleSts.m_nStatusId && scaleSts.m_nStatusId < (int)AstraXtSts.ASTRAXT_STATUS_SPECIALMODE)
                                {
                                    listScaleStsItem.ImageIndex = 4;
                                }
                                else
                                {
                                    listScaleStsItem.ImageIndex = 1;
                                }
                            }
                            else if( scaleSts.m_bIsEnabled )
                            {
                                // Enabled, not connected and with no alarm.
                                listScaleStsItem.ImageIndex = 2;
                            }
                            else
                            {
                                // Disabled and with no alarm.
                                listScaleStsItem.ImageIndex = 3;
                            }
                            // Pole-scale icons sit 6 places after the matching basic icon, and
                            // wrapper icons sit 12 places after it. For example a disabled pole
                            // scale goes from 3 to 9. The alarm icon at 0 is never shifted. The
                            // order of the image list depends on this layout.
                            if( IsPoleScale(scaleSts.m_nModel) && listScaleStsItem.ImageIndex > 0 )
                            {
                                // A model that is both a pole scale and a wrapper would only get
                                // the pole offset. The shown model sets do not overlap.
                                listScaleStsItem.ImageIndex += 6;
                            }
                            else if( IsWrapper(scaleSts.m_nModel) && listScaleStsItem.ImageIndex > 0)
                            {
                                listScaleStsItem.ImageIndex += 12;
                            }
                            bFound = true;
                        }
                    }
                    // A device with no matching mirror entry gets a new row. The row and the
                    // mirror entry are both appended at the end, so their indexes stay paired.
                    if( !bFound )
                    {
                        // 初回機器
                        ListViewItem listScaleStsItem = new ListViewItem(scaleSts.m_sName);
                        // Uses the same image rules as the in-place path above, so a change to one
                        // must also be made to the other.
                        if( scaleSts.m_bHasAlarm )
                        {
                            // Warning "!"
                            listScaleStsItem.ImageIndex = 0;
                        }
                        else if( scaleSts.m_bIsConnected && scaleSts.m_bIsEnabled )
                        {
                            // ScaleIcon for good status.
                            if( IsVectraScale(scaleSts.m_nModel) && scaleSts.m_ScaleInfo.m_bIsHeadStsValid && scaleSts.m_ScaleInfo.m_ThermConfig != null && scaleSts.m_ScaleInfo.m_ThermConfig.m_nHeadErr > 0 )
                            {
                                if( (int)AstraXtSts.ASTRAXT_STATUS_OKBUSY < scaleSts.m_nStatusId && scaleSts.m_nStatusId < (int)AstraXtSts.ASTRAXT_STATUS_SPECIALMODE)
                                {
                                    listScaleStsItem.ImageIndex = 6;
                                }
                                else
                                {
                                    listScaleStsItem.ImageIndex = 5;
                                }
                            }
                            else if( (int)AstraXtSts.ASTRAXT_STATUS_OKBUSY < scaleSts.m_nStatusId && scaleSts.m_nStatusId < (int)AstraXtSts.ASTRAXT_STATUS_SPECIALMODE)
                            {
                                listScaleStsItem.ImageIndex = 4;
                            }
                            else
                            {
                                listScaleStsItem.ImageIndex = 1;
                            }
                        }
                        else if( scaleSts.m_bIsEnabled )
                        {
                            listScaleStsItem.ImageIndex = 2;
                        }
                        else
                        {
                            listScaleStsItem.ImageIndex = 3;
                        }
                        if( IsPoleScale(scaleSts.m_nModel) && listScaleStsItem.ImageIndex > 0 )
                        {
                            listScaleStsItem.ImageIndex += 6;
                        }
                        else if( IsWrapper(scaleSts.m_nModel) && listScaleStsItem.ImageIndex > 0)
                        {
                            listScaleStsItem.ImageIndex += 12;
                        }
                        // When both views are empty, the first device added becomes selected, so
                        // something is always selected on the first fill.
                        if( listScaleLst.Items.Count == 0 && listScaleIcon.Items.Count == 0 )
                        {
                            listScaleStsItem.Selected = true;
                        }

                        // After a rebuild, this step brings back the selection noted at the start
                        // of the method.
                        if(nScaleId > 0)
                        {
                            if(nScaleId == scaleSts.m_nId)
                            {
                                listScaleStsItem.Selected = true;
                            }
                        }
                        // set font
                        System.Drawing.Font fontScaleStsList = new System.Drawing.Font("Microsoft Sans Serif", 7);
                        // Row text is set only when a row is created, and the icon rebuild check
                        // compares IDs only. A renamed device therefore keeps its old label here
                        // until the next rebuild.
                        listScaleStsItem.Font = fontScaleStsList;

                        // Appending to the view and the mirror in the same iteration keeps row k
                        // paired with entry k for the next in-place update.
                        listScaleIcon.Items.Add(listScaleStsItem);
                        m_scaleStsListIcon.Add(scaleSts);
                    }
                }
            }
            catch(Exception e)
            {
                // The exception is logged through the static event log and shown to the user. Rows
                // added before the failure stay in the view.
                SlpClient.m_EventLog.LogException(e);
                ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError, e.Message);
            }
            // EndUpdate sits after the try/catch so the list repaints even after a logged error.
            listScaleIcon.EndUpdate();
        }
        #endregion

        #region list view control
        /// <summary>
        /// Gives equal percentage shares that add up to 100, rounded down by integer division. For
        /// example, nCol 3 gives 33, 33 and 33. A zero nCol returns an empty list.
        /// </summary>
        private ArrayList GetColWidths(int nCol)
        {
            ArrayList	colWidths = new ArrayList();

            for(int i=0; i<nCol; i++)
            {
                colWidths.Add( 100/nCol );
            }
            return colWidths;
        }

        /// <summary>
        /// Stores the list itself. It is read only when InitScaleStatusList builds headers, which
        /// happens when the details view has no columns: on the first fill and after each rebuild.
        /// </summary>
        public void SetColWidths(ArrayList aColWidths)
        {
            aColHeadWidth = aColWidths;
        }

        /// <summary>
        /// The sorter and the column-click handler are attached only once, the first time sorting
        /// is on. Removing the handler before adding it keeps it from being attached twice. The
        /// columns are then built from aColHeadIvew, which must hold at least nCol resource keys.
        /// </summary>
        private void InitScaleStatusList(int nCol)
        {
            if( m_bSort && m_bInitialize)
            {
                if( listScaleLst != null )
                {
                    listScaleLst.ColumnClick -= new System.Windows.Forms.ColumnClickEventHandler(this.listScaleLst_ColumnClick);
                    listScaleLst.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.listScaleLst_ColumnClick);
                }
                // Created once. Later header rebuilds reuse this sorter and keep the last column
                // that was clicked.
                listViewItemSorter = new ListViewItemComparer();
                // Column 1 holds the device ID and is compared as an integer.
                // RefreshScaleStatusLst parses that same column to find the selected ID when
                // sorting is on.
                listViewItemSorter.ColumnModes = new ListViewItemComparer.ComparerMode[]
                {
                    ListViewItemComparer.ComparerMode.String,
                    ListViewItemComparer.ComparerMode.Integer,
                    ListViewItemComparer.ComparerMode.String,
                    ListViewItemComparer.ComparerMode.String,
                    ListViewItemComparer.ComparerMode.String,
                    ListViewItemComparer.ComparerMode.String,
                    ListViewItemComparer.ComparerMode.String,
                    ListViewItemComparer.ComparerMode.String
                };
                listScaleLst.ListViewItemSorter = listViewItemSorter;
                // This flag is cleared only here, so sorter set-up runs at most once for the life
                // of the control.
                m_bInitialize = false;
            }
            // colWidths stays empty when fixed widths have been supplied.
            ArrayList	colWidths = new ArrayList();
            int	i;
            //誤差補正
            int nTotalColWidth = nCol - 1;

            int		colWidth;
            string	colText = "";
            // The array made here is replaced on the next line by the converted header keys.
            string[]	stringArray = new string[aColHeadIvew.Count];

            stringArray = (System.String[])aColHeadIvew.ToArray(typeof(System.String));
            // nTotalColWidth starts at nCol - 1 and then adds the shares. For nCol 3 that is 2 +
            // 99 = 101, so a 303-pixel view gets 303 * 33 / 101 = 99 pixels per column, 297 in
            // total.
            if( aColHeadWidth.Count == 0 )
            {
                colWidths = GetColWidths(nCol);
                for(i=0; i<nCol; i++)
                {
                    nTotalColWidth += (int)colWidths[i];
                }
            }
            for(i=0; i<nCol; i++)
            {
                // stringArray must hold at least nCol keys. Each key is looked up as a resource
                // string to get the header text.
                colText = ResourceManage.GetString(stringArray[i]);
                // 列の長さ
                if( aColHeadWidth.Count == 0 )
                {
                    colWidth = listScaleLst.Width * (int)colWidths[i] / nTotalColWidth;
                }
                else
                {
                    // Widths given through SetColWidths are used as they are. That list must hold
                    // at least nCol int entries.
                    colWidth = (int)aColHeadWidth[i];
                }
                // Columns are added in order, so column k lines up with index k in each row of the
                // caller's text array.
                listScaleLst.Columns.Add(colText, colWidth, HorizontalAlignment.Left);
            }
        }

        /// <summary>
        /// aStrArray holds one row for each entry in scaleStsList, with nCol columns, and column 0
        /// is the first cell. A column argument of 0 means that column is not written, since column
        /// 0 is the item text. When nIsEnabledCol is used, nIsEnabledCol + 1 must also be a valid
        /// column.
        /// </summary>
        public void RefreshScaleStatusLst(int nCol,
                                                ArrayList aColHead,
                                                string[,] aStrArray,
                                                int nStatusCol,		// ステータス情報がどの列に表示するか
                                                int nIsEnabledCol	// 設定情報がどの列に表示するか
                                               )
        {
            // Design mode returns before any list is touched.
            if( SlpUtils.IsInDesignMode() )
            {
                return;
            }

            // A value of 0 in nScaleId means nothing is selected. Only IDs above 0 are selected
            // again.
            bool	bUpdate = false;
            int     i, j, k;
            SlpScaleSts scaleSts;
            bool	bFound;
            int		nScaleId = 0;

            // A negative nCol, an empty header list or a missing text array leaves the view
            // untouched.
            if( nCol < 0 ||
                aColHead == null ||
                aColHead.Count <= 0 ||
                aStrArray == null ||
                nStatusCol < 0 ||
                nIsEnabledCol < 0 )
            {
                return;
            }

            // Repainting waits until EndUpdate at the very end, after the selected row has been
            // scrolled into view.
            listScaleLst.BeginUpdate();
            try
            {
                // With sorting on, row order no longer matches scaleStsList. The selected ID is
                // therefore read from the integer ID column rather than by index.
                if( m_bSort )
                {
                    if( listScaleLst.SelectedIndices.Count != 0 )
                    {
                        // If sub-item 1 does not hold an integer, int.Parse throws and the catch
                        // below clears the remembered ID.
                        nScaleId = int.Parse(listScaleLst.Items[listScaleLst.SelectedIndices[0]].SubItems[1].Text);
                    }
                }
                else
                {
                    if( listScaleLst.SelectedIndices.Count != 0 )
                    {
                        nScaleId = ((SlpScaleSts)scaleStsList[listScaleLst.SelectedIndices[0]]).m_nId;
                    }
                }
                // If the details view has no selection, the icon view's selection is used, which
                // carries the choice over when switching from icons to list.
                if( nScaleId == 0 )
                {
                    if( listScaleIcon.SelectedIndices.Count != 0 )
                    {
                        nScaleId = ((SlpScaleSts)scaleStsList[listScaleIcon.SelectedIndices[0]]).m_nId;
                    }
                }
            }
            catch
            {
                nScaleId = 0;
            }

            // Unlike the icon path, an entry counts as found only when both its ID and its name
            // match.
            for(i=0; !bUpdate && i<scaleStsList.Count; i++)
            {
                scaleSts = (SlpScaleSts)scaleStsList[i];
                bFound = false;
                for(j=0; !bFound && j<m_scaleStsListLst.Count; j++)
                {
                    SlpScaleSts tempScaleSts = (SlpScaleSts)m_scaleStsListLst[j];
                    // Here a name change also forces a rebuild. The in-place update below matches
                    // on the ID alone.
                    if( tempScaleSts.m_nId == scaleSts.m_nId && tempScaleSts.m_sName == scaleSts.m_sName )
                    {
                        bFound = true;
                    }
                }
                if( !bFound )
                {
                    bUpdate = true;
                }
            }
            // A change in count causes a rebuild even when every ID and name is found, for example
            // when a device was removed.
            if( scaleStsList.Count != m_scaleStsListLst.Count )
            {
                bUpdate = true;
            }
            // Stored before any rebuild, so InitScaleStatusList below uses the header keys from
            // this call.
            aColHeadIvew = aColHead;
            // With sorting on, the list is always rebuilt, because row j of a sorted view may not
            // be entry j of m_scaleStsListLst.
            if( m_bSort )
            {
                bUpdate = true;
            }
            if( bUpdate )
            {
                // ListView.Clear removes the columns as well as the rows, which is why the header
                // check below runs after it.
                listScaleLst.Clear();
                m_scaleStsListLst.Clear();
            }
            listScaleIcon.Visible = false;
            listScaleLst.Visible = true;

            // もし、ヘッダが存在しなかった場合。
            if( listScaleLst.Columns.Count == 0 )
            {
                // Runs on the first fill and after every rebuild. An in-place update keeps the
                // existing headers, so a changed aColHead is not shown until the next rebuild.
                InitScaleStatusList(nCol);
            }
            // One buffer of nCol strings is reused for every new row.
            string[] item = new string[nCol];
            try
            {
                // i indexes scaleStsList, and for new rows it also indexes the rows of aStrArray.
                for(i=0; i<scaleStsList.Count; i++)
                {
                    scaleSts = (SlpScaleSts)scaleStsList[i];
                    bFound = false;
                    for(j=0; !bFound && j<m_scaleStsListLst.Count; j++)
                    {
                        SlpScaleSts tempScaleSts = (SlpScaleSts)m_scaleStsListLst[j];
                        if( tempScaleSts.m_nId == scaleSts.m_nId )
                        {
                            // 前回のステータスと比較し、ステータスに変化があるか確認する
                            m_scaleStsListLst[j] = scaleSts;
                            ListViewItem listScaleStsItem = listScaleLst.Items[j];
                            // Column 0 is skipped, so an in-place update leaves the item text
                            // alone. A name change reaches the view through the rebuild check
                            // above instead.
                            for(k=1; k<nCol; k++)
                            {
                                // Sub-items are refreshed from row j of aStrArray, not row i. This
                                // is correct only while m_scaleStsListLst keeps the same order as
                                // scaleStsList.
                                listScaleStsItem.SubItems[k].Text = aStrArray[j,k];
                            }
                            // The remembered device is selected again. Other rows keep their
                            // current state.
                            if(nScaleId > 0)
                            {
                                if(nScaleId == scaleSts.m_nId)
                                {
                                    listScaleStsItem.Selected = true;
                                }
                            }
                            // ImageList
                            if( IsSrWmEmz(scaleSts.m_nModel) )
                            {
                                // SR WM EMZ
                                if( scaleSts.m_bHasAlarm )
                                {
                                    // Warning "!"
                                    listScaleStsItem.ImageIndex = 0;
                                }
                                else if( scaleSts.m_bIsConnected && scaleSts.m_bIsEnabled && !scaleSts.m_bHasAlarm )
                                {
                                    // Light Blue
                                    listScaleStsItem.ImageIndex = 1;
                                }
                                else if( scaleSts.m_bIsEnabled )
                                {
                                    // Gray
                                    listScaleStsItem.ImageIndex = 2;
                                }
                                else
                                {
                                    // Black
                                    listScaleStsItem.ImageIndex = 3;
                                }
                            }
                            /* teltavik ストアサーバ対応 */
                            else if( scaleSts.m_nModel == SlpScaleModel.MODEL_ISHIDASTORESERVER )
                            {
                                // The store-server model has its own two icons at 19 and 20. It
                                // ignores the alarm state, and the pole and wrapper offsets below
                                // do not apply to it.
                                if( scaleSts.m_bIsEnabled && scaleSts.m_bIsConnected )
                                {
                                    listScaleStsItem.ImageIndex = 19;	// Blue
                                }
                                else
                                {
                                    listScaleStsItem.ImageIndex = 20;	// Gray
                                }
                            }
                            /* teltavik ストアサーバ対応 */
                            else
                            {
                                if( scaleSts.m_bHasAlarm )
                                {
                                    // Warning "!"
                                    listScaleStsItem.ImageIndex = 0;
                                }
                                else if( scaleSts.m_bIsConnected && scaleSts.m_bIsEnabled )
                                {
                                    // ScaleIcon for good status.
                                    if( IsVectraScale(scaleSts.m_nModel) && scaleSts.m_ScaleInfo.m_bIsHeadStsValid && scaleSts.m_ScaleInfo.m_ThermConfig != null && scaleSts.m_ScaleInfo.m_ThermConfig.m_nHeadErr > 0 )
                                    {
                                        if( (int)AstraXtSts.ASTRAXT_STATUS_OKBUSY < scaleSts.m_nStatusId && scaleSts.m_nStatusId < (int)AstraXtSts.ASTRAXT_STATUS_SPECIALMODE)
                                        {
                                            listScaleStsItem.ImageIndex = 6;
                                        }
                                        else
                                        {
                                            listScaleStsItem.ImageIndex = 5;
                                        }
                                    }
                                    else if( (int)AstraXtSts.ASTRAXT_STATUS_OKBUSY < scaleSts.m_nStatusId && scaleSts.m_nStatusId < (int)AstraXtSts.ASTRAXT_STATUS_SPECIALMODE)
                                    {
                                        listScaleStsItem.ImageIndex = 4;
                                    }
                                    else
                                    {
                                        listScaleStsItem.ImageIndex = 1;
                                    }
                                }
                                else if( scaleSts.m_bIsEnabled )
                                {
                                    listScaleStsItem.ImageIndex = 2;
                                }
                                else
                                {
                                    listScaleStsItem.ImageIndex = 3;
                                }
                            }
                            // A store-server row keeps 19 or 20, because that model is in neither
                            // model set checked here.
                            if( IsPoleScale(scaleSts.m_nModel) && listScaleStsItem.ImageIndex > 0 )
                            {
                                listScaleStsItem.ImageIndex += 6;
                            }
                            else if( IsWrapper(scaleSts.m_nModel) && listScaleStsItem.ImageIndex > 0)
                            {
                                listScaleStsItem.ImageIndex += 12;
                            }

                            ///// 機器状態 /////
                            if( nStatusCol != 0 )
                            {
                                if(!scaleSts.m_bIsEnabled)
                                {
                                    listScaleStsItem.SubItems[nStatusCol].Text = ResourceManage.GetString("Disabled");
                                }
                                else if( IsSrWmEmz(scaleSts.m_nModel) && scaleSts.m_bIsConnected && !scaleSts.m_bHasAlarm )
                                {
                                    // 拡張+Connectはプリントヘッドエラーよりも優先順位が上
                                    listScaleStsItem.SubItems[nStatusCol].Text = ResourceManage.GetString("Connected");
                                }
                                /* teltavik ストアサーバ対応 */
                                else if( scaleSts.m_nModel == SlpScaleModel.MODEL_ISHIDASTORESERVER && scaleSts.m_bIsConnected)
                                {
                                    listScaleStsItem.SubItems[nStatusCol].Text = ResourceManage.GetString("Connected");
                                }
                                /* teltavik ストアサーバ対応 */
                                else if( !scaleSts.m_bIsConnected )
                                {
                                    listScaleStsItem.SubItems[nStatusCol].Text = ResourceManage.GetString("Not Connected");
                                }
                                else if( IsVectraScale(scaleSts.m_nModel) && scaleSts.m_ScaleInfo.m_bIsHeadStsValid && scaleSts.m_ScaleInfo.m_ThermConfig != null && scaleSts.m_ScaleInfo.m_ThermConfig.m_nHeadErr > 0 )
                                {
                                    listScaleStsItem.SubItems[nStatusCol].Text = ResourceManage.GetString("Print Head Fault");
                                }
                                else if( scaleSts.m_nStatusId < (int)ScaleStatusID.Print_Head_Fault )
                                {
                                    listScaleStsItem.SubItems[nStatusCol].Text = GetScaleStatusStr(scaleSts);
                                }
                                else if( IsWrapper(scaleSts.m_nModel) && (scaleSts.m_nStatusId == (int)ScaleStatusID.Print_Head_Fault) )
                                {
                                    // A wrapper that reports status ID 9 is shown as in-production
                                    // mode, not as print head fault.
                                    listScaleStsItem.SubItems[nStatusCol].Text = GetScaleStatusStr((int)ScaleStatusID.InProduction_Mode);
                                }
                                else
                                {
                                    // Ends up here for status 9 on a model that is not a wrapper,
                                    // and for status 10 or higher on any model.
                                    listScaleStsItem.SubItems[nStatusCol].Text = ResourceManage.GetString("Unknown");
                                }
                            }

                            ///// 設定状態/////
                            if( nIsEnabledCol != 0 )
                            {
                                if(!scaleSts.m_bIsEnabled)
                                {
                                    listScaleStsItem.SubItems[nIsEnabledCol].Text = SlpUtils.GetYesNoString(scaleSts.m_bIsEnabled);
                                    listScaleStsItem.SubItems[nIsEnabledCol + 1].Text = SlpUtils.GetYesNoString(scaleSts.m_bIsEnabled);
                                }
                                // teltavik ストアサーバ対応
                                else if( scaleSts.m_nModel == SlpScaleModel.MODEL_ISHIDASTORESERVER && scaleSts.m_bIsEnabled && scaleSts.m_bIsConnected && scaleSts.m_bIsInOperation)
                                {
                                    listScaleStsItem.SubItems[nIsEnabledCol].Text = SlpUtils.GetYesNoString(scaleSts.m_bIsConnected);
                                    listScaleStsItem.SubItems[nIsEnabledCol+1].Text = ResourceManage.GetString("IzScaleStsOpeartion");
                                }
                                // teltavik ストアサーバ対応
                                else if( scaleSts.m_bIsConnected  )
                                {
                                    listScaleStsItem.SubItems[nIsEnabledCol].Text = SlpUtils.GetYesNoString(scaleSts.m_bIsConnected);
                                    listScaleStsItem.SubItems[nIsEnabledCol+1].Text = SlpUtils.GetYesNoString(scaleSts.m_bIsConnected);
                                }
                                else if(!scaleSts.m_bIsConnected)
                                {
                                    // Whenever this point is reached, the device is enabled and
                                    // not connected, so this branch always applies.
                                    listScaleStsItem.SubItems[nIsEnabledCol].Text = ResourceManage.GetString("YES");
                                    listScaleStsItem.SubItems[nIsEnabledCol+1].Text = ResourceManage.GetString("NO");
                                }
                            }
                            bFound = true;
                        }
                    }
                    // A device with no mirror entry gets a new row built from row i of aStrArray.
                    if( !bFound )
                    {
                        // 初回機器
                        item[0] = aStrArray[i,0];
                        for(k=1; k<nCol; k++)
                        {
                            item[k] = aStrArray[i,k];
                        }
                        // The string-array constructor makes item[0] the item text and the
                        // remaining strings sub-items, so SubItems[k] below is column k.
                        ListViewItem listScaleStsItem = new ListViewItem(item);
                        // ImageList
                        if( IsSrWmEmz(scaleSts.m_nModel) )
                        {
                            // SR WM EMZ
                            if( scaleSts.m_bHasAlarm )
                            {
                                // Warning "!"
                                listScaleStsItem.ImageIndex = 0;
                            }
                            else if( scaleSts.m_bIsConnected && scaleSts.m_bIsEnabled && !scaleSts.m_bHasAlarm )
                            {
                                // Light Blue
                                listScaleStsItem.ImageIndex = 1;
                            }
                            else if( scaleSts.m_bIsEnabled )
                            {
                                // Gray
                                listScaleStsItem.ImageIndex = 2;
                            }
                            else
                            {
                                // Black
                                listScaleStsItem.ImageIndex = 3;
                            }
                        }
                        /* teltavik ストアサーバ対応 */
                        else if( scaleSts.m_nModel == SlpScaleModel.MODEL_ISHIDASTORESERVER )
                        {
                            // As in the in-place path, the store-server model ignores the alarm
                            // state and uses only 19 or 20.
                            if( scaleSts.m_bIsEnabled && scaleSts.m_bIsConnected )
                            {
                                listScaleStsItem.ImageIndex = 19;	// Blue
                            }
                            else
                            {
                                listScaleStsItem.ImageIndex = 20;	// Gray
                            }
                        }
                        /* teltavik ストアサーバ対応 */
                        else
                        {
                            if( scaleSts.m_bHasAlarm )
                            {
                                // Warning "!"
                                listScaleStsItem.ImageIndex = 0;
                            }
                            else if( scaleSts.m_bIsConnected && scaleSts.m_bIsEnabled )
                            {
                                // ScaleIcon for good status.
                                if( IsVectraScale(scaleSts.m_nModel) && scaleSts.m_ScaleInfo.m_bIsHeadStsValid && scaleSts.m_ScaleInfo.m_ThermConfig != null && scaleSts.m_ScaleInfo.m_ThermConfig.m_nHeadErr > 0 )
                                {
                                    if( (int)AstraXtSts.ASTRAXT_STATUS_OKBUSY < scaleSts.m_nStatusId && scaleSts.m_nStatusId < (int)AstraXtSts.ASTRAXT_STATUS_SPECIALMODE)
                                    {
                                        listScaleStsItem.ImageIndex = 6;
                                    }
                                    else
                                    {
                                        listScaleStsItem.ImageIndex = 5;
                                    }
                                }
                                else if( (int)AstraXtSts.ASTRAXT_STATUS_OKBUSY < scaleSts.m_nStatusId && scaleSts.m_nStatusId < (int)AstraXtSts.ASTRAXT_STATUS_SPECIALMODE)
                                {
                                    listScaleStsItem.ImageIndex = 4;
                                }
                                else
                                {
                                    listScaleStsItem.ImageIndex = 1;
                                }
                            }
                            else if( scaleSts.m_bIsEnabled )
                            {
                                listScaleStsItem.ImageIndex = 2;
                            }
                            else
                            {
                                listScaleStsItem.ImageIndex = 3;
                            }
                        }

                        // Uses the same offsets as the in-place path: +6 for pole models and +12
                        // for wrappers, never applied to index 0.
                        if( IsPoleScale(scaleSts.m_nModel) && listScaleStsItem.ImageIndex > 0 )
                        {
                            listScaleStsItem.ImageIndex += 6;
                        }
                        else if( IsWrapper(scaleSts.m_nModel) && listScaleStsItem.ImageIndex > 0 )
                        {
                            listScaleStsItem.ImageIndex += 12;
                        }

      					///// 機器状態 /////
                        if( nStatusCol != 0 )
                        {
                            // Uses the same order of status texts as the in-place path, so the two
                            // copies must be changed together.
                            if(!scaleSts.m_bIsEnabled)
                            {
                                listScaleStsItem.SubItems[nStatusCol].Text = ResourceManage.GetString("Disabled");
                            }
                            else if( IsSrWmEmz(scaleSts.m_nModel) && scaleSts.m_bIsConnected && !scaleSts.m_bHasAlarm )
                            {
                                // 拡張+Connectはプリントヘッドエラーよりも優先順位が上
                                listScaleStsItem.SubItems[nStatusCol].Text = ResourceManage.GetString("Connected");
                            }
                            /* teltavik ストアサーバ対応 */
                            else if( scaleSts.m_nModel == SlpScaleModel.MODEL_ISHIDASTORESERVER && scaleSts.m_bIsConnected)
                            {
                                listScaleStsItem.SubItems[nStatusCol].Text = ResourceManage.GetString("Connected");
                            }
                            /* teltavik ストアサーバ対応 */
                            else if( !scaleSts.m_bIsConnected )
                            {
                                listScaleStsItem.SubItems[nStatusCol].Text = ResourceManage.GetString("Not Connected");
                            }
                            else if( IsVectraScale(scaleSts.m_nModel) && scaleSts.m_ScaleInfo.m_bIsHeadStsValid && scaleSts.m_ScaleInfo.m_ThermConfig != null && scaleSts.m_ScaleInfo.m_ThermConfig.m_nHeadErr > 0 )
                            {
                                listScaleStsItem.SubItems[nStatusCol].Text = ResourceManage.GetString("Print Head Fault");
                            }
                            else if( scaleSts.m_nStatusId < (int)ScaleStatusID.Print_Head_Fault )
                            {
                                listScaleStsItem.SubItems[nStatusCol].Text = GetScaleStatusStr(scaleSts);
                            }
                            else if( IsWrapper(scaleSts.m_nModel) && (scaleSts.m_nStatusId == (int)ScaleStatusID.Print_Head_Fault) )
                            {
                                listScaleStsItem.SubItems[nStatusCol].Text = GetScaleStatusStr((int)ScaleStatusID.InProduction_Mode);
                            }
                            else
                            {
                                listScaleStsItem.SubItems[nStatusCol].Text = ResourceManage.GetString("Unknown");
                            }
                        }

                        ///// 有効カラムを文字列化 /////
                        if( nIsEnabledCol != 0 )
                        {
                            // Fills the same two cells, nIsEnabledCol and the one after it, with
                            // the same rules as the in-place path.
                            if(!scaleSts.m_bIsEnabled)
                            {
                                listScaleStsItem.SubItems[nIsEnabledCol].Text = SlpUtils.GetYesNoString(scaleSts.m_bIsEnabled);
                                listScaleStsItem.SubItems[nIsEnabledCol+1].Text = SlpUtils.GetYesNoString(scaleSts.m_bIsEnabled);
                            }
                            // teltavik ストアサーバ対応
                            else if(scaleSts.m_nModel == SlpScaleModel.MODEL_ISHIDASTORESERVER && scaleSts.m_bIsEnabled && scaleSts.m_bIsConnected && scaleSts.m_bIsInOperation)
                            {
                                listScaleStsItem.SubItems[nIsEnabledCol].Text = SlpUtils.GetYesNoString(scaleSts.m_bIsConnected);
                                listScaleStsItem.SubItems[nIsEnabledCol+1].Text = ResourceManage.GetString("IzScaleStsOpeartion");
                            }
                            // teltavik ストアサーバ対応
                            else if( scaleSts.m_bIsConnected  )
                            {
                                listScaleStsItem.SubItems[nIsEnabledCol].Text = SlpUtils.GetYesNoString(scaleSts.m_bIsConnected);
                                listScaleStsItem.SubItems[nIsEnabledCol+1].Text = SlpUtils.GetYesNoString(scaleSts.m_bIsConnected);
                            }
                            else if(!scaleSts.m_bIsConnected)
                            {
                                listScaleStsItem.SubItems[nIsEnabledCol].Text = ResourceManage.GetString("YES");
                                listScaleStsItem.SubItems[nIsEnabledCol+1].Text = ResourceManage.GetString("NO");
                            }
                        }

                        // With sorting on, the first row is chosen automatically only if no
                        // earlier selection was recovered.
                        if( m_bSort )
                        {
                            if(nScaleId == 0 && listScaleLst.Items.Count == 0 && listScaleIcon.Items.Count == 0)
                            {
                                listScaleStsItem.Selected = true;
                            }
                        }
                        else
                        {
                            // Without sorting, the first new row is picked whenever both views are
                            // empty, for example on the first fill.
                            if( listScaleLst.Items.Count == 0 && listScaleIcon.Items.Count == 0 )
                            {
                                listScaleStsItem.Selected = true;
                            }
                        }
                        // Brings back the selection noted at the start of the method, which after
                        // a rebuild exists only in nScaleId.
                        if(nScaleId > 0)
                        {
                            if(nScaleId == scaleSts.m_nId)
                            {
                                listScaleStsItem.Selected = true;
                            }
                        }
                        // Appending the row and the mirror entry together keeps row j paired with
                        // entry j for the next in-place update.
                        listScaleLst.Items.Add(listScaleStsItem);
                        m_scaleStsListLst.Add(scaleSts);
                    }
                }
            }
            catch(Exception e)
            {
                // The exception is logged and shown to the user. Rows added before the failure
                // stay in the view.
                SlpClient.m_EventLog.LogException(e);
                ClientUtils.ShowErrorMessage(SlpErrCode.InternalSoftError, e.Message);
            }
            // EnsureVisible must run before EndUpdate so the restored selection is scrolled into
            // view.
            if(listScaleLst.Items.Count > 0 && listScaleLst.SelectedIndices.Count > 0)
            {
                listScaleLst.EnsureVisible(listScaleLst.SelectedIndices[0]);
            }
            // Closes the BeginUpdate from the start of the method, whether or not an exception was
            // caught.
            listScaleLst.EndUpdate();
        }
        #endregion

        /// <summary>
        /// Also replaces scaleStsList, which both refresh methods read. On any error code both
        /// lists become empty. The out list is a separate SlpArrayList built from scaleStsList.
        /// </summary>
        public void GetScaleList(out SlpArrayList tempScaleStsList)
        {
            // Get the list of scale staus information
            if(m_SlpClient.GetScaleStatusList(out scaleStsList) != SlpErrCode.OK)
            {
                // On failure both lists are reset to empty. A refresh after a failed fetch then
                // rebuilds its view with no rows.
                scaleStsList = new SlpArrayList();
                tempScaleStsList = new SlpArrayList();
            }
            else
            {
                // A successful call that returns null still hands the caller an empty list.
                if(scaleStsList != null)
                {
                    tempScaleStsList = new SlpArrayList(scaleStsList);
                }
                else
                {
                    tempScaleStsList = new SlpArrayList();
                }
            }
        }

        /// <summary>
        /// 機種名による除外を実施するScaleのリストの取得を行う
        /// </summary>
        /// <param name="tempScaleStsList"></param>
        /// <param name="exclusionModelList"></param>
        public void GetScaleList(out SlpArrayList tempScaleStsList, List<SlpScaleModel> exclusionModelList)
        {
            // The status list is filtered before errCode is checked. This relies on scaleStsList
            // not being null even when the call fails.
            SlpErrCode errCode = m_SlpClient.GetScaleStatusList(out scaleStsList);

            // The loop walks backwards so that removing items does not skip the next entry.
            // Entries that are null or have no m_ScaleInfo are always kept.
            for (int i = scaleStsList.Count - 1; i >= 0; i--)
            {
                // The filter compares m_ScaleInfo.m_nModel, not the m_nModel on the status itself
                // that the icon rules use.
                SlpScaleSts scaleSts = (SlpScaleSts)scaleStsList[i];
                if (scaleSts != null)
                {
                    SlpScaleInfo slpScaleInfo = scaleSts.m_ScaleInfo;
                    if (slpScaleInfo != null)
                    {
                        // exclusionModelList must not be null. Every match calls Remove on
                        // scaleStsList.
                        foreach (SlpScaleModel item in exclusionModelList)
                        {
                            if (slpScaleInfo.m_nModel == item)
                            {
                                scaleStsList.Remove(scaleSts);
                            }
                        }
                    }
                }
            }

            // Get the list of scale staus information
            if (errCode != SlpErrCode.OK)
            {
                // The filter has already run, but on an error its result is dropped and both lists
                // become empty.
                scaleStsList = new SlpArrayList();
                tempScaleStsList = new SlpArrayList();
            }
            else
            {
                if (scaleStsList != null)
                {
                    tempScaleStsList = new SlpArrayList(scaleStsList);
                }
                else
                {
                    tempScaleStsList = new SlpArrayList();
                }
            }
        }

        /// <summary>
        /// 機種名による取得を行う
        /// </summary>
        /// <param name="tempScaleStsList"></param>
        /// <param name="modelList"></param>
        public void GetScaleListSpecifiedModel(out SlpArrayList tempScaleStsList, List<SlpScaleModel> modelList)
        {
            // Keeps only devices whose m_ScaleInfo model is in modelList. Entries that are null or
            // have no info are kept, and an empty modelList removes every other entry.
            SlpErrCode errCode = m_SlpClient.GetScaleStatusList(out scaleStsList);

            for (int i = scaleStsList.Count - 1; i >= 0; i--)
            {
                // check becomes true when the entry's m_ScaleInfo.m_nModel equals any entry of
                // modelList, which must not be null.
                Boolean check = false;
                SlpScaleSts scaleSts = (SlpScaleSts)scaleStsList[i];
                if (scaleSts != null)
                {
                    SlpScaleInfo slpScaleInfo = scaleSts.m_ScaleInfo;
                    if (slpScaleInfo != null)
                    {
                        foreach (SlpScaleModel item in modelList)
                        {
                            if (slpScaleInfo.m_nModel == item)
                            {
                                check = true;
                            }
                        }
                        if (check == false)
                        {
                            scaleStsList.Remove(scaleSts);
                        }
                    }
                }
            }

            // Get the list of scale staus information
            if (errCode != SlpErrCode.OK)
            {
                // On an error the filtered list is dropped and both lists become empty.
                scaleStsList = new SlpArrayList();
                tempScaleStsList = new SlpArrayList();
            }
            else
            {
                if (scaleStsList != null)
                {
                    tempScaleStsList = new SlpArrayList(scaleStsList);
                }
                else
                {
                    tempScaleStsList = new SlpArrayList();
                }
            }
        }


        /// <summary>
        /// Turns a single status ID into display text. RefreshScaleStatusLst calls it for
        /// InProduction_Mode (14, key InProduction_Mode), and the other overload calls it for
        /// MODEL_8BE4MZ IDs other than 0 and 7.
        /// </summary>
        public string GetScaleStatusStr(int intStatusID)
        {
            string scaleStatus;

            // -1 means the device is still starting up.
            if(intStatusID == -1)
            {
                scaleStatus = ResourceManage.GetString("titleStarting");
            }
            else
            {
                // Status IDs map to resource keys through the ScaleStatusID member names, so
                // renaming or reordering that enum changes which string is shown. A value with no
                // member gives a null name passed to ResourceManage.GetString.
                scaleStatus = ResourceManage.GetString(Enum.GetName(typeof(ScaleStatusID), intStatusID));
            }
            return scaleStatus;
        }
        /// <summary>
        /// Builds the status text for one device. The starting check comes first, so a device
        /// reporting -1 shows titleStarting even when disabled. A disabled device shows Disabled
        /// even when it has an alarm.
        /// </summary>
        public string GetScaleStatusStr(SlpScaleSts scaleSts)
        {
            string scaleStatus;

            // Shares its priority order with GetScaleStatusId. An alarm is reported as not
            // connected, except for a connected SrWmEmz device, which is reported as connected.
            if(scaleSts.m_nStatusId == -1)
            {
                scaleStatus = ResourceManage.GetString("titleStarting");
            }
            else if(!scaleSts.m_bIsEnabled)
            {
                scaleStatus = ResourceManage.GetString("Disabled");
            }
            else if( IsSrWmEmz(scaleSts.m_nModel) && scaleSts.m_bIsConnected )
            {
                // 拡張+Connectはプリントヘッドエラーよりも優先順位が上
                scaleStatus = ResourceManage.GetString("Connected");
            }
            else if( !scaleSts.m_bIsConnected || scaleSts.m_bHasAlarm)
            {
                scaleStatus = ResourceManage.GetString("Not Connected");
            }
            else if( IsVectraScale(scaleSts.m_nModel) && scaleSts.m_ScaleInfo.m_bIsHeadStsValid && scaleSts.m_ScaleInfo.m_ThermConfig != null && scaleSts.m_ScaleInfo.m_ThermConfig.m_nHeadErr > 0 )
            {
                scaleStatus = ResourceManage.GetString("Print Head Fault");
            }
            else if( scaleSts.m_nStatusId < (int)ScaleStatusID.Print_Head_Fault )
            {
                // Only IDs below 9 reach this block, and -1 never does, because it was handled at
                // the top.
                if (SlpUtils.IsNet4Scale(scaleSts.m_nModel) && scaleSts.m_nStatusId == (int)ScaleStatusID.Special_Mode)
                {
                    // On Net4 models, special mode stands for a firmware update. Its text comes
                    // from a resource key built from the sub-status, for example
                    // Net4FirmwareUpdateStatus2.
                    scaleStatus = ResourceManage.GetString(string.Format("Net4FirmwareUpdateStatus{0}", scaleSts.m_nSubStatusId));
                }
                else if( scaleSts.m_nModel == SlpScaleModel.MODEL_8BE4MZ )
                {
                    // This model uses its own names for status 0 and status 7. The other IDs below
                    // 9 take the shared names.
                    if (scaleSts.m_nStatusId == 0 )
                    {
                        scaleStatus = ResourceManage.GetString("Operation Mode");
                    }
                    else if(scaleSts.m_nStatusId == 7 )
                    {
                        scaleStatus = ResourceManage.GetString("Adjust Mode");
                    }
                    else
                    {
                        scaleStatus = GetScaleStatusStr(scaleSts.m_nStatusId);
                    }
                }
                else
                {
                    // Uses the member name as the resource key. For example, status 3 looks up
                    // Setup_Mode.
                    scaleStatus = ResourceManage.GetString(Enum.GetName(typeof(ScaleStatusID), scaleSts.m_nStatusId));
                }
            }
            else
            {
                // IDs 9 and above end up here. This overload has no wrapper case for 9, but
                // RefreshScaleStatusLst calls it only for IDs below 9.
                scaleStatus = ResourceManage.GetString("Unknown");
            }
            return scaleStatus;
        }

        /// <summary>
        /// Returns an ID in the ScaleStatusID range, or -1 while starting. It must stay in step
        /// with GetScaleStatusStr.
        /// </summary>
        public int GetScaleStatusId(SlpScaleSts scaleSts)
        {
            // Follows the same order as GetScaleStatusStr(scaleSts) but returns an ID, and it adds
            // the wrapper case. Examples: a disabled device gives 11, and a connected wrapper
            // without alarm that reports 9 gives 14.
            int scaleStatus = -1;

            if(scaleSts.m_nStatusId == -1)
            {
                scaleStatus = -1;
            }
            else if(!scaleSts.m_bIsEnabled)
            {
                scaleStatus = (int)ScaleStatusID.Disabled;
            }
            else if( IsSrWmEmz(scaleSts.m_nModel) && scaleSts.m_bIsConnected )
            {
                // 拡張+Connectはプリントヘッドエラーよりも優先順位が上
                scaleStatus = (int)ScaleStatusID.Connected;
            }
            else if( !scaleSts.m_bIsConnected || scaleSts.m_bHasAlarm)
            {
                scaleStatus = (int)ScaleStatusID.Not_Connected;
            }
            else if( IsVectraScale(scaleSts.m_nModel) && scaleSts.m_ScaleInfo.m_bIsHeadStsValid && scaleSts.m_ScaleInfo.m_ThermConfig != null && scaleSts.m_ScaleInfo.m_ThermConfig.m_nHeadErr > 0 )
            {
                scaleStatus = (int)ScaleStatusID.Print_Head_Fault;
            }
            else if( scaleSts.m_nStatusId < (int)ScaleStatusID.Print_Head_Fault )
            {
                // IDs 0 to 8 pass through unchanged, so they keep the device's own numbering.
                scaleStatus = scaleSts.m_nStatusId;
            }
            else if( IsWrapper(scaleSts.m_nModel) && (scaleSts.m_nStatusId == (int)Wpl5000Sts.WPL5000_STATUS_INPRODMODE) )
            {
                scaleStatus = (int)ScaleStatusID.InProduction_Mode;
            }
            else
            {
                scaleStatus = (int)ScaleStatusID.Unknown;
            }
            return scaleStatus;
        }

        /// <summary>
        /// Pole models get the +6 icon offset. All three are also IsVectraScale models, so with a
        /// head error they reach icons 11 and 12.
        /// </summary>
        private bool IsPoleScale(SlpScaleModel m_SysType)
        {
            return( m_SysType == SlpScaleModel.MODEL_VARITYGX560MG
                    || m_SysType == SlpScaleModel.MODEL_VARITYGX560ME
                    || m_SysType == SlpScaleModel.MODEL_VARITYGXST );
        }

        /// <summary>
        /// Models whose head status is checked for a print head fault. The check also needs
        /// m_bIsHeadStsValid and a ThermConfig whose m_nHeadErr is above 0.
        /// </summary>
        private bool IsVectraScale(SlpScaleModel m_SysType)
        {
            return( m_SysType == SlpScaleModel.MODEL_VARITYGX560CH
                || m_SysType == SlpScaleModel.MODEL_VARITYGX560MG
                || m_SysType == SlpScaleModel.MODEL_VARITYGX560ME
                || m_SysType == SlpScaleModel.WPL5000
				|| m_SysType == SlpScaleModel.MODEL_WC5
                || m_SysType == SlpScaleModel.MODEL_VARITYGXST
                || m_SysType == SlpScaleModel.MODEL_8BE4MZ
            );
        }

        /// <summary>
        /// In the details view these models get only the four basic icons and show Connected while
        /// connected without an alarm. Both are also IsVectraScale models, and WC5 is also a
        /// wrapper.
        /// </summary>
        private bool IsSrWmEmz(SlpScaleModel m_SysType)
        {
            return( m_SysType == SlpScaleModel.WPL5000
                    || m_SysType == SlpScaleModel.MODEL_WC5 );
        }

        /// <summary>
        /// Wrapper models get the +12 icon offset and the in-production status for ID 9.
        /// </summary>
        private bool IsWrapper(SlpScaleModel m_SysType)
        {
            return( m_SysType == SlpScaleModel.MODEL_WC5
                    || m_SysType == SlpScaleModel.MODEL_WC6 );
        }

        /// <summary>
        /// Selection changes in either view are raised as this control's Click. This includes
        /// changes made by the refresh methods when they set Selected on a row.
        /// </summary>
        private void listScaleIcon_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            this.OnClick(e);
        }

        private void listScaleLst_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            this.OnClick(e);
        }

        /// <summary>
        /// Sets the compare column to the clicked column and re-sorts. This handler is attached
        /// only once the sorter exists.
        /// </summary>
        private void listScaleLst_ColumnClick(object sender, System.Windows.Forms.ColumnClickEventArgs e)
        {
            this.listViewItemSorter.Column = e.Column;
            this.listScaleLst.Sort();
        }

        /// <summary>
        /// Re-sorts the details view using the installed sorter and the column last set on it.
        /// </summary>
        public void listScaleLst_Sort()
        {
            this.listScaleLst.Sort();
        }

        /// <summary>
        /// Out-of-range indexes are ignored. Negative indexes are not checked.
        /// </summary>
        public void SetSelectedIndex(int nIndex)
        {
            // Clears the old selection first, so only nIndex stays selected even when MultiSelect
            // is on. EnsureVisible then scrolls that row into view.
            if(this.listScaleLst.Items.Count > nIndex)
            {
                this.listScaleLst.SelectedIndices.Clear();
                this.listScaleLst.Items[nIndex].Selected = true;
                this.listScaleLst.EnsureVisible(listScaleLst.SelectedIndices[0]);
            }
        }
    }
}
