using System;
using System.Windows.Forms;

namespace SlpMain
{
	/// <summary>
	/// プログラムメインクラス。
	/// </summary>
	public class Program
	{
		/// <summary>
		/// Main処理。
		/// </summary>
		[STAThread]
		static void Main()
		{
			// Windowsの配色に合わせて設定する
			Application.EnableVisualStyles();

			// フォームを立ち上げる
			Application.Run(new MainForm());
		}
	}
}
