using System;
using System.Data;
using System.Windows.Forms;
using Publics.Share.Util;

namespace TORLARA
{
    /// <summary>
    /// 請求書データ入力画面の状態と、画面部品のプロパティが保持するフィールド。
    /// </summary>
    public partial class frmEditData : CommonForm
    {
        private const string FORMNAME_NEW = "出産育児一時金請求書データ作成業務 - 新規登録";
        private const string FORMNAME_EDIT = "出産育児一時金請求書データ作成業務 - 訂正";
        private const string CONTROL_NAME_NEW = "登録";
        private const string CONTROL_NAME_EDIT = "更新";
        private const string NEW_DATA_TABLE_NAME = "REZEPT_DATA_TABLE";

        /// <summary>0:新規登録 1:訂正(検索画面で選んだ行)。呼び出し元が画面を開く前に設定し、画面を閉じると 0 に戻ります。</summary>
        public static int EditData_FormType;

        private LogComposer logs;
        private CommErr objCommErr = new CommErr();
        /// <summary>編集中の行(検索画面の DvRezeptData の行、新規登録では追加した行)</summary>
        private DataRowView drvRezeptData;
        /// <summary>請求年月(西暦 yyyyMM)</summary>
        private string RezeptDataSeikyuNengetu = "";
        /// <summary>出産年月の既定値(請求年月の前月)</summary>
        private Common.nengappi_status dfltShussanNengetsu;
        private string ErrMsgSeikyuNenGetu = "";
        private string RezeptFilePath = "";

        public frmEditData()
        {
            Load += frm_EditData_Load;
            FormClosing += frmEditData_FormClosing;
            InitializeComponent();
        }

        private Button _btnBack;
        private Button _btnUpdate;
        private Label _lblKikan1;
        private Label _lblHokenSeikyuTensu;
        private Label _lblFukusiSeikyuTensu;
        private Label _lblFukusiIryoSeikyuGaku;
        private Label _lblSyokujiKaisusu;
        private Label _lblSyokujiFutanGaku;
        private GroupBox _gpbSeikyuNaiyo;
        private GroupBox _gpbBiko;
        private Button _btnDelete;
        private Label _lblSeikyuTuki1;
        private Label _lblSeikyuNenGetu;
        private Label _lblKikanName;
        private Label _lblKohi1SeikyuTensu;
        private Label _lblKohi2SeikyuTensu;
        private Label _lblFukusiSyokujiFutanGaku;
        private Label _lblFukusiSyokujiKaisu;
        private GroupBox _gpbMessage;
        private Label _lblKikanCD;
        private Label _lblKabetu;
        private Label _lblKabetu1;
        private Button _btnClear;
        private RichTextBox _rtbMessage;
        private Label _lblKohi2KanjyaFutanGaku;
        private Label _lblKohi1KanjyaFutanGaku;
        private Label _lblSeikyuTuki;
        private Label _lblSeikyuGengo;
        private Label _lblSeikyuNen;
        private Label _lblSeikyuNen1;
        private UserStatusBar _UserStatusBar1;
        private TextBox _txtHokenBango;
        private Label _lblJyukyuBango;
        private Label _lblHiHokensyaBango;
        private Label _lblHiHokensyaKigo;
        private Label _lblSeinenGappi;
        private ComboBox _cmbSeinenGengo;
        private frmEditData.ImeTextBox _txtNinpuSimei;
        private ComboBox _cmbFamilyKbn;
        private TextBox _txtHiHokensyaKigo;
        private Label _lblWariaiKubun;
        private TextBox _txtHiHokensyaBango;
        private Label _lblJyukyusyaSimei;
        private GroupBox _gpbJyukyusyaJyoho;
        private GroupBox _gpbSyusanJyoho;
        private Label _Label1;
        private Label _Label2;
        private ComboBox _cmbSizanUm;
        private ComboBox _cmbShusanGengo;
        private Label _Label5;
        private Label _Label7;
        private Label _Label8;
        private Label _Label9;
        private TextBox _txtBiko;
        private ComboBox _cmbShussanVol;
        private ComboBox _cmbBunbenKbn;
        private Label _Label10;
        private Label _Label11;
        private ComboBox _cmbSankaIryoSeido;
        private Label _Label12;
        private ComboBox _cmbSeidoKbn;
        private UserTextBox_NumOnly _txtZaitaiShu;
        private UserTextBox_NumOnly_ForZero _txtBunbenRyou;
        private Publics.Share.Util.UserTextBox_NumOnly_ForZero _txtBunbenKaijoRyou;
        private Publics.Share.Util.UserTextBox_NumOnly_ForZero _txtSituryoSagaku;
        private Publics.Share.Util.UserTextBox_NumOnly_ForZero _txtNyuinRyou;
        private Publics.Share.Util.UserTextBox_NumOnly_ForZero _txtSyochTeateRyou;
        private Publics.Share.Util.UserTextBox_NumOnly_ForZero _txtKensaYakzaiRyo;
        private Publics.Share.Util.UserTextBox_NumOnly_ForZero _txtSinseiKanriHoiku;
        private Publics.Share.Util.UserTextBox_NumOnly_ForZero _txtSankaIryoHosyo;
        private Publics.Share.Util.UserTextBox_NumOnly_ForZero _txtDairiJyuriGaku;
        private Publics.Share.Util.UserTextBox_NumOnly_ForZero _txtIchibuFutanKin;
        private Publics.Share.Util.UserTextBox_NumOnly_ForZero _txtSonota;
        private Publics.Share.Util.UserTextBox_NumOnly_ForZero _txtGokeiFutan;
        private Label _Label3;
        private Publics.Share.Util.UserTextBox_NumOnly_ForZero _txtNyuinNisu;
        private ComboBox _cmbTeisyutsusaki;
        private Label _lblTeisyutuSaki;
        private Label _Label6;
        private Label _Label4;
        private Label _Label13;
        private Label _Label14;
        private Label _Label16;
        private Label _Label15;
        private Label _Label17;
        private Publics.Share.Util.UserTextBox_NumOnly _txtShusanYear;
        private Publics.Share.Util.UserTextBox_NumOnly _txtSeinenYear;
        private Publics.Share.Util.UserTextBox_NumOnly _txtSeinenDay;
        private Publics.Share.Util.UserTextBox_NumOnly _txtSeinenMonth;
        private Publics.Share.Util.UserTextBox_NumOnly _txtShusanMonth;
        private Publics.Share.Util.UserTextBox_NumOnly _txtShusanDay;
    }
}
