/*
 * Adapts a list of expressions into a design collection in which each item gets an
 * ExpressionDesigner numbered from a running counter. New items are created as expressions built
 * from empty text.
 */
using System;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix
{
	internal sealed class DesignExpressionCollection : DesignCollection<ExpressionInfo, ExpressionDesigner>
	{
		private readonly IList<ExpressionInfo> _expressions;
		private int _id;

		internal DesignExpressionCollection(IList<ExpressionInfo> expressions)
		{
			if (expressions == null)
				throw new ArgumentNullException(nameof(expressions));

			_expressions = expressions;
			Initialize(expressions);
		}

		protected override ExpressionInfo CreateItem(Type type)
		{
			return ExpressionInfo.FromString(string.Empty);
		}

		public override ExpressionDesigner CreateDesigner(ExpressionInfo item)
		{
			// The counter is incremented before use, so the first designer gets id 1 and the
			// second gets 2.
			return new ExpressionDesigner(_expressions, item, ++_id);
		}

		public override void DestroyInstance(object instance)
		{
			// Each destroyed instance lowers the counter by one before the base class removes it.
			_id--;
			base.DestroyInstance(instance);
		}
	}
}
