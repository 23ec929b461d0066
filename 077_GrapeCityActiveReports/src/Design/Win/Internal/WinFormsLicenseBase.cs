/*
 * Base for Windows Forms license types. It shows license dialogs with the shared About box
 * callback and ends the application when a run-time dialog returns Abort. In app-tools mode, it
 * always allows the dialog and reads the design-time license at run time.
 */
using System;
using System.Reflection;
using System.ComponentModel;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal abstract class WinFormsLicenseBase : AboutBoxLicenseBase
    {
        #region Override Methods
        internal override bool AllowShowDialog(LicenseUsageMode mode, LicenseInfo info, object instance)
        {
            if (LicensingMode.IsAppToolsLicensingMode)
            {
                return true;
            }

            return base.AllowShowDialog(mode, info, instance);
        }

        internal override void ShowDesignTimeLicenseDialog(Type componentType, LicenseInfo license, object instance)
        {
            LicenseDialog.ShowDialog(new Action<Type>(ShowAboutBox), componentType, license, null, instance);
        }

        internal override void ShowRunTimeLicenseDialog(Type componentType, LicenseInfo license, Assembly allowdAssembly, object instance)
        {
            // Only Abort ends the application; any other result lets the caller continue. The
            // allowed assembly is passed only on this run-time path, while the design-time path
            // above passes null.
            if (LicenseDialog.ShowDialog(new Action<Type>(ShowAboutBox), componentType, license, allowdAssembly, instance) == DialogResult.Abort)
            {
                EndApplication(license.UsageMode, componentType, license);
            }
        }

        /// <summary>
        /// アプリケーションを終了します。
        /// WinForm ランタイム版のみ <see cref="M:System.Environment.Exit(System.Int32)"/> によって
        /// プロセスを強制終了します。
        /// </summary>
        /// <param name="mode"><see cref="P:System.ComponentModel.LicenseProvider.Mode"/> です。</param>
        /// <param name="type">ライセンス検証対象の型です。</param>
        /// <param name="license">アプリケーションを終了する要因となった <see cref="LicenseInfo"/> です。</param>
        internal override void EndApplication(LicenseUsageMode mode, Type type, LicenseInfo license)
        {
            // Only the run-time case outside the license compiler tries Environment.Exit, with
            // exit code 0. If that throws, for example with a SecurityException when permission is
            // lacking, control falls back to the base ending.
            if (!LicenseCompilerState<LicenseContext>.IsLicenseCompiler && mode == LicenseUsageMode.Runtime)
            {
                // Environment.Exit はライセンスコンパイラ実行時にブロックされる。試行しないようにする。
                try
                {
                    System.Environment.Exit(0);
                }
                catch(System.Exception)
                {
                    base.EndApplication(mode, type, license);
                }
            }
            else
            {
                // 一般的にはプロセスを強制終了できないので、
                // 通常の方法で、
                // アプリケーションを終了する。
                base.EndApplication(mode, type, license);
            }
        }

        internal override LicenseInfo GetRunTimeLicense(Type type)
        {
            // Keeps run-time and design-time license lookup identical in app-tools mode.
            if (LicensingMode.IsAppToolsLicensingMode)
            {
                return GetDesignTimeLicense(type);
            }
            return base.GetRunTimeLicense(type);
        }
        #endregion
    }
}
