/*
 * A handle to a shared entry in a NumberFormatTable. Construction registers one reference with the
 * table, and so does each clone. Setting Format asks the table for the entry that matches the new
 * string and switches to it. Equals compares format strings and throws InvalidCastException for
 * other types.
 */
using System;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	internal sealed class NumberFormatItem : ICloneable
	{
		private NumberFormatTable table;
		internal NumberFormatTable.Entry item;

		internal NumberFormatItem(NumberFormatTable table, NumberFormatTable.Entry format)
		{
			item = format;
			this.table = table;
			table.AddReference(format);
		}

		object ICloneable.Clone()
		{
			return new NumberFormatItem(table, item);
		}

		public NumberFormatItem Clone()
		{
			return new NumberFormatItem(table, item);
		}

		public string Format
		{
			get
			{
				return item.Format;
			}
			set
			{
				item = table.ChangeFormat(item, value);
			}
		}

		public int Index => item.Index;

	    public override int GetHashCode()
		{
			return item.GetHashCode();
		}

		public override bool Equals(object obj)
		{
			NumberFormatItem format = (NumberFormatItem)obj;

			if (format == null)
			{
				return false;
			}

			return item.Format.Equals(format.item.Format);
		}
	}
}
