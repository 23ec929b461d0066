/*
 * Reads the whole stream from the wrapped locator, parses it as JSON and returns the root element,
 * throwing ViewerException when no stream is available.
 */
using System.Text.Json;

namespace GrapeCity.ActiveReports.Web.Internal
	{
	internal class JsonResolver
	{
		private readonly ResourceLocator2 _streamResolver;

		public JsonResolver(ResourceLocator2 streamResolver)
		{
			_streamResolver = streamResolver;
		}

		public JsonElement ResolveJson()
		{

			using (var st = _streamResolver.GetStream())
			{
				if (st == null)
					throw new ViewerException();

				using(var reader = new System.IO.StreamReader(st))
					{
					var dcmnt = JsonDocument.Parse(reader.ReadToEnd());
					var d = dcmnt.RootElement;
					// Clone gives an element that does not depend on the parsed JsonDocument.
					return d.Clone();
					}
			}
		}
	}
	}
