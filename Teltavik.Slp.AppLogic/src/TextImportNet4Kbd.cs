// Written for the build: the import of NET4 preset keyboards (import data 150). One file holds
// the keyboards (Net4Presets, keyed by keyboard number) and their keys (Net4PresetKeys, keyed by
// keyboard number and key id); TextImport.DoImportMultiTable reads both, as it does for the IZ
// blend and instruction imports.
using System.Collections;
using System.Collections.Generic;
using Teltavik.Slp.Setup;
using Teltavik.Slp.SlpApp;

namespace Teltavik.Slp.AppLogic
{
    public class TextImportNet4Kbd : TextImport
    {
        public TextImportNet4Kbd(SlpClient slpClient, SlpSetupImport importSettings)
            : base(slpClient, importSettings)
        {
        }

        public SlpErrCode DoNet4PresetsImport(out int nReqId, out ArrayList aModifiedRecords, out ArrayList aDeletedRecords)
        {
            Dictionary<SlpDataTableId, List<int>> dictTableAndPriKey = new Dictionary<SlpDataTableId, List<int>>() {
                { SlpDataTableId.Net4Presets, new List<int>() { 0 } },
                { SlpDataTableId.Net4PresetKeys, new List<int>() { 0, 1 } }
            };
            SlpTableRelation relation = new SlpTableRelation();
            relation.AddRelation((int)SlpDataTableId.Net4PresetKeys, 0, (int)SlpDataTableId.Net4Presets, 0);
            return DoImportMultiTable(dictTableAndPriKey, relation, null, out nReqId, out aModifiedRecords, out aDeletedRecords);
        }
    }
}
