using System;
using System.Collections.Specialized;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{

	//
	// Summary:
	//     Aggregates a configuration identifier with a custom properties of a provider.
	//
	internal class ProviderInfo
	{
		//
		// Summary:
		//     Gets the custom properties of the provider.
		//
		// Returns:
		//     A System.Collections.Specialized.NameValueCollection instance that contains custom
		//     properties of the provider.
		public NameValueCollection Settings { get; }

		//
		// Summary:
		//     Gets the type of the provider.
		//
		// Returns:
		//     A string that contains the type of the provider.
		public string Type { get; }

		//
		// Summary:
		//     Gets the unique identifier of the provider.
		//
		// Returns:
		//     A string that contains the identifier of the provider.
		public string Name { get; }

		//
		// Summary:
		//     Initializes a new instance of the ProviderInfo class.
		//
		// Parameters:
		//   name:
		//     A string that contains the identifier of the provider.
		//
		//   type:
		//     A string that contains the type of the provider.
		//
		//   settings:
		//     A System.Collections.Specialized.NameValueCollection instance that contains custom
		//     properties of the provider.
		public ProviderInfo(string name, string type, NameValueCollection settings)
		{
			// Values are stored as given; none is checked for null here.
			Name = name;
			Type = type;
			Settings = settings;
		}
	}
}
