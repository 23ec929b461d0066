/*
 * Internal contract to read and set, for each component object, a localizable flag and a language
 * string.
 */
using GrapeCity.ActiveReports;

namespace GrapeCity.ActiveReports.RoslynSerializer.Common.TypeDescriptors
{
	internal interface IComponentLocalizationService
	{
		bool GetLocalizable(object component);
		void SetLocalizable(object component, bool localizable);
		string GetLanguage(object component);
		void SetLanguage(object component, string language);
	}
}
