/*
 * Keeps one SlpSetupLabel per scale model in an archived list and looks up the one for a given
 * model.
 */
using System;
using System.Xml.Serialization;

using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.Core;

using Teltavik.Slp.Setup;

namespace Teltavik.Slp.ScaleDb
{
    /// /////////////////////////////////////////////////////////////////////////////
    // SlpSetupLabelList - ...

    [Serializable()]
    public class SlpSetupLabelList : ISlpSetupItem 
    {
        // Members
        public SlpArrayList  m_aLabelSetups = new SlpArrayList();

        // constructor
        public SlpSetupLabelList()
        {}

        // ISlpSetupItem methods
        public void SlpSerialize(SlpArchive ar)
        {
            // Version 100 is the only layout; the returned version is not used.
            ar.CheckVersion(100);

            // Serialize SlpSetupLabel list
            m_aLabelSetups.SlpSerialize(ar);
        }

        // Operations
        public SlpSetupLabel GetSetupForScale(SlpScaleModel nModel)
        {
            // Linear search returning the first setup for the model, or null; a later setup with
            // the same model is never returned.
            foreach (SlpSetupLabel setup in m_aLabelSetups)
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
