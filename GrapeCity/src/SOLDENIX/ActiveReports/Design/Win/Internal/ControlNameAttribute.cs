using System;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// Names the report control that a designer class designs ("BandedList", "Barcode" ...).
	/// Written from its callers (declared in no file of the tree).
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, Inherited = false)]
	internal sealed class ControlNameAttribute : Attribute
	{
		public ControlNameAttribute(string name)
		{
			Name = name;
		}

		public string Name { get; }
	}
}
