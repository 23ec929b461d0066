/*
 * Precompiles a table row's action, hidden flag and detail grouping label into delegates and
 * programs that can later be run against a data scope.
 */
using System;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	class TableRowRenderer
	{
		public readonly ActionProgram Action;
		public readonly EvalFunc<bool> Hidden;
		public readonly EvalFunc<string> GroupingLabel;

		public TableRowRenderer(TableRow definition, Table tableDef, ProgramBase program)
		{
			// Null when the row defines no action.
			Action = definition.Action.IsEmpty() ? null : new ActionProgram(program, definition.Action);
			// A row with no Visibility is never hidden.
			Hidden = definition.Visibility?.Hidden.CompileBool() ?? FalseValue;
			if (tableDef.Details != null)
			{
				if (tableDef.Details.Grouping != null)
				{
					// Stays null when the table has no details or no details grouping.
					GroupingLabel = tableDef.Details.Grouping.Label.CompileString();
				}
			}
		}

		static readonly EvalFunc<bool> FalseValue = ExpressionConverter.New(new ScopeFunc<bool>(_ => false));
	}
}
