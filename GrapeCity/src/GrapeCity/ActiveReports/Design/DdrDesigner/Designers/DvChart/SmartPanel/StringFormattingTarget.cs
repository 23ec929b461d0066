namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	/// <summary>
	/// The form a property's text is edited in (written for the build: declared in no file of the tree; the one value the
	/// pointer page names).
	/// </summary>
	internal enum StringFormattingTarget
	{
		ExpressionOnly
	}
}
