/*
 * Wraps one tablix body cell for the designer, exposing its contents through a
 * CellContentsDesigner and its AutoMergeMode as a Layout property. A collection type builds one
 * such designer per cell of a row. The contents wrapper is rebuilt whenever the model's
 * CellContents value changes through its property descriptor.
 */
using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix
{
	internal sealed class TxBodyCellDesigner: ItemDesignerBase, IItemDesigner<TablixCell>
	{
		private CellContentsDesigner _cellContents;

		public TxBodyCellDesigner(TablixCell tablixBodyCell)
		{
			if (tablixBodyCell == null)
				throw new ArgumentException(nameof(tablixBodyCell));
			Component = tablixBodyCell;
			// Null contents give a null wrapper rather than an empty one.
			_cellContents = tablixBodyCell.CellContents != null
				? new CellContentsDesigner(tablixBodyCell.CellContents)
				: null;
			AddProperty(this, x => x.CellContents, BrowsableAttribute.No);
			// Unlike the hidden properties registered here, AutoMergeMode is given a category, a
			// resource-based display name and a description.
			AutoMergeProperty = AddProperty(Component, x => x.AutoMergeMode, Categories.Layout,
				new DescriptionAttribute(CommonResources.PropertyAutoMergeModeDescription),
				new DisplayNameAttribute(CommonResources.PropertyAutoMergeMode), Attributes.Get<object, DefaultValueAttribute>(false));
			ComponentCellContentsProperty = AddProperty(tablixBodyCell, x => x.CellContents, BrowsableAttribute.No);
			// Keeps the CellContents wrapper in step when the model's contents are replaced
			// through this descriptor.
			ComponentCellContentsProperty.AddValueChanged(Component, ComponentCellContentsPropertyChanged);
		}

		public override bool SkipComponentChanged => true;

		[Browsable(false)]
		public TablixCell Component { get; private set; }

		public CellContentsDesigner CellContents
		{
			get => _cellContents;
			private set => _cellContents = value;
		}

		public PropertyDescriptor ComponentCellContentsProperty { get; private set; }

		public PropertyDescriptor AutoMergeProperty { get; private set; }

		private void ComponentCellContentsPropertyChanged(object sender, EventArgs eventArgs)
		{
			CellContents = Component.CellContents != null ? new CellContentsDesigner(Component.CellContents) : null;
		}
	}

	/// <summary>
	/// Built over a row's TablixCells list; a null list throws.
	/// </summary>
	internal sealed class TxBodyCellCollection: DesignCollection<TablixCell, TxBodyCellDesigner>
	{
		public TxBodyCellCollection(System.Collections.Generic.IList<TablixCell> members, ISite site)
		{
			if (members == null)
				throw new ArgumentNullException(nameof(members));
			Site = site;
			Initialize(members);
		}

		public override bool SkipComponentChanged => true;
	}
}
