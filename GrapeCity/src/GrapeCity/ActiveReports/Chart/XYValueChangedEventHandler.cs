namespace GrapeCity.ActiveReports.Chart
{
	/// <summary>
	/// Handles a change of a data point's X or Y values.
	/// </summary>
	public delegate void XYValueChangedEventHandler(object sender, XYVAlueChangedEventArgs e);
}
