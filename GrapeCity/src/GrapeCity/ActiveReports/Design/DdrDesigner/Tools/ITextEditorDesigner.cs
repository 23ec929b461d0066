/*
 * Designer around a text editor controller; it reads the value as a string and sets it from an
 * ExpressionInfo.
 */
#nullable disable
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools;

internal interface ITextEditorDesigner
{
	TextEditorController TextEditor { get; }

	string GetValue();

	void SetValue(ExpressionInfo value);
}
