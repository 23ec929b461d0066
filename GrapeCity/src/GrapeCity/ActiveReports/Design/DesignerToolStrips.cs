namespace GrapeCity.ActiveReports.Design
{
	/// <summary>
	/// Enumerates the designer tool strips.
	/// </summary>
	public enum DesignerToolStrips
	{
		/// <summary>All tool strips.</summary>
		All = 0,
		/// <summary>Menu tool strip.</summary>
		Menu = 1,
		/// <summary>Report tool strip.</summary>
		Report = 2,
		/// <summary>Edit tool strip.</summary>
		Edit = 3,
		/// <summary>Undo tool strip.</summary>
		Undo = 4,
		/// <summary>Zoom tool strip.</summary>
		Zoom = 5,
		/// <summary>Format tool strip.</summary>
		Format = 6,
		/// <summary>Layout tool strip.</summary>
		Layout = 7,
		/// <summary>Borders tool strip.</summary>
		Borders = 8
	}
}
