/*
 * Edits a collection of expressions. The list shows each DesignExpression, and a single value
 * editor below it edits the selected expression. The constructor calls Initialize itself, so the
 * editor is ready as soon as it is constructed. Each change of selection sets the value editor's
 * Value and enables it, and the base class then rebinds it to the selected designer.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common.SmartPanel
{
	internal sealed partial class ExpressionsCollectionEditor : CollectionEditor<ExpressionInfo, DesignExpression>
	{
		public ExpressionsCollectionEditor(IServiceProvider serviceProvider, DesignCollection<ExpressionInfo, DesignExpression> expressions)
			: base(serviceProvider, expressions)
		{
			Initialize();
		}

		protected override void OnUpdateItemEditors(DesignExpression? expression)
		{
			if (expression != null)
			{
				_valueEditor.Enabled = true;
			}
			// Value is set even when expression is null, which clears the editor when nothing is
			// selected.
			_valueEditor.Value = expression;
			base.OnUpdateItemEditors(expression);
		}
		protected override IEnumerable<Control> CreateItemEditors()
		{
			// The editor starts bound to the Expression property of DesignExpression.Null. Being
			// an iterator, it is created only when the base enumerates CreateItemEditors.
			_valueEditor = new TypedValueEditor(
				ServiceProvider,
				LayoutStyle.LabelAbove,
				CommonSmartPanel.ValueLabel,
				DesignExpression.Null,
				"Expression");
			_valueEditor.Enabled = false;
			yield return _valueEditor;
		}
	}
}
