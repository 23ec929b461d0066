/*
 * Keeps the workbook's ordered list of XF records and turns it into the set that is actually
 * written. InitializeDefaults must run first: it fills indexes 0-15 with default style and cell
 * records and appends one style record per built-in format, and later steps read record 0 and the
 * first 16 entries. Cell formats added later are cloned, have their flags recomputed against their
 * parent, and are deduplicated through the workbook's dictionary. At save time BuildIndexMap maps
 * each stored index to a written index, keeping at most 800 records for BIFF and merging lookalike
 * records for xlsx.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using GrapeCity.SpreadBuilder;
using GrapeCity.SpreadBuilder.Style;

namespace GrapeCity.ActiveReports.SpreadBuilder.Internal
{
	using BorderLineStyle = GrapeCity.SpreadBuilder.Style.BorderLineStyle;
	internal class XfRecordCollection
	{
		private Workbook workbook;

		private const uint FXINDEX_NORMAL = 0u;

		/// <summary>
		/// BIFF output keeps at most this many records; used records beyond the cap are redirected
		/// to the nearest written one.
		/// </summary>
		private const int MAXIMUM_ALLOWED_XFRECS_IN_BIFF = 800;

		/// <summary>
		/// Every record added, in index order and including duplicates; rows, cells and column
		/// infos refer to these indexes.
		/// </summary>
		private List<XfRecord> records;

		/// <summary>
		/// The records chosen for output by the last BuildIndexMap, in output order.
		/// </summary>
		private List<XfRecord> writtenRecords;

		internal XfRecordCollection(Workbook workbook)
		{
			records = new List<XfRecord>(30);
			writtenRecords = new List<XfRecord>(30);
			this.workbook = workbook;
		}

		internal List<XfRecord> WrittenRecords
		{
			get
			{
				return writtenRecords;
			}
		}

		internal Workbook OwnerWorkbook
		{
			get
			{
				return workbook;
			}
		}

		/// <summary>
		/// Adds records in a fixed order. Index 0 is the normal style. Indexes 1-14 are further
		/// style records (fonts 1, 1, 2, 2, then ten with font 0). Index 15 is the default cell
		/// format with parent 0. From 16 on comes one style record per built-in format index.
		/// </summary>
		internal void InitializeDefaults()
		{
			XfRecord record = new XfRecord();
			ResetToDefaultStyle(record);
			record.FontIndex = 0;
			record.FormatIndex = 0;
			record.IsLocked = true;
			record.IsStyle = true;
			record.ParentIndex = 4095;
			record.VerticalAlignment = XFRecord8_vAlignments.Bottom;
			record.HorizontalAlignment = XFRecord8_hAlignments.General;
			record.PatternForeColor = 0;
			record.PatternBackColor = 0;
			record.HasDefaultPattern = true;
			record.ReservedFlag = true;
			// Each Add gets a clone because the collection keeps the reference and the dictionary
			// keys by value. Changing a stored record afterwards would change its key.
			Add(record.Clone());
			record.FontIndex = 1;
			// From index 1 on, these style records set every Uses flag except font.
			record.UsesFormat = true;
			record.UsesFont = false;
			record.UsesAlignment = true;
			record.UsesBorder = true;
			record.UsesPattern = true;
			record.UsesProtection = true;
			// Records 1-2 are equal, as are 3-4 and 5-14. The dictionary keeps only the first
			// index of each run, but all of them stay in the list.
			Add(record.Clone());
			Add(record.Clone());
			record.FontIndex = 2;
			Add(record.Clone());
			Add(record.Clone());
			record.FontIndex = 0;
			Add(record.Clone());
			Add(record.Clone());
			Add(record.Clone());
			Add(record.Clone());
			Add(record.Clone());
			Add(record.Clone());
			Add(record.Clone());
			Add(record.Clone());
			Add(record.Clone());
			Add(record.Clone());
			record = new XfRecord();
			record.IsStyle = false;
			record.FormatIndex = 0;
			record.ParentIndex = 0;
			record.IsLocked = true;
			record.VerticalAlignment = XFRecord8_vAlignments.Bottom;
			record.PatternForeColor = 0;
			record.PatternBackColor = 0;
			record.HasDefaultPattern = true;
			record.ReservedFlag = true;
			Add(record);
			record = null;
			// Machines with a Japanese culture get their own table of built-in format indexes.
			ushort[] formatIndexes = CultureInfo.CurrentCulture.LCID == SheetConversions.JAPANESE_LCID ? SheetConversions.DEFAULT_BUILTINSTYLES_FORMATINDEXES_JP : SheetConversions.DEFAULT_BUILTINSTYLES_FORMATINDEXES;
			foreach (ushort formatIndex in formatIndexes)
			{
				if (record == null)
				{
					record = new XfRecord();
					record.IsStyle = true;
					record.ParentIndex = 4095;
					record.IsLocked = true;
					record.VerticalAlignment = XFRecord8_vAlignments.Bottom;
					record.PatternForeColor = 0;
					record.PatternBackColor = 0;
					record.HasDefaultPattern = true;
					record.ReservedFlag = true;
					record.FontIndex = 1;
					// 63488 is 0xF800: the font, alignment, border, pattern and protection Uses
					// flags are on and format is off. The clones below differ only in FormatIndex.
					record.AttributeFlags = 63488;
				}
				else
				{
					record = record.Clone();
				}
				record.FormatIndex = formatIndex;
				Add(record);
			}
		}

		/// <summary>
		/// Always appends and returns the new index. Only the first of several equal records enters
		/// the dictionary, so IndexOf returns that earliest index.
		/// </summary>
		internal ushort Add(XfRecord record)
		{
			records.Add(record);
			var index = (ushort)(records.Count - 1);
			if (!workbook.r_dictionary.TryGetValue(record, out var _))
			{
				workbook.r_dictionary.Add(record, index);
			}
			return index;
		}

		/// <summary>
		/// Looks the record up by value through the dictionary, not by reference; returns -1 when
		/// no equal record was added.
		/// </summary>
		internal int IndexOf(XfRecord record)
		{
			if (workbook.r_dictionary.TryGetValue(record, out var value))
			{
				return value;
			}
			return -1;
		}

		internal XfRecord GetRecord(int index)
		{
			return records[index];
		}

		private void ResetToDefaultStyle(XfRecord record)
		{
			if (record == null)
			{
				record = new XfRecord();
			}
			record.FontIndex = 0;
			record.FormatIndex = 0;
			record.IsLocked = true;
			record.IsStyle = true;
			record.ParentIndex = 4095;
			record.VerticalAlignment = XFRecord8_vAlignments.Bottom;
			record.HasDefaultPattern = true;
			record.ReservedFlag = true;
		}

		internal void Clear()
		{
			if (records != null)
			{
				records.Clear();
			}
			if (writtenRecords != null)
			{
				writtenRecords.Clear();
			}
		}

		internal int Count
		{
			get
			{
				return records.Count;
			}
		}

		/// <summary>
		/// Sets each Uses flag when the record differs from its parent in that area; parent index
		/// 4095 means no parent, so record 0 is used. For example, a record with the same font as
		/// record 0 but another format gets UsesFont cleared and UsesFormat set. UsesBorder is
		/// always set, and the parent index must already exist.
		/// </summary>
		internal void UpdateUsedAttributes(XfRecord record)
		{
			XfRecord parentInformation = null;
			if (record.ParentIndex.Equals((ushort)4095))
			{
				parentInformation = GetRecord(0);
			}
			else
			{
				parentInformation = GetRecord(record.ParentIndex);
			}
			if (record.FormatIndex.Equals(parentInformation.FormatIndex))
			{
				record.UsesFormat = false;
			}
			else
			{
				record.UsesFormat = true;
			}
			if (record.FontIndex.Equals(parentInformation.FontIndex))
			{
				record.UsesFont = false;
			}
			else
			{
				record.UsesFont = true;
			}
			if (record.HorizontalAlignment.Equals(parentInformation.HorizontalAlignment) && record.WrapText.Equals(parentInformation.WrapText) && record.VerticalAlignment.Equals(parentInformation.VerticalAlignment) && record.Rotation.Equals(parentInformation.Rotation))
			{
				record.UsesAlignment = false;
			}
			else
			{
				record.UsesAlignment = true;
			}
			record.UsesBorder = true;
			if (record.PatternForeColor.Equals(parentInformation.PatternForeColor) && record.PatternBackColor.Equals(parentInformation.PatternBackColor) && record.HasDefaultPattern.Equals(parentInformation.HasDefaultPattern) && record.FillPattern.Equals(parentInformation.FillPattern))
			{
				record.UsesPattern = false;
			}
			else
			{
				record.UsesPattern = true;
			}
			if (record.IsLocked.Equals(parentInformation.IsLocked) && record.IsHidden.Equals(parentInformation.IsHidden))
			{
				record.UsesProtection = false;
			}
			else
			{
				record.UsesProtection = true;
			}
		}

		/// <summary>
		/// Stores a cell format and returns its index, reusing an equal record when one exists so
		/// repeated styles share one XF.
		/// </summary>
		internal ushort AddCellFormat(XfRecord source)
		{
			XfRecord record = source.Clone();
			record.ParentIndex = 0;
			// Reads the source's flag before it is recomputed. A format that did not use a pattern
			// gets default pattern colours, so it can match records that differ only there.
			if (record.UsesPattern.Equals(false))
			{
				record.PatternForeColor = 0;
				record.PatternBackColor = 0;
				record.HasDefaultPattern = true;
			}
			record.PivotButton = false;
			record.ReservedFlag = false;

			// The flags must be recomputed before the lookup because Equals compares them.
			UpdateUsedAttributes(record);
			int index = IndexOf(record);
			if (index != -1)
			{
				return (ushort)index;
			}
			return Add(record);
		}

		/// <summary>
		/// A weighted mismatch score for picking a substitute; smaller is closer. Format and the
		/// style flag cost 100,000,000 each, parent 33,333,333 and font 25,000,000, while four
		/// border styles together cost only 400,000. So matching font and format outweighs matching
		/// borders or colours.
		/// </summary>
		private uint Distance(XfRecord x, XfRecord y)
		{
			uint result = 0u;
			if (!x.FontIndex.Equals(y.FontIndex))
			{
				result = 25000000u;
			}
			if (!x.FormatIndex.Equals(y.FormatIndex))
			{
				result = (uint)((int)result + 100000000);
			}
			if (!x.IsLocked.Equals(y.IsLocked))
			{
				result = (uint)((int)result + 100000);
			}
			if (!x.IsHidden.Equals(y.IsHidden))
			{
				result = (uint)((int)result + 100000);
			}
			if (!x.IsStyle.Equals(y.IsStyle))
			{
				result = (uint)((int)result + 100000000);
			}
			if (!x.ParentIndex.Equals(y.ParentIndex))
			{
				result = (uint)((int)result + 33333333);
			}
			if (!x.HorizontalAlignment.Equals(y.HorizontalAlignment))
			{
				result += 10000u;
			}
			if (!x.WrapText.Equals(y.WrapText))
			{
				result += 10000u;
			}
			if (!x.VerticalAlignment.Equals(y.VerticalAlignment))
			{
				result += 10000u;
			}
			if (!x.Rotation.Equals(y.Rotation))
			{
				// Rotation costs 100 per unit of difference; for example, 45 against 90 adds
				// 4,500.
				result += (uint)(Math.Abs(x.Rotation - y.Rotation) * 100);
			}
			if (!x.UsesAlignment.Equals(y.UsesAlignment))
			{
				result = (uint)((int)result + 10000);
			}
			if (!x.UsesFont.Equals(y.UsesFont))
			{
				result = (uint)((int)result + 10000);
			}
			if (!x.UsesFormat.Equals(y.UsesFormat))
			{
				result = (uint)((int)result + 10000);
			}
			if (!x.UsesBorder.Equals(y.UsesBorder))
			{
				result = (uint)((int)result + 10000);
			}
			if (!x.UsesPattern.Equals(y.UsesPattern))
			{
				result = (uint)((int)result + 10000);
			}
			if (!x.UsesProtection.Equals(y.UsesProtection))
			{
				result = (uint)((int)result + 10000);
			}
			if (!x.LeftBorderStyle.Equals(y.LeftBorderStyle))
			{
				result = (uint)((int)result + 100000);
			}
			if (!x.RightBorderStyle.Equals(y.RightBorderStyle))
			{
				result = (uint)((int)result + 100000);
			}
			if (!x.TopBorderStyle.Equals(y.TopBorderStyle))
			{
				result = (uint)((int)result + 100000);
			}
			if (!x.BottomBorderStyle.Equals(y.BottomBorderStyle))
			{
				result = (uint)((int)result + 100000);
			}
			result = (uint)((int)result + (int)ColorDistance(x.LeftBorderColor, y.LeftBorderColor));
			result = (uint)((int)result + (int)ColorDistance(x.RightBorderColor, y.RightBorderColor));
			result = (uint)((int)result + (int)ColorDistance(x.TopBorderColor, y.TopBorderColor));
			result = (uint)((int)result + (int)ColorDistance(x.BottomBorderColor, y.BottomBorderColor));
			// Pattern colours count only when both records agree on the default-pattern bit, with
			// foreground weighted 3 and background weighted 2.
			if (!x.HasDefaultPattern.Equals(y.HasDefaultPattern))
			{
				result = (uint)((int)result + 1000);
			}
			else
			{
				result = (uint)((int)result + (int)(3u * ColorDistance(x.PatternForeColor, y.PatternForeColor)));
				result = (uint)((int)result + (int)(2u * ColorDistance(x.PatternBackColor, y.PatternBackColor)));
			}
			if (!x.FillPattern.Equals(y.FillPattern))
			{
				result = (uint)((int)result + 100000);
			}
			if (!x.PivotButton.Equals(y.PivotButton))
			{
				result = (uint)((int)result + 55);
			}
			if (!x.ReservedFlag.Equals(y.ReservedFlag))
			{
				result = (uint)((int)result + 10);
			}
			return result;
		}

		/// <summary>
		/// indexMap needs an entry for every stored record. For xlsx the fill and border indexes
		/// are registered first because the matching compares them.
		/// </summary>
		internal void BuildIndexMap(ushort[] indexMap, FileFormat format)
		{
			if (format == FileFormat.Xlsx)
			{
				RegisterFillsAndBorders();
				BuildXlsxIndexMap(indexMap);
			}
			else
			{
				BuildBiffIndexMap(indexMap);
			}
		}

		private void BuildBiffIndexMap(ushort[] indexMap)
		{
			writtenRecords.Clear();
			int recordCount = records.Count;
			int index = 0;
			int count = 0;
			// Counts references to each stored index from compacted column infos, built-in styles,
			// rows and cells. Unused records past the first 16 are not written.
			int[] usage = new int[recordCount];

			List<ColumnInfo> columnInfos = new List<ColumnInfo>();
			foreach (DDSheet sheet in OwnerWorkbook.Sheets)
			{
				sheet.ColInfos.Compact(columnInfos);
			}

			foreach (ColumnInfo columnInfo in columnInfos)
			{
				usage[columnInfo.xfIndex]++;
			}
			columnInfos.Clear();
			columnInfos = null;
			foreach (BuiltInStyle style in OwnerWorkbook.GetBuiltInStyles())
			{
				// Only the low 12 bits of indexXF are an XF index.
				int styleIndex = style.indexXF & 0xFFF;
				usage[styleIndex]++;
			}
			foreach (DDSheet sheet in OwnerWorkbook.Sheets)
			{
				foreach (SheetRow row in sheet.BiffRows)
				{
					usage[row.xfIndex]++;
					foreach (BiffCellBase cell in row.BiffCells)
					{
						usage[cell.XFIndex]++;
					}
				}
			}
			count = records.Count;
			index = 0;
			// The first 16 records are always written at their own index, used or not.
			while (index < 16)
			{
				indexMap[index] = (ushort)index;
				writtenRecords.Add(records[index]);
				index++;
			}
			int nextIndex = 16;
			for (index = 16; index < count; index++)
			{
				if (usage[index] != 0)
				{
					indexMap[index] = (ushort)nextIndex;
					nextIndex++;
					writtenRecords.Add(records[index]);
					// Stops once 800 records are written. The loop index still points at the
					// record just written, hence the increment in the next loop.
					if (MAXIMUM_ALLOWED_XFRECS_IN_BIFF == nextIndex)
					{
						break;
					}
				}
			}
			int bestIndex = 0;
			// Each used record left over maps to the written record with the lowest Distance; on a
			// tie the earlier record wins. Unused records get no map entry.
			for (index++; index < count; index++)
			{
				if (usage[index] != 0)
				{
					XfRecord record = records[index];
					uint bestDistance = uint.MaxValue;
					// This loop runs only after the cap is hit, so exactly 800 written records
					// exist.
					for (int i = 0; i < 800; i++)
					{
						XfRecord candidate = writtenRecords[i];
						uint distance = Distance(record, candidate);
						if (distance < bestDistance)
						{
							bestIndex = i;
							bestDistance = distance;
						}
					}
					indexMap[index] = (ushort)bestIndex;
				}
			}
		}

		/// <summary>
		/// Every record gets its border registered, and BorderIndex is set to the value AddItem
		/// returns. FillIndex is set only for records with UsesPattern.
		/// </summary>
		private void RegisterFillsAndBorders()
		{
			foreach (XfRecord record in records)
			{
				if (record.UsesPattern)
				{
					PatternFill fill = new PatternFill
					{
						BackColor = record.PatternBackColor,
						ForeColor = record.PatternForeColor,
						PatternType = (PatternType)record.FillPattern
					};
					record.FillIndex = (ushort)workbook.Fills.AddItem(fill);
				}
				var border = new BorderRecord();
				border.Bottom.Color = record.BottomBorderColor;
				border.Bottom.Style = record.BottomBorderStyle;
				border.Left.Color = record.LeftBorderColor;
				border.Left.Style = record.LeftBorderStyle;
				border.Top.Color = record.TopBorderColor;
				border.Top.Style = record.TopBorderStyle;
				border.Right.Color = record.RightBorderColor;
				border.Right.Style = record.RightBorderStyle;
				border.Diagonal.Color = record.DiagonalBorderColor;
				border.Diagonal.Style = (BorderLineStyle)(short)record.DiagonalBorderStyle;
				// The two diagonal flag bits become the up and down booleans.
				switch ((BorderDiagonalStyles)(byte)record.DiagonalFlags)
				{
				case BorderDiagonalStyles.Both:
					border.DiagonalDown = true;
					border.DiagonalUp = true;
					break;
				case BorderDiagonalStyles.Down:
					border.DiagonalDown = true;
					border.DiagonalUp = false;
					break;
				case BorderDiagonalStyles.Up:
					border.DiagonalDown = false;
					border.DiagonalUp = true;
					break;
				case BorderDiagonalStyles.None:
					border.DiagonalDown = false;
					border.DiagonalUp = false;
					break;
				}
				record.BorderIndex = (ushort)workbook.Borders.AddItem(border);
			}
		}

		/// <summary>
		/// Record 0 is always written first. Each later record maps to the first written record it
		/// MatchesXlsxStyle, or else is appended. For example, records A, B, C where C matches A
		/// give the map 0, 1, 0 and written A, B. An empty collection leaves the list empty.
		/// </summary>
		private void BuildXlsxIndexMap(ushort[] indexMap)
		{
			int count = records.Count;
			// A new list replaces the old one, so earlier references to WrittenRecords keep the
			// previous contents.
			writtenRecords = new List<XfRecord>();
			if (count == 0)
			{
				return;
			}
			writtenRecords.Add(records[0]);
			indexMap[0] = 0;
			int index = 1;
			while (index < count)
			{
				XfRecord record = records[index];
				int writtenCount = writtenRecords.Count;
				bool found = false;
				for (int i = 0; i < writtenCount; i++)
				{
					XfRecord written = writtenRecords[i];
					if (record.MatchesXlsxStyle(written))
					{
						indexMap[index] = (ushort)i;
						found = true;
						break;
					}
				}
				if (!found)
				{
					indexMap[index] = (ushort)writtenCount;
					writtenRecords.Add(record);
				}
				index++;
			}
		}

		/// <summary>
		/// Returns zero only for equal palette colours. Otherwise each channel ratio (1+a)/(1+b) is
		/// turned to be at least 1, the three ratios are multiplied, and the product is truncated.
		/// Channels 255 and 0 give a factor of 256, while colours that differ slightly can still
		/// come out as 1.
		/// </summary>
		private uint ColorDistance(ushort first, ushort second)
		{
			PaletteColor color = OwnerWorkbook.GetColor(first);
			PaletteColor color2 = OwnerWorkbook.GetColor(second);
			if (color2 == color)
			{
				return 0u;
			}
			float redRatio = 1f + ColorChannels.GetRValue(color);
			float greenRatio = 1f + ColorChannels.GetGValue(color);
			float blueRatio = 1f + ColorChannels.GetBValue(color);
			redRatio /= (1f + ColorChannels.GetRValue(color2));
			greenRatio /= (1f + ColorChannels.GetGValue(color2));
			blueRatio /= (1f + ColorChannels.GetBValue(color2));
			float distance = 1f;
			if (redRatio > 1f)
			{
				distance *= redRatio;
			}
			else
			{
				distance /= redRatio;
			}
			if (greenRatio > 1f)
			{
				distance *= greenRatio;
			}
			else
			{
				distance /= greenRatio;
			}
			if (blueRatio > 1f)
			{
				distance *= blueRatio;
			}
			else
			{
				distance /= blueRatio;
			}
			return (uint)distance;
		}
	}
}
