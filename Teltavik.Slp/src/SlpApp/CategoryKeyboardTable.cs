using System;
using System.Data;
using Teltavik.Slp.ScaleDb;

namespace Teltavik.Slp.SlpApp
{
    /// <summary>
    /// Category keyboard table: a keyboard number and name (CATEGORY_KBD_FIELDS). Its 12 keys are
    /// the rows of its first child table (CATEGORY_KEY_FIELDS), keyed by keyboard and key number.
    /// </summary>
    [Serializable]
    public class CategoryKeyboardTable : SlpDbTable
    {
        public const int nMaxNameLength = 40;

        public CategoryKeyboardTable()
        {
        }

        public override int FieldCnt
        {
            get { return (int)CATEGORY_KBD_FIELDS.CATEGORY_KBD_FIELDS_END; }
        }

        public override long MaxRecNo
        {
            get { return 999; }
        }

        public override void AddTableFields()
        {
            AddField("KeyboardNo", dbType.dbInteger, (int)CATEGORY_KBD_FIELDS.KEYBOARD_NO);
            AddField("Name", dbType.dbText, (int)CATEGORY_KBD_FIELDS.KEYBOARD_NAME, nMaxNameLength);
        }

        /// <summary>
        /// A key row with the key table's default values, for a key that the keyboard does not
        /// hold, so that every key is still sent. The row is not added to the table.
        /// </summary>
        public DataRow GetDummyKeyRow(SlpDbServerTable table, int nKeyboardId, int nKeyNo)
        {
            SlpDbServerTable keyTable = (SlpDbServerTable)table.m_aChildTables[0];
            DataRow row = keyTable.GetDataTable().NewRow();
            keyTable.m_clientTable.SetDefaults(row, (long)nKeyboardId);
            keyTable.m_clientTable.SetValue(row, (int)CATEGORY_KEY_FIELDS.KEY_NO, nKeyNo);
            return row;
        }
    }
}
