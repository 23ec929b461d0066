// Written for the build: the indicator table screens that SlpMain's menu opens (items, blends,
// manufacturers, tares, free messages, instructions, operators) are not in this tree. This is their
// common form: the common table screen's list with Add, Modify and Delete, and the members of the
// pick list that MainForm.ShowRefDialog sets and reads.
using Teltavik.Slp.SlpClientTools;

namespace Teltavik.Slp.SlpClientTools.Indicator
{
	/// <summary>
	/// Screen of the records of one indicator table.
	/// </summary>
	public class IzTableForm : TableEditForm
	{
		public SelectionListMode m_nSelectMode;
		public int m_nInitValue;
		public int m_nSelectedItem;

		/// <summary>
		/// Record number chosen in the list: the initial value, as nothing else chooses one here.
		/// </summary>
		public int GetSelectedRecNo()
		{
			return m_nSelectedItem;
		}
	}
}
