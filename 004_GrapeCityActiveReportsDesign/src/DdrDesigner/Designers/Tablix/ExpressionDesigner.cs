/*
 * Designer for one group expression that shows a read-only name built from the id its collection
 * passes in.
 */
using GrapeCity.Enterprise.Data.Expressions;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix
{
	internal sealed class ExpressionDesigner : DesignExpression
	{
		public ExpressionDesigner(IList<ExpressionInfo> expressions, ExpressionInfo expression, int id) : base(expressions, expression, null)
		{
			// An id of 3 gives the name GroupExpression3.
			Name = $"GroupExpression{id}";
			AddProperty<ExpressionDesigner>(this, x => x.Name);
		}

		[ReadOnly(true)]
		public string Name { get; }
	}
}
