/*
 * Declares the fields and setup of a Windows Forms dialog that shows print head status and
 * diagnostics, with five tab pages each backed by a set of diagnostics and head-status controls.
 * The constructor runs in a fixed order: InitializeComponent first, then the resource-based text
 * conversion over the form's Controls collection, then recording the five tab pages in a list.
 * Field initializers run before that constructor body, so the resource strings, number format and
 * empty ArrayLists exist before any of it. Dispose releases the components container only on the
 * explicit-dispose path and always passes the call on to the base form.
 */
using System.Collections;
using System.ComponentModel;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Teltavik.Slp.AppLogic;
using Teltavik.Slp.ScaleDb;
using System.Globalization;
using Teltavik.Slp.Resource;
using System.Text;

namespace Teltavik.Slp.SlpAdvanceTools
{
	/// <summary>
	/// PrintHeadステータス表示・ダウンロード機能拡張機能用画面クラス
	/// </summary>
	public partial class RemoteDiagnostics1 : Teltavik.Slp.UI.WinControls.FormEx
	{		
		/// <summary>
		/// The unsuffixed label, text box, group box and list view fields form one full set of
		/// diagnostics and head-status controls; the fields suffixed 2 to 5 repeat the same set,
		/// giving five sets in all, the same count as the tab pages.
		/// </summary>
		private Teltavik.Slp.UI.WinControls.LabelTitleEx label1;
        private System.Windows.Forms.Panel panel1;
		private Teltavik.Slp.UI.WinControls.LabelTitleEx label2;
		private Teltavik.Slp.UI.WinControls.LabelTitleEx label3;
		private Teltavik.Slp.UI.WinControls.LabelTitleEx label4;

        private Teltavik.Slp.UI.WinControls.LabelTitleEx label5;
		private Teltavik.Slp.UI.WinControls.GroupBoxEx groupDiagnostics;

        private Teltavik.Slp.UI.WinControls.LabelTitleEx label6;
		private Teltavik.Slp.UI.WinControls.LabelTitleEx label7;
		private Teltavik.Slp.UI.WinControls.LabelTitleEx label8;
		private Teltavik.Slp.UI.WinControls.LabelTitleEx label9;
		private Teltavik.Slp.UI.WinControls.LabelTitleEx label10;
		private Teltavik.Slp.UI.WinControls.LabelTitleEx label11;
        private Teltavik.Slp.UI.WinControls.LabelTitleEx lblPeelSensorDistance;

        /// <summary>
        /// The typo-like names txtPeerSensor and txtLableSensor are the real field names, and each
        /// suffixed copy keeps the same spelling, so any search or rename must cover all five
        /// variants.
        /// </summary>
        private System.Windows.Forms.TextBox txtScales;
        private System.Windows.Forms.TextBox txtFreeM;
        private System.Windows.Forms.TextBox txtMsize;
        private System.Windows.Forms.TextBox txtProID;
        private System.Windows.Forms.TextBox txtModel;
        private System.Windows.Forms.TextBox txtPeerSensor;
        private System.Windows.Forms.TextBox txtLableSensor;
        private System.Windows.Forms.TextBox txtLabelLen;
        private System.Windows.Forms.TextBox txtLabelCheck;
        private System.Windows.Forms.TextBox txtPrintDensity;
        private System.Windows.Forms.TextBox txtPrintDistance;
        private System.Windows.Forms.TextBox txtHeadR;
        private Teltavik.Slp.UI.WinControls.ButtonEx btSend;
        private Teltavik.Slp.UI.WinControls.ButtonEx btRefresh;
        private Teltavik.Slp.UI.WinControls.ButtonEx btClose;
        /// <summary>
        /// This container is the only object Dispose releases directly, and only when it is
        /// non-null; controls that are not held by it are not disposed through this path.
        /// </summary>
        private System.ComponentModel.IContainer components;
		private Teltavik.Slp.UI.WinControls.LabelTitleEx label15;
		private Teltavik.Slp.UI.WinControls.LabelTitleEx label16;
		private Teltavik.Slp.UI.WinControls.LabelTitleEx lblPeelSensorDistanceMM;
        private Teltavik.Slp.UI.WinControls.LabelTitleEx label18;
		private Teltavik.Slp.UI.WinControls.GroupBoxEx groupPrintHeadStatus;
		private Teltavik.Slp.UI.WinControls.LabelTitleEx label19;
		private Teltavik.Slp.UI.WinControls.LabelTitleEx label20;
		private Teltavik.Slp.UI.WinControls.LabelTitleEx label21;
		private Teltavik.Slp.UI.WinControls.ListViewEx listViewHeadDot;

		private System.Windows.Forms.ImageList imageList;

		private Teltavik.Slp.UI.WinControls.ButtonEx btClear;
        private Teltavik.Slp.UI.WinControls.TabEx tabPrinterInfo;
        private TabPage tabPage1;
        private TabPage tabPage2;
        private TabPage tabPage3;
        private TabPage tabPage4;
        private TabPage tabPage5;
        /// <summary>
        /// Start of the second copy of the control set; its members mirror the unsuffixed fields
        /// one for one, so a change to one set usually has to be made in all five.
        /// </summary>
        private Teltavik.Slp.UI.WinControls.GroupBoxEx groupDiagnostics2;
        private Teltavik.Slp.UI.WinControls.LabelTitleEx labelTitleEx1;
        private Teltavik.Slp.UI.WinControls.LabelTitleEx lblPeelSensorDistanceMM2;
        private Teltavik.Slp.UI.WinControls.LabelTitleEx labelTitleEx3;
        private Teltavik.Slp.UI.WinControls.LabelTitleEx labelTitleEx4;
        private System.Windows.Forms.TextBox txtPeerSensor2;
        private System.Windows.Forms.TextBox txtLableSensor2;
        private System.Windows.Forms.TextBox txtLabelLen2;
        private Teltavik.Slp.UI.WinControls.LabelTitleEx lblPeelSensorDistance2;
        private Teltavik.Slp.UI.WinControls.LabelTitleEx labelTitleEx6;
        private Teltavik.Slp.UI.WinControls.LabelTitleEx labelTitleEx7;
        private System.Windows.Forms.TextBox txtLabelCheck2;
        private System.Windows.Forms.TextBox txtPrintDensity2;
        private System.Windows.Forms.TextBox txtPrintDistance2;
        private System.Windows.Forms.TextBox txtHeadR2;
        private Teltavik.Slp.UI.WinControls.LabelTitleEx labelTitleEx8;
        private Teltavik.Slp.UI.WinControls.LabelTitleEx labelTitleEx9;
        private Teltavik.Slp.UI.WinControls.LabelTitleEx labelTitleEx10;
        private Teltavik.Slp.UI.WinControls.LabelTitleEx labelTitleEx11;
        private Teltavik.Slp.UI.WinControls.GroupBoxEx groupDiagnostics3;
        private Teltavik.Slp.UI.WinControls.LabelTitleEx labelTitleEx12;
        private Teltavik.Slp.UI.WinControls.LabelTitleEx lblPeelSensorDistanceMM3;
        private Teltavik.Slp.UI.WinControls.LabelTitleEx labelTitleEx14;
        private Teltavik.Slp.UI.WinControls.LabelTitleEx labelTitleEx15;
        private System.Windows.Forms.TextBox txtPeerSensor3;
        private System.Windows.Forms.TextBox txtLableSensor3;
        private System.Windows.Forms.TextBox txtLabelLen3;
        private Teltavik.Slp.UI.WinControls.LabelTitleEx lblPeelSensorDistance3;
        private Teltavik.Slp.UI.WinControls.LabelTitleEx labelTitleEx17;
        private Teltavik.Slp.UI.WinControls.LabelTitleEx labelTitleEx18;
        private System.Windows.Forms.TextBox txtLabelCheck3;
        private System.Windows.Forms.TextBox txtPrintDensity3;
        private System.Windows.Forms.TextBox txtPrintDistance3;
        private System.Windows.Forms.TextBox txtHeadR3;
        private Teltavik.Slp.UI.WinControls.LabelTitleEx labelTitleEx19;
        private Teltavik.Slp.UI.WinControls.LabelTitleEx labelTitleEx20;
        private Teltavik.Slp.UI.WinControls.LabelTitleEx labelTitleEx21;
        private Teltavik.Slp.UI.WinControls.LabelTitleEx labelTitleEx22;
        private Teltavik.Slp.UI.WinControls.GroupBoxEx groupDiagnostics4;
        private Teltavik.Slp.UI.WinControls.LabelTitleEx labelTitleEx23;
        private Teltavik.Slp.UI.WinControls.LabelTitleEx lblPeelSensorDistanceMM4;
        private Teltavik.Slp.UI.WinControls.LabelTitleEx labelTitleEx25;
        private Teltavik.Slp.UI.WinControls.LabelTitleEx labelTitleEx26;
        private System.Windows.Forms.TextBox txtPeerSensor4;
        private System.Windows.Forms.TextBox txtLableSensor4;
        private System.Windows.Forms.TextBox txtLabelLen4;
        private Teltavik.Slp.UI.WinControls.LabelTitleEx lblPeelSensorDistance4;
        private Teltavik.Slp.UI.WinControls.LabelTitleEx labelTitleEx28;
        private Teltavik.Slp.UI.WinControls.LabelTitleEx labelTitleEx29;
        private System.Windows.Forms.TextBox txtLabelCheck4;
        private System.Windows.Forms.TextBox txtPrintDensity4;
        private System.Windows.Forms.TextBox txtPrintDistance4;
        private System.Windows.Forms.TextBox txtHeadR4;
        private Teltavik.Slp.UI.WinControls.LabelTitleEx labelTitleEx30;
        private Teltavik.Slp.UI.WinControls.LabelTitleEx labelTitleEx31;
        private Teltavik.Slp.UI.WinControls.LabelTitleEx labelTitleEx32;
        private Teltavik.Slp.UI.WinControls.LabelTitleEx labelTitleEx33;
        private Teltavik.Slp.UI.WinControls.GroupBoxEx groupDiagnostics5;
        private Teltavik.Slp.UI.WinControls.LabelTitleEx labelTitleEx34;
        private Teltavik.Slp.UI.WinControls.LabelTitleEx lblPeelSensorDistanceMM5;
        private Teltavik.Slp.UI.WinControls.LabelTitleEx labelTitleEx36;
        private Teltavik.Slp.UI.WinControls.LabelTitleEx labelTitleEx37;
        private System.Windows.Forms.TextBox txtPeerSensor5;
        private System.Windows.Forms.TextBox txtLableSensor5;
        private System.Windows.Forms.TextBox txtLabelLen5;
        private Teltavik.Slp.UI.WinControls.LabelTitleEx lblPeelSensorDistance5;
        private Teltavik.Slp.UI.WinControls.LabelTitleEx labelTitleEx39;
        private Teltavik.Slp.UI.WinControls.LabelTitleEx labelTitleEx40;
        private System.Windows.Forms.TextBox txtLabelCheck5;
        private System.Windows.Forms.TextBox txtPrintDensity5;
        private System.Windows.Forms.TextBox txtPrintDistance5;
        private System.Windows.Forms.TextBox txtHeadR5;
        private Teltavik.Slp.UI.WinControls.LabelTitleEx labelTitleEx41;
        private Teltavik.Slp.UI.WinControls.LabelTitleEx labelTitleEx42;
        private Teltavik.Slp.UI.WinControls.LabelTitleEx labelTitleEx43;
        private Teltavik.Slp.UI.WinControls.LabelTitleEx labelTitleEx44;
        private Teltavik.Slp.UI.WinControls.GroupBoxEx groupPrintHeadStatus2;
        private Teltavik.Slp.UI.WinControls.LabelTitleEx labelTitleEx2;
        private Teltavik.Slp.UI.WinControls.LabelTitleEx labelTitleEx5;
        private Teltavik.Slp.UI.WinControls.LabelTitleEx labelTitleEx13;
        private Teltavik.Slp.UI.WinControls.ListViewEx listViewHeadDot2;
        private Teltavik.Slp.UI.WinControls.GroupBoxEx groupPrintHeadStatus3;
        private Teltavik.Slp.UI.WinControls.LabelTitleEx labelTitleEx16;
        private Teltavik.Slp.UI.WinControls.LabelTitleEx labelTitleEx24;
        private Teltavik.Slp.UI.WinControls.LabelTitleEx labelTitleEx27;
        private Teltavik.Slp.UI.WinControls.ListViewEx listViewHeadDot3;
        private Teltavik.Slp.UI.WinControls.GroupBoxEx groupPrintHeadStatus4;
        private Teltavik.Slp.UI.WinControls.LabelTitleEx labelTitleEx35;
        private Teltavik.Slp.UI.WinControls.LabelTitleEx labelTitleEx38;
        private Teltavik.Slp.UI.WinControls.LabelTitleEx labelTitleEx45;
        private Teltavik.Slp.UI.WinControls.ListViewEx listViewHeadDot4;
        private Teltavik.Slp.UI.WinControls.GroupBoxEx groupPrintHeadStatus5;
        private Teltavik.Slp.UI.WinControls.LabelTitleEx labelTitleEx46;
        private Teltavik.Slp.UI.WinControls.LabelTitleEx labelTitleEx47;
        private Teltavik.Slp.UI.WinControls.LabelTitleEx labelTitleEx48;
        private Teltavik.Slp.UI.WinControls.ListViewEx listViewHeadDot5;

        /// <summary>
        /// カウンタ
        /// </summary>
        private int nFlg = 1;

        /// <summary>
        /// This public field has no initializer and stays null until something assigns it, so
        /// dereferencing it before then throws a NullReferenceException.
        /// </summary>
        public Teltavik.Slp.AppLogic.SlpClient m_SlpClient;

        //プリントヘッド情報
        public SlpScaleSts scaleSts;

        //秤情報
        private SlpScaleInfo scaleInfo;

        //背景色取得用
        private Color backcolor;

		/// <summary>
		/// Created empty with the form, so reading it never meets null unless a caller replaces
		/// this public field; as an untyped ArrayList, its elements must be cast when read.
		/// </summary>
		public ArrayList aScales = new ArrayList();

        /// <summary>
        /// Private and created empty with the form; it starts with no entries on every new
        /// instance.
        /// </summary>
        private ArrayList aFaultyDots = new ArrayList();

        /// <summary>
        /// NarrowX440用PrintHeadステータスサイズ
        /// </summary>
        public const int m_nHeadStatusSize = 56;

        /// <summary>
        /// HTOS用PrintHeadステータスサイズ
        /// </summary>
        public const int m_nUsaSr2000HeadStatusSize = 80;

		private Teltavik.Slp.UI.WinControls.ButtonEx btDump;
        private ErrorProvider errorProvider1;
		/// <summary>
		/// Both messages are looked up once, while the form instance is being constructed and
		/// before the constructor body runs; later changes to the resource source do not update an
		/// existing form.
		/// </summary>
		private string strMess = Teltavik.Slp.Resource.ResourceManage.GetString("Invalid data value entered");
		private string strErrMess = Teltavik.Slp.Resource.ResourceManage.GetString("enter data");

        /// <summary>
        /// Passing false ignores any user overrides of the en-US settings, so this format always
        /// uses '.' as the decimal separator and ',' for grouping, whatever the machine's current
        /// culture is.
        /// </summary>
        NumberFormatInfo nfi = new CultureInfo("en-US", false).NumberFormat;

        /// <summary>
        /// TABページ追加用リスト
        /// </summary>
        List<TabPage> m_TabPageCtrlList = new List<TabPage>();

		/// <summary>
		/// コンストラクタ
		/// </summary>
        public RemoteDiagnostics1()
        {
			// デザイナサポート
			InitializeComponent();

			//文字列変換
			Teltavik.Slp.Resource.ResourceManage.ChangeControlText(this.Controls);

            //TABページ追加
            m_TabPageCtrlList.Add(tabPage1);
            // With tabPage1 added just above, the list holds tabPage1 to tabPage5 at indexes 0 to
            // 4. These adds come after InitializeComponent; done earlier, they would store the
            // fields' prior values, which for unassigned reference fields are null.
            m_TabPageCtrlList.Add(tabPage2);
            m_TabPageCtrlList.Add(tabPage3);
            m_TabPageCtrlList.Add(tabPage4);
            m_TabPageCtrlList.Add(tabPage5);
        }

        #region Dispose

        /// <summary>
        /// 使用されているリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージ リソースが破棄される場合 true、破棄されない場合は false です。</param>
        protected override void Dispose(bool disposing)
        {
            // Managed objects such as the components container are touched only when disposing is
            // true; on the finalizer path (false) they may already have been finalized, so they
            // are skipped.
            if (disposing)
            {
                // The null check covers a form whose components container was never assigned,
                // where calling Dispose on it would throw.
                if (components != null)
                {
                    // Disposing the container releases every component it holds in one call;
                    // base.Dispose below still runs on both paths so the form's own resources are
                    // freed.
                    components.Dispose();
                }
            }

            //基本クラスの処理
            base.Dispose(disposing);
        }
		#endregion
    }
}
