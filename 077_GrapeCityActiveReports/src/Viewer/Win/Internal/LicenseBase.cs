/*
 * Provides WinForms license handling shared by viewer components, layered over ProductAboutBox. In
 * AppTools licensing mode, dialogs are always allowed and the runtime license comes from the
 * design-time lookup. Both dialog paths go through LicenseDialogHost with ShowAboutBox.
 */
using GrapeCity.Licenses;

using System;
using System.Windows.Forms;
using System.Reflection;
using System.ComponentModel;
using GrapeCity.ActiveReports.Licensing;

namespace GrapeCity.ActiveReports.Viewer.Win.Internal
{
    /// <summary>
    /// 	ライセンス管理クラス(WinForms)
    /// </summary>
    internal abstract class LicenseBase : ProductAboutBox
    {
        protected LicenseBase()
        {
        }

        internal override bool AllowShowDialog(LicenseUsageMode a, LicenseInfo b, object c)
        {
            if (LicensingUtilities.IsAppToolsLicensingMode)
	            return true;
            return base.AllowShowDialog(a, b, c);
        }

		internal override void ShowDesignTimeLicenseDialog(Type a, LicenseInfo b, object c)
		{
			// No assembly is passed at design time, unlike the runtime path.
			LicenseDialogHost.ShowDialog(ShowAboutBox, a, b, null, c);
		}


		internal override void ShowRunTimeLicenseDialog(Type a, LicenseInfo b, Assembly c, object d)
		{
			// Only an Abort result from the dialog leads to EndApplication.
			if (LicenseDialogHost.ShowDialog(ShowAboutBox, a, b, c, d) == DialogResult.Abort)
			{
                EndApplication(b.UsageMode, a, b);
			}
		}

        /// <summary>
        /// Exits the process with code 0 only in Runtime mode outside the license compiler. Other
        /// modes, and an exception from Environment.Exit, fall back to the base behavior.
        /// </summary>
        internal override void EndApplication(LicenseUsageMode mode, Type type, LicenseInfo license)
        {
            // AboutBoxで起動されたライセンス作成アプリケーションの場合は、アプリケーションごと終了しない
            if (LicenseProviderBase<ActiveReportsProduct>.IsLicenseCompiler || mode != LicenseUsageMode.Runtime)
            {
                base.EndApplication(mode, type, license);
                return;
            }

            try
            {
                Environment.Exit(0);
            }
            catch (Exception)
            {
                base.EndApplication(mode, type, license);
            }
        }

        internal override LicenseInfo GetRunTimeLicense(Type a)
        {
            return LicensingUtilities.IsAppToolsLicensingMode ?
                GetDesignTimeLicense(a) :
                base.GetRunTimeLicense(a);
        }
    }
}
