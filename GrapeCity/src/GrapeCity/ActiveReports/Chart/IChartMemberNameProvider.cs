namespace GrapeCity.ActiveReports.Chart
{
	/// <summary>
	/// A data reader that names its columns for the chart's data binding (written from its callers:
	/// the chart's BindingUtil asks a reader for the name of column i; the section report's CSV and
	/// XML readers, CsvRecordReader and XmlDataReader, implement it).
	/// </summary>
	internal interface IChartMemberNameProvider
	{
		string GetName(int originalColumnIndex);
	}
}
