/*
 * Reads settings as a name-value collection and applies one back.
 */
using System.Collections.Specialized;

namespace GrapeCity.ActiveReports.Extensibility.Rendering
{
	public interface ISettings
	{
		NameValueCollection GetSettings();

		void ApplySettings(NameValueCollection settings);
	}
}
