/*
 * Runs the driver's three steps in order: argument parsing, setup reading, then the FTP operation.
 * Each step runs only while the previous status is still zero. Parsing sets the mode and inline
 * setup lines that reading uses, and reading fills the scale list the FTP step needs.
 */
using System;
using AldeLor;

namespace AldeLor
{
    class Program
    {
        static void Main(string[] args)
        {
            int sts = (int)TeltavikDriver.ERROR_CODE.NORMAL;

            //ドライバ実行
            TeltavikDriver dalrenoDriver = new TeltavikDriver();
			Console.WriteLine(AldeLor.Properties.Settings.Default.VERSION_DEF);
            //パラメータ：コマンドライン解析
            if (sts == (int)TeltavikDriver.ERROR_CODE.NORMAL)
            {
                if (sts == (int)TeltavikDriver.ERROR_CODE.NORMAL)
                    sts = dalrenoDriver.ParseCommandLine(args);

                //セットアップファイル読み込み
                if (sts == (int)TeltavikDriver.ERROR_CODE.NORMAL)
                    sts = dalrenoDriver.ReadSetupFile();

                //FTP操作
                if (sts == (int)TeltavikDriver.ERROR_CODE.NORMAL)
                    sts = dalrenoDriver.FtpOperate();

            }

            if (sts == (int)TeltavikDriver.ERROR_CODE.NORMAL)
                //ドライバ終了(正常)
                dalrenoDriver.LogMsg((int)TeltavikDriver.LOG.ISHDRV_STR_DRIVEROPOK);
            else
                //ドライバ終了(異常)
                dalrenoDriver.LogMsg((int)TeltavikDriver.LOG.ISHDRV_STR_DRIVEROPNG);

            Console.WriteLine("To exit, please press any key.");
            // In slplink mode the key wait is skipped, so the process ends by itself.
            if (!dalrenoDriver.SlpLinkMode)
                Console.ReadKey(true);
        }
    }
}
