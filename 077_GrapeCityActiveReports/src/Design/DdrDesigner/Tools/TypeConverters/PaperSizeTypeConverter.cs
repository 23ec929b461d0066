/*
 * Shows a page's paper size in the property grid as a name with expandable Width and Height rows,
 * and turns a name or edited dimensions back into a PaperSize. The drop-down list is a copy of the
 * service's predefined sizes. FindPaperSize matches dimensions against that list, unless the page
 * has a paper kind stored in its custom properties. ConvertTo uses that match to name unnamed
 * sizes in either orientation. CreateInstance uses it without the page check to rebuild a size
 * from edited parts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FixedPage;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools.TypeConverters
{
	internal sealed class PaperSizeTypeConverter : ExpandableObjectConverter
	{
		/// <summary>
		/// Built once from PaperSizeService and reused as the standard values.
		/// </summary>
		private static readonly List<PaperSize> PaperSizes
			= PaperSizeService.PaperSizes.Select(p => new PaperSize(p.Name, p.Width, p.Height)).ToList();

		/// <summary>
		/// Callers tell whether a size was found by testing the result's Name for emptiness.
		/// </summary>
		private static PaperSize FindPaperSize(Length width, Length height, ITypeDescriptorContext context, bool checkReport = true)
		{
			var actualWidth = width;
			var actualHeight = height;
			// When checkReport is set and the instance is a page descriptor, a predefined paper
			// kind saved under ReportDefaults.PaperKindKey wins over any dimension match.
			if (checkReport)
			{
				var page = context.Instance as PageDescriptor;
				if (page != null)
				{
					var definedSize = PaperSizeService.GetPredefinedPaperSize(page.Page.CustomProperties.FirstOrDefault(e => e.Name == ReportDefaults.PaperKindKey));
					if (definedSize != null)
						return new PaperSize(definedSize.Name, definedSize.Width, definedSize.Height);
				}
			}

			// Matching is by dimensions; each candidate is wrapped as a DesignPaperSize with its
			// paper kind so the comparer can test it.
			return PaperSizes.FirstOrDefault(a => PaperSizeComparer.CompareSizes(string.Empty,
				new DesignPaperSize(a.Name, a.Width, a.Height, PaperSizeResolver.GetPaperKind(a.Name)), actualWidth, actualHeight));
		}

		public override bool GetStandardValuesSupported(ITypeDescriptorContext context) => true;

		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			return new StandardValuesCollection(PaperSizes);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			// The name lookup is exact and case-sensitive; an unknown name gives no match instead
			// of an exception.
			if (value is string t)
				return PaperSizes.FirstOrDefault(d => d.Name.Equals(t));
			return base.ConvertFrom(context, culture, value);
		}

		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			if (sourceType == typeof(string) ||
				sourceType == typeof(DesignPaperSize) ||
				sourceType == typeof(PaperSize))
				return true;

			return base.CanConvertFrom(context, sourceType);
		}

		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			if (destinationType == typeof(string) ||
				destinationType == typeof(DesignPaperSize) ||
				destinationType == typeof(PaperSize))
				return true;

			return base.CanConvertTo(context, destinationType);
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType != typeof(string))
				return base.ConvertTo(context, culture, value, destinationType);
			if (value is string)
				return value;
			var size = (PaperSize)value;
			// A named size shows its own name.
			if (!string.IsNullOrEmpty(size.Name))
				return size.Name;
			// If the first lookup finds nothing, width and height are swapped and looked up again.
			// For example, an unnamed 11in by 8.5in size can take its name from an 8.5in by 11in
			// entry. If there is still no match, or the match is a Custom kind, the localized
			// custom-size text is shown.
			var swappedWidthSize = FindPaperSize(size.Width, size.Height, context);
			size = !string.IsNullOrEmpty(swappedWidthSize.Name) ? swappedWidthSize : FindPaperSize(size.Height, size.Width, context);
			return PaperSizeResolver.GetPaperKind(size.Name) == PaperKind.Custom || string.IsNullOrEmpty(size.Name) ? CommonResources.CustomPageSize : size.Name;
		}

		public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		public override bool GetPropertiesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
		{
			// Puts Width before Height in the expanded grid rows.
			return base.GetProperties(context, value, attributes).Sort(new[]
			{
				nameof(PaperSize.Width),
				nameof(PaperSize.Height)
			});
		}

		/// <summary>
		/// Runs after Width or Height is edited in the grid. The page's stored paper kind is
		/// skipped so that the new dimensions decide the match, and an unmatched pair becomes an
		/// unnamed size with those dimensions.
		/// </summary>
		public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
		{
			var width = (Length)propertyValues[nameof(PaperSize.Width)];
			var height = (Length)propertyValues[nameof(PaperSize.Height)];
			var result = FindPaperSize(width, height, context, false);
			if (string.IsNullOrEmpty(result.Name))
				result = new PaperSize(string.Empty, width, height);
			return result;
		}
	}
}
