/*
 * Supplies the property grid's drop-down of style sheet names. When the edited object is a
 * StyleSheetDesigner with an Embedded source, the names come from the embedded style sheets of the
 * PageReport that is the designer host's root component; in every other case the list is empty.
 */
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Globalization;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class StyleSheetNameConverter : Design.DdrDesigner.Tools.FieldsListStringExpressionInfoConverter
	{
		public override bool GetStandardValuesSupported(ITypeDescriptorContext? context)
		{
			return true;
		}

		public override TypeConverter.StandardValuesCollection? GetStandardValues(ITypeDescriptorContext? context)
		{
			if (GetSource(context) == StyleSheetSource.Embedded)
			{
				var report = GetCurrentReport(context);
				// Returning null here means no standard values at all, unlike the empty list given
				// for non-embedded sources.
				if (report?.Report == null || report.Report.EmbeddedStyleSheets == null)
					return null;
				var coll = new string[report.Report.EmbeddedStyleSheets.Count];
				for (int i = 0; i < report.Report.EmbeddedStyleSheets.Count; i++)
				{
					coll[i] = report.Report.EmbeddedStyleSheets[i].Name;
				}
				return new TypeConverter.StandardValuesCollection(coll);
			}
			// External sources get an empty list rather than null.
			return new TypeConverter.StandardValuesCollection(new System.Collections.Specialized.StringCollection());
		}
		
		private StyleSheetSource GetSource(ITypeDescriptorContext? context)
		{
			// Falling back to External makes GetStandardValues skip the report lookup.
			if (context == null)
				return StyleSheetSource.External;
			
			var designer = context.Instance as Design.DdrDesigner.Designers.StyleSheetDesigner;
				if (designer == null)
					return StyleSheetSource.External;

				return designer.Source;
		}

		public override object? ConvertFrom(ITypeDescriptorContext? context, CultureInfo? culture, object? value)
		{
			return base.ConvertFrom(context, culture, value);
		}
		
		private static PageReport? GetCurrentReport(ITypeDescriptorContext? context)
		{
			IDesignerHost? host;
			// The null-forgiving use holds because this runs only after GetSource saw a non-null
			// context.
			if (context!.Container == null)
			{
				host = DesignerUtilities.GetDesignerHostFromContextParent(context);
			}
			else
			{
				host = DesignerUtilities.GetServiceFromTypeDescriptorContext(typeof(IDesignerHost), context) as IDesignerHost;
			}

			if (host == null)
				return null;

			if (host.RootComponent is not PageReport rdlReport)
				return null;

			return rdlReport;
		}
	}
}
