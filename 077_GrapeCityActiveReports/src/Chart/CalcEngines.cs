namespace GrapeCity.ActiveReports.Chart
{
	/// <summary>
	/// The languages a chart formula can be compiled in. Written from its callers: BindingUtil asks
	/// the formula engine (CodeDomFormulaEngine, CodeCalcEngine) for VB, and the engines hold module
	/// templates for VB and JScript. VB is not the default value: the engines' Engine/Language setter
	/// only configures a compiler when the value changes from the one they start with.
	/// </summary>
	public enum CalcEngines
	{
		JScript = 0,
		VB = 1
	}
}
