/*
 * Resolves a relative Path in a CSV connection string against the local folder of the context's
 * base URI, then sets the result on the connection. With no base folder, or with an empty string,
 * the text is set unchanged.
 */
using GrapeCity.ActiveReports.Core.Rendering.Data;
using GrapeCity.ActiveReports.Rendering.DataProcessing;
using GrapeCity.BI.Data.DataProviders.Csv;
using System.Data.Common;
namespace GrapeCity.ActiveReports.Internal
{
	internal sealed class CsvConnectionAdapter : DefaultDbConnectionAdapter
	{
		private CsvConnectionAdapter()
		{
		}
		public static readonly CsvConnectionAdapter Instance = new CsvConnectionAdapter();
		public override bool IsSetConnectionStringSupported => true;
		public override void SetConnectionString(DbConnection a, string b, DbConnectionAdapterContext c)
		{
			var p = c.ResourceLocator?.BaseUri?.GetLocalPath();
			if (!string.IsNullOrEmpty(p) && !string.IsNullOrEmpty(b))
			{
				var d = new CsvConnectionString(b);
				// Base folder C:\Reports with Path orders.csv gives C:\Reports\orders.csv. Any
				// other result keeps the parsed Path, but the string is still rebuilt by ToString.
				if (PathValidator.ValidatePath(p, d.Path, out var f) == PathValidator.ValidationResult.Ok)
				{
					d.Path = f;
				}
				b = d.ToString();
			}
			a.ConnectionString = b;
		}
	}
}
