using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Resources;

namespace GrapeCity.ActiveReports.Rendering.Properties
{
	[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
	[DebuggerNonUserCode]
	internal class Resources
	{
		private static ResourceManager resourceMan;

		private static CultureInfo resourceCulture;

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		internal static ResourceManager ResourceManager
		{
			get
			{
				if (resourceMan == null)
				{
					resourceMan = new ResourceManager("GrapeCity.ActiveReports.Rendering.Properties.Resources", typeof(Resources).Assembly);
				}
				return resourceMan;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		internal static CultureInfo ResourceCulture
		{
			get
			{
				return resourceCulture;
			}
			set
			{
				resourceCulture = value;
			}
		}

		internal static string ArVersion => ResourceManager.GetString("ArVersion", resourceCulture);

		internal static string BarcodeGraphicalRenderer_ErrorText => ResourceManager.GetString("BarcodeGraphicalRenderer_ErrorText", resourceCulture);

		internal static string BingMapsKeyIsInvalid => ResourceManager.GetString("BingMapsKeyIsInvalid", resourceCulture);

		internal static string BingTileProviderTileProviderCopyright => ResourceManager.GetString("BingTileProvider_TileProviderCopyright", resourceCulture);

		internal static string BlankValueAssignedToNonBlankParameter => ResourceManager.GetString("BlankValueAssignedToNonBlankParameter", resourceCulture);

		internal static string CloudMadeMapsKeyIsInvalid => ResourceManager.GetString("CloudMadeMapsKeyIsInvalid", resourceCulture);

		internal static string CloudMadeTileProviderTileProviderCopyright => ResourceManager.GetString("CloudMadeTileProvider_TileProviderCopyright", resourceCulture);

		internal static string CyclicParameter => ResourceManager.GetString("CyclicParameter", resourceCulture);

		internal static string DataProcessingExceptionInvalidConnectionStringExpression => ResourceManager.GetString("DataProcessingException_InvalidConnectionStringExpression", resourceCulture);

		internal static string DataProviderNotFound => ResourceManager.GetString("DataProviderNotFound", resourceCulture);

		internal static string DataProviderNotSpecified => ResourceManager.GetString("DataProviderNotSpecified", resourceCulture);

		internal static string DataVisualizerResourceNotFound => ResourceManager.GetString("DataVisualizerResourceNotFound", resourceCulture);

		internal static string ErrBarcodeFit => ResourceManager.GetString("ErrBarcodeFit", resourceCulture);

		internal static string EvaluationNotice => ResourceManager.GetString("EvaluationNotice", resourceCulture);

		internal static string EvaluationNoticePro => ResourceManager.GetString("EvaluationNoticePro", resourceCulture);

		internal static string FormattedTextDefaultFontFamily => ResourceManager.GetString("FormattedTextDefaultFontFamily", resourceCulture);

		internal static string FplSubreportInvalidSize => ResourceManager.GetString("FplSubreportInvalidSize", resourceCulture);

		internal static string GoogleMapsTileProviderTileProviderCopyright => ResourceManager.GetString("GoogleMapsTileProvider_TileProviderCopyright", resourceCulture);

		internal static string HtmlBodyNodeNotFound => ResourceManager.GetString("HtmlBodyNodeNotFound", resourceCulture);

		internal static string InfinitePages => ResourceManager.GetString("InfinitePages", resourceCulture);

		internal static string InvalidColumnSpacing => ResourceManager.GetString("InvalidColumnSpacing", resourceCulture);

		internal static string InvalidDataParameter => ResourceManager.GetString("InvalidDataParameter", resourceCulture);

		internal static string InvalidDataTypeForParameter => ResourceManager.GetString("InvalidDataTypeForParameter", resourceCulture);

		internal static string InvalidHTML => ResourceManager.GetString("InvalidHTML", resourceCulture);

		internal static string InvalidReportLanguageFormat => ResourceManager.GetString("InvalidReportLanguageFormat", resourceCulture);

		internal static string LastPageLessStartPage => ResourceManager.GetString("LastPageLessStartPage", resourceCulture);

		internal static string MapMaxElementsLimitReached => ResourceManager.GetString("MapMaxElementsLimitReached", resourceCulture);

		internal static string MapMaxPointsLimitReached => ResourceManager.GetString("MapMaxPointsLimitReached", resourceCulture);

		internal static string MapQuestMapsKeyIsInvalid => ResourceManager.GetString("MapQuestMapsKeyIsInvalid", resourceCulture);

		internal static string MapQuestTileProviderTileProviderCopyright => ResourceManager.GetString("MapQuestTileProvider_TileProviderCopyright", resourceCulture);

		internal static string MapTileProviderProxyRequiresAuthenticationError => ResourceManager.GetString("MapTileProviderProxyRequiresAuthenticationError", resourceCulture);

		internal static string NullValueAssignedToNonNullableParameter => ResourceManager.GetString("NullValueAssignedToNonNullableParameter", resourceCulture);

		internal static string OpenStreetMapTileProviderTileProviderCopyright => ResourceManager.GetString("OpenStreetMapTileProvider_TileProviderCopyright", resourceCulture);

		internal static string ParameterNotValidated => ResourceManager.GetString("ParameterNotValidated", resourceCulture);

		internal static string ParameterValueIsNotValid => ResourceManager.GetString("ParameterValueIsNotValid", resourceCulture);

		internal static string ParameterValuesCannotUseNestedDataSets => ResourceManager.GetString("ParameterValuesCannotUseNestedDataSets", resourceCulture);

		internal static string SemanticSubreportNotSupported => ResourceManager.GetString("SemanticSubreportNotSupported", resourceCulture);

		internal static string SharedDataSourceNotLoaded => ResourceManager.GetString("SharedDataSourceNotLoaded", resourceCulture);

		internal static string SubreportErrorMessage => ResourceManager.GetString("SubreportErrorMessage", resourceCulture);

		internal static string SubreportTooSmall => ResourceManager.GetString("SubreportTooSmall", resourceCulture);

		internal static string TileProviderTimeoutException => ResourceManager.GetString("TileProviderTimeoutException", resourceCulture);

		internal static string UnableToDecodeSpatialData => ResourceManager.GetString("UnableToDecodeSpatialData", resourceCulture);

		internal static string UnableToReadGeoDatasetData => ResourceManager.GetString("UnableToReadGeoDatasetData", resourceCulture);

		internal Resources()
		{
		}
	}
}
