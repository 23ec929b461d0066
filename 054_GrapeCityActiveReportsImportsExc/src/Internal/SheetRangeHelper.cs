/*
 * Turns A1-style references and workbook defined names into zero-based ranges with column and row
 * counts, and produces per-row heights. GetAreas parses each defined name through ParseRange,
 * which relies on ColumnIndex. RowsHeights yields heights without end, so a caller has to bound
 * it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;

namespace GrapeCity.ActiveReports.Imports.Excel.Internal
{
    internal static class SheetRangeHelper
    {
        /// <summary>
        /// The first alternative takes a sheet-prefixed absolute reference such as Sheet!$B$2:$D$5,
        /// and the second a plain reference such as B2:D5, which leaves Sheet empty.
        /// </summary>
        private static readonly Regex SheetRangeRegex = new Regex(@"^(?<Sheet>.*)!\$(?<StartColumn>[a-zA-Z]+)\$(?<StartRow>[0-9]+)(:\$(?<EndColumn>[a-zA-Z]+)\$(?<EndRow>[0-9]+))?|^(?<StartColumn>[a-zA-Z]+)(?<StartRow>[0-9]+)(:(?<EndColumn>[a-zA-Z]+)(?<EndRow>[0-9]+))?$", RegexOptions.Compiled);

        /// <summary>
        /// Start column and start row are zero-based, and the counts include both ends.
        /// </summary>
        public class Range
        {
            public string Sheet { get; private set; }

            public uint StartCol { get; private set; }

            public uint StartRow { get; private set; }

            public uint ColCount { get; private set; }

            public uint RowCount { get; private set; }

            public Range(string sheet, uint startCol, uint startRow, uint colCount, uint rowCount)
            {
                Sheet = sheet;
                StartCol = startCol;
                StartRow = startRow;
                ColCount = colCount;
                RowCount = rowCount;
            }
        }

        public struct NamedArea
        {
            public string Name;
            public string Sheet;
            public uint StartCol;
            public uint StartRow;
            public uint ColCount;
            public uint RowCount;
        }

        /// <summary>
        /// Yields one height for each row index from 1 up, using the default for rows that are
        /// missing or have no height. Given row 2 with height 20, row 5 without one and a default
        /// of 15, it yields 15, 20, 15, 15, 15, followed by 15 without end.
        /// </summary>
        public static IEnumerable<DoubleValue> RowsHeights(IEnumerable<Row> rows, DoubleValue defaultRowHeightPt)
        {
            double defaultRowHeight = defaultRowHeightPt;
            uint prevIndex = 0;

            foreach (var row in rows.OrderBy(c => c.RowIndex.Value))
            {
                for (uint i = prevIndex + 1; i < row.RowIndex; i++)
                    yield return defaultRowHeight;

                prevIndex = row.RowIndex;
                yield return row.Height != null ? row.Height.Value : defaultRowHeight;
            }

            while (true)
                yield return defaultRowHeight;
        }

        /// <summary>
        /// Defined names whose text does not parse as a range are skipped.
        /// </summary>
        public static IEnumerable<NamedArea> GetAreas(this WorkbookPart workbookPart)
        {
            if (workbookPart.Workbook.DefinedNames == null)
                yield break;

            using (var definedNames = workbookPart.Workbook.DefinedNames.Elements<DefinedName>().GetEnumerator())
            {
                while (definedNames.MoveNext())
                {
                    var definedName = definedNames.Current;
                    var parsedRange = ParseRange(definedName.Text);

                    if (parsedRange != null)
                    {
                        yield return new NamedArea
                        {
                            Name = definedName.Name,
                            Sheet = parsedRange.Sheet,
                            StartCol = parsedRange.StartCol,
                            ColCount = parsedRange.ColCount,
                            RowCount = parsedRange.RowCount,
                            StartRow = parsedRange.StartRow
                        };
                    }
                }
            }
        }

        public static Range ParseRange(string range)
        {
            var rangeParts = SheetRangeRegex.Match(range);
            if (rangeParts.Groups.Count == 0)
                return null;
            // A failed match leaves StartColumn without captures, so null is returned.
            if (rangeParts.Groups["StartColumn"].Captures.Count == 0 || rangeParts.Groups["StartRow"].Captures.Count == 0)
                return null;
            var startRow = uint.Parse(rangeParts.Groups["StartRow"].Value);
            var startCol = ColumnIndex(rangeParts.Groups["StartColumn"].Value);
            // "$B$2:$D$5" gives start column 1, start row 1, 3 columns and 4 rows, and a reference
            // with no end part gives 1 by 1.
            return new Range(rangeParts.Groups["Sheet"].Value,
                startCol,
                startRow - 1,
                (rangeParts.Groups["EndColumn"].Success ? ColumnIndex(rangeParts.Groups["EndColumn"].Value) - startCol + 1 : (uint)1),
                (rangeParts.Groups["EndRow"].Success ? uint.Parse(rangeParts.Groups["EndRow"].Value) - startRow + 1 : (uint)1)
             );
        }

        /// <summary>
        /// Digits are removed, then the letters are read in base 26 with A as 1, and 1 is
        /// subtracted. "AB3" gives 1 * 26 + 2 - 1 = 27.
        /// </summary>
        private static uint ColumnIndex(string column)
        {
            return Regex.Replace(column, @"[\d]", string.Empty).ToUpper().Aggregate((uint)0, (acum, c) => acum * (26) + (c - 64u)) - 1;
        }

        public static uint GetColumnIndex(this Cell cell)
        {
            return ColumnIndex(cell.CellReference.Value);
        }
    }
}
