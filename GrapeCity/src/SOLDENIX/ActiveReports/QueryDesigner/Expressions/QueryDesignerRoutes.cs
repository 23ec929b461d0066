/*
 * Serves a query designer over HTTP. The route module registers embedded assets from a given
 * assembly and an index page. It then maps GET and POST endpoints, each of which gets an
 * IQueryDialog from a supplied factory and returns that dialog's result as JSON or text. All
 * factory calls are serialized by one static lock shared by every instance. QueryDesignerHost2
 * wraps a single provider in a ServiceHolder, uses its Resolve method as that factory, and starts
 * a TCP listener on the given port with these routes.
 */
using System.Collections.Generic;
using GrapeCity.ActiveReports.QueryDesigner.Resources;
using System;
using System.Resources;
using System.Reflection;
using System.Text;
using System.Threading;
using Message = GrapeCity.ActiveReports.Licensing.Message;

namespace GrapeCity.ActiveReports.QueryDesigner.Expressions
{
	internal class QueryDesignerRoutes : RouteModuleBase
	{
		#region Api methods endpoints

		private readonly Func<IRequestContext, IQueryDialog> _getService;

		/// <summary>
		/// Because this lock is static, factory calls from every instance in the process run one at
		/// a time.
		/// </summary>
		private static readonly object Lock = new object();

		internal QueryDesignerRoutes(
			Func<IRequestContext, IQueryDialog> getService,
			Assembly queryDesignerAssembly
		)
		{
			// The factory is checked before any route is registered, so a missing factory fails
			// construction rather than the first request.
			if (getService == null)
			{
				throw new ArgumentNullException(
					StringResolver.GetString(28128));
			}

			_getService = getService;

			AssetRegistrar.Embedded(
				this,
				StringResolver.GetString(28103),
				queryDesignerAssembly,
				StringResolver.GetString(28089));
			
			AssetRegistrar.Embedded(
				this,
				StringResolver.GetString(27988),
				queryDesignerAssembly,
				StringResolver.GetString(27946));

			AssetRegistrar.Embedded(
				this,
				StringResolver.GetString(27923),
				queryDesignerAssembly,
				StringResolver.GetString(27879));

			// The index page's type string depends on the license level, and the second value
			// replaces the default only when the validator reports Unlicensed.
			var licenseDialogMimeType = StringResolver.GetString(27813);
			if (LicenseValidator.GetLicenseLevel() == Message.LicenseLevel.Unlicensed)
				licenseDialogMimeType = StringResolver.GetString(27779);

			// Each inner array holds two resolved strings. The last two pairs repeat the arguments
			// of the first and third Embedded calls above.
			AssetRegistrar.IndexFull(
				this,
				StringResolver.GetString(27774),
				licenseDialogMimeType,
				StringResolver.GetString(27923),
				queryDesignerAssembly,
				new List<string[]>
				{
					new[]
					{
						StringResolver.GetString(27732),
						StringResolver.GetString(27697)
					},
					new[]
					{
						StringResolver.GetString(28660),
						StringResolver.GetString(28637)
					},
					new[]
					{
						StringResolver.GetString(28561),
						StringResolver.GetString(28541)
					},
					new[]
					{
						StringResolver.GetString(28475),
						StringResolver.GetString(28435)
					},
					new[]
					{
						StringResolver.GetString(28335),
						StringResolver.GetString(28300)
					},
					new[]
					{
						StringResolver.GetString(28103),
						StringResolver.GetString(28089)
					},
					new[]
					{
						StringResolver.GetString(27923),
						StringResolver.GetString(27879)
					},
				});

			// The QueryDesigner's GET endpoints

			Get(StringResolver.GetString(28226), (req) => ControllerExtensions.Json(req, GetService(req).GetSchema()));

			// Returns the designer's localized strings as a properties-format text body, built by
			// ToProperties for the current UI culture.
			Get(StringResolver.GetString(28217), req =>
				ControllerExtensions.Text(
					req,
					ToProperties(
						GrapeCity.ActiveReports.QueryDesigner.Resources.VQDResources.ResourceManager
					)
				)
			);

			// The QueryDesigner's POST endpoints
			Post(StringResolver.GetString(28180), (req) => ControllerExtensions.Json(req, GetService(req).Execute()));
			Post(StringResolver.GetString(27132), (req) => ControllerExtensions.Json(req, GetService(req).Validate()));
			Post(StringResolver.GetString(27103), (req) => ControllerExtensions.Json(req, GetService(req).SaveQuery()));
			Post(StringResolver.GetString(27061), (req) => ControllerExtensions.Json(req, GetService(req).Cancel()));

			Get(StringResolver.GetString(27027), (req) => ControllerExtensions.Json(req, GetService(req).Clear()));
			// The route value is read with int.Parse, so a non-numeric value throws
			// FormatException instead of returning referencing tables.
			Get(StringResolver.GetString(27004), (req) =>
				ControllerExtensions.Json(
					req,
					GetService(req)
						.GetViewModel()
						.Relations
						.GetReferencingTables(int.Parse((string) req.RouteData.Values[StringResolver.GetString(26771)]))));
			// Registers a REST resource for QueryEditorModel whose instance is the service's view
			// model, fetched again on each request.
			RestExtensions.Rest<QueryEditorModel>(this, StringResolver.GetString(26933), (req) => GetService(req).GetViewModel());
		}

		internal static string ToProperties(ResourceManager resources)
		{
			var sb = new StringBuilder();

			// Both flags are true, so the set is loaded if it is not cached and parent cultures
			// are tried as a fallback.
			var rs = resources.GetResourceSet(
				Thread.CurrentThread.CurrentUICulture,
				true,
				true
			);

			foreach (System.Collections.DictionaryEntry entry in rs)
			{
				// The type check is exact, so entries whose value is not a plain string, such as
				// streams or images, produce no line.
				if (entry.Value.GetType() != typeof(string)) continue;

				var key = entry.Key.ToString();

				// The value is reread through the manager so culture fallback applies, and a null
				// result writes the key itself. For example, key Title resolving to A=B gives
				// "Title=" followed by the escaped form of A=B, then CR LF.
				var value = resources.GetString(key) ?? key;

				sb.Append(key);
				sb.Append('=');
				PropertyEscaping.AppendPropertiesEscapedString(sb, value);
				sb.Append('\r');
				sb.Append('\n');
			}

			return sb.ToString();
		}

		private IQueryDialog GetService(IRequestContext req)
		{
			// Only the factory call is locked, so the returned service's methods run outside the
			// lock.
			lock (Lock)
			{
				return _getService(req);
			}
		}
		#endregion
		#region services - data sources settings

		/// <summary>
		/// Keys are compared ordinally and case-insensitively.
		/// </summary>
		private static readonly IDictionary<string, IQueryDialog> DevServicesCache =
            new Dictionary<string, IQueryDialog>(StringComparer.OrdinalIgnoreCase);

		private static readonly HashSet<string> ProviderNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
		{
			StringResolver.GetString(26820),
			StringResolver.GetString(26793),
			StringResolver.GetString(26800)
		};

		internal sealed class ServiceHolder
		{
			public IQueryDialog service;

			public ServiceHolder()
			{
			}

			/// <summary>
			/// Returns the stored service whatever the request, so every request shares the same
			/// instance.
			/// </summary>
			internal IQueryDialog Resolve(IRequestContext by)
			{
				return service;
			}
		}
		#endregion
	}

	internal static class QueryDesignerHost2
	{
		public static IDisposable Start(
			IQueryDialog provider,
			int port,
			Assembly queryDesignerAssembly
		) {
			// The provider is stored in the holder and Resolve is passed as the factory, so each
			// route receives this one provider.
			var holder = new QueryDesignerRoutes.ServiceHolder { service = provider };
			// The listener is returned as IDisposable, leaving its lifetime to the caller.
			return
				new TcpRequestListener(
					new QueryDesignerRoutes(holder.Resolve, queryDesignerAssembly),
					new HttpHostOptions
					{
						Port = port
					});
		}
	}
}
