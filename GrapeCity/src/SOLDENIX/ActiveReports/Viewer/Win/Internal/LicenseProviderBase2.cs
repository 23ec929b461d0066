/*
 * Common base for these license providers. The license dialog is shown with the about box as its
 * extra action, and App Tools licensing mode relaxes the checks: the dialog is always allowed, and
 * runtime license lookups return the design-time license.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Viewer.Win.Internal
{
    internal abstract class LicenseProviderBase2 : LicenseAboutBox
    {
        internal override bool AllowShowDialog(LicenseUsageMode usageMode, LicenseInfo info, object instance)
        {
            // App Toolsの場合は、ライセンスがなくても動作するようにする。
            if (LicenseEnvironment.IsAppToolsLicensingMode)
            {
                return true;
            }
            return base.AllowShowDialog(usageMode, info, instance);
        }

        internal override void ShowDesignTimeLicenseDialog(Type type, LicenseInfo license, object component)
        {
            LicenseDialog.ShowDialog(ShowAboutBox, type, license, null, component);
        }

        internal override void ShowRunTimeLicenseDialog(Type type, LicenseInfo license, Assembly licensedAssembly, object component)
        {
            var ret = LicenseDialog.ShowDialog(ShowAboutBox, type, license, licensedAssembly, component);
            // Only an Abort result ends the application; every other dialog result lets execution
            // continue.
            if (ret == DialogResult.Abort)
            {
                this.EndApplication(license.UsageMode, type, license);
            }
        }

        internal override void EndApplication(LicenseUsageMode usageMode, Type type, LicenseInfo info)
        {
            // The process exits with code 0 only at runtime and only when the license compiler is
            // not running. If Environment.Exit throws, for example for lack of permission, the
            // base handling runs instead.
            if (!LicenseProviderBase<ActiveReportsProduct>.IsLicenseCompiler && usageMode == LicenseUsageMode.Runtime)
            {
                try
                {
                    Environment.Exit(0);
                }
                catch (Exception)
                {
                    base.EndApplication(usageMode, type, info);
                }
            }
            else
            {
                base.EndApplication(usageMode, type, info);
            }
        }

        internal override LicenseInfo GetRunTimeLicense(Type type)
        {
            // コンパイル後のローカリゼーション用のアセンブリの生成時にデザイン実行時
            // を実行時として判断しないようにライセンス実体が取得できるようにする。
            if (LicenseEnvironment.IsAppToolsLicensingMode)
            {
                return this.GetDesignTimeLicense(type);
            }
            return base.GetRunTimeLicense(type);
        }
    }
}
