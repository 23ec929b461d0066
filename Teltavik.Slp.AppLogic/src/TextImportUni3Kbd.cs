// Written for the build: the import of UNI-3 preset keyboards (import data 152) and UNI-3
// self-service preset keyboards (153). One file holds the keyboards (keyed by keyboard number)
// and their keys (keyed by keyboard number, keyboard type, page and key number);
// TextImport.DoImportMultiTable reads both, as it does for the IZ blend and instruction imports.
using System.Collections;
using System.Collections.Generic;
using Teltavik.Slp.Setup;
using Teltavik.Slp.SlpApp;

namespace Teltavik.Slp.AppLogic
{
    public class TextImportUni3Kbd : TextImport
    {
        public TextImportUni3Kbd(SlpClient slpClient, SlpSetupImport importSettings)
            : base(slpClient, importSettings)
        {
        }

        public SlpErrCode DoUni3PresetsImport(out int nReqId, out ArrayList aModifiedRecords, out ArrayList aDeletedRecords)
        {
            bool bSelf = m_ImportSettings.m_nImportData == (int)SlpDataTableId.Uni3SelfPresets;
            SlpDataTableId nPresets = bSelf ? SlpDataTableId.Uni3SelfPresets : SlpDataTableId.Uni3Presets;
            SlpDataTableId nKeys = bSelf ? SlpDataTableId.Uni3SelfServicePresetKeys : SlpDataTableId.Uni3PresetKeys;
            Dictionary<SlpDataTableId, List<int>> dictTableAndPriKey = new Dictionary<SlpDataTableId, List<int>>() {
                { nPresets, new List<int>() { 0 } },
                { nKeys, new List<int>() { 0, 1, 2, 3 } }
            };
            SlpTableRelation relation = new SlpTableRelation();
            relation.AddRelation((int)nKeys, 0, (int)nPresets, 0);
            return DoImportMultiTable(dictTableAndPriKey, relation, null, out nReqId, out aModifiedRecords, out aDeletedRecords);
        }
    }
}
