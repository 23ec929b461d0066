/*
 * True only when both WEBSITE_INSTANCE_ID and AZURE_FUNCTIONS_ENVIRONMENT are non-empty;
 * GeneratorFactory then avoids the WIC path.
 */
using System;

namespace GrapeCity.ActiveReports.Core.Export.Image.Page.Bitmap
{
	internal static class AzureEnvironment
	{
		public static bool IsAzure
		{
			get
			{
				return !string.IsNullOrEmpty(Environment.GetEnvironmentVariable("WEBSITE_INSTANCE_ID"))
					&& !string.IsNullOrEmpty(Environment.GetEnvironmentVariable("AZURE_FUNCTIONS_ENVIRONMENT"));
			}
		}
	}
}
