/*
 * Designer for a single sort definition that exposes its expression, its direction and a read-only
 * generated name, all in the Data category.
 */
using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.PageReportModel;
using System.Linq.Expressions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Borders;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.ViewModel.Formatting;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix
{
	internal sealed class SortingDesigner : ItemDesignerBase, IItemDesigner<SortBy>
	{
		/// <summary>
		/// This counter is static, so one counter serves every SortingDesigner. After two
		/// constructions and no disposal, the next designer is named SortExpression3.
		/// </summary>
		private static int _id;
		private bool _disposed;

		public SortingDesigner(SortBy item)
		{
			if (item == null)
				throw new ArgumentNullException(nameof(item));

			Component = item;
			AddProperty<SortBy>(item, x => x.SortExpression, Categories.Data,
				new TypeConverterAttribute(typeof(FieldsListStringExpressionInfoConverter)),
				new DisplayNameAttribute(Resources.CommonResources.PropertySortExpression));
			AddProperty<SortBy>(item, x => x.Direction, Categories.Data,
				new DisplayNameAttribute(Resources.CommonResources.PropertySortOrder));
			// The counter is raised before formatting, so the very first name is SortExpression1.
			Name = $"SortExpression{++_id}";

			AddProperty<SortingDesigner>(this, x => x.Name, Categories.Data);
		}

		public override void Dispose()
		{
			// The flag makes repeated Dispose calls lower the shared counter only once per
			// instance.
			if (_disposed)
				return;
			_id--;
			base.Dispose();
			_disposed = true;
		}

		[ReadOnly(true)]
		public string Name { get; }

		public SortBy Component { get; private set; }
	}
}
