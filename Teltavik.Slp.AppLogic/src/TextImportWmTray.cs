// Written for the build: the import of the WM tray tables (shelf-tag lots, yield lots, PLU
// order: import data SLP_SHELFTAG_LOT, SLP_YIELD_LOT, SLP_ITM_PLUORDER). Each file fills the one
// table it is chosen for, through the multi-table import keyed by the table's first column. This
// program's database registers none of these tables, so the import ends with InvalidParameter
// before the file is read.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Teltavik.Slp.Resource;
using Teltavik.Slp.Setup;
using Teltavik.Slp.SlpApp;
using Teltavik.Slp.Utils;

namespace Teltavik.Slp.AppLogic
{
    public class TextImportWmTray : TextImport
    {
        public TextImportWmTray(SlpClient slpClient, SlpSetupImport importSettings, MemoryStream ms)
            : base(slpClient, importSettings)
        {
            m_MemoryStream = ms;
        }

        public SlpErrCode DoWmTrayImport(ImportProgressShow progress, out int nReqId, out ArrayList aModifiedRecords, out ArrayList aDeletedRecords)
        {
            nReqId = -1;
            aModifiedRecords = null;
            aDeletedRecords = null;
            SlpDataTableId nTableId = (SlpDataTableId)m_ImportSettings.m_nImportData;
            if (m_SlpClient.GetTable(nTableId) == null)
            {
                string sLog = string.Format(ResourceManage.GetString("LogTextImportError"), SlpUtils.GetErrorMessage(SlpErrCode.InvalidParameter));
                SlpClient.m_EventLog.LogError(sLog);
                return SlpErrCode.InvalidParameter;
            }
            Dictionary<SlpDataTableId, List<int>> dictTableAndPriKey = new Dictionary<SlpDataTableId, List<int>>() {
                { nTableId, new List<int>() { 0 } }
            };
            return DoImportMultiTable(dictTableAndPriKey, new SlpTableRelation(), progress, out nReqId, out aModifiedRecords, out aDeletedRecords);
        }
    }
}
