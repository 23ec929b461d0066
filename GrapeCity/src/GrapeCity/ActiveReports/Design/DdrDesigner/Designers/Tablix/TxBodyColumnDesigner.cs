/*
 * Designer wrapper for one tablix body column that keeps a hidden Width descriptor, plus a
 * collection type that builds one wrapper per column of a body.
 */
using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix
{
	internal sealed class TxBodyColumnDesigner: ItemDesignerBase, IItemDesigner<TablixColumn>
	{
		public TxBodyColumnDesigner(TablixColumn tablixBodyColumn)
		{
			if (tablixBodyColumn == null)
				throw new ArgumentException(nameof(tablixBodyColumn));
			Component = tablixBodyColumn;
			WidthProperty = AddProperty(tablixBodyColumn, x => x.Width, BrowsableAttribute.No);
		}

		public override bool SkipComponentChanged => true;

		[Browsable(false)]
		public TablixColumn Component { get; private set; }

		public PropertyDescriptor WidthProperty { get; private set; }

		/// <summary>
		/// Goes through WidthProperty instead of assigning Component.Width, so the edit follows the
		/// same path as other descriptor-based property changes.
		/// </summary>
		public void SetWidth(Length value)
		{
			WidthProperty.SetValue(Component, value);
		}
	}

	internal sealed class TxBodyColumnCollection: DesignCollection<TablixColumn, TxBodyColumnDesigner>
	{
		public TxBodyColumnCollection(System.Collections.Generic.IList<TablixColumn> members, ISite site)
		{
			if (members == null)
				throw new ArgumentNullException(nameof(members));
			Site = site;
			Initialize(members);
		}

		public override bool SkipComponentChanged => true;
	}
}
