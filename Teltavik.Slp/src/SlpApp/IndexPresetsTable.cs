// Written for the build: the index (category) preset keyboard table, which SlpMain's Category Presets screen opens
// when no UNI-7 scale is set up, but the first commit does not hold. Laid out like its neighbours (SrPresetsTable,
// MemoPresetTable).
using System;

using Teltavik.Slp.ScaleDb;

namespace Teltavik.Slp.SlpApp
{
    /// <summary>
    /// Index preset keyboard table (SlpDataTableId.IndexPresets), keyed by its keyboard number; columns follow
    /// INDEX_KBD_FIELDS.
    /// </summary>
    [Serializable]
    public class IndexPresetsTable : SlpDbTable
    {
        public override int FieldCnt
        {
            get { return (int)INDEX_KBD_FIELDS.INDEX_KBD_FIELDS_END; }
        }

        public override long MaxRecNo
        {
            get { return 999; }
        }

        public override void AddTableFields()
        {
            AddField("Keyboard_No", dbType.dbInteger, (int)INDEX_KBD_FIELDS.KEYBOARD_NO);
            AddField("Name", dbType.dbText, (int)INDEX_KBD_FIELDS.KEYBOARD_NAME, 40);
        }
    }
}
