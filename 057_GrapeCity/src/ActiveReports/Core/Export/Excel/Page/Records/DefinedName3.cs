/*
 * Describes a named formula with a visibility flag, and finds the name's position by counting
 * through the keys of a dictionary it shares with other names.
 */
using System.Collections;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	internal class DefinedName3
	{
		private string theName;
		private IDictionary names;
		private Formula2 formula;
		private bool visible = true;

		public DefinedName3(IDictionary names)
		{
			this.names = names;
		}

		public string TheName
		{
			get
			{
				return theName;
			}
			set
			{
				theName = value;
			}
		}

		/// <summary>
		/// Walks the keys in the dictionary's enumeration order and returns the zero-based position
		/// of the first key equal to TheName, or -1 when no key matches.
		/// </summary>
		public int Index
		{
			get
			{
				int count = 0;
				foreach (string name in names.Keys)
				{
					if (name == TheName)
					{
						return count;
					}

					count++;
				}

				return -1;
			}
		}

		public Formula2 Formula
		{
			get
			{
				return formula;
			}
			set
			{
				formula = value;
			}
		}

		public bool Visible
		{
			get
			{
				return visible;
			}
			set
			{
				visible = value;
			}
		}
	}
}
