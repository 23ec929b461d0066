/*
 * Answers every about-box request by showing the one shared AboutBox, whatever component type is
 * passed.
 */
using GrapeCity.ActiveReports.Licensing.Resources;
using System;
using System.Runtime.CompilerServices;

namespace GrapeCity.ActiveReports.Win.Internal
{
    internal abstract class AboutBoxHostBase : LicenseProviderBase
    {
        internal override void ShowAboutBox(Type componentType)
            => AboutBox.Show();
    }
}
