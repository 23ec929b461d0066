// Written for the build: part of the command bars of Teltavik.Slp.UI.CommandBars, with the
// members its callers in the SLP programs use.
using System.Collections;

namespace Teltavik.Slp.UI.CommandBars
{
	/// <summary>
	/// The items of a ToolBarEx, kept as the buttons of the toolbar.
	/// </summary>
	public class ToolBarItemCollection : IEnumerable
	{
		private readonly ToolBarEx owner;

		internal ToolBarItemCollection(ToolBarEx owner)
		{
			this.owner = owner;
		}

		public int Count
		{
			get { return owner.Buttons.Count; }
		}

		public ToolBarItem this[int nIndex]
		{
			get { return (ToolBarItem)owner.Buttons[nIndex]; }
		}

		public void Add(ToolBarItem item)
		{
			owner.Buttons.Add(item);
			item.ToolBar = owner;
		}

		public void AddRange(ToolBarItem[] items)
		{
			foreach (ToolBarItem item in items)
				Add(item);
		}

		public IEnumerator GetEnumerator()
		{
			return owner.Buttons.GetEnumerator();
		}
	}
}
