/*
 * Wraps a tablix cell's contents object for the designer. Its column and row span are registered
 * as hidden property descriptors. Writes to the spans go through those descriptors, while reads go
 * straight to the model object.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Borders;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.ViewModel.Formatting;
using GrapeCity.ActiveReports.PageReportModel;
using System;
using System.ComponentModel;
using System.Linq.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix
{
	internal sealed class CellContentsDesigner : ItemDesignerBase, IItemDesigner<CellContents>
	{
		public CellContentsDesigner(CellContents cellContents)
		{
			// A null cell is rejected before any descriptor is bound to it.
			if (cellContents == null)
				throw new ArgumentException(nameof(cellContents));

			Component = cellContents;

			ColSpanProperty = AddProperty<CellContents>(cellContents, x => x.ColSpan, BrowsableAttribute.No);
			RowSpanProperty = AddProperty<CellContents>(cellContents, x => x.RowSpan, BrowsableAttribute.No);
		}

		[Browsable(false)]
		public int ColSpan
		{
			get { return Component.ColSpan; }
			// Setting through the stored descriptor, not the model property, sends the write down
			// the same path the registered property uses.
			set { ColSpanProperty.SetValue(Component, value); }
		}

		[Browsable(false)]
		public int RowSpan
		{
			get { return Component.RowSpan; }
			set { RowSpanProperty.SetValue(Component, value); }
		}

		public readonly PropertyDescriptor ColSpanProperty;
		public readonly PropertyDescriptor RowSpanProperty;

		[Browsable(false)]
		public CellContents Component { get; private set; }
	}
}
