using System;
using System.Windows.Forms;

namespace TORLARA
{
    internal static class Program
    {
        /// <summary>
        /// メニュー画面(既定のインスタンス)を開きます。二重起動の確認、設定(TORLARA.exe.config)とログは画面が行います。
        /// </summary>
        [STAThread]
        private static void Main()
        {
            Application.EnableVisualStyles();
            Application.Run(My.MyProject.Forms.frmMenu);
        }
    }
}
