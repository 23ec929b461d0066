/*
 * Moves scale settings between a scripting caller and the stored scale list. SlpScriptingScaleDef
 * holds caller values, with -1 or null meaning 'not given', and SlpScriptingScaleSetting turns one
 * into a stream scale definition or back. DefineScale checks ranges, looks the host up among
 * existing scales in SlpClient.m_Setup, and reuses the match or builds a new scale. It then copies
 * only the given fields through the Set*Field helpers, and SetupScaleData does the reverse for
 * reading. Lookup helpers resolve price zones, databases, groups and master scales from the shared
 * setup, and the filter helpers convert between '#type#start#end' text and record ranges.
 */
using System;
using System.Net;
using System.IO;
using Teltavik.Slp.Setup;
using Teltavik.Slp.AppLogic;
using Teltavik.Slp.Utils;
using System.Runtime.InteropServices;

namespace Teltavik.Slp.Scripting
{
    /// <summary>
    /// Public fields let scripting clients set values directly. Ints start at -1 and strings at
    /// null, and DefineScale treats both as 'not given': it mostly keeps the stored value, or for a
    /// new scale uses the default that InitScaleDef fills in.
    /// </summary>
    [Guid("3888F000-FF38-4872-9C1C-F59E9F955CA2")]
    public class SlpScriptingScaleDef
    {
        /// <summary>
        /// Scale Model of SLP Scale; Required
        /// </summary>
        public int nScaleModel = -1;
        /// <summary>
        /// Scale Name of SLP Scale;Optional,Default:""
        /// </summary>
        public string sScaleName;
        /// <summary>
        /// Host Name of SLP Scale; Required
        /// </summary>
        public string sHostName;
        /// <summary>
        /// Flag for Enable(1)/Disable(0)Scale; Optional,Default:1
        /// </summary>
        public int nEnabled = -1;
        /// <summary>
        /// Flag for Log On(1)/Off(0)Scale's Comms Message; Optional,Default:0
        /// </summary>
        public int nCommsLog = -1;
        /// <summary>
        /// PriceZone No.;Optional,Default:0
        /// </summary>
        public int nPriceZone = -1;
        /// <summary>
        /// Scale's Group; Optional,Default:0
        /// </summary>
        public int nScaleGroup = -1;
        /// <summary>
        /// Machine No.; Optional,Default:0
        /// </summary>
        public int nMachineNo = -1;
        /// <summary>
        /// Scale link to Master scale(2)/Standalone scale(0); Optional,Default:0
        /// </summary>
        public int nScaleLink = -1;
        /// <summary>
        /// Scale channel for Master scale; Optional,Default:""
        /// </summary>
        public string sMasterList;
        /// <summary>
        /// Scale's FTP UserName; Optional,Default:""
        /// </summary>
        public string sUserName;
        /// <summary>
        /// Scale's FTP password; Optional,Default:""
        /// </summary>
        public string sPassword;
        /// <summary>
        /// UNI-5(1)/WM-NANO(2)/UNI-3(3) scale; SLP4000 Scale only; Optional,Default:0
        /// </summary>
        public int nScaleType = -1;
        /// <summary>
        /// Send Firmware Folder Path: SLP4000 Scale only; Default:lnstall Folder of SLP4000
        /// </summary>
        public string sSendFolderPath;
        /// <summary>
        /// Type of On-Screen Keyboard(Bench(1) or Keypad(0)); SLP4000 Scale only; Optional,Default:1
        /// </summary>
        public int nBench = -1;
        /// <summary>
        /// DB Name of SLP Scale; Optional,Default:"" 
        /// </summary>
        public string sDbName;
        /// <summary>
        /// Network No. of SLP5400/4600/5000/4700 (1-9999)
        /// </summary>
        public int nNetworkNo = -1;
        /// <summary>
        /// Filter Property (ex: "#1#2#5,#4#2#5"
        /// </summary>
        public string sFilter;

        public SlpScriptingScaleDef()
        {

        }
        /// <summary>
        /// Replaces each unset marker with its default (-1 for ints, null for strings, and also
        /// empty for the host and send folder), leaving values already set alone. bFromGetScale
        /// picks the send folder default: empty when filling an object for reading, otherwise the
        /// install path plus ScaleFirmware for UNI7 and empty for other models.
        /// </summary>
        internal void InitScaleDef(bool bFromGetScale)
        {
            // An empty host becomes 0.0.0.0. That parses as an IP address, so a new scale without
            // a host passes the later TryParse but still goes through the second duplicate-host
            // check.
            if (sHostName == null || sHostName == "")
            {
                sHostName = "0.0.0.0";
            }

            // The model default must be set before the send folder default below, which depends on
            // the model.
            if (nScaleModel == -1)
            {
                nScaleModel = (int)SlpScaleModel.UNI7;
            }
            if (sScaleName == null)
            {
                sScaleName = "";
            }
            if (nEnabled == -1)
            {
                nEnabled = 1;
            }
            if (nCommsLog == -1)
            {
                nCommsLog = 0;
            }

            if (nPriceZone == -1)
            {
                nPriceZone = 0;
            }
            if (nScaleGroup == -1)
            {
                nScaleGroup = 0;
            }
            if (nMachineNo == -1)
            {
                nMachineNo = 0;
            }
            if (nScaleLink == -1)
            {
                nScaleLink = 0;
            }
            if (sMasterList == null)
            {
                sMasterList = "";
            }
            if (sUserName == null)
            {
                sUserName = "";
            }
            if (sPassword == null)
            {
                sPassword = "";
            }
            if (sSendFolderPath == null || sSendFolderPath == "")
            {
                if (bFromGetScale)
                {
                    sSendFolderPath = "";
                }
                else
                {
                    if (nScaleModel == (int)SlpScaleModel.UNI7)
                    {
                        sSendFolderPath = SlpUtils.GetInstallPath() + "ScaleFirmware";
                    }
                    else
                    {
                        sSendFolderPath = "";
                    }
                }
            }
            if (nScaleType == -1)
            {
                nScaleType = 0;
            }
            if (nBench == -1)
            {
                nBench = 1;
            }
            if (sDbName == null)
            {
                sDbName = "";
            }
            if (nNetworkNo == -1)
            {
                nNetworkNo = (int)0;
            }
            if (sFilter == null)
            {
                sFilter = "";
            }

        }
    }

    /// <summary>
    /// Calss for SLP Scale setting;DefineScale
    /// </summary>
    [Guid("B9C0DF2C-2DA3-4c33-9869-FF91C41D0BF1")]
    internal static class SlpScriptingScaleSetting
    {
        /// <summary>
        /// DefineScale writes this only on its failure paths, and all callers share it, so read it
        /// right after a false return.
        /// </summary>
        internal static string m_sLastErrorMsg = "";

        /// <summary>
        /// Define Scale Details
        /// if exist scale, change the scale settings
        /// </summary>
        internal static bool DefineScale(ref SlpScriptingScaleDef aScale, out SlpStreamScaleDef m_Scale, out int m_nDbId, out int nOldDbDef)
        {
            // Failures before the duplicate check leave the outs null or -1; later failures can
            // return with them partly filled.
            m_Scale = null;
            m_nDbId = -1;
            nOldDbDef = -1;
            string sErrorParam;

            // CheckScaleParam can also reset an out-of-range nScaleType in place before anything
            // else reads it.
            if (!CheckScaleParam(ref aScale, out sErrorParam))
            {
                m_sLastErrorMsg = SlpUtils.GetErrorMessage(SlpErrCode.InvalidParameter) + ":" + sErrorParam;
                return false;
            }

            SlpScaleDef DupUiObject;
            // This first lookup uses the model as given, which may be -1. It fails when the host
            // belongs to a scale of another model and finds the scale to update when the models
            // match.
            if (!CheckDuplicateIp(aScale.sHostName, aScale.nScaleModel, out nOldDbDef, out DupUiObject))
            {
                m_sLastErrorMsg = SlpScriptingResources.GetString("MsgDuplicateIpAddress");
                return false;
            }

            // No scale uses this host yet, so a new definition is built for the requested model; a
            // model of -1 matches no case and is rejected here.
            if (DupUiObject == null)
            {// no duplicate
                //create new;
                switch (aScale.nScaleModel)
                {
                    // UNI7 is built as an Slp4000ScaleDef, and the five network models as
                    // SlpNet4ScaleDef.
                    case (int)SlpScaleModel.UNI7:
                        m_Scale = new Slp4000ScaleDef((SlpScaleModel)aScale.nScaleModel);
                        break;
                    case (int)SlpScaleModel.UNI9:
                    case (int)SlpScaleModel.WMAI:
                    case (int)SlpScaleModel.UNI8:
                    case (int)SlpScaleModel.UNI10:
                    case (int)SlpScaleModel.WMMICRO:
                        m_Scale = new SlpNet4ScaleDef((SlpScaleModel)aScale.nScaleModel);
                        break;
                    default:
                        m_sLastErrorMsg = SlpUtils.GetErrorMessage(SlpErrCode.InvalidParameter) + ":" + aScale.nScaleModel.ToString();
                        return false;
                }
                aScale.InitScaleDef(false);
                //after drfine by default
                if (!CheckDuplicateIp(aScale.sHostName, aScale.nScaleModel, out nOldDbDef, out DupUiObject)
                    || DupUiObject != null)
                {
                    m_sLastErrorMsg = SlpScriptingResources.GetString("MsgDuplicateIpAddress");
                    return false;
                }
            }
            else
            {
                // An existing scale with this host and a compatible model is updated in place
                // rather than replaced.
                m_Scale = (SlpStreamScaleDef)DupUiObject;
            }

            // A host can still be empty or null here only when it matched an existing scale with
            // the same host. TryParse then requires a literal IPv4 or IPv6 address, so a machine
            // name is rejected.
            if (aScale.sHostName == null || aScale.sHostName == "")
            {
                m_sLastErrorMsg = SlpUtils.GetErrorMessage(SlpErrCode.InvalidParameter) + ":HostName";
                return false;
            }
            IPAddress Result;
            if (!IPAddress.TryParse(aScale.sHostName, out Result))
            {
                m_sLastErrorMsg = SlpUtils.GetErrorMessage(SlpErrCode.InvalidParameter) + ":HostName";
                return false;
            }

            //set the common parameter)
            SetStringField(ref m_Scale.m_sName, aScale.sScaleName, null);
            SetStringField(ref m_Scale.m_sHostName, aScale.sHostName, null);
            // Comms log and enabled accept only 0 or 1. -1 keeps the stored flag, and
            // SetIntToBoolField ignores any other number.
            SetIntToBoolField(ref m_Scale.m_bIsLogOn, aScale.nCommsLog, (int)-1);
            SetIntToBoolField(ref m_Scale.m_bIsEnabled, aScale.nEnabled, (int)-1);
            // Special tare format is set off on every define, whatever it held before.
            m_Scale.m_SpecialTareFormat = false;
            SetIntField(ref m_Scale.m_nMachineNo, aScale.nMachineNo, (int)-1);

            // Set SLP4000 series parameter
            if (m_Scale.m_nModel == SlpScaleModel.UNI7)
            {
                SetStringField(ref m_Scale.m_sUserName, aScale.sUserName, null);
                SetStringField(ref m_Scale.m_sPassword, aScale.sPassword, null);
                // Each recognised scale type sets its own flag; any other value sets none.
                if (aScale.nScaleType != (int)-1)
                {
                    switch (aScale.nScaleType)
                    {
                        case (int)SlpScaleCode.Uni5:
                            m_Scale.m_bUNI_5 = true;
                            break;
                        case (int)SlpScaleCode.WM_Nano:
                            m_Scale.m_bWM_NANO = true;
                            break;
                        case (int)SlpScaleCode.Uni3:
                            m_Scale.m_bUNI_3 = true;
                            break;
                        default:
                            break;
                    }
                }
                // The keyboard type is applied only when the UNI-3 flag is set, either just now or
                // from the stored scale; any nBench other than Bench maps to KeyPad.
                if (aScale.nBench != (int)-1)
                {
                    if (m_Scale.m_bUNI_3)
                    {
                        if (aScale.nBench == (int)SlpKeyboardType.Bench)
                        {
                            m_Scale.nKeyboardType = (int)SlpKeyboardType.Bench;
                        }
                        else
                        {
                            m_Scale.nKeyboardType = (int)SlpKeyboardType.KeyPad;
                        }
                    }
                }
                // The send folder is first aligned with an earlier scale of the same model, then
                // stored, and then its folder tree is created on disk.
                ChangeSendFolderPath(ref m_Scale, ref aScale);
                SetStringField(ref m_Scale.m_sFtpSendFolder, aScale.sSendFolderPath, null);
                CreateFtpDir(m_Scale.m_sFtpSendFolder);
            }
            // Set Specific Network parameter
            if (m_Scale.m_nModel == SlpScaleModel.WMMICRO ||
                m_Scale.m_nModel == SlpScaleModel.UNI9 ||
                m_Scale.m_nModel == SlpScaleModel.UNI8 ||
                m_Scale.m_nModel == SlpScaleModel.UNI10 ||
                m_Scale.m_nModel == SlpScaleModel.WMAI)
            {
                // For the network models the network number is kept in m_nDept.
                SetIntField(ref m_Scale.m_nDept, aScale.nNetworkNo, (int)-1);
            }
            // Set Common Option parameter
            SetIntField(ref m_Scale.m_nPriceZone, GetPriceZone(aScale.nPriceZone), (int)-1);
            // GetUseDBId gives -1, not the -9 marker, when sDbName matches no database, so m_nDbId
            // is written then too. Group and zone lookups likewise turn an omitted value into 0.
            // Example: updating a scale in group 4 with nScaleGroup left at -1 gives
            // GetScaleGroupNo(-1) = 0, because 0 < -1 fails, so the group becomes 0.
            SetIntField(ref m_nDbId, GetUseDBId(aScale.sDbName), (int)-9);
            SetIntField(ref m_Scale.m_nScaleGroupNo, GetScaleGroupNo(aScale.nScaleGroup), (int)-1);

            // Link 1 and Master are stored as given, -1 keeps the stored link type, and any other
            // value becomes Standalone.
            switch (aScale.nScaleLink)
            {

                case 1:
                    m_Scale.m_nScaleType = 1;
                    break;
                case (int)SlpScaleLink.Master:
                    m_Scale.m_nScaleType = (int)SlpScaleLink.Master;
                    break;
                case (int)-1:
                    break;
                default:
                    m_Scale.m_nScaleType = (int)SlpScaleLink.Standalone;
                    break;
            }
            // A master link needs a master that can be found. sMasterList is matched against scale
            // names and hosts, and when it is empty or matches nothing the scale falls back to
            // Standalone. Example: Master with a name no scale has gives Standalone, and
            // GetScaleId leaves m_nScaleLinkId at -1.
            if (aScale.sMasterList != null && aScale.sMasterList != "" && m_Scale.m_nScaleType == (int)SlpScaleLink.Master)
            {
                if (!GetScaleId(aScale.sMasterList, out m_Scale.m_nScaleLinkId))
                {
                    m_Scale.m_nScaleType = (int)SlpScaleLink.Standalone;
                }
            }
            else
            {
                if (aScale.sMasterList == null || aScale.sMasterList == "")
                {
                    if (m_Scale.m_nScaleType == (int)SlpScaleLink.Master)
                    {
                        m_Scale.m_nScaleType = (int)SlpScaleLink.Standalone;
                    }
                }
            }

            // An empty or null filter keeps the stored filters; a non-empty one replaces them all.
            if (aScale.sFilter != null && aScale.sFilter != "")
            {
                if (!DecodeFilter(aScale.sFilter, ref m_Scale))
                {
                    m_sLastErrorMsg = SlpUtils.GetErrorMessage(SlpErrCode.InvalidParameter) + ":Filter";
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Writes sBase into sDest only when it differs from the marker sDef, so an omitted value
        /// leaves the destination as it was; SetIntField works the same way for ints.
        /// </summary>
        private static void SetStringField(ref string sDest, string sBase, string sDef)
        {
            if (sBase != sDef) 
            { 
                sDest = sBase;
            }
        }
        private static void SetIntField(ref int sDest, int sBase, int sDef)
        {
            if (sBase != sDef)
            {
                sDest = sBase;
            }
        }

        /// <summary>
        /// Maps 0 to false and 1 to true; the marker and any other number leave bDest unchanged.
        /// </summary>
        private static void SetIntToBoolField(ref bool bDest, int nBase, int nDef)
        {
            if (nBase != nDef)
            {
                switch (nBase)
                {
                    case 0:
                        bDest = false;
                        break;
                    case 1:
                        bDest = true;
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Finds the first stream scale whose host equals sHostName and reports whether a scale may
        /// be defined there. It returns false only when that scale's model differs from ScaleModel,
        /// or, when ScaleModel is -1, is outside the six supported models. OldDbId is the
        /// department-mode database of the match and drops back to -1 when a second scale shares
        /// the host.
        /// </summary>
        private static bool CheckDuplicateIp(string sHostName, int ScaleModel, out int OldDbId, out SlpScaleDef DupObj)
        {
            SlpScaleSettings ScaleSettings = SlpClient.m_Setup.m_ScaleSettings;
            OldDbId = -1;
            DupObj = null;
            // With general setting 18 on, the check is skipped: it returns true with no match, so
            // DefineScale takes the new-scale path.
            if (SlpClient.m_Setup.m_GeneralSettings.m_aSettings.GetSetting(18))
            {
                return true;
            }
            foreach (SlpScaleDef Scale in ScaleSettings.m_aScaleDefs)
            {
                if (Scale is SlpStreamScaleDef
                    && ((SlpStreamScaleDef)Scale).m_sHostName == sHostName)
                {
                    if (DupObj == null)
                    {
                        DupObj = Scale;
                        SlpDbSettings localDbSettings = null;
                        if (SlpClient.m_Setup.m_dbSettings.m_nMode == SlpDbMode.slpDbModeDepartment)
                        {
                            localDbSettings = SlpClient.m_Setup.m_dbSettings;
                        }
                        if (localDbSettings != null)
                        {
                            SlpDbDef Def = localDbSettings.GetDbDefForScale(Scale.m_nId);
                            if (Def != null)
                            {
                                OldDbId = Def.m_nId;
                            }
                        }
                    }
                    else
                    {
                        OldDbId = -1;
                    }
                }
            }

            if (DupObj != null)
            {
                if (!(DupObj is SlpStreamScaleDef))
                {
                    return false;
                }
                else
                {
                    if (ScaleModel == -1)
                    {
                        if (DupObj.m_nModel != SlpScaleModel.UNI7 &&
                            DupObj.m_nModel != SlpScaleModel.WMMICRO &&
                            DupObj.m_nModel != SlpScaleModel.UNI9 &&
                            DupObj.m_nModel != SlpScaleModel.UNI8 &&
                            DupObj.m_nModel != SlpScaleModel.WMAI &&
                            DupObj.m_nModel != SlpScaleModel.UNI10)
                        {
                            return false;
                        }
                    }
                    else
                    {
                        if (ScaleModel != (int)DupObj.m_nModel)
                        {
                            return false;
                        }
                    }
                    
                }
            }
            return true;
        }

        /// <summary>
        /// CreateFtpDir.
        /// </summary>
        /// <param name="sPath"></param>
        private static void CreateFtpDir(string sPath)
        {
            // Does nothing for an empty path. Otherwise it ensures the folder and four per-type
            // subfolders exist, joined with a backslash. Directory.CreateDirectory throws on an
            // invalid or inaccessible path, and that exception propagates out of DefineScale.
            if (sPath == "")
            {
                return;
            }
            if (!Directory.Exists(sPath))
            {
                Directory.CreateDirectory(sPath);
            }
            if (!Directory.Exists(sPath + @"\UNI-3"))
            {
                Directory.CreateDirectory(sPath + @"\UNI-3");
            }
            if (!Directory.Exists(sPath + @"\UNI-5"))
            {
                Directory.CreateDirectory(sPath + @"\UNI-5");
            }
            if (!Directory.Exists(sPath + @"\UNI-7"))
            {
                Directory.CreateDirectory(sPath + @"\UNI-7");
            }
            if (!Directory.Exists(sPath + @"\WM-NANO"))
            {
                Directory.CreateDirectory(sPath + @"\WM-NANO");
            }
        }

        /// <summary>
        /// Builds the caller-facing definition of a stored scale, the reverse of DefineScale.
        /// InitScaleDef(true) first gives every field its default with an empty send folder; then
        /// the stored values that differ from those defaults, or that apply to the model, are
        /// written over them.
        /// </summary>
        internal static SlpScriptingScaleDef SetupScaleData(SlpStreamScaleDef Scale)
        {
            SlpScriptingScaleDef m_ScaleDef = new SlpScriptingScaleDef();
            m_ScaleDef.InitScaleDef(bFromGetScale: true);

            m_ScaleDef.nScaleModel = (int)Scale.m_nModel;
            m_ScaleDef.sScaleName = Scale.m_sName;
            m_ScaleDef.sHostName = Scale.m_sHostName;
            // The defaults are comms log 0 and enabled 1, so only the opposite states need
            // writing.
            if (Scale.m_bIsLogOn)
            {
                m_ScaleDef.nCommsLog = 1;
            }
            if (!Scale.m_bIsEnabled)
            {
                m_ScaleDef.nEnabled = 0;
            }
            m_ScaleDef.nMachineNo = Scale.m_nMachineNo;
            if (Scale.m_nModel == SlpScaleModel.UNI7)
            {
                m_ScaleDef.sUserName = Scale.m_sUserName;
                m_ScaleDef.sPassword = Scale.m_sPassword;
                if (Scale.m_bUNI_5)
                {
                    m_ScaleDef.nScaleType = (int)SlpScaleCode.Uni5;
                }
                else if (Scale.m_bWM_NANO)
                {
                    m_ScaleDef.nScaleType = (int)SlpScaleCode.WM_Nano;
                }
                else if (Scale.m_bUNI_3)
                {
                    m_ScaleDef.nScaleType = (int)SlpScaleCode.Uni3;
                    // nBench keeps its default of 1 unless a UNI-3 scale uses the keypad.
                    if(Scale.nKeyboardType == (int)SlpKeyboardType.KeyPad)
                    {
                        m_ScaleDef.nBench = (int)SlpKeyboardType.KeyPad;
                    }
                }
                m_ScaleDef.sSendFolderPath = Scale.m_sFtpSendFolder;
            }
            else
            {
                // Non-UNI7 models report their network number from m_nDept, where DefineScale
                // stores it.
                m_ScaleDef.nNetworkNo = Scale.m_nDept;
            }
            m_ScaleDef.nPriceZone = Scale.m_nPriceZone;
            // sDbName stays empty outside department mode or when the scale has no database.
            if (SlpClient.m_Setup.m_dbSettings.m_nMode == SlpDbMode.slpDbModeDepartment)
            {
                SlpDbDef localSlpDbDef = SlpClient.m_Setup.m_dbSettings.GetDbDefForScale(Scale.m_nId);
                if (localSlpDbDef != null)
                {
                    m_ScaleDef.sDbName = localSlpDbDef.m_sName;
                }
            }
            m_ScaleDef.nScaleGroup = Scale.m_nScaleGroupNo;
            // Link type 2 is reported as Master together with the master's host, which DefineScale
            // accepts back in sMasterList; unknown types read as Standalone.
            switch (Scale.m_nScaleType)
            {
                case 1:
                    m_ScaleDef.nScaleLink = 1;
                    break;
                case 2:
                    m_ScaleDef.nScaleLink = (int)SlpScaleLink.Master;
                    m_ScaleDef.sMasterList = GetHostName(Scale.m_nScaleLinkId);
                    break;
                case 0:
                default:
                    m_ScaleDef.nScaleLink = (int)SlpScaleLink.Standalone;
                    break;
            }
            EncodeFilter(ref Scale, ref m_ScaleDef.sFilter);

            return m_ScaleDef;
        }

        /// <summary>
        /// Keeps a non-zero zone only when it equals a value in the configured price zone list, and
        /// otherwise returns 0. Example: input 7 with zones 1 and 7 gives 7; with zones 1 and 2 it
        /// gives 0.
        /// </summary>
        private static int GetPriceZone(int nInputPriceZone)
        {
            int nPriceZone = 0;
            if (nInputPriceZone != 0)
            {
                foreach (SlpFieldValue lfv in SlpClient.m_Setup.m_GeneralSettings.m_aPriceZones)
                {
                    if (lfv.m_nValue == nInputPriceZone) //Using priceZone;
                    {
                        nPriceZone = nInputPriceZone;
                    }
                }
            }
            return nPriceZone;
        }
        /// <summary>
        /// Returns the id of the first database whose name equals sInputDBName exactly
        /// (case-sensitive), or -1 outside department mode or when no name matches.
        /// </summary>
        private static int GetUseDBId(string sInputDBName)
        {
            SlpDbSettings localDbSettings = null;
            if (SlpClient.m_Setup.m_dbSettings.m_nMode == SlpDbMode.slpDbModeDepartment)
            {
                localDbSettings = SlpClient.m_Setup.m_dbSettings;
            }
            int nDBId = -1;
            if (localDbSettings != null && localDbSettings.m_aDbDefs.Count > 0)
            {
                foreach (SlpDbDef localSlpDbDef in localDbSettings.m_aDbDefs)
                {
                    if (sInputDBName == localSlpDbDef.m_sName)
                    {
                        nDBId = localSlpDbDef.m_nId;
                        break;
                    }
                }
            }
            return nDBId;
        }
        /// <summary>
        /// Keeps only a positive group number that exists among the defined scale groups; 0,
        /// negatives and unknown numbers give 0.
        /// </summary>
        private static int GetScaleGroupNo(int nInputGroupNo)
        {
            SlpScaleSettings ScaleSettings = SlpClient.m_Setup.m_ScaleSettings;
            int nGroupNo = 0;
            if (0 < nInputGroupNo)
            {
                foreach (SlpScaleGroupDef lsgd in ScaleSettings.m_aScaleGroupDefs)
                {
                    if (lsgd.m_nId == nInputGroupNo)
                    {
                        nGroupNo = nInputGroupNo;
                        break;
                    }
                }
            }
            return nGroupNo;
        }
        /// <summary>
        /// Returns the host of the stream scale with id nId, or an empty string when there is none;
        /// SetupScaleData uses it to fill sMasterList.
        /// </summary>
        private static string GetHostName(int nId)
        {
            string sHostName = "";

            foreach (SlpScaleDef tmpScaleDef in SlpClient.m_Setup.m_ScaleSettings.m_aScaleDefs)
            {
                if (tmpScaleDef is SlpStreamScaleDef && tmpScaleDef.m_nId == nId)
                {
                    sHostName = ((SlpStreamScaleDef)tmpScaleDef).m_sHostName;
                    break;
                }
            }
            return sHostName;
        }

        /// <summary>
        /// Parses filter text into record ranges on the scale. Each comma item splits on '#', and
        /// because items begin with '#' the first part is empty, so parts 1 to 3 are type, start
        /// and end. Example: "#1#2#5,#4#2#5" gives a UBATCH range from 2 to 5 and a PACKSEQ range
        /// from 2 to 5.
        /// </summary>
        private static bool DecodeFilter(string sFilterBase, ref SlpStreamScaleDef scale)
        {
            // Existing filters are cleared before parsing, so a false return or exception part-way
            // leaves only the ranges added so far.
            string[] lsTemp = sFilterBase.Split(',');
            ((SlpScaleDef)scale).m_aFilters.Clear();
            int nFilterNo = 0;
            foreach (string tmpValue in lsTemp)
            {
                // At most 100 ranges are kept; later items are ignored without error.
                if (nFilterNo > 99)
                    break;
                string[] lsValue = tmpValue.Split('#');
                // Fewer than four parts, or a start greater than its end, fails the whole filter.
                // A non-numeric part makes Convert.ToInt32 throw FormatException instead of
                // returning false.
                if (lsValue.Length < 4 || Convert.ToInt32(lsValue[2]) > Convert.ToInt32(lsValue[3]))
                {
                    return false;
                }
                // Type numbers outside 1 to 5 are skipped silently and do not count toward the
                // limit.
                if (Convert.ToInt32(lsValue[1]) > 0 && Convert.ToInt32(lsValue[1]) <= 5)
                {
                    int nFilterType = (int)SlpFilterCode.UBATCH;
                    switch (Convert.ToInt32(lsValue[1]))
                    {
                        case 1:
                            nFilterType = (int)SlpFilterCode.UBATCH;
                            break;
                        case 2:
                            nFilterType = (int)SlpFilterCode.IMPORTSEQ;
                            break;
                        case 3:
                            nFilterType = (int)SlpFilterCode.SCANWEIGHTSEQ;
                            break;
                        case 4:
                            nFilterType = (int)SlpFilterCode.PACKSEQ;
                            break;
                        case 5:
                            // Type 5 maps to a different filter code depending on
                            // SlpUtils.IsNzAust, and EncodeFilter applies the same choice in
                            // reverse.
                            if (SlpUtils.IsNzAust)
                            {
                                nFilterType = (int)SlpFilterCode.PACKSEQ1515;
                            }
                            else
                            {
                                nFilterType = (int)SlpFilterCode.PLUCOUNTWORKSHOP;
                            }
                            break;
                        default:
                            break;
                    }
                    SlpRecordRange lObj = new SlpRecordRange(nFilterType, Convert.ToInt32(lsValue[2]), Convert.ToInt32(lsValue[3]));
                    ((SlpScaleDef)scale).m_aFilters.Add(lObj);
                    nFilterNo++;
                }
            }
            return true;
        }
        /// <summary>
        /// Rebuilds filter text from the scale's ranges as '#code#start#end' items joined by
        /// commas, the format DecodeFilter reads. It leaves out ranges of unknown type, and
        /// PACKSEQ1515 ranges when IsNzAust is false.
        /// </summary>
        private static void EncodeFilter(ref SlpStreamScaleDef Scale, ref string sFilter)
        {
            sFilter = "";
            foreach (SlpRecordRange LFilter in ((SlpScaleDef)Scale).m_aFilters)
            {
                int nMatchCode = (int)SlpScriptingScaleDefinitionValues.Filter_UBatch;
                switch (LFilter.m_nFilterType)
                {
                    case (int)SlpFilterCode.UBATCH:
                        nMatchCode = (int)SlpScriptingScaleDefinitionValues.Filter_UBatch;
                        break;
                    case (int)SlpFilterCode.IMPORTSEQ:
                        nMatchCode = (int)SlpScriptingScaleDefinitionValues.Filter_ImportSeq;
                        break;
                    case (int)SlpFilterCode.SCANWEIGHTSEQ:
                        nMatchCode = (int)SlpScriptingScaleDefinitionValues.Filter_ScanWeightSeq;
                        break;
                    case (int)SlpFilterCode.PACKSEQ:
                        nMatchCode = (int)SlpScriptingScaleDefinitionValues.Filter_PackSeq;
                        break;
                    case (int)SlpFilterCode.PLUCOUNTWORKSHOP:
                        nMatchCode = (int)SlpScriptingScaleDefinitionValues.Filter_PluCountWorkshop;
                        break;
                    case (int)SlpFilterCode.PACKSEQ1515:
                        if (!SlpUtils.IsNzAust) { continue; }
                        nMatchCode = (int)SlpScriptingScaleDefinitionValues.Filter_PackSeq1515;
                        break;
                    default:
                        continue;
                }

                sFilter = sFilter + "#" + nMatchCode.ToString() + "#" +
                    LFilter.m_nStartRecNo.ToString() + "#" +
                    LFilter.m_nEndRecNo.ToString() + ",";
            }
            // Drops the single trailing comma after the last item; an empty filter list gives an
            // empty string.
            if (sFilter.Length > 0)
            {
                sFilter = sFilter.TrimEnd(',');
            }
        }
        /// <summary>
        /// Checks each numeric field against its allowed range, with -1 always allowed as 'not
        /// given', and stops at the first failure, naming the field in sErrorlog. The model must be
        /// one of the six supported models or -1.
        /// </summary>
        private static bool CheckScaleParam(ref SlpScriptingScaleDef ScaleDef, out string sErrorlog)
        {
            bool bCheck = false;
            sErrorlog = "";

            if (ScaleDef.nScaleModel != (int)SlpScaleModel.UNI7 &&
                ScaleDef.nScaleModel != (int)SlpScaleModel.WMMICRO &&
                ScaleDef.nScaleModel != (int)SlpScaleModel.UNI9 &&
                ScaleDef.nScaleModel != (int)SlpScaleModel.WMAI &&
                ScaleDef.nScaleModel != (int)SlpScaleModel.UNI8 &&
                ScaleDef.nScaleModel != (int)SlpScaleModel.UNI10 &&
                ScaleDef.nScaleModel != (int)-1)
            {
                sErrorlog = "ScaleMode";
                return bCheck;
            }
            bCheck = CheckRange(ScaleDef.nEnabled, (int)-1, (int)1);
            if (!bCheck)
            {
                sErrorlog = "Enabled";
                return bCheck;
            }
            bCheck = CheckRange(ScaleDef.nCommsLog, (int)-1, (int)1);
            if (!bCheck)
            {
                sErrorlog = "CommsLog";
                return bCheck;
            }
            bCheck = CheckRange(ScaleDef.nPriceZone, (int)-1, (int)9999);
            if (!bCheck)
            {
                sErrorlog = "PriceZone";
                return bCheck;
            }
            bCheck = CheckRange(ScaleDef.nScaleGroup, (int)-1, (int)99);
            if (!bCheck)
            {
                sErrorlog = "ScaleGroup";
                return bCheck;
            }
            bCheck = CheckRange(ScaleDef.nMachineNo, (int)-1, (int)99);
            if (!bCheck)
            {
                sErrorlog = "MachineNo";
                return bCheck;
            }
            bCheck = CheckRange(ScaleDef.nScaleType, (int)-1, (int)SlpScaleCode.Uni3);
            if (!bCheck)
            {
                // An out-of-range scale type is reset in place rather than rejected, using the
                // Standalone link value.
                ScaleDef.nScaleType = (int)SlpScaleLink.Standalone;
            }
            bCheck = CheckRange(ScaleDef.nBench, (int)-1, (int)SlpKeyboardType.Bench);
            // An out-of-range nBench fails only when the scale type is UNI-3; for other types it
            // passes here.
            if (!bCheck && ScaleDef.nScaleType == (int)SlpScaleCode.Uni3)
            {
                sErrorlog = "Bench";
                return bCheck;
            }
            bCheck = CheckRange(ScaleDef.nNetworkNo, (int)-1, (int)9999);
            if (!bCheck)
            {
                sErrorlog = "NetworkNo";
                return bCheck;
            }
            bCheck = true;
            return bCheck;
        }
        /// <summary>
        /// Inclusive at both ends: CheckRange(-1, -1, 1) and CheckRange(1, -1, 1) are true,
        /// CheckRange(2, -1, 1) is false.
        /// </summary>
        private static bool CheckRange(int nTarget, int MinValue, int MaxValue)
        {
            if (nTarget >= MinValue && nTarget <= MaxValue)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Checks name and then host on each scale in list order, so the first scale matching
        /// either wins. An empty string succeeds with id -1, and no match fails with id -1.
        /// </summary>
        private static bool GetScaleId(string sScale, out int nScaleId)
        {
            nScaleId = -1;
            if (sScale == "")
            {
                return true;
            }
            foreach (SlpScaleDef tmpScaleDef in SlpClient.m_Setup.m_ScaleSettings.m_aScaleDefs)
            {
                if (tmpScaleDef.m_sName == sScale)
                {
                    nScaleId = tmpScaleDef.m_nId;
                    return true;
                }
                else if (tmpScaleDef is SlpStreamScaleDef && ((SlpStreamScaleDef)tmpScaleDef).m_sHostName == sScale)
                {
                    nScaleId = tmpScaleDef.m_nId;
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Makes a UNI7 scale share the send folder of an earlier scale of the same model. With id
        /// 0 it uses the first scale of that model in the list, otherwise the first one with a
        /// lower id. If that scale has no folder it first takes the requested path; either way the
        /// request then takes that scale's folder. With no such scale the requested path is kept.
        /// </summary>
        private static void ChangeSendFolderPath(ref SlpStreamScaleDef m_Scale, ref SlpScriptingScaleDef aScale)
        {
            foreach (SlpScaleDef tmpScaleDef in SlpClient.m_Setup.m_ScaleSettings.m_aScaleDefs)
            {
                if (((SlpScaleDef)m_Scale).m_nId == 0)
                {
                    if (tmpScaleDef.m_nModel != ((SlpScaleDef)m_Scale).m_nModel)
                        continue;
                    if (((SlpStreamScaleDef)tmpScaleDef).m_sFtpSendFolder == "" && tmpScaleDef.m_nModel == SlpScaleModel.UNI7)
                    {
                        ((SlpStreamScaleDef)tmpScaleDef).m_sFtpSendFolder = aScale.sSendFolderPath;
                    }
                    aScale.sSendFolderPath = ((SlpStreamScaleDef)tmpScaleDef).m_sFtpSendFolder;
                    break;
                }
                else
                {
                    if (tmpScaleDef.m_nModel == ((SlpScaleDef)m_Scale).m_nModel &&
                        tmpScaleDef.m_nId < ((SlpScaleDef)m_Scale).m_nId)
                    {
                        if (((SlpStreamScaleDef)tmpScaleDef).m_sFtpSendFolder == "" && tmpScaleDef.m_nModel == SlpScaleModel.UNI7)
                        {
                            ((SlpStreamScaleDef)tmpScaleDef).m_sFtpSendFolder = aScale.sSendFolderPath;
                        }
                        aScale.sSendFolderPath = ((SlpStreamScaleDef)tmpScaleDef).m_sFtpSendFolder;
                        break;
                    }
                }
            }
        }
    }
}
