// Written for the build: the list view sorter of Teltavik.Slp.UI.WinControls, with the members
// its callers in the SLP programs use.
using System.Collections;
using System.Globalization;
using System.Windows.Forms;

namespace Teltavik.Slp.UI.WinControls
{
	/// <summary>
	/// Sorts the items of a list view by the text of one column, read as text or as a whole
	/// number as ColumnModes gives for that column. Choosing the same column again reverses the
	/// order.
	/// </summary>
	public class ListViewItemComparer : IComparer
	{
		public enum ComparerMode
		{
			String,
			Integer,
		}

		private int nColumn = 0;
		private bool bDescending = false;
		private ComparerMode[] columnModes = new ComparerMode[0];

		/// <summary>
		/// Column to sort by.
		/// </summary>
		public int Column
		{
			get { return nColumn; }
			set
			{
				bDescending = value == nColumn ? !bDescending : false;
				nColumn = value;
			}
		}

		/// <summary>
		/// How each column is compared; a column past the end is compared as text.
		/// </summary>
		public ComparerMode[] ColumnModes
		{
			get { return columnModes; }
			set { columnModes = value ?? new ComparerMode[0]; }
		}

		public int Compare(object x, object y)
		{
			string sX = ColumnText((ListViewItem)x);
			string sY = ColumnText((ListViewItem)y);
			int nResult;
			long nX, nY;
			if (nColumn < columnModes.Length && columnModes[nColumn] == ComparerMode.Integer
				&& long.TryParse(sX, NumberStyles.Integer, CultureInfo.InvariantCulture, out nX)
				&& long.TryParse(sY, NumberStyles.Integer, CultureInfo.InvariantCulture, out nY))
				nResult = nX.CompareTo(nY);
			else
				nResult = string.Compare(sX, sY, System.StringComparison.CurrentCulture);
			return bDescending ? -nResult : nResult;
		}

		private string ColumnText(ListViewItem item)
		{
			return nColumn < item.SubItems.Count ? item.SubItems[nColumn].Text : "";
		}
	}
}
