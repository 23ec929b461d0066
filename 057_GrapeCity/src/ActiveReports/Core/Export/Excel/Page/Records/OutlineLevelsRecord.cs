/*
 * Writes a record with the row and column outline depths of a worksheet, computed from its stored
 * row and column infos.
 */
using GrapeCity.SharpCells.Implementation.Biff;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	internal class OutlineLevelsRecord:BiffRecord2
	{
		public OutlineLevelsRecord():base(RecordId.GutsRecord)
		{
		}

        #region Read & Write

        public override void Write(RecordManager manager, RecordContext context)
        {
            int a = GetMaxColumnOutlineLevel((WorksheetContext)context);
            int b = GetMaxRowOutlineLevel((WorksheetContext)context);
			
            manager.BinaryWriter.Write(this.Id);
            manager.BinaryWriter.Write((short) 8);
            // Two zero fields come first, then the row depth before the column depth.
            manager.BinaryWriter.Write((ushort) 0);
            manager.BinaryWriter.Write((ushort) 0);
            manager.BinaryWriter.Write((ushort) b);
            manager.BinaryWriter.Write((ushort) a);
        }

        /// <summary>
        /// Returns one more than the highest OutLevel among stored columns, and 0 when none are
        /// stored. Levels 0, 2, 1 give 3; columns all at level 0 give 1.
        /// </summary>
        private static int GetMaxColumnOutlineLevel(WorksheetContext s)
        {
            int ret = 0;
            Worksheet4.ColumnInfoStore columnStorage = s.Worksheet.ColumnInfos;
            System.Collections.Generic.ICollection<int> keys = columnStorage.Keys;
            if (keys.Count == 0)
                return 0;

            foreach (int i in keys)
            {
                if (columnStorage[i].OutLevel > ret)
                {
                    ret = columnStorage[i].OutLevel;
                }
            }

            return ret + 1;
        }

        /// <summary>
        /// Same rule for rows: no stored rows gives 0, and a highest level of 1 gives 2.
        /// </summary>
        private static int GetMaxRowOutlineLevel(WorksheetContext s)
        {
            int ret = 0;
            Worksheet4.RowInfoStore rowStorage = s.Worksheet.RowInfos;
            System.Collections.Generic.ICollection<int> keys = rowStorage.Keys;
            if (keys.Count == 0)
                return 0;

            foreach (int i in keys)
            {
                if (rowStorage[i].OutLevel > ret)
                {
                    ret = rowStorage[i].OutLevel;
                }
            }

            return ret + 1;
        }

        #endregion
	}
}
