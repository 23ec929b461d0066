/*
 * Wraps one table cell for design-time editing and exposes its AutoMergeMode as a Layout property
 * with a localized name and description and a default of MergePolicy.Never.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq.Expressions;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table
{
	internal sealed class TableCellDesigner : ItemDesignerBase, IItemDesigner<TableCell>, IComponent, IDisposable, IComponentInternal
	{
		[Browsable(false)]
		public TableCell Component { get; private set; }

		public System.ComponentModel.PropertyDescriptor AutoMergeProperty { get; private set; }

		public TableCellDesigner(TableCell a)
		{
			if (a == null)
			{
				throw new ArgumentException("tableCell");
			}
			this.Component = a;
			// The descriptor is kept in AutoMergeProperty so other code can reach the same
			// property. A null cell has already been rejected before this call.
			AutoMergeProperty = this.AddProperty<TableCell>(Component, (TableCell x) => x.AutoMergeMode, new Attribute[] { Categories.Layout, new System.ComponentModel.DescriptionAttribute(CommonResources.PropertyAutoMergeModeDescription), new System.ComponentModel.DisplayNameAttribute(CommonResources.PropertyAutoMergeMode), Attributes.Get<object, DefaultValueAttribute>(MergePolicy.Never) });
		}
	}
}
