using System.Windows.Forms;

namespace TORLARA
{
	[global::Microsoft.VisualBasic.CompilerServices.DesignerGenerated()]
	public partial class frmEditData : Publics.Share.Util.CommonForm
	{
		private void WindowColorEdit()
		{
			if (!"0".Equals(Publics.Share.WM.Util.CommWMInfo.ColorVersion))
			{
				BackColor = System.Drawing.Color.FromName(Publics.Share.Util.CommInfo.WindowBaseColor);
				gpbJyukyusyaJyoho.BackColor = System.Drawing.Color.FromName(Publics.Share.Util.CommInfo.WindowBaseColor);
				gpbSyusanJyoho.BackColor = System.Drawing.Color.FromName(Publics.Share.Util.CommInfo.WindowBaseColor);
				gpbSeikyuNaiyo.BackColor = System.Drawing.Color.FromName(Publics.Share.Util.CommInfo.WindowBaseColor);
				gpbBiko.BackColor = System.Drawing.Color.FromName(Publics.Share.Util.CommInfo.WindowBaseColor);
				gpbMessage.BackColor = System.Drawing.Color.FromName(Publics.Share.Util.CommInfo.WindowBaseColor);
				rtbMessage.BackColor = System.Drawing.Color.FromName(Publics.Share.Util.CommInfo.WindowBaseColor);
				UserStatusBar1.BackGroundColor = System.Drawing.Color.FromName(Publics.Share.Util.CommInfo.WindowBaseColor);
				btnUpdate.ForeColor = System.Drawing.Color.FromName(Publics.Share.Util.CommInfo.ButtonFontColor);
				btnClear.ForeColor = System.Drawing.Color.FromName(Publics.Share.Util.CommInfo.ButtonFontColor);
				btnDelete.ForeColor = System.Drawing.Color.FromName(Publics.Share.Util.CommInfo.ButtonFontColor);
				btnBack.ForeColor = System.Drawing.Color.FromName(Publics.Share.Util.CommInfo.ButtonFontColor);
				btnUpdate.BackColor = System.Drawing.Color.FromName(Publics.Share.Util.CommInfo.ButtonBackColor);
				btnClear.BackColor = System.Drawing.Color.FromName(Publics.Share.Util.CommInfo.ButtonBackColor);
				btnDelete.BackColor = System.Drawing.Color.FromName(Publics.Share.Util.CommInfo.ButtonBackColor);
				btnBack.BackColor = System.Drawing.Color.FromName(Publics.Share.Util.CommInfo.ButtonBackColor);
				gpbJyukyusyaJyoho.ForeColor = System.Drawing.Color.FromName(Publics.Share.Util.CommInfo.WindowGroupTitleFontColor);
				gpbSyusanJyoho.ForeColor = System.Drawing.Color.FromName(Publics.Share.Util.CommInfo.WindowGroupTitleFontColor);
				gpbSeikyuNaiyo.ForeColor = System.Drawing.Color.FromName(Publics.Share.Util.CommInfo.WindowGroupTitleFontColor);
				gpbBiko.ForeColor = System.Drawing.Color.FromName(Publics.Share.Util.CommInfo.WindowGroupTitleFontColor);
				gpbMessage.ForeColor = System.Drawing.Color.FromName(Publics.Share.Util.CommInfo.WindowGroupTitleFontColor);
				lblSeikyuNen.ForeColor = System.Drawing.Color.FromName(Publics.Share.Util.CommInfo.WindowGroupFontColor);
				lblSeikyuNenGetu.ForeColor = System.Drawing.Color.FromName(Publics.Share.Util.CommInfo.WindowGroupFontColor);
				lblSeikyuGengo.ForeColor = System.Drawing.Color.FromName(Publics.Share.Util.CommInfo.WindowGroupFontColor);
				lblSeikyuTuki.ForeColor = System.Drawing.Color.FromName(Publics.Share.Util.CommInfo.WindowGroupFontColor);
				lblSeikyuNenGetu.ForeColor = System.Drawing.Color.FromName(Publics.Share.Util.CommInfo.WindowGroupFontColor);
				lblSeikyuNen.ForeColor = System.Drawing.Color.FromName(Publics.Share.Util.CommInfo.WindowGroupFontColor);
				lblSeikyuNen1.ForeColor = System.Drawing.Color.FromName(Publics.Share.Util.CommInfo.WindowGroupFontColor);
				lblSeikyuTuki.ForeColor = System.Drawing.Color.FromName(Publics.Share.Util.CommInfo.WindowGroupFontColor);
				lblSeikyuTuki1.ForeColor = System.Drawing.Color.FromName(Publics.Share.Util.CommInfo.WindowGroupFontColor);
				lblKabetu1.ForeColor = System.Drawing.Color.FromName(Publics.Share.Util.CommInfo.WindowGroupFontColor);
				lblKikan1.ForeColor = System.Drawing.Color.FromName(Publics.Share.Util.CommInfo.WindowGroupFontColor);
				lblTeisyutuSaki.ForeColor = System.Drawing.Color.FromName(Publics.Share.Util.CommInfo.WindowGroupFontColor);
				Label12.ForeColor = System.Drawing.Color.FromName(Publics.Share.Util.CommInfo.WindowGroupFontColor);
				lblJyukyuBango.ForeColor = System.Drawing.Color.FromName(Publics.Share.Util.CommInfo.WindowGroupFontColor);
				lblWariaiKubun.ForeColor = System.Drawing.Color.FromName(Publics.Share.Util.CommInfo.WindowGroupFontColor);
				lblJyukyusyaSimei.ForeColor = System.Drawing.Color.FromName(Publics.Share.Util.CommInfo.WindowGroupFontColor);
				Label3.ForeColor = System.Drawing.Color.FromName(Publics.Share.Util.CommInfo.WindowGroupFontColor);
				lblSeinenGappi.ForeColor = System.Drawing.Color.FromName(Publics.Share.Util.CommInfo.WindowGroupFontColor);
				Label4.ForeColor = System.Drawing.Color.FromName(Publics.Share.Util.CommInfo.WindowGroupFontColor);
				Label6.ForeColor = System.Drawing.Color.FromName(Publics.Share.Util.CommInfo.WindowGroupFontColor);
				Label13.ForeColor = System.Drawing.Color.FromName(Publics.Share.Util.CommInfo.WindowGroupFontColor);
				lblHiHokensyaKigo.ForeColor = System.Drawing.Color.FromName(Publics.Share.Util.CommInfo.WindowGroupFontColor);
				lblHiHokensyaBango.ForeColor = System.Drawing.Color.FromName(Publics.Share.Util.CommInfo.WindowGroupFontColor);
				Label10.ForeColor = System.Drawing.Color.FromName(Publics.Share.Util.CommInfo.WindowGroupFontColor);
				Label2.ForeColor = System.Drawing.Color.FromName(Publics.Share.Util.CommInfo.WindowGroupFontColor);
				Label7.ForeColor = System.Drawing.Color.FromName(Publics.Share.Util.CommInfo.WindowGroupFontColor);
				Label5.ForeColor = System.Drawing.Color.FromName(Publics.Share.Util.CommInfo.WindowGroupFontColor);
				Label14.ForeColor = System.Drawing.Color.FromName(Publics.Share.Util.CommInfo.WindowGroupFontColor);
				Label15.ForeColor = System.Drawing.Color.FromName(Publics.Share.Util.CommInfo.WindowGroupFontColor);
				Label16.ForeColor = System.Drawing.Color.FromName(Publics.Share.Util.CommInfo.WindowGroupFontColor);
				Label1.ForeColor = System.Drawing.Color.FromName(Publics.Share.Util.CommInfo.WindowGroupFontColor);
				Label11.ForeColor = System.Drawing.Color.FromName(Publics.Share.Util.CommInfo.WindowGroupFontColor);
				Label8.ForeColor = System.Drawing.Color.FromName(Publics.Share.Util.CommInfo.WindowGroupFontColor);
				lblHokenSeikyuTensu.ForeColor = System.Drawing.Color.FromName(Publics.Share.Util.CommInfo.WindowGroupFontColor);
				Label9.ForeColor = System.Drawing.Color.FromName(Publics.Share.Util.CommInfo.WindowGroupFontColor);
				lblSyokujiKaisusu.ForeColor = System.Drawing.Color.FromName(Publics.Share.Util.CommInfo.WindowGroupFontColor);
				lblSyokujiFutanGaku.ForeColor = System.Drawing.Color.FromName(Publics.Share.Util.CommInfo.WindowGroupFontColor);
				lblFukusiSeikyuTensu.ForeColor = System.Drawing.Color.FromName(Publics.Share.Util.CommInfo.WindowGroupFontColor);
				lblFukusiIryoSeikyuGaku.ForeColor = System.Drawing.Color.FromName(Publics.Share.Util.CommInfo.WindowGroupFontColor);
				lblFukusiSyokujiKaisu.ForeColor = System.Drawing.Color.FromName(Publics.Share.Util.CommInfo.WindowGroupFontColor);
				lblFukusiSyokujiFutanGaku.ForeColor = System.Drawing.Color.FromName(Publics.Share.Util.CommInfo.WindowGroupFontColor);
				lblKohi1SeikyuTensu.ForeColor = System.Drawing.Color.FromName(Publics.Share.Util.CommInfo.WindowGroupFontColor);
				lblKohi1KanjyaFutanGaku.ForeColor = System.Drawing.Color.FromName(Publics.Share.Util.CommInfo.WindowGroupFontColor);
				lblKohi2SeikyuTensu.ForeColor = System.Drawing.Color.FromName(Publics.Share.Util.CommInfo.WindowGroupFontColor);
				lblKohi2KanjyaFutanGaku.ForeColor = System.Drawing.Color.FromName(Publics.Share.Util.CommInfo.WindowGroupFontColor);
			}
		}

		private void ImeTexBox_onImeComposition()
		{
			txtNinpuSimei.ImeModeFlg = true;
		}

		private void ImeTextBox_onImeEndComposition()
		{
			txtNinpuSimei.ImeModeFlg = false;
		}

		public class ImeTextBox : TextBox
		{
			private const int WM_IME_STARTCOMPOSITION = 0x010D;
			private const int WM_IME_ENDCOMPOSITION = 0x010E;

			public delegate void OnImeEndCompositionEventHandler();
			public delegate void onImeCompositionEventHandler();

			public event OnImeEndCompositionEventHandler OnImeEndComposition;
			public event onImeCompositionEventHandler onImeComposition;

			public bool _ImeModeFlg;

			public ImeTextBox()
			{
			}

			public object ImeModeFlg
			{
				get
				{
					return _ImeModeFlg;
				}
				set
				{
					_ImeModeFlg = global::Microsoft.VisualBasic.CompilerServices.Conversions.ToBoolean(value);
				}
			}

			protected override void WndProc(ref Message m)
			{
				switch (m.Msg)
				{
					case WM_IME_STARTCOMPOSITION:
						onImeCompositionEventHandler composition = onImeComposition;
						if (composition != null)
							composition();
						break;
					case WM_IME_ENDCOMPOSITION:
						OnImeEndCompositionEventHandler endComposition = OnImeEndComposition;
						if (endComposition != null)
							endComposition();
						break;
				}
				base.WndProc(ref m);
			}
		}

		public enum FormType : int
		{
			FORM_TYPE_NEW = 0,
			FORM_TYPE_EDIT = 1,
		}
	}
}
