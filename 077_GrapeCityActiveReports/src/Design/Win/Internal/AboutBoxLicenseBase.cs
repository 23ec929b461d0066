/*
 * Gives every derived license type the same About box, whichever component type asked for it.
 */
using System;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal abstract class AboutBoxLicenseBase : LicenseBase
    {
        internal override void ShowAboutBox(Type componentType)
        {
            AboutBoxForm.Show();
        }

        protected AboutBoxLicenseBase()
        {
        }
    }
}
