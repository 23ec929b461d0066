namespace GrapeCity.ActiveReports.Chart
{
	/// <summary>
	/// The shape of a 3D bar (the BarType custom property). Values match the core's BarStyle,
	/// since Series casts one to the other by number.
	/// </summary>
	public enum BarType
	{
		Bar = 0,
		Cylinder = 1,
		Cone = 2,
		Pyramid = 3,
		Custom = 4
	}
}
