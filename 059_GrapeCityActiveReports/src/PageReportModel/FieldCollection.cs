namespace GrapeCity.ActiveReports.PageReportModel
{
	using System;
	using System.Collections.ObjectModel;
	using GrapeCity.ActiveReports.Rdl.Validation;

	/// <summary>
	/// Plain list of fields with no checks on duplicates or nulls.
	/// </summary>
	[Serializable]
	public sealed class FieldCollection : Collection<Field>
	{
		public FieldCollection()
		{
		}
	}
}
