// Written for the build: the import of UNI-7 preset keyboards (import data 122). One file holds
// the keyboards (Uni7Presets, keyed by keyboard number) and their keys (Uni7PresetKeys, keyed
// by keyboard number, keyboard type, page and key number); TextImport.DoImportMultiTable reads
// both, as it does for the IZ blend and instruction imports.
using System.Collections;
using System.Collections.Generic;
using Teltavik.Slp.Setup;
using Teltavik.Slp.SlpApp;

namespace Teltavik.Slp.AppLogic
{
    public class TextImportUni7Kbd : TextImport
    {
        public TextImportUni7Kbd(SlpClient slpClient, SlpSetupImport importSettings)
            : base(slpClient, importSettings)
        {
        }

        public SlpErrCode DoUni7PresetsImport(out int nReqId, out ArrayList aModifiedRecords, out ArrayList aDeletedRecords)
        {
            Dictionary<SlpDataTableId, List<int>> dictTableAndPriKey = new Dictionary<SlpDataTableId, List<int>>() {
                { SlpDataTableId.Uni7Presets, new List<int>() { 0 } },
                { SlpDataTableId.Uni7PresetKeys, new List<int>() { 0, 1, 2, 3 } }
            };
            SlpTableRelation relation = new SlpTableRelation();
            relation.AddRelation((int)SlpDataTableId.Uni7PresetKeys, 0, (int)SlpDataTableId.Uni7Presets, 0);
            return DoImportMultiTable(dictTableAndPriKey, relation, null, out nReqId, out aModifiedRecords, out aDeletedRecords);
        }
    }
}
