/*
 * Wraps one HyperlinkInfo entry. Address, e-mail subject, screen tip, sub-address and display text
 * forward to it directly. Range rebuilds a CellRange3 from the entry's stored cell location on
 * each read, and Delete takes the entry out of its worksheet's hyperlink list.
 */
using GrapeCity.SharpCells;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records 
{
    internal sealed class Hyperlink2
    {
         private HyperlinkInfo _HyperLink;
        

        internal Hyperlink2(HyperlinkInfo HyperLink)
        {
            _HyperLink = HyperLink;
        }

        public string Address
        {
            get
            {
                return _HyperLink.Address;
            }
            set
            {
                _HyperLink.Address = value;
            }
        }

        public string EmailSubject
        {
            get
            {
                return _HyperLink.EmailSubject;
            }
            set
            {
                _HyperLink.EmailSubject = value;
            }
        }

        public string Name
        {
            get
            {
                return _HyperLink.Name;
            }
        }

        public CellRange3 Range
        {
            get
            {
                Worksheet4 sheet = _HyperLink.Worksheet;
                CellRange4 location = _HyperLink.Location;
                // Turns the stored corner cells into a range on the entry's worksheet. Cell1 and
                // Cell2 are both inclusive, as Hyperlinks.CreateHyperlinkCore sets them, so a link
                // over rows 3-4 and columns 2-4 has Cell1 (3,2) and Cell2 (4,4).
                return new CellRange3(GrapeCity.ActiveReports.Core.Export.Excel.Page.Records.Range.GetRange(sheet, location.Cell1.Row.Index, location.Cell1.Col.Index, location.Cell2.Row.Index, location.Cell2.Col.Index));
            }
        }

        public string ScreenTip
        {
            get
            {
                return _HyperLink.ScreenTip;
            }
            set
            {
                _HyperLink.ScreenTip = value;
            }
        }

        public string SubAddress
        {
            get
            {
                return _HyperLink.SubAddress;
            }
            set
            {
                _HyperLink.SubAddress = value;
            }
        }

        public string TextToDisplay
        {
            get
            {
                return _HyperLink.TextToDisplay;
            }
            set
            {
                _HyperLink.TextToDisplay = value;
            }
        }

        public void Delete()
        {
            // Removes the underlying entry rather than this wrapper, since the list holds
            // HyperlinkInfo objects; wrappers made earlier for the same entry keep pointing at it.
            _HyperLink.Worksheet.Hyperlinks.Remove(_HyperLink);
        }
    }
}
