/*
 * Holds one optional feature's detection result: its name, whether it can be installed, whether it
 * already is, and its version; only Selected can change afterwards.
 */
using System;

namespace GrapeCity.ActiveReports.SetupWizard.Models
{
    internal class FeatureInfo
    {
        public string Name { get; }

        public bool Selected { get; set; }

        public bool Available { get; }

        public bool Installed { get; }

        public Version Version { get; }

        public FeatureInfo(string name, bool available, bool installed = false, Version version = null)
        {
            Name = name;
            Available = available;
            Installed = installed;
            Version = version;
            // Available features start selected and unavailable ones start unselected.
            if (Available)
                Selected = true;
        }
    }
}
