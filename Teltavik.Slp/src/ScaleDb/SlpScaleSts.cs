/*
 * Captures a serializable snapshot of one scale's settings and live state for status display. The
 * constructor copies fields from an SlpScale. It also derives the address, the pending-data flag
 * and the alarm flag, and collects resend commands from the scale's command queue while holding a
 * lock on it. GetStatusString and GetStatusStringEx then format the snapshot as tab-separated rows
 * with yes/no columns.
 */
using System;
using System.Collections;
using Teltavik.Slp.Setup;

namespace Teltavik.Slp.ScaleDb
{
    [Serializable]
    public class SlpScaleSts
    {
        // Public members
        public int m_nId;
        public String m_sName = "";
        public String m_sAddress = "";
        public SlpScaleModel m_nModel;
        public bool m_bIsEnabled;
        public bool m_bIsConnected;
        public bool m_bIsDataWaiting;
        public int m_nScaleLinkId = -1;
        public int m_nKeyboardId;
        public int m_nIndexPresetId;
        public int m_nMemoPresetId;
        public int m_nCategoryPresetId;
        public int m_nConfigDataSetId;
        public int m_nPriceZone;
        public bool m_bHasAlarm;
        public int nKeyboardType = 1;
        public DateTime m_LastSendDateTime = System.DateTime.MinValue;
        public DateTime m_LastRecvDateTime = System.DateTime.MinValue;
        public int m_nRemoteOperationResult = -1;
        /// <summary>
        /// Holds the queued commands that report IsResendCommand; it stays null when the
        /// parameterless constructor is used.
        /// </summary>
        public ArrayList m_aResendCmd;

        // Stored for the convenience
        public int m_nStatusId;
        public int m_nSubStatusId;
        public SlpScaleInfo m_ScaleInfo;
        public int m_nMachineNo;
        public int m_nScaleType;
        public int m_nCassettePresetId;
        public int m_nLabSpecPresetId;
        public bool m_bWM_NANO;
        public bool m_bUNI_5;
        public bool m_bUNI_3;
        public bool m_bIsInOperation;

        public SlpScaleSts()
        {
        }

        public SlpScaleSts(SlpScale scale)
        {
            m_nId = scale.m_nId;
            m_sName = scale.m_sName;

            // Set Scale address
            if (scale is SlpStreamScale)
            {
                // Only stream scales get an address; for other scale types m_sAddress stays empty,
                // which leaves the address column of both status strings blank.
                m_sAddress = ((SlpStreamScale)scale).m_sHostName;
            }

            m_nModel = scale.m_nModel;
            m_bIsEnabled = scale.m_bIsEnabled;
            m_bIsConnected = scale.m_bIsConnected;

            // Obtain commands to resend
            lock (scale.m_aCmdQueue)
            {
                // This runs inside a lock on the scale's command queue, so other code that locks
                // the queue cannot change it while it is walked. The data-waiting flag ends up
                // true exactly when at least one resend command was found.
                m_aResendCmd = new ArrayList();
                m_bIsDataWaiting = false;

                foreach (SlpScaleCmd cmd in scale.m_aCmdQueue)
                {
                    if (cmd.IsResendCommand)
                    {
                        m_bIsDataWaiting = true;

                        m_aResendCmd.Add(cmd);
                    }
                }
            }

            m_nKeyboardId = scale.m_nKeyboardId;
            m_nIndexPresetId = scale.m_nIndexPresetId;
            m_nMemoPresetId = scale.m_nMemoPresetId;
            m_nCategoryPresetId = scale.m_nCategoryPresetId;
            m_nConfigDataSetId = scale.m_nConfigDataSetId;
            m_nPriceZone = scale.m_nPriceZone;
            // The alarm flag is derived from the comms error count instead of being copied from
            // scale.m_bHasAlarm, so scale errors alone do not set it.
            m_bHasAlarm = (scale.m_aCommsErrors.Count >= 1);
            m_nScaleLinkId = scale.m_nScaleLinkId;

            m_nScaleType = scale.m_nScaleType;
            m_nMachineNo = scale.m_nMachineNo;
            m_nStatusId = scale.m_nStatus;
            m_nSubStatusId = scale.m_nStatus2;
            m_ScaleInfo = scale.m_ScaleInfo;
            m_nCassettePresetId = scale.m_nCassettePresetId;
            m_nLabSpecPresetId = scale.m_nLabSpecPresetId;
            m_bUNI_3 = scale.m_bUNI_3;
            m_bUNI_5 = scale.m_bUNI_5;
            m_bWM_NANO = scale.m_bWM_NANO;
            nKeyboardType = scale.nKeyboardType;
            m_bIsInOperation = scale.m_bIsInOperation;

            m_LastSendDateTime = scale.m_LastSendDateTime;
            m_LastRecvDateTime = scale.m_LastRecvDateTime;
            m_nRemoteOperationResult = scale.m_nRemoteOperationResult;
        }

        /// <summary>
        /// Builds the address followed by the enabled, connected and data-waiting flags as Y or N,
        /// separated by tabs. For example, address scale1, enabled, not connected and data waiting
        /// gives "scale1\tY\tN\tY".
        /// </summary>
        public String GetStatusString
        {
            get
            {
                String sGetStatusString = m_sAddress;

                if (m_bIsEnabled)
                {
                    sGetStatusString += "\tY";
                }
                else
                {
                    sGetStatusString += "\tN";
                }

                if (m_bIsConnected)
                {
                    sGetStatusString += "\tY";
                }
                else
                {
                    sGetStatusString += "\tN";
                }

                if (m_bIsDataWaiting)
                {
                    sGetStatusString += "\tY";
                }
                else
                {
                    sGetStatusString += "\tN";
                }

                return sGetStatusString;
            }
        }

        public String GetStatusStringEx
        {
            get
            {
                // Produces six tab-separated columns: name, address, enabled, connected, data
                // waiting and last send time, with YES or NO for the flags.
                String sGetStatusString = m_sName + "\t" + m_sAddress;

                if (m_bIsEnabled)
                {
                    sGetStatusString += "\tYES";
                }
                else
                {
                    sGetStatusString += "\tNO";
                }

                // A disabled scale always shows NO for connected, even when m_bIsConnected is set.
                if (m_bIsEnabled && m_bIsConnected)
                {
                    sGetStatusString += "\tYES";
                }
                else
                {
                    sGetStatusString += "\tNO";
                }

                if (m_bIsDataWaiting)
                {
                    sGetStatusString += "\tYES";
                }
                else
                {
                    sGetStatusString += "\tNO";
                }

                // MinValue is the initial value; in that case an empty field is still appended so
                // the column count stays the same.
                if (m_LastSendDateTime != System.DateTime.MinValue)
                {
                    sGetStatusString += "\t" + m_LastSendDateTime.ToString();
                }
                else
                {
                    sGetStatusString += "\t";
                }
                return sGetStatusString;
            }
        }
    }
}
