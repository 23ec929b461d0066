/*
 * Serves the visual query designer over HTTP. The constructor registers the given assembly's
 * embedded web assets under URL prefixes, picks the index page by license level and maps the GET
 * and POST routes. Most handlers get an IQueryService from the supplied factory for the current
 * request, call one of its operations and write the result as JSON. The resources route instead
 * returns localized strings as key=value text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Resources;
using System.Text;
using System.Threading;
using GrapeCity.ActiveReports.QueryDesigner.Expressions;
using GrapeCity.ActiveReports.QueryDesigner.Resources;

namespace GrapeCity.ActiveReports.QueryDesigner.Joins
{
internal class QueryDesignerHost : RouteHost
{
	/// <summary>
	/// The lock is static, so factory calls from every host instance in the process are serialized.
	/// It covers only obtaining the service, not the operation then run on it.
	/// </summary>
	private static readonly object Lock = new object();

	private static readonly IDictionary<string, IQueryService> DevServicesCache = new Dictionary<string, IQueryService>(StringComparer.OrdinalIgnoreCase);

	private static readonly HashSet<string> ProviderNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "sql", "oledb", "oracle" };

	/// <summary>
	/// The factory is invoked through GetService on each request to resolve the service that
	/// handles it.
	/// </summary>
	private readonly Func<IRequestContext, IQueryService> serviceFactory;

	internal QueryDesignerHost(Func<IRequestContext, IQueryService> getService, Assembly action)
	{
		if (getService == null)
		{
			throw new ArgumentNullException("getService");
		}
		serviceFactory = getService;
		Assembly assembly = action;
		EmbeddedResources.Embedded(this, "vqd/src/ui", assembly, "GrapeCity.ActiveReports.QueryDesigner.src.ui.");
		EmbeddedResources.Embedded(this, "fonts", assembly, "GrapeCity.ActiveReports.QueryDesigner.fonts.");
		EmbeddedResources.Embedded(this, "vqd/", assembly, "GrapeCity.ActiveReports.QueryDesigner.");
		string indexHtml = "vqd/index.html";
		// When there is no license at all, the no-license page is passed as the index page
		// instead.
		if (LicenseChecker.GetLicenseLevel() == Licensing.LicenseLevel.None)
		{
			indexHtml = "vqd/noLicense.html";
		}
		EmbeddedResources.IndexFull(this, "vqd/index.full.html", indexHtml, "vqd/", assembly, new List<string[]>
		{
			new string[2] { "vqd/codemirror", "GrapeCity.ActiveReports.QueryDesigner.codemirror." },
			new string[2] { "vqd/Content", "GrapeCity.ActiveReports.QueryDesigner.Content." },
			new string[2] { "vqd/Scripts", "GrapeCity.ActiveReports.QueryDesigner.Scripts." },
			new string[2] { "vqd/src/css", "GrapeCity.ActiveReports.QueryDesigner.src.css." },
			new string[2] { "vqd/src/js", "GrapeCity.ActiveReports.QueryDesigner.src.js." },
			new string[2] { "vqd/src/ui", "GrapeCity.ActiveReports.QueryDesigner.src.ui." },
			new string[2] { "vqd/", "GrapeCity.ActiveReports.QueryDesigner." }
		});
		Get("vqd/schema", HandleSchema);
		Get("vqd/resources", delegate(IRequestContext context)
		{
			RequestExtensions.Text(context, BuildResourceText(VQDResources.ResourceManager));
		});
		Post("vqd/execute", HandleExecute);
		Post("vqd/validate", HandleValidate);
		Post("vqd/query", HandleQuery);
		Post("vqd/cancel", HandleCancel);
		Get("vqd/clear", HandleClear);
		Get("vqd/viewModel/query/Relations/{index}/GetReferencingTables", HandleReferencingTables);
		// The view model endpoints are built from GetViewModel, so they also resolve the service
		// per request.
		RestBuilder.Rest<QueryDesignerViewModel>(this, "vqd/viewModel", GetViewModel);
	}

	internal static string BuildResourceText(ResourceManager resourceManager)
	{
		StringBuilder stringBuilder = new StringBuilder();
		// Parent cultures are included, so keys missing from the current UI culture still come
		// from more general resources. Values that are not strings are skipped.
		IDictionaryEnumerator enumerator = resourceManager.GetResourceSet(Thread.CurrentThread.CurrentUICulture, createIfNotExists: true, tryParents: true).GetEnumerator();
		while (enumerator.MoveNext())
		{
			if (enumerator.Value.GetType() != typeof(string))
			{
				continue;
			}
			string key = enumerator.Key.ToString();
			// GetString looks the value up again for the current UI culture, and the key itself is
			// written if it returns null. For example, key Run with value Run query becomes
			// Run=Run query plus CRLF once the value is escaped.
			string value = resourceManager.GetString(key) ?? key;
			stringBuilder.Append(key);
			stringBuilder.Append('=');
			PropertyEscaping.AppendPropertiesEscapedString(stringBuilder, value);
			stringBuilder.Append('\r');
			stringBuilder.Append('\n');
		}
		return stringBuilder.ToString();
	}

	private IQueryService GetService(IRequestContext context)
	{
		lock (Lock)
		{
			return serviceFactory(context);
		}
	}

	private void HandleSchema(IRequestContext context)
	{
		var schema = GetService(context).GetSchema();
		RequestExtensions.Json(context, schema);
	}

	private void HandleExecute(IRequestContext context)
	{
		var result = GetService(context).Execute();
		RequestExtensions.Json(context, result);
	}

	private void HandleValidate(IRequestContext context)
	{
		var validate = GetService(context).Validate();
		RequestExtensions.Json(context, validate);
	}

	private void HandleQuery(IRequestContext context)
	{
		object savedQuery = GetService(context).SaveQuery();
		RequestExtensions.Json(context, savedQuery);
	}

	private void HandleCancel(IRequestContext context)
	{
		var cancel = GetService(context).Cancel();
		RequestExtensions.Json(context, cancel);
	}

	private void HandleClear(IRequestContext context)
	{
		var clear = GetService(context).Clear();
		RequestExtensions.Json(context, clear);
	}

	private void HandleReferencingTables(IRequestContext context)
	{
		var referencingTables = GetService(context).GetViewModel().Relations
			.GetReferencingTables(int.Parse((string)context.RouteData.Values["index"]));
		RequestExtensions.Json(context, referencingTables);
	}

	private QueryDesignerViewModel GetViewModel(IRequestContext context)
	{
		return GetService(context).GetViewModel();
	}
}
}
