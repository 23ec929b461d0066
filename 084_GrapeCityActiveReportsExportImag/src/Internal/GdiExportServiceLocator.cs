/*
 * Loads a companion Windows imaging assembly once, in the static constructor, and creates its TIFF
 * export service by reflection. GetGdiExportService returns null if the assembly failed to load,
 * the type is missing, or creating or casting the instance fails.
 */
using System;
using System.Reflection;
using GrapeCity.ActiveReports.Export.Image.Tiff.Section.Internal;

namespace GrapeCity.ActiveReports.Export.Image.Internal
{
	internal abstract class GdiExportServiceLocator
	{
		protected static readonly Assembly WinImageAssembly;

		static GdiExportServiceLocator()
		{
			try
			{
				WinImageAssembly = Assembly.Load("SOLDENIX.ActiveReports.Export.Image.Win, Version=20.2.1.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff");
			}
			catch
			{

			}
		}

		internal static ITiffExport GetGdiExportService()
		{
			try
			{
				if (WinImageAssembly == null)
				{
					return null;
				}

				var type = WinImageAssembly.GetType("GrapeCity.ActiveReports.Export.Image.Win.TiffExportService", false, true);

				if (type == null)
				{
					return null;
				}

				return (ITiffExport) Activator.CreateInstance(type);
			}
			catch
			{
			}
			return null;
		}
	}
}
