/*
 * Filters, queues and removes the commands a scale will run, and supplies the database rows that
 * each send step transmits. OnAddCommand decides, by scale model and table id, whether a command
 * applies to this scale. AddCommands passes each incoming command through that filter, takes a
 * reference on the command's database, and appends the survivors to m_aCmdQueue under its lock,
 * dropping duplicates while the scale is disconnected. RemoveCommand, PurgeCommands and
 * CancelScaleOp take commands back out and give those references back; duplicates give theirs back
 * through ReleaseDbRef. The GetSend... methods return the next row for a send and move shared
 * cursors such as m_nSendKeyNo and the caller's nSendRecNo; InitOpData resets those cursors
 * between operations.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using Teltavik.Slp.Utils;
using Teltavik.Slp.Setup;

namespace Teltavik.Slp.ScaleDb
{
    public abstract partial class SlpScale
    {
        // methods ////////////////////////////////////////
        public virtual SlpScaleCmd OnAddCommand(SlpScaleCmd cmd)
        {
            // Rejection of all commands, which data sets objects are not associated with scale
            if (cmd.m_nTableId >= 154 && cmd.m_nTableId <= 164 ||
                cmd.m_nTableId >= 538 && cmd.m_nTableId <= 540 ||
                cmd.m_nTableId == (int)SlpDataTableId.TransHeader)
            {
                // OnAddCommand returns null to drop a command for this scale, or returns the
                // command to queue, which PreProcessKbdCmd or PreProcessScrollMessageCmd may
                // rewrite first. Checks run top to bottom and the first one that returns decides.
                // Table ids 154 to 164, 538 to 540 and the transaction header table reach this
                // point; an IZ7000 keeps them and every other model drops them.
                if (m_nModel == SlpScaleModel.IZ7000)
                {
                    return cmd;
                }

                return null;
            }

            //Reject the months commands that does not belong to UNI7j
            if (m_nModel == SlpScaleModel.IZ7000)
            {
                // An IZ7000 lets only a narrow set through. The two month tables and the
                // non-database send to the config data table are accepted at once. The day
                // transaction table continues to the checks below, and everything else is
                // rejected.
                if (cmd.m_nTableId == (int)SlpDataTableId.TransData_Month || cmd.m_nTableId == (int)SlpDataTableId.ConfigData_MonthConfigData)
                {
                    return cmd;
                }
                
                if (cmd.m_nOp == SlpScaleOp.slpScaleOpSendNonDb && cmd.m_nTableId == (int)SlpDataTableId.ConfigData_ConfigData)
                {
                    // Skip item check command is accepted.
                    return cmd;
                }

                // TransData_Day is the one table that falls through on this model, so the later
                // table checks still apply to it.
                if(cmd.m_nTableId != (int)SlpDataTableId.TransData_Day)
                {
                    return null;
                }
            }

            // Commands for UNI7 with UNI3 are rejected.
            if (m_nModel == SlpScaleModel.UNI7 && m_bUNI_3)
            {
                // A UNI7 with m_bUNI_3 set never takes these three preset tables, which the later
                // branches would otherwise let through for a UNI7.
                if (cmd.m_nTableId == (int)SlpDataTableId.BaseData_Uni7Preset || cmd.m_nTableId == (int)SlpDataTableId.BaseData_preset2 ||
                    cmd.m_nTableId == (int)SlpDataTableId.BaseData_Uni7CategoriesPreset)
                    return null;
            }

            // Keyboard-type tables go to PreProcessKbdCmd with the matching preset id held by this
            // scale. That is m_nKeyboardId for ordinary presets and m_nMemoPresetId for messages.
            // For the IPEMZ index and category presets it is m_nIndexPresetId and
            // m_nCategoryPresetId.
            if (cmd.m_nTableId == (int)SlpDataTableId.BaseData_preset)
            {
                // Ordinary presets go to every model except IPEMZ, SR2000 and WPL5000.
                if (m_nModel == SlpScaleModel.IPEMZ || m_nModel == SlpScaleModel.SR2000 || m_nModel == SlpScaleModel.WPL5000)
                {
                    return null;
                }

                return PreProcessKbdCmd(cmd, m_nKeyboardId);
            }
            else if (cmd.m_nTableId == (int)SlpDataTableId.BaseData_msg)
            {
                if (m_nModel != SlpScaleModel.IPEMZ)
                {
                    return null;
                }

                return PreProcessKbdCmd(cmd, m_nMemoPresetId);
            }
            else if (cmd.m_nTableId == (int)SlpDataTableId.BaseData_preset3)
            {
                if (m_nModel != SlpScaleModel.IPEMZ)
                {
                    return null;
                }

                return PreProcessKbdCmd(cmd, m_nIndexPresetId);
            }
            else if (cmd.m_nTableId == (int)SlpDataTableId.BaseData_Category)
            {
                if (m_nModel != SlpScaleModel.IPEMZ)
                {
                    return null;
                }

                return PreProcessKbdCmd(cmd, m_nCategoryPresetId);
            }
            else if (cmd.m_nTableId == (int)SlpDataTableId.BaseData_ProductDataMessages)
            {
                if (m_nModel != SlpScaleModel.SR2000)
                {
                    return null;
                }

                return PreProcessKbdCmd(cmd, m_nKeyboardId);
            }
            else if (cmd.m_nTableId == (int)SlpDataTableId.BaseData_Scroll)
            {
                // Scroll messages are accepted for every model; only the scroll id is applied.
                return PreProcessScrollMessageCmd(cmd, m_nScrollId);
            }
            else if (cmd.m_nTableId == (int)SlpDataTableId.BaseData_ExceptionSampleWeights)
            {
                // When the model matches, branches with no return of their own, like this one,
                // fall through to the final return and are queued unchanged.
                if (m_nModel != SlpScaleModel.IPEMZ && m_nModel != SlpScaleModel.WPL5000)
                {
                    return null;
                }
            }
            else if (cmd.m_nTableId == (int)SlpDataTableId.BaseData_Uni7Preset || cmd.m_nTableId == (int)SlpDataTableId.BaseData_Uni7CategoriesPreset)
            {
                if (m_nModel != SlpScaleModel.UNI7)
                {
                    return null;
                }

                return PreProcessKbdCmd(cmd, m_nKeyboardId);
            }
            else if (cmd.m_nTableId == (int)SlpDataTableId.BaseData_LabelTemplate)
            {
                // Label templates go only to UNI9, WMAI, UNI8, UNI10 and WMMICRO scales.
                if (m_nModel != SlpScaleModel.UNI9 &&
                    m_nModel != SlpScaleModel.WMAI &&
                    m_nModel != SlpScaleModel.UNI8 &&
                    m_nModel != SlpScaleModel.UNI10 &&
                    m_nModel != SlpScaleModel.WMMICRO)
                {
                    return null;
                }

                return PreProcessKbdCmd(cmd, m_nKeyboardId);
            }
            else if (cmd.m_nTableId == (int)SlpDataTableId.BaseData_Label1Name || cmd.m_nTableId == (int)SlpDataTableId.BaseData_Label2Name)
            {
                // Label names need both conditions: the model must be UNI7 and the m_bUNI_3 flag
                // must be set.
                if (m_nModel != SlpScaleModel.UNI7)
                {
                    return null;
                }                
                
                if (!m_bUNI_3)
                {
                    return null;
                }

                return PreProcessKbdCmd(cmd, m_nKeyboardId);
            }
            else if (cmd.m_nTableId == (int)SlpDataTableId.BaseData_NutritionTemplate || cmd.m_nTableId == (int)SlpDataTableId.BaseData_NutritionMessage)
            {
                // Nutrition tables are limited to the UNI7, UNI8, UNI9, UNI10, WMAI and WMMICRO
                // models.
                if (m_nModel != SlpScaleModel.UNI7 &&
                    m_nModel != SlpScaleModel.UNI9 &&
                    m_nModel != SlpScaleModel.WMAI &&
                    m_nModel != SlpScaleModel.UNI8 &&
                    m_nModel != SlpScaleModel.UNI10 &&
                    m_nModel != SlpScaleModel.WMMICRO)
                {
                    return null;
                }

                //WM-N-ANO 128 - 008412 Part 3 doesn't support Nutrition preset
                if (cmd.m_nTableId == (int)SlpDataTableId.BaseData_NutritionTemplate && (m_nModel == SlpScaleModel.WMAI || m_nModel == SlpScaleModel.WMMICRO))
                {
                    return null;
                }
            }
            else if (cmd.IsProdDataCmd && cmd.m_nTableId == (int)SlpDataTableId.ProductDataIngredientCodeHeaders)
            {
                // Code header tables need one of the UNI7 to UNI10 models and also the Uni7j scale
                // type; if either condition fails, the command is rejected.
                if ((m_nModel != SlpScaleModel.UNI7
                    && m_nModel != SlpScaleModel.UNI10
                    && m_nModel != SlpScaleModel.UNI9
                    && m_nModel != SlpScaleModel.UNI8)
                    || m_nScaleType != SlpScaleType.Uni7j)
                {
                    return null;
                }
            }
            else if (cmd.IsProdDataCmd &&
                    (cmd.m_nTableId == (int)SlpDataTableId.ProductDataMessageCodeHeaders
                    || cmd.m_nTableId == (int)SlpDataTableId.ProductDataMessageCodeTexts
                    || cmd.m_nTableId == (int)SlpDataTableId.ProductDataAdditiveCodeHeaders))
            {
                if ((m_nModel != SlpScaleModel.UNI7
                    && m_nModel != SlpScaleModel.UNI10
                    && m_nModel != SlpScaleModel.UNI9
                    && m_nModel != SlpScaleModel.UNI8)
                    || m_nScaleType != SlpScaleType.Uni7j)
                {
                    return null;
                }

                // Beyond the model and type test, a UNI7 is refused these tables when the
                // application's country setting is Thailand; other models are not affected.
                if (SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion == SlpCountryVersion.Thailand && m_nModel == SlpScaleModel.UNI7)
                {
                    return null;
                }
            }
            else if (cmd.m_nOp == SlpScaleOp.slpScaleOpReceiveNonDb
                     && cmd.m_nTableId == (int)SlpDataTableId.CustomerWeighingData)
            {
                // For a receive of customer weighing data, WMAI and WMMICRO are accepted only when
                // the setup reports transaction data as supported. Otherwise they fall into the
                // rejection below along with UNI8, UNI9 and UNI10. Models outside these five are
                // accepted.
                if (m_nModel == SlpScaleModel.WMAI || m_nModel == SlpScaleModel.WMMICRO)
                {
                    if (SlpApp.theApp.theSetup.IsDataSupported(SlpDataTableId.TransactionData))
                    {
                        return cmd;
                    }
                }

                //WM-N-ANO 128 - 008412 Part 3 doesn't support transaction data
                if (m_nModel == SlpScaleModel.UNI9 ||
                    m_nModel == SlpScaleModel.WMAI ||
                    m_nModel == SlpScaleModel.UNI8 ||
                    m_nModel == SlpScaleModel.UNI10 ||
                    m_nModel == SlpScaleModel.WMMICRO)
                {
                    return null;
                }
            }
            else if (cmd.IsTransDataCmd && cmd.m_nTableId == (int)SlpDataTableId.TransactionData)
            {
                //WM-N-ANO 128 - 008412 Part 3 doesn't support transaction data
                if (m_nModel == SlpScaleModel.UNI9 || 
                    m_nModel == SlpScaleModel.WMAI ||
                    m_nModel == SlpScaleModel.UNI8 ||
                    m_nModel == SlpScaleModel.UNI10 ||
                    m_nModel == SlpScaleModel.WMMICRO)
                {
                    return null;
                }
            }
            else if (cmd.m_nTableId == (int)SlpDataTableId.BaseData_PLUMaster)
            {
                // PLUMaster presets are supported for UNI9, WM-NANO and WM-MICRO
                if (m_nModel != SlpScaleModel.UNI9 && m_nModel != SlpScaleModel.WMAI && m_nModel != SlpScaleModel.WMMICRO)
                {
                    return null;
                }
            }
            else if (cmd.m_nTableId == (int)SlpDataTableId.BaseData_NetworkConfiguration)
            {
                // NetworkConfiguration presets are supported for UNI8
                if (m_nModel != SlpScaleModel.UNI8)
                {
                    return null;
                }
            }
            else if (cmd.m_nTableId == (int)SlpDataTableId.BaseData_GS1ABarCodeDictionary)
            {
                // GS1ABarCodeDictionary presets are supported for UNI10
                if (m_nModel != SlpScaleModel.UNI10)
                {
                    return null;
                }
            }
            else if (cmd.m_nTableId == (int)SlpDataTableId.BaseData_OSplus)
            {
                // OSplus/OSplusExtra presets are supported for SR2000.
                if (m_nModel != SlpScaleModel.SR2000)
                {
                    return null;
                }
            }            
            else if (cmd.m_nTableId == (int)SlpDataTableId.BaseData_RandomMessage)
            {
                // RandomMessage presets are supported for WM-NANO, WM-MICRO
                if (m_nModel != SlpScaleModel.WMAI && m_nModel != SlpScaleModel.WMMICRO)
                {
                    return null;
                }

                // Random messages are mapped onto the memo preset id, the same id the IPEMZ
                // message table uses.
                return PreProcessKbdCmd(cmd, m_nMemoPresetId);
            }
            else if (cmd.m_nTableId == (int)SlpDataTableId.BaseData_SR2000PlatformMessage)
            {
                // SR2000.PlatformMessage are supported only for UNI10, UNI9, UNI8
                if((m_nModel != SlpScaleModel.UNI10 && m_nModel != SlpScaleModel.UNI9 && m_nModel != SlpScaleModel.UNI8) ||
                   (cmd.m_nOp == SlpScaleOp.slpScaleOpReceive && m_nScaleType != SlpScaleType.Uni7j))
                {
                    // Reached for a model outside UNI8 to UNI10, or for a receive on a scale whose
                    // type is not Uni7j; sends are not held to the scale type.
                    return null;
                }                
            }
            else if (cmd.m_nTableId == (int)SlpDataTableId.Labels)
            {
                // Sending labels is supported only for NET4 scales and UNI7
                if ((cmd.m_nOp == SlpScaleOp.slpScaleOpSend) && (!SlpUtils.IsNet4Scale(m_nModel) && !SlpUtils.IsUni7(m_nModel)))
                {
                    // Only sends are restricted here; receiving labels passes for any model.
                    return null;
                }
            }
            else if (cmd.m_nTableId == (int)SlpDataTableId.ConfigData)
            {
                // Config Data is supported only for NET4 scales, UNI7 and WM4000
                if (SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion == SlpCountryVersion.Canada
                    && (!SlpUtils.IsNet4Scale(m_nModel) && !SlpUtils.IsUni7(m_nModel) && !SlpUtils.IsWm4000(m_nModel)))
                {
                    // Models that are not NET4, UNI7 or WM4000 scales are dropped, whatever the
                    // country setting.
                    return null;
                }
                else if (!SlpUtils.IsNet4Scale(m_nModel) && !SlpUtils.IsUni7(m_nModel) && !SlpUtils.IsWm4000(m_nModel))
                {
                    return null;
                }
            }

            // Any table not named above, and any branch that did not return, ends here and the
            // command is accepted unchanged.
            return cmd;
        }

        /// <summary>
        /// Queues a batch of commands and returns true when at least one was appended. Each input
        /// is given to OnAddCommand as a new SlpScaleCmd built from it. The result is kept only
        /// when it passes the filter and the reference on its database succeeds.
        /// </summary>
        public bool AddCommands(ArrayList aScaleCmds)
        {
            ArrayList aNewScaleCmds = new ArrayList();
            ArrayList aDupScaleCmds = new ArrayList();

            if (!m_bIsEnabled)
            {
                // A disabled scale reports true without queuing anything or taking any reference.
                return true;
            }

            foreach (SlpScaleCmd cmd1 in aScaleCmds)
            {
                SlpScaleCmd cmd = new SlpScaleCmd(cmd1);
                cmd = OnAddCommand(cmd);

                // The kind of the input command picks the reference counter: product, transaction
                // or general database. A command rejected by OnAddCommand never takes a reference,
                // and one whose reference call returns false is left out.
                if (cmd1.IsProdDataCmd)
                {
                    if (cmd != null && SlpApp.theApp.AddRefForProdDbId(cmd.m_nDbId))
                    {
                        aNewScaleCmds.Add(cmd);
                    }
                }
                else if (cmd1.IsTransDataCmd)
                {
                    if (cmd != null && SlpApp.theApp.AddRefForSTranDbId(cmd.m_nDbId, "", 0, false))
                    {
                        aNewScaleCmds.Add(cmd);
                    }
                }
                else
                {
                    if (cmd != null && SlpApp.theApp.AddRefForDbId(cmd.m_nDbId))
                    {
                        aNewScaleCmds.Add(cmd);
                    }
                }

                // Compare cmd has been added, delete the previous compare result.
                if (cmd1.IsCompareCmd)
                    m_CompareResult = null;
            }

            // The duplicate scan and the append happen under one lock, so no other thread can
            // change the queue between the two.
            lock (m_aCmdQueue)
            {
                // If Scale is not connected, prevent the same commands that are already in queue.
                if (!m_bIsConnected)
                {
                    // Duplicate suppression applies only while disconnected. A new send is dropped
                    // when a queued command with the same op, database and table is Waiting or
                    // DoneNeedsResend and its range contains the new one. For example, a queued
                    // send of records 1 to 100 absorbs a new send of 10 to 20 but not one of 90 to
                    // 120.
                    for (int i = 0; i < aNewScaleCmds.Count; i++)
                    {
                        SlpScaleCmd NewCmd = (SlpScaleCmd)aNewScaleCmds[i];

                        foreach (SlpScaleCmd OldCmd in m_aCmdQueue)
                        {
                            // String-keyed commands compare their start and end codes as strings.
                            if (NewCmd.IsStringKeyCommand)
                            {
                                if (NewCmd.IsSendCmd &&
                                    ((OldCmd.m_nStatus == SlpScaleCmdStatus.DoneNeedsResend || OldCmd.m_nStatus == SlpScaleCmdStatus.Waiting)) &&
                                    (NewCmd.m_nOp == OldCmd.m_nOp && NewCmd.m_nDbId == OldCmd.m_nDbId &&
                                     NewCmd.m_nTableId == OldCmd.m_nTableId && NewCmd.m_sStartCode.CompareTo(OldCmd.m_sStartCode) >= 0 &&
                                     NewCmd.m_sEndCode.CompareTo(OldCmd.m_sEndCode) <= 0))
                                {
                                    //@@@UIS4668 - Copy the request id otherwise the command will not be associated with the command.
                                    OldCmd.m_RequestSts = NewCmd.m_RequestSts;

                                    // The dropped command is kept in aDupScaleCmds so its database
                                    // reference can be released after the lock. RemoveAt plus i--
                                    // keeps the index on the next new command, and break stops
                                    // scanning the old ones.
                                    aDupScaleCmds.Add(NewCmd);
                                    aNewScaleCmds.RemoveAt(i);
                                    i--;
                                    break;
                                }
                            }
                            else if (NewCmd.IsMultiKeyCommand)
                            {
                                // Multi-key commands compare their key arrays with
                                // CompareKeyArrayItem, which may rewrite the Labels key values
                                // held in both commands.
                                if (NewCmd.IsSendCmd
                                    && ((OldCmd.m_nStatus == SlpScaleCmdStatus.DoneNeedsResend || OldCmd.m_nStatus == SlpScaleCmdStatus.Waiting)
                                    && (NewCmd.m_nOp == OldCmd.m_nOp && NewCmd.m_nDbId == OldCmd.m_nDbId &&
                                        NewCmd.m_nTableId == OldCmd.m_nTableId && CompareKeyArrayItem(NewCmd.m_nTableId,
                                        NewCmd.m_aStartKeyValues, OldCmd.m_aStartKeyValues) >= 0 && CompareKeyArrayItem(NewCmd.m_nTableId, NewCmd.m_aEndKeyValues, OldCmd.m_aEndKeyValues) <= 0)))
                                {
                                    //@@@UIS4668 - Copy the request id otherwise the command will not be associated with the command.
                                    OldCmd.m_RequestSts = NewCmd.m_RequestSts;
                                    aDupScaleCmds.Add(NewCmd);
                                    aNewScaleCmds.RemoveAt(i);
                                    i--;
                                    break;
                                }
                            }
                            else if (NewCmd.IsSendCmd)
                            {
                                // All other sends compare numeric record ranges.
                                if (OldCmd.m_nStatus == SlpScaleCmdStatus.DoneNeedsResend || OldCmd.m_nStatus == SlpScaleCmdStatus.Waiting)
                                {
                                    if (NewCmd.m_nOp == OldCmd.m_nOp && NewCmd.m_nDbId == OldCmd.m_nDbId &&
                                        NewCmd.m_nTableId == OldCmd.m_nTableId && NewCmd.m_nStartRecNo >= OldCmd.m_nStartRecNo &&
                                        NewCmd.m_nEndRecNo <= OldCmd.m_nEndRecNo)
                                    {
                                        //@@@UIS4668 - Copy the request id otherwise the command will not be associated with the command.
                                        OldCmd.m_RequestSts = NewCmd.m_RequestSts;
                                        aDupScaleCmds.Add(NewCmd);
                                        aNewScaleCmds.RemoveAt(i);
                                        i--;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }

                // Commands rejected here have their database reference released below, once the
                // queue lock is left. Commands that reach the queue are released later by
                // RemoveCommand.
                if (aNewScaleCmds.Count > 0)
                {
                    m_aCmdQueue.AddRange(aNewScaleCmds);
                }
            }

            // References for dropped duplicates are released outside the lock, matching how
            // RemoveCommand releases them for queued commands.
            foreach (SlpScaleCmd DupCmd in aDupScaleCmds)
            {
                ReleaseDbRef(DupCmd);
            }

            // Only commands actually appended count, so a batch that was filtered out or absorbed
            // entirely returns false.
            return aNewScaleCmds.Count > 0;
        }

        // Compares 2 keys where nTableId is the scale table id and aSrcList, aDestList are the key value arrays.
        // Both key value arrays should have the same item types as defined for the table
        public int CompareKeyArrayItem(int nTableId, ArrayList aSrcList, ArrayList aDestList)
        {
            // Returns a negative, zero or positive value like CompareTo, scanning key positions in
            // order and stopping at the first difference. An empty source list counts as greater.
            // In AddCommands an empty new start key therefore passes the start test, and an empty
            // new end key fails the end test.
            int nResult = 0;

            if (aSrcList.Count == 0)
            {
                return 1;
            }

            // The destination list must hold at least as many items as the source, since each
            // source index is read from both.
            for (int i = 0; i < aSrcList.Count; i++)
            {
                if (nTableId == (int)SlpDataTableId.Labels)
                {
                    // For Labels only the first three positions are compared; any further
                    // positions are ignored.
                    if (i == 0)
                    {
                        // must be padded because it is stored as string in DB
                        aSrcList[i] = aSrcList[i].ToString().PadLeft(30, '0');
                        // The padded strings are written back into both lists, so the callers' key
                        // arrays keep them afterwards. Padding makes string order follow numeric
                        // order: 7 and 12 padded to 30 characters end in 07 and 12 and compare as
                        // less, while the raw strings 7 and 12 compare as greater.
                        aDestList[i] = aDestList[i].ToString().PadLeft(30, '0');
                        nResult = aSrcList[i].ToString().CompareTo(aDestList[i].ToString());

                        if (nResult != 0)
                        {
                            return nResult;
                        }
                    }
                    else if (i == 1)
                    {
                        // Type is always AlphaNumeric
                        nResult = aSrcList[i].ToString().CompareTo(aDestList[i].ToString());

                        if (nResult != 0)
                        {
                            return nResult;
                        }
                    }
                    else if (i == 2)
                    {
                        // NameId in Labels can be negative (-1 for pre-defined labels) so Compare in numeric order.
                        nResult = Convert.ToInt32(aSrcList[i]).CompareTo(Convert.ToInt32(aDestList[i]));

                        if (nResult != 0)
                        {
                            return nResult;
                        }
                    }
                }
                else
                {
                    // Every other table compares each position as an Int32; Convert.ToInt32 throws
                    // for a value that cannot be converted.
                    nResult = Convert.ToInt32(aSrcList[i]).CompareTo(Convert.ToInt32(aDestList[i]));

                    if (nResult != 0)
                    {
                        return nResult;
                    }
                }
            }

            // Every compared position was equal.
            return 0;
        }

        public void PurgeCommands()
        {
            lock (m_aCmdQueue)
            {
                // Walks the queue from the end because RemoveCommand deletes from m_aCmdQueue. The
                // nested lock in RemoveCommand is taken again by the same thread, which a C# lock
                // allows.
                for (int i = m_aCmdQueue.Count - 1; i >= 0; i--)
                {
                    SlpScaleCmd cmd = (SlpScaleCmd)m_aCmdQueue[i];
                    RemoveCommand(cmd);
                }
            }
        }

        /// <summary>
        /// Gives back the database reference taken in AddCommands, using the same product,
        /// transaction or general split, and then removes the command from the queue. For a backup
        /// receive, m_nStartRecNo is used as a work file id and m_aRecCounts is written into that
        /// file. Nothing is written when no work file has that id.
        /// </summary>
        public void RemoveCommand(SlpScaleCmd cmd)
        {
            // remove reference to db which has been added when inserting command
            if (cmd.IsProdDataCmd)
            {
                SlpApp.theApp.RemoveRefForProdDbId(cmd.m_nDbId);
            }
            else if (cmd.IsTransDataCmd)
            {
                SlpApp.theApp.RemoveRefForSTranDbId(cmd.m_nDbId);
            }
            else
            {
                SlpApp.theApp.RemoveRefForDbId(cmd.m_nDbId);
            }

            if (cmd.IsBackupCmd && cmd.IsReceiveCmd)
            {
                SlpWorkFile wf = SlpApp.theApp.theWorkFiles.GetWorkFile((int)cmd.m_nStartRecNo);

                if (wf != null)
                {
                    SlpScaleBackup.UpdateRecCounts(wf.m_sFileName, m_aRecCounts);
                }
            }

            // ArrayList.Remove leaves the list unchanged when the command is absent.
            lock (m_aCmdQueue)
            {
                m_aCmdQueue.Remove(cmd);
            }
        }

        // Releases the database reference taken in AddCommands for a command that is not queued.
        private void ReleaseDbRef(SlpScaleCmd cmd)
        {
            // Uses the same split as RemoveCommand, but without touching the queue or backup
            // files, for commands that never entered the queue.
            if (cmd.IsProdDataCmd)
            {
                SlpApp.theApp.RemoveRefForProdDbId(cmd.m_nDbId);
            }
            else if (cmd.IsTransDataCmd)
            {
                SlpApp.theApp.RemoveRefForSTranDbId(cmd.m_nDbId);
            }
            else
            {
                SlpApp.theApp.RemoveRefForDbId(cmd.m_nDbId);
            }
        }

        /// <summary>
        /// Only signals the event; it does not read or change the queue.
        /// </summary>
        public void TriggerCmds()
        {
            // send signal
            m_eventCommand.Set();
        }

        /// <summary>
        /// Removes every queued command whose request status carries nRequestId. If one of them was
        /// executing, m_eventCancel is set after the lock is released.
        /// </summary>
        public void CancelScaleOp(int nRequestId)
        {
            bool bCancelExecCmd = false;

            lock (m_aCmdQueue)
            {
                SlpScaleCmd cmd;

                for (int i = 0; i < m_aCmdQueue.Count; i++)
                {
                    cmd = (SlpScaleCmd)m_aCmdQueue[i];

                    if (cmd.m_RequestSts != null && cmd.m_RequestSts.m_nRequestId == nRequestId)
                    {
                        RemoveCommand(cmd);
                        // RemoveCommand shifts later entries down, so the index steps back to
                        // revisit this position.
                        i--;

                        // RemoveCommand does not change m_nStatus, so this check still sees the
                        // state the command had in the queue.
                        if (cmd.m_nStatus == SlpScaleCmdStatus.Executing)
                        {
                            bCancelExecCmd = true;
                        }
                    }
                }
            }

            if (bCancelExecCmd)
            {
                m_eventCancel.Set();
            }
        }

        public void AddLinkCheckCommand()
        {
            // Builds one non-database send and routes it through AddCommands. It is therefore
            // filtered by OnAddCommand, needs a database reference, and may be absorbed by a
            // queued duplicate while disconnected.
            SlpScaleCmd cmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpSendNonDb, 0, 1L, 1L);
            ArrayList aLinkCheckCmd = new ArrayList(1);
            aLinkCheckCmd.Add(cmd);
            AddCommands(aLinkCheckCmd);
        }
        // This should be used when starting and stopping send/receive operations
        protected void InitOpData()
        {
            // -1 marks each send cursor as unset, and clearing the command and backup fields drops
            // any link to a previous operation.
            m_nSendRecNo = -1; 
            m_nSendKeyId = -1;
            m_nSendEndKeyId = -1;
            m_CurrentCmd = null; 
            m_ActiveCmd = null;
            m_ScaleBackup = null;
        }

        protected SlpDb GetDatabase(SlpScaleCmd cmd)
        {
            SlpDb db;

            // Looks up the command's database with the same product, transaction or general split
            // used for references. It logs an error and returns null when none is found, so
            // callers must handle null.
            if (cmd.IsProdDataCmd)
            {
                db = SlpApp.theApp.GetProdDbById(cmd.m_nDbId);
            }
            else if (cmd.IsTransDataCmd)
            {
                db = SlpApp.theApp.GetSTranDbById(cmd.m_nDbId);
            }
            else
            {
                db = SlpApp.theApp.GetDbById(cmd.m_nDbId);
            }

            if (db == null)
            {
                LogEvent(SlpScaleLog.LogError, "Internal software error - No database assigned to command");
            }
            return db;
        }

		/// <summary>
		/// Skips entries of m_aKeyboardIds that are zero or negative, moving
		/// m_nCurrentMscuMachineId forward as a side effect. It returns the first positive id, or
		/// -1 once the list is exhausted. With ids 0, -1, 5 and index 0, the index ends at 2 and 5
		/// is returned; reading again returns 5 without moving.
		/// </summary>
		private Int32 NextMscuKeyboardId
		{ 
			get
			{
				while (m_nCurrentMscuMachineId < m_aKeyboardIds.Count && ((Int32)m_aKeyboardIds[m_nCurrentMscuMachineId]) <= 0)
				{
					m_nCurrentMscuMachineId++;
				}

				return (m_nCurrentMscuMachineId < m_aKeyboardIds.Count && ((Int32)m_aKeyboardIds[m_nCurrentMscuMachineId]) > 0) ? (Int32)m_aKeyboardIds[m_nCurrentMscuMachineId] : -1;
            }
		}

        /// <summary>
        /// Returns the next preset key row for the current keyboard. It returns null when keys run
        /// out or the keyboard id is outside the command's start and end range. Each successful
        /// call moves m_nSendKeyNo up by one and counts nSendRecNo down by one.
        /// </summary>
        public DataRow GetSendRowPresetKey(ref long nSendRecNo, SlpScaleCmd cmd, SlpDbServerTable table)
        {
            // preset keys

            int nKeyboardId = m_nKeyboardId;
			SlpScaleModel nModel = m_nModel;

            // A BC4000 takes its model from column 2 of its own keyboard row, so key numbering
            // follows that model; if the row is missing, the scale's own model is kept.
            if (m_nModel == SlpScaleModel.BC4000)
            {
                DataTable TableKeyboards = table.GetDataTable();
                DataRow row = table.FindRow(TableKeyboards, m_nKeyboardId);
                if (row != null)
                    nModel = (SlpScaleModel)table.m_clientTable.GetNumericValue(row, 2);
            }

			// MSCU4 presets span several machines. When NextPresetKeyNo reports no further key,
			// numbering restarts at 0 on the next machine, and machines whose keyboard id falls
			// outside the command range are skipped. When no machine is left, NextMscuKeyboardId
			// yields -1.
			if (nModel == SlpScaleModel.MSCU4)
			{
				m_nSendKeyNo = SlpApp.KeyboardTable.NextPresetKeyNo(nModel, m_nSendKeyNo);
				 
				while (m_nSendKeyNo < 0)
				{
					m_nCurrentMscuMachineId ++;
					m_nSendKeyNo = 0;
					nKeyboardId = NextMscuKeyboardId;
				} 

				nKeyboardId = NextMscuKeyboardId;

				while (nKeyboardId > 0 && !SlpUtils.LimitCheck(nKeyboardId, cmd.m_nStartRecNo, cmd.m_nEndRecNo))
				{
					m_nCurrentMscuMachineId ++;
					m_nSendKeyNo = 0;
					nKeyboardId = NextMscuKeyboardId;
				}
			}
            else
            {
                m_nSendKeyNo = SlpApp.KeyboardTable.NextPresetKeyNo(nModel, m_nSendKeyNo);
            }

            if (m_nSendKeyNo < 0 || !SlpUtils.LimitCheck(nKeyboardId, cmd.m_nStartRecNo, cmd.m_nEndRecNo))
            {
                return null;
            }

            DataRow row2 = null;

            // Key rows live in the first child table, keyed by keyboard id and key number.
            DataTable table2 = ((SlpDbServerTable)table.m_aChildTables[0]).GetDataTable();
            row2 = table2.Rows.Find(new object[] { nKeyboardId,
                            m_nSendKeyNo });

            // A key number with no stored row is logged and ends the send rather than being
            // skipped.
            if (row2 == null)
            {
                SlpApp.theApp.m_EventLog.LogError("Preset keys data is inconsistency.");
                return null;
            }
            
            m_nSendKeyNo++;
            nSendRecNo--;

            return row2;
        }

        public DataRow GetSendRowCategoryKey(ref long nSendRecNo, SlpScaleCmd cmd, SlpDbServerTable table)
        {
            int nKeyboardId = m_nCategoryPresetId;

            // Category keyboards are sent as key numbers 0 to 11; at 12 the sequence ends.
            if (m_nSendKeyNo >= 12)
            {
                return null;
            }

            if (!SlpUtils.LimitCheck(nKeyboardId, cmd.m_nStartRecNo, cmd.m_nEndRecNo))
            {
                return null;
            }

            DataRow row = null;

            DataTable table2 = ((SlpDbServerTable)table.m_aChildTables[0]).GetDataTable();

            row = table2.Rows.Find(new object[]{nKeyboardId,
                            m_nSendKeyNo});

            // A missing key is replaced by a dummy row from the category table, so a gap in the
            // stored keys still yields a row.
            if (row == null)
            {
                row = ((SlpApp.CategoryKeyboardTable)table.m_clientTable).GetDummyKeyRow(table, nKeyboardId, m_nSendKeyNo);
            }
         
            m_nSendKeyNo++;
            nSendRecNo--;

            return row;
        }

        public DataRow GetSendRowLookupDataKey(ref long nSendRecNo, SlpScaleCmd cmd, SlpDbServerTable table)
        {
            DataTable t = table.GetDataTable();

            // Lookup rows belong to the tag stored on the command, so without a tag nothing is
            // sent. Rows are searched between keys (nSendRecNo, tag) and (m_nEndRecNo, tag), and
            // the first row found moves nSendRecNo to its record number.
            if (cmd.m_Tag == null)
            {
                return null;
            }

            DataRow[] rows = table.FindRows(t, new object[] { nSendRecNo, cmd.m_Tag },
                                                new object[] { cmd.m_nEndRecNo, cmd.m_Tag });

            if (rows.Length > 0)
            {
                nSendRecNo = table.m_clientTable.GetRecordNo(rows[0]);
                return rows[0];
            }

            return null;
        }

        /// <summary>
        /// Sends the tray numbered nSendRecNo that belongs to this scale id. If none exists and the
        /// end is not reached, it falls back to this scale's rows and GetWMNANORecord picks the
        /// next record number above nSendRecNo.
        /// </summary>
        public DataRow GetSendRowWMNANOTray(ref long nSendRecNo, SlpScaleCmd cmd, SlpDbServerTable table)
        {
            DataTable t = table.GetDataTable();
            //WM-N-ANO 128 - 008412 Part 3 support multi-scale port.
            string sFilter = "TrayNo=" + nSendRecNo.ToString() + " and ScaleId=" + m_nId.ToString();

            DataRow[] rows = t.Select(sFilter);

            if (rows.Length > 0)
            {
                nSendRecNo = table.m_clientTable.GetRecordNo(rows[0]);
                return rows[0];
            }

            if (nSendRecNo < cmd.m_nEndRecNo)
            {
                sFilter = "ScaleId=" + m_nId.ToString();
                DataRow[] rows2 = t.Select(sFilter);

                if (rows2.Length > 0)
                {
                    return GetWMNANORecord(ref nSendRecNo, rows2);
                }
            }

            return null;
        }

        /// <summary>
        /// Key-array form. It returns the first row in the key range whose column 1 equals this
        /// scale's id, and hands back the keys of the second such row in aNextSendKeyValues for the
        /// next call. With no second row that list stays empty. When no row matches, aSendKeyValues
        /// is emptied.
        /// </summary>
        public DataRow GetSendRowWMNANOTray(ArrayList aSendKeyValues, SlpScaleCmd cmd, SlpDbServerTable table,
                                            out ArrayList aNextSendKeyValues)
        {
            aNextSendKeyValues = new ArrayList();
            DataRow row = null;

            DataTable t = table.GetDataTable();

            DataRow[] rows = table.FindRows(t, aSendKeyValues.ToArray(), cmd.m_aEndKeyValues.ToArray());

            if (rows != null)
            {
                for (int i = 0; i < rows.Length; i++)
                {
                    //WM-N-ANO 128 - 008412 Part 3 support multi-scale port.
                    if (table.m_clientTable.GetNumericValue(rows[i], 1) == m_nId)
                    {
                        if (row == null)
                        {
                            row = rows[i];
                        }
                        else
                        {
                            // store values for next command
                            aNextSendKeyValues.Add(rows[i][table.m_sIndexName]);

                            foreach (string s in table.m_sAdditionalIndexNames)
                            {
                                aNextSendKeyValues.Add(rows[i][s]);
                            }
                            break;
                        }
                    }
                }
            }

            if (row == null)
            {
                aSendKeyValues.Clear();
            }

            return row;
        }

        /// <summary>
        /// Increments nSendRecNo and looks for a row whose column 0 equals it, recursing until a
        /// match or until the number reaches the largest column 0 value. With record numbers 2 and
        /// 5 and nSendRecNo at 2, it tries 3 and 4 without a match and returns the row for 5.
        /// Starting at 5, it returns null. Column 0 must hold boxed Int32 values for the casts.
        /// </summary>
        private DataRow GetWMNANORecord(ref long nSendRecNo, DataRow[] rows)
        {
            nSendRecNo ++;

            int nMaxRecordNo = 0;

            foreach (DataRow row in rows)
            {
                if ((int)row[0] == nSendRecNo)
                {
                    return row;
                }
                else if (nMaxRecordNo < (int)row[0])
                {
                    nMaxRecordNo = (int)row[0];
                }
            }

            if (nSendRecNo >= nMaxRecordNo)
            {
                return null;
            }
            else
            {
                return GetWMNANORecord(ref nSendRecNo, rows);
            }
        }

        /// <summary>
        /// Follows the same steps as the record-number GetSendRowWMNANOTray, using GetWMAIRecord
        /// for the fallback.
        /// </summary>
        public DataRow GetSendRowWMAITray(ref long nSendRecNo, SlpScaleCmd cmd, SlpDbServerTable table)
        {
            DataTable t = table.GetDataTable();

            string sFilter = "TrayNo=" + nSendRecNo.ToString() + " and ScaleId=" + m_nId.ToString();
            DataRow[] rows = t.Select(sFilter);

            if (rows.Length > 0)
            {
                nSendRecNo = table.m_clientTable.GetRecordNo(rows[0]);
                return rows[0];
            }

            if (nSendRecNo < cmd.m_nEndRecNo)
            {
                sFilter = "ScaleId=" + m_nId.ToString();
                DataRow[] rows2 = t.Select(sFilter);

                if (rows2.Length > 0)
                {
                    return GetWMAIRecord(ref nSendRecNo, rows2);
                }
            }

            return null;
        }

        /// <summary>
        /// Same key-range scan as the key-array GetSendRowWMNANOTray. The first row for this scale
        /// id is returned and the next one's keys go to aNextSendKeyValues; if no row matches,
        /// aSendKeyValues is emptied.
        /// </summary>
        public DataRow GetSendRowWMAITray(ArrayList aSendKeyValues, SlpScaleCmd cmd, SlpDbServerTable table,
                                            out ArrayList aNextSendKeyValues)
        {
            aNextSendKeyValues = new ArrayList();
            DataRow row = null;

            DataTable t = table.GetDataTable();

            DataRow[] rows = table.FindRows(t, aSendKeyValues.ToArray(), cmd.m_aEndKeyValues.ToArray());

            if (rows != null)
            {
                for (int i = 0; i < rows.Length; i++)
                {
                    if (table.m_clientTable.GetNumericValue(rows[i], 1) == m_nId)
                    {
                        if (row == null)
                        {
                            row = rows[i];
                        }
                        else
                        {
                            // store values for next command
                            aNextSendKeyValues.Add(rows[i][table.m_sIndexName]);

                            foreach (string s in table.m_sAdditionalIndexNames)
                            {
                                aNextSendKeyValues.Add(rows[i][s]);
                            }
                            break;
                        }
                    }
                }
            }

            if (row == null)
            {
                aSendKeyValues.Clear();
            }

            return row;
        }

        /// <summary>
        /// Same search as GetWMNANORecord: step nSendRecNo up until a column 0 value matches it, or
        /// return null once it reaches the highest value in rows.
        /// </summary>
        private DataRow GetWMAIRecord(ref long nSendRecNo, DataRow[] rows)
        {
            nSendRecNo++;

            int nMaxRecordNo = 0;

            foreach (DataRow row in rows)
            {
                if ((int)row[0] == nSendRecNo)
                {
                    return row;
                }
                else if (nMaxRecordNo < (int)row[0])
                {
                    nMaxRecordNo = (int)row[0];
                }
            }

            if (nSendRecNo >= nMaxRecordNo)
            {
                return null;
            }
            else
            {
                return GetWMAIRecord(ref nSendRecNo, rows);
            }
        }

        /// <summary>
        /// Only the memo preset assigned to this scale is sent: any other record number gives null,
        /// and otherwise the first row with that Keyboard_No is returned. nSendRecNo is passed by
        /// value, so no cursor moves here.
        /// </summary>
        public DataRow GetSendRowWMAIMemoPresetKey(long nSendRecNo, SlpScaleCmd cmd, SlpDbServerTable table)
        {
            DataTable t = table.GetDataTable();

            if (nSendRecNo != m_nMemoPresetId)
                return null;

            string sFilter = "Keyboard_No=" + nSendRecNo.ToString();
            DataRow[] rows = t.Select(sFilter);

            if (rows.Length > 0)
            {
                return rows[0];
            }

            return null;
        }

        public DataRow GetSendRowConfigData(ref long nSendRecNo, SlpScaleCmd cmd, SlpDbServerTable table)
        {
            // Config data rows are sent only for the data set matched to this scale; a missing
            // data set table or a data set id of zero or less gives null. The key range runs from
            // (nSendRecNo, id) to (m_nEndRecNo, id), both cast to int, and the first row found
            // moves nSendRecNo to its record number.
            SlpDbServerTable ConfigDataSetsTable = table.m_slpDb.GetServerTable((int)SlpDataTableId.ConfigDatasets);
            if (ConfigDataSetsTable == null)
                return null;

            //Get DataSets matching with the scale model
            Int32 nDataSetId = ((SlpApp.ConfigDataSetTable)(ConfigDataSetsTable.m_clientTable)).GetDataSetId(this as SlpScale, false);
            if (nDataSetId <= 0)
                return null;

            //Get Config Data Table
            DataTable t = table.GetDataTable();
            DataRow[] rows = null;
            rows = table.FindRows(t, new object[] { (int)nSendRecNo, nDataSetId },
                                     new object[] { (int)cmd.m_nEndRecNo, nDataSetId });

            if (rows.Length > 0)
            {
                nSendRecNo = table.m_clientTable.GetRecordNo(rows[0]);
                return rows[0];
            }

            return null;
        }

        public DataRow GetSendUni7Preset(ref long nSendRecNo, SlpScaleCmd cmd, SlpDbServerTable table)
        {
            // Sends the single UNI7 preset row for this scale's keyboard, so nSendRecNo starts at
            // m_nKeyboardId. The row is returned only when GetNextOkFilterRecNo leaves its record
            // number unchanged and the row is active.
            nSendRecNo = m_nKeyboardId;

            DataTable t;
            table.m_slpDb.GetTable("Uni7Presets").Get(out t);

            DataRow[] rows = t.Select(string.Format("KeyboardNo = {0}",nSendRecNo.ToString().Trim()));

            DataRow row = null;

            if (rows.Length > 0)
                row = rows[0];

            if (row != null)
            {
                long nOldSendRecNo = table.m_clientTable.GetRecordNo(row);
                nSendRecNo = GetNextOkFilterRecNo(cmd, nOldSendRecNo);

                // A different number from GetNextOkFilterRecNo means this preset is not sent, and
                // nSendRecNo keeps the value it returned.
                if (nSendRecNo != nOldSendRecNo)
                {
                    row = null;
                }
                else if (!table.m_clientTable.IsActive(row))
                {
                    // An inactive preset gives null, with nSendRecNo moved one past its record
                    // number.
                    row = null;
                    nSendRecNo++;
                }
            }
            else
            {
                // No preset exists for this keyboard, so nSendRecNo is moved one past m_nEndRecNo.
                nSendRecNo = cmd.m_nEndRecNo + 1;
            }

            return row;
        }     
    }
}
