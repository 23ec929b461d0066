using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using GrapeCity.ActiveReports.ReportsCore.Configuration;
using GrapeCity.ActiveReports.Rendering.Components.Map.TileProviders;

namespace GrapeCity.ActiveReports.Configuration
{
	/// <summary>
	/// Provides an interface for settings configuration manager.
	/// </summary>
	public interface IConfigurationManager
	{
		/// <summary>
		/// Rendering extension configuration info
		/// </summary>
		RenderingExtensionInfoCollection RenderingExtensions { get; }

		/// <summary>
		/// Custom report items configuration
		/// </summary>
		ReportItemsConfigurationDictionary ReportItems { get; }

		/// <summary>
		/// Custom data providers configuration
		/// </summary>
		DataProviderInfoCollection DataProviders { get; }

		/// <summary>
		/// Custom designer access
		/// </summary>
		CustomDesignerConfigurationDictionary CustomItemDesigners { get; }

		/// <summary>
		/// Toolbox configuration
		/// </summary>
		ICollection ToolboxItems { get; }

		/// <summary>
		/// User defined configuration key / value pairs
		/// </summary>
		NameValueCollection Settings { get; }

		/// <summary>
		/// Map tile configuration.
		/// </summary>
		[System.Obsolete("Use TileProviders instead")]
		MapTileServerConfiguration MapTileServerConfiguration { get; }


		/// <summary>
		/// Gets a list of registered tile providers.
		/// </summary>
		IEnumerable<TileProviderInfo> TileProviders { get; }

		/// <summary>
		/// Configuration font configuration factory
		/// </summary>
		FontsConfiguration FontFactory { get; }
    }


}
