/*
 * Lists hyperlinks either for a whole worksheet or for one cell range, depending on which
 * constructor is used; _sheet stays null in the worksheet case. Reads go through _hyperlinks, the
 * list taken from the chosen source, and wrap each HyperlinkInfo in a new Hyperlink2. Creation
 * always adds the new entry to the worksheet's own list, and RemoveHyperlink afterwards refreshes
 * _hyperlinks from the same source the constructor used.
 */
using GrapeCity.SharpCells;
using System;
using System.Collections;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records 
{
    internal sealed class Hyperlinks : IEnumerable
    {
        /// <summary>
        /// Set only by the range constructor. A null value marks a worksheet-level collection,
        /// which RemoveHyperlink relies on.
        /// </summary>
        private CellRange3 _sheet;
        private IList _hyperlinks;
        private Workbook3 _workbook;
        private Worksheet4 _worksheetImpl;
        internal Hyperlinks(Worksheet4 sheet)
        {
            _workbook = sheet.Workbook;
            _worksheetImpl = sheet;
            _hyperlinks = sheet.Hyperlinks;
        }

        internal Hyperlinks(CellRange3 sheet)
        {
            _sheet = sheet;
            _worksheetImpl = sheet.Worksheet.wsImpl;
            _workbook = _worksheetImpl.Workbook;
            // Takes the range's list, so Count and the indexer cover only the links that the range
            // reports.
            _hyperlinks = sheet.range.Hyperlinks;
        }

        public int Count
        {
            get
            {
                return _hyperlinks.Count;
            }
        }

        public Hyperlink2 this[int index]
        {
            get
            {
                // One-based: this[1] wraps list entry 0.
                return new Hyperlink2((HyperlinkInfo)_hyperlinks[index - 1]);
            }
        }

        public Hyperlink2 Add(CellRange3 anchor, string address, string subAddress, string screenTip, string textToDisplay)
        {
            return CreateHyperlink(anchor.range, address, subAddress, screenTip, textToDisplay);
        }


        internal Hyperlink2 CreateHyperlink(Range anchor, string address, string subAddress, string screenTip, string textToDisplay)
        {
            // Public creation always applies the hyperlink cell style; CreateHyperlinkCore can be
            // called with false to skip it.
            return CreateHyperlinkCore(anchor, address, subAddress, screenTip, textToDisplay, true);
        }
        internal Hyperlink2 CreateHyperlinkCore(Range anchor, string address, string subAddress, string screenTip, string textToDisplay, bool setStyle)
        {
            CellRange4 location = default(CellRange4);
            // Converts the anchor's origin and size into inclusive corner cells. An anchor at row
            // 3, column 2 that is 2 high and 3 wide gives Cell1 (3,2) and Cell2 (3+2-1, 2+3-1) =
            // (4,4).
            location.Cell1.Row.Index = anchor.Row;
            location.Cell1.Col.Index = anchor.Column;
            location.Cell2.Row.Index = anchor.Row + anchor.Height - 1;
            location.Cell2.Col.Index = anchor.Column + anchor.Width - 1;
            HyperlinkInfo hlink = new HyperlinkInfo(_worksheetImpl, location);
            hlink.Address = address;
            hlink.SubAddress = subAddress;
            hlink.ScreenTip = screenTip;
            hlink.TextToDisplay = textToDisplay;


            // The anchor's value is overwritten with the display text, so existing content in the
            // anchor is replaced.
            anchor.Value = textToDisplay;
            if (setStyle == true)
            {
                // Takes the StyleXf of the entry named "Hyperlink" in the workbook's SharedStrings
                // and makes it the anchor's style parent.
                anchor.SetStyleParent(_workbook.SharedStrings["Hyperlink"].StyleXf);
            }
            // The entry is added to the worksheet's list regardless of which constructor built
            // this collection.
            _worksheetImpl.Hyperlinks.Add(hlink);
            return new Hyperlink2(hlink);
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return new HyperlinkEnumerator(_hyperlinks.GetEnumerator());
        }


        private class HyperlinkEnumerator : IEnumerator
        {
            private IEnumerator ParentEnumerator;
            public HyperlinkEnumerator(IEnumerator parentEnumerator)
            {
                ParentEnumerator = parentEnumerator;
            }
            #region IEnumerator Members

            public void Reset()
            {
                ParentEnumerator.Reset();
            }


            public object Current
            {
                get
                {
                    return new Hyperlink2((HyperlinkInfo)ParentEnumerator.Current);
                }
            }

            public bool MoveNext()
            {
                return ParentEnumerator.MoveNext();
            }

            #endregion
        }


        internal void RemoveHyperlink(Hyperlink2 v)
        {
            // The list holds HyperlinkInfo entries, not wrappers: the wrapper removes its entry.
            v.Delete();
            // Re-reads _hyperlinks from the source the constructor chose, so later Count and
            // indexer calls see the list as it is after the removal.
            if (_sheet == null)
                _hyperlinks = _worksheetImpl.Hyperlinks;
            else
                _hyperlinks = _sheet.range.Hyperlinks;
        }
    }
}
