/*
 * Builds and serializes a fixed-size blank-cell record that holds only a row, a column and a
 * format index, taken either from explicit values or from one entry of a MulBlank run.
 */
using System;
using System.IO;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	internal class BlankCellRecord2 : BiffCellRecordBase
	{
		public BlankCellRecord2(UInt16 row, UInt16 column, short xf)
		{
			this.row = row;
			this.column = column;
			Xf = xf;
			recordId = 513;
		}

		public BlankCellRecord2(MulBlank.CellRecord field)
		{
			row = field.Row;
			column = field.Column;
			Xf = field.Xf;
			recordId = 513;
		}

		public override void Write(BiffContext context)
		{
			BinaryWriter bw = context.Output;
			bw.Write(recordId);
			// Six body bytes: two each for row, column and Xf.
			bw.Write((short)6);
			bw.Write(row);
			bw.Write(column);
			bw.Write(Xf);
		}

		public override object Clone()
		{
			return new BlankCellRecord2(row, column, Xf);
		}
    }
}
