/*
 * Keeps SlpSetupLogo entries in a list archived as version 100 and looks one up by scale model.
 */
using System;
using System.Xml.Serialization;

using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.Core;

using Teltavik.Slp.Setup;

namespace Teltavik.Slp.ScaleDb
{
    /// /////////////////////////////////////////////////////////////////////////////
    // SlpSetupLogoList - ...

    [Serializable()]
    public class SlpSetupLogoList : ISlpSetupItem
    {
        // Members
        public SlpArrayList  m_aLogoSetups = new SlpArrayList();

        // constructor
        public SlpSetupLogoList()
        {}

        // ISlpSetupItem methods
        public void SlpSerialize(SlpArchive ar)
        {
            // The returned version is not used, because the list layout does not vary.
            ar.CheckVersion(100);

            // Serialize SlpSetupLogo list
            m_aLogoSetups.SlpSerialize(ar);
        }

        // Operations
        public SlpSetupLogo GetSetupForScale(SlpScaleModel nModel)
        {
            // Returns the first entry whose m_nModel matches, or null when none does; duplicates
            // after it are never reached.
            foreach (SlpSetupLogo setup in m_aLogoSetups)
            {
                if (setup.m_nModel == nModel)
                {
                    return setup;
                }
            }

            return null;
        }
    }
}
