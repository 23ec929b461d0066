/*
 * One worksheet row: its column span, row number, format bits and a map from column to cell
 * content. Add widens the span, sets the row's outline level on unleveled blocks, and flags the
 * row as first or last when a CellBlock says so. Write emits only the BIFF Row record, not the
 * cells. The copy constructor clones each cell, so Clone yields a row that shares no cells with
 * the source.
 */
using System;
using System.Collections;
using System.IO;
using GrapeCity.SharpCells.Implementation.Biff;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	internal class Row: IEnumerable, ICloneable
	{
		public ushort FirstColumn;
		public ushort LastColumn;
		public ushort RowNumber;
		public short Level;
		public RowTemplateArea TemplateArea;

		public bool IsFirst;
		public bool IsLast;

		public bool IsHorizontal = true;

		public ushort CurrentColumn;

		public RowFormat Info = new RowFormat();

		/// <summary>
		/// Keyed by ushort column, so enumeration yields DictionaryEntry pairs in ascending column
		/// order.
		/// </summary>
		private System.Collections.SortedList Cells = new System.Collections.SortedList();

		public Row(ushort firstColumn, ushort lastColumn, ushort row, ushort height, ushort grbit, ushort xf)
		{
			this.FirstColumn = firstColumn;
			this.LastColumn = lastColumn;
			this.RowNumber = row;

			this.Info.Xf = xf;
			this.Info.Height = height;
			this.Info.Grbit = grbit;
		}

		internal Row(Row a)
		{
			this.FirstColumn = a.FirstColumn;
			this.LastColumn = a.LastColumn;
			this.RowNumber = a.RowNumber;
			this.Level = a.Level;
			this.IsFirst = a.IsFirst;
			this.IsLast = a.IsLast;
			this.TemplateArea = a.TemplateArea;
			this.Info.Height = a.Info.Height;
			this.Info.Xf = a.Info.Xf;
			this.Info.Grbit = a.Info.Grbit;

			foreach(DictionaryEntry i in a.Cells)
				this.Cells.Add(i.Key, ((ICloneable)i.Value).Clone());
		}

		public object Clone()
		{
			return new Row(this);
		}

		public void Add(ushort column, CellContent content)
		{
			// Only one bound moves per call. With a span of 3..5, Add(1) gives 1..5 and then
			// Add(8) gives 1..8.
			if (FirstColumn > column)
				FirstColumn = column;
			else
				if ( LastColumn < column)
					LastColumn = column;
            // A CellBlock whose Level is -1 takes the row's outline level.
            if (content is CellBlock && content.Level == -1)
                content.Level = Level;
            
            if (content is CellBlock)
			{
				if(((CellBlock)content).IsFirst)
					this.IsFirst = true;
				if(((CellBlock)content).IsLast)
					this.IsLast = true;
			}

			// A second Add at the same column replaces the first, so the last one wins.
			if(!Cells.Contains(column))
				Cells.Add(column, content);
			else
				Cells[column] = content;
		}

		public CellContent this[ushort index]
		{
			get
			{
				// A column with no cell yields null rather than an exception.
				return this.Cells[index] as CellContent;
			}
			set
			{
				this.Cells[index] = value;
			}
		}

		System.Collections.IEnumerator IEnumerable.GetEnumerator()
		{
			return this.Cells.GetEnumerator();
		}

		public bool Contains(ushort index)
		{
			return Cells.Contains(index);
		}

		public void Write(BinaryWriter bw)
		{
			bw.Write((short)RecordId.Row);
			// Fixed 16-byte payload: row, first column, last column plus one, height, a zero int,
			// grbit and xf.
			bw.Write((short) ( 4 * 4 ));
			bw.Write(RowNumber);
			bw.Write(FirstColumn);
			// Stored as one past the last used column; cells in columns 2 to 4 give 2 and 5.
			bw.Write((ushort)(LastColumn + 1));
			bw.Write(Info.Height);
			bw.Write((int)0);
			bw.Write(Info.Grbit);
			bw.Write(Info.Xf);
		}

		internal class RowFormat
		{
			public ushort Height = 0xFF;
			public ushort Xf = 0;
			public ushort Grbit = 0;

			public int OutlineLevel
			{
				get
				{
					// The low three bits of Grbit hold the outline level, 0 to 7.
					return Grbit & 7;
				}
				set
				{
					// Clears the low three bits and then ORs the value in without masking, so
					// callers must pass 0 to 7.
					Grbit &= 0xFFF8;
					Grbit |= (ushort)value;
				}
			}

			public bool Autofit
			{
				get
				{
					// Autofit is true exactly when bit 64 is clear; setting true clears that bit
					// and setting false sets it.
					return ((Grbit & 64) != 64);
				}
				set
				{
					if (value)
						Grbit &= 0xFFFF ^ 64;
					else
						Grbit |= 64;
				}
			}
		}
	}
}
