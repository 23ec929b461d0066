/*
 * Builds, once per process, three strings from this assembly: its major version, the text before
 * the first dot of its full name, and a key path joining the two. Example: a full name of
 * "Acme.Charts, Version=..." with major version 5 gives CompanyName "Acme" and MajorVersion "5".
 */
using System;
using System.Collections.Concurrent;
using System.Linq.Expressions;
using System.Reflection;
using System.Resources;

namespace GrapeCity.ActiveReports.Chart.Win.Dpi
{
	internal static class ProductInfo
	{
		public static string MajorVersion;
		public static string CompanyName;
		public static string ActiveReportsKey;

		public const string SoftwareKeyPrefix = @"SOFTWARE\";

		static ProductInfo()
		{
			var major = typeof(ProductInfo).Assembly.GetName().Version.Major;
			MajorVersion = major.ToString();
			CompanyName = Assembly.GetExecutingAssembly().FullName.Split('.')[0];
			ActiveReportsKey = $@"{CompanyName}\ActiveReports\{MajorVersion}";
		}
	}
}
