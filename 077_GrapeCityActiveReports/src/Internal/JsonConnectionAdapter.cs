/*
 * Resolves the data Uri and the SchemaUri of a JSON connection string against the local folder of
 * the context's base URI, each on its own. The rebuilt string is then set on the connection.
 * Without a base folder the string is set as given.
 */
using GrapeCity.ActiveReports.Core.Rendering.Data;
using GrapeCity.ActiveReports.Rendering.DataProcessing;
using GrapeCity.BI.Data.DataProviders.Json;
using System.Data.Common;
namespace GrapeCity.ActiveReports.Internal
{
	internal sealed class JsonConnectionAdapter : DefaultDbConnectionAdapter
	{
		public static readonly JsonConnectionAdapter Instance = new JsonConnectionAdapter();
		private JsonConnectionAdapter()
		{
		}
		public override bool IsSetConnectionStringSupported => true;
		public override void SetConnectionString(DbConnection a, string b, DbConnectionAdapterContext c)
		{
			var p = c.ResourceLocator?.BaseUri?.GetLocalPath();
			if (!string.IsNullOrEmpty(p))
			{
				var d = JsonConnectionString.FromString(b);
				// A remote http URI is not a file URI, so validation returns Invalid and the value
				// stays as written.
				if (PathValidator.ValidatePath(p, d.Uri, out var f) == PathValidator.ValidationResult.Ok)
				{
					d.Uri = f;
				}
				if (PathValidator.ValidatePath(p, d.SchemaUri, out var g) == PathValidator.ValidationResult.Ok)
				{
					d.SchemaUri = g;
				}
				b = d.ToString();
			}
			a.ConnectionString = b;
		}
	}
}
