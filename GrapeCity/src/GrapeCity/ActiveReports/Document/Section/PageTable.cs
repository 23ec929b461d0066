using System;
using System.ComponentModel;
using System.Drawing;
using GrapeCity.ActiveReports.Document.Drawing;
using GrapeCity.ActiveReports.Core.Document;
using T=GrapeCity.ActiveReports.Core.Document.JaldaFen.Table;

namespace GrapeCity.ActiveReports.Document.Section
{
	/// <summary>
	/// Table wrapper to support working with tables via script.
	/// </summary>
	public class PageTable
	{
		/// <summary>
		/// Device context used by every layout pass that ResumeLayout and PerformLayout start; it
		/// is fixed when the wrapper is built.
		/// </summary>
		internal DeviceInfo DeviceInfo { get; private set; }

		internal PageTable(DeviceInfo deviceInfo, Table table)
		{
			DeviceInfo = deviceInfo;
			this.table = table;
		}

		#region Wrapped Properties
		/// <summary>
		/// Summary string for the table.  This string defines a summary of
		/// the table for screen reader products.
		/// </summary>
		[Category("Data")]
		public string Summary
		{
			get { return table.Attributes.Summary; }
			set { table.Attributes.Summary = value; }
		}

		/// <summary>
		/// Space within the borders of a cell.
		/// </summary>
		/// <value>This is an inches value of the cell padding.</value>
		[Category("Data")]
		public float CellPadding
		{
			// Returns the stored number even when the type is Auto, so after setting -1 the getter
			// gives the last inches value, not -1.
			get { return table.Attributes.CellPadding.Value; }
			set
			{
				// -1 is the sentinel for Auto; only the unit type changes and the previous inches
				// value is kept.
				if (-1 == value)
					table.Attributes.CellPadding.Type = T.UnitType.Auto;
				else
				{
					// The value is written before the type switches to Inches, so the pair is
					// consistent once the type changes.
					table.Attributes.CellPadding.Value = value;
					table.Attributes.CellPadding.Type = T.UnitType.Inches;
				}
			}
		}

		/// <summary>
		/// Space between borders of cells and table. Fast forward only.
		/// </summary>
		/// <value>This is an inches value of the cell spacing or Auto
		/// otherwise.</value>
		[Category("Data")]
		[DefaultValue(-1)]
		public float CellSpacing
		{
			get { return table.Attributes.CellSpacing.Value; }
			set
			{
				// Same -1 sentinel as CellPadding; -1 selects Auto and leaves the stored value as
				// it was.
				if (-1 == value)
					table.Attributes.CellSpacing.Type = T.UnitType.Auto;
				else
				{
					table.Attributes.CellSpacing.Value = value;
					table.Attributes.CellSpacing.Type = T.UnitType.Inches;
				}
			}
		}

		/// <summary>
		/// The border property on the HTML table element controls the style, width and
		/// color combination of frame and rules drawn on the table.
		/// This range is for the style which is usually the frame then rules.  Valid
		/// range is from 0 indicating no frame no rules to 9 indicating all frame and
		/// rules drawn.  The border is valid from 0 - 15 where the border is defined
		/// by the width then or'd with the style to provide the closest that MAPIEx
		/// will look.
		/// </summary>
		[Category("Appearance")]
		public Border Rules
		{
			get { return table.Attributes.Rules; }
			set { table.Attributes.Rules = value; }
		}

		/// <summary>
		/// The border property on the HTML table element controls the style, width and
		/// color combination of frame and rules drawn on the table.
		/// This range is for the width which is usually the frame then rules.  Valid
		/// range is from 0 indicating no frame no rules to 9 indicating all frame and
		/// rules drawn.  The border is valid from 0 .. 15 where the border is defined
		/// by the width then or'd with the style to provide the closest that MAPIEx
		/// will look.
		/// </summary>
		[Category("Appearance")]
		public Border Border
		{
			get { return table.Attributes.Border; }
			set { table.Attributes.Border = value; }
		}

		/// <summary>
		/// Layoutwise attributes of the table.
		/// </summary>
		public T.TableAttributes Attributes
		{
			get { return table.Attributes; }
		}

		/// <summary>
		/// Collection of Rows.
		/// </summary>
		public T.RowCollection Rows
		{
			get { return table.Rows; }
		}

		/// <summary>
		/// Collection of Columns.
		/// </summary>
		public T.ColumnCollection Columns
		{
			// Columns come from the base table, while Rows come from the wrapped table itself.
			get { return table.BaseTable.Columns; }
		}
		#endregion Wrapped Properties

		#region Private Variables
		private RectangleF bounds;
		/// <summary>
		/// Wrapped table object.
		/// </summary>
		private Table table;
		#endregion Private Variables


		#region Layout Attributes
		/// <summary>
		/// Bounds of the Table on the page;
		/// </summary>
		public RectangleF Bounds
		{
			get { return bounds; }
			set { bounds = value; }
		}
		#endregion Layout Attributes

		#region Internal Variables
		/// <summary>
		/// List of borderlines which are derived from Box annotation.
		/// </summary>
		public System.Collections.ArrayList BorderLines
		{
			// Write-only; the list is handed straight to the wrapped table and cannot be read back
			// through this wrapper.
			set { table.BorderLines = value; }
		}
		#endregion Internal Variables

		#region Methods
		/// <summary>
		/// Pair every call with ResumeLayout, which also runs a layout pass with DeviceInfo.
		/// </summary>
		public void SuspendLayout()
		{
			table.BaseTable.SuspendLayout();
		}

		public void ResumeLayout()
		{
			// Layout is resumed first, then forced at once, so the table is measured even if
			// nothing changed while suspended.
			this.table.BaseTable.ResumeLayout();
			this.table.BaseTable.PerformLayout(DeviceInfo);
		}

		public void PerformLayout()
		{
			this.table.BaseTable.PerformLayout(DeviceInfo);
		}
		#endregion Methods
	}
}
