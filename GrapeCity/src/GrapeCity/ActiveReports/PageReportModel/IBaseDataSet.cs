namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// What a data set and a child data set share: a name, fields and the comparison settings.
	/// </summary>
	public interface IBaseDataSet
	{
		/// <summary>The name of the data set.</summary>
		string Name { get; set; }

		/// <summary>The fields of the data set.</summary>
		FieldCollection Fields { get; }

		/// <summary>The collation of the data.</summary>
		string Collation { get; set; }

		/// <summary>Whether comparisons are case sensitive.</summary>
		CaseSensitivity CaseSensitivity { get; set; }

		/// <summary>Whether comparisons are accent sensitive.</summary>
		AccentSensitivity AccentSensitivity { get; set; }

		/// <summary>Whether comparisons are kanatype sensitive.</summary>
		KanatypeSensitivity KanatypeSensitivity { get; set; }

		/// <summary>Whether comparisons are width sensitive.</summary>
		WidthSensitivity WidthSensitivity { get; set; }
	}
}
