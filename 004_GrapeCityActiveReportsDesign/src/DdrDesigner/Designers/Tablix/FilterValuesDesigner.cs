/*
 * Design collection over a filter's value expressions, with its own collection-editor title. New
 * entries are created as empty-text expressions. Each FilterValueExpressionDesigner is numbered
 * from a counter that rises for each designer created and falls for each instance destroyed.
 */
using System;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Design.Resources.Ddr;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix
{
	internal sealed class FilterValuesDesigner: DesignCollection<ExpressionInfo, FilterValueExpressionDesigner>
	{
		private int _id;
		private readonly IList<ExpressionInfo> _expressions;
		
		internal FilterValuesDesigner(IList<ExpressionInfo> expressions)
		{
			if (expressions == null)
				throw new ArgumentNullException(nameof(expressions));

			Title = Resources.Ddr.Resources.ValueExpressionDesigner_CollectionEditorTitle;
			_expressions = expressions;
			Initialize(expressions);
		}
		
		protected override ExpressionInfo CreateItem(Type type)
		{
			return ExpressionInfo.FromString(string.Empty);
		}

		public override FilterValueExpressionDesigner CreateDesigner(ExpressionInfo item)
		{
			// Because of the pre-increment the first id is 1, and three creations with no
			// destruction give ids 1, 2 and 3.
			return new FilterValueExpressionDesigner(_expressions, item, ++_id);
		}
		
		public override void DestroyInstance(object instance)
		{
			_id--;
			base.DestroyInstance(instance);
		}
	}
}
