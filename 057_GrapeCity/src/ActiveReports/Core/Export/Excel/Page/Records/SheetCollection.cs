/*
 * Ordered list of template sheets that raises SheetNameChanged on add, remove and rename. The
 * event carries the old and new names, with null on the side that does not exist. Name lookup is a
 * linear, case-sensitive search that returns the first match. Sheet names are also offered through
 * ISheetNameProvider, and 3D formula updates are forwarded to every FormulaSheet.
 */
using System;
using System.Collections;
using System.Globalization;

using GrapeCity.SharpCells;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	internal class TemplateSheetCollection: IEnumerable, ISheetNameProvider
	{
		public WorksheetBase Add(WorksheetBase newSheet)
		{
			list.Add(newSheet);
			// Unlike Rename, Add does not reject a duplicate name; lookups then find the earlier
			// sheet.
			OnSheetNameChanged(new SheetNameEventArgs (null, newSheet.Name));
			return newSheet;
		}

		public void Remove(string name)
		{
			WorksheetBase sheet = this[name];
			list.Remove(sheet);
			OnSheetNameChanged(new SheetNameEventArgs (name, null));
		}

		public void Remove(int index)
		{
			// The sheet is fetched before removal so its name can go into the event.
			WorksheetBase sheet = this[index];
			list.RemoveAt(index);
			OnSheetNameChanged(new SheetNameEventArgs (sheet.Name, null));
		}

		public void Rename(string oldName, string newName)
		{
			// Renaming to an existing name, the same name included, throws; oldName must exist, or
			// the assignment below fails on null.
			if (Contains(newName))
				throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, ResourceStrings.GetString("AlreadyAdded"), "Sheet with name \"" + newName + "\" already added"));

			this[oldName].Name = newName;
			OnSheetNameChanged(new SheetNameEventArgs (oldName, newName));
		}

		public event System.EventHandler<SheetNameEventArgs> SheetNameChanged;
		
		public event System.EventHandler<SheetNameEventArgs> NameNameChanged;
		

		private System.Collections.ArrayList list = new System.Collections.ArrayList();

		public WorksheetBase this[int index]
		{
			get { return list[index] as WorksheetBase; }
		}

		public WorksheetBase this[string name]
		{
			get
			{
				foreach (WorksheetBase chartSheet in list)
				{
					// String == is ordinal, so names differing only in case do not match.
					if (chartSheet.Name == name)
						return chartSheet;
				}
				return null;
			}
		}

		public int Count
		{
			get { return list.Count; }
		}

		public bool Contains(string name)
		{
			return this[name] != null;
		}

		public System.Collections.IEnumerator GetEnumerator()
		{
			return list.GetEnumerator();
		}

		string[] ISheetNameProvider.SheetNames
		{
			get
			{
				// Names are returned in list order as a new array on each call.
				string[] result = new string[this.Count];
				for (int i = 0; i < this.Count; i++)
				{
					result[i] = this[i].Name;
				}
				return result;
			}
		}

		protected virtual void OnSheetNameChanged(SheetNameEventArgs e)
		{
			if (SheetNameChanged != null)
				SheetNameChanged(this, e);
		}

		protected virtual void OnSheetRenamed(SheetNameEventArgs e)
		{
			if (NameNameChanged != null)
				NameNameChanged(this, e);
		}

        /// <summary>
        /// Forwards to every FormulaSheet in the list, including updated itself; other sheet types
        /// are skipped.
        /// </summary>
        public void Insert3dFormulas(CellRangeReference reference, ShiftDirection shift, bool grow, FormulaSheet updated)
		{
			foreach (WorksheetBase g in list)
			{
				if (g is FormulaSheet)
				{
					((FormulaSheet)g).Insert3dFormulas(reference, shift, grow, updated);
				}
			}
		}

		public void Shift3dFormulas(int count, ShiftDirection shift, FormulaSheet updated)
		{
			foreach (WorksheetBase g in list)
			{
				if (g is FormulaSheet)
				{
					((FormulaSheet)g).Shift3dFormulas(count, shift, updated);
				}
			}			
		}

		public void ChangeSheet3dFormulas(FormulaSheet oldSheet, FormulaSheet newSheet)
		{
			foreach (WorksheetBase g in list)
			{
				if (g is FormulaSheet)
				{
					((FormulaSheet)g).ChangeSheet3dFormulas(oldSheet, newSheet);
				}
			}
		}
	}
}
