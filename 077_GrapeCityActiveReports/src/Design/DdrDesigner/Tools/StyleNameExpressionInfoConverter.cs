/*
 * Offers the names of the current style sheet's styles, in style sheet order, as drop-down choices
 * for a style name expression property. The style sheet comes from the designer's
 * IStyleSheetService found through the descriptor context.
 */
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Collections.Specialized;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	using GrapeCity.ActiveReports.Design.Win.Internal;
	using GrapeCity.ActiveReports.Rendering;

	sealed internal class StyleNameExpressionInfoConverter : StringExpressionInfoConverter
	{
		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			var service = DesignerHelpers.GetServiceFromTypeDescriptorContext(typeof(IStyleSheetService), context) as IStyleSheetService;

			// Without the service the list is empty, so the grid shows no choices instead of
			// failing.
			if (service != null)
			{
				return
					new TypeConverter.StandardValuesCollection(service.StyleSheet.Select(c => c.Name).ToArray());
			}
			else
			{
				return new TypeConverter.StandardValuesCollection(new StringCollection());
			}
		}
	}
}
