/*
 * Converts page sizes for the property grid. It offers the known paper sizes as standard values,
 * turns a paper name back into its size, and displays a size by name. An unnamed size is matched
 * against the list by its dimensions, and again with them swapped. A size that still has no name,
 * or that resolves to the custom paper kind, is shown as a localized custom label. When Width and
 * Height are edited as sub-properties, CreateInstance rebuilds the size and names it if the
 * dimensions match a known paper.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Printing;
using System.Globalization;
using System.Linq;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	[Browsable(false)]
	internal sealed class PageSizeTypeConverter : BaseExpandableConverter
	{
		/// <summary>
		/// The list is built once from PaperSizeService when the type initializes, and all
		/// converter instances share it.
		/// </summary>
		private static readonly List<PageDesignSize> PaperSizes = PaperSizeService.PaperSizes.Select((DesignPaperSize size) => new PageDesignSize(size.Name, size.Width, size.Height)).ToList();

		public override bool GetPropertiesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			return new TypeConverter.StandardValuesCollection(PaperSizes);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			string text = value as string;
			if (text != null)
			{
				// The name must match exactly and case-sensitively. An unknown name yields
				// FirstOrDefault's default.
				return PaperSizes.FirstOrDefault((PageDesignSize size) => size.Name.Equals(text));
			}
			return base.ConvertFrom(context, culture, value);
		}

		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			if (!(sourceType == typeof(string)) && !(sourceType == typeof(PageDesignSize)) && !(sourceType == typeof(DesignPaperSize)))
			{
				return base.CanConvertFrom(context, sourceType);
			}
			return true;
		}

		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			if (!(destinationType == typeof(string)) && !(destinationType == typeof(PageDesignSize)) && !(destinationType == typeof(DesignPaperSize)))
			{
				return base.CanConvertTo(context, destinationType);
			}
			return true;
		}

		private static PageDesignSize FindPaperSize(Length width, Length height, ITypeDescriptorContext context, bool replaceWithPredefined = true)
		{
			// When the context instance is a ReportSection whose paper-kind custom property maps
			// to a predefined paper, that paper is returned without any dimension matching.
			if (replaceWithPredefined && context.Instance is ReportSection reportSection)
			{
				DesignPaperSize predefinedPaperSize = PaperSizeService.GetPredefinedPaperSize(reportSection.CustomProperties.FirstOrDefault((CustomPropertyDefinition property) => property.Name == ReportDefaults.PaperKindKey));
				if (predefinedPaperSize != null)
				{
					return new PageDesignSize(predefinedPaperSize.Name, predefinedPaperSize.Width, predefinedPaperSize.Height);
				}
			}
			// Otherwise the first list entry is returned whose size PaperSizeComparer judges equal
			// to width by height.
			return PaperSizes.FirstOrDefault((PageDesignSize size) => PaperSizeComparer.CompareSizes(string.Empty, new DesignPaperSize(size.Name, size.Width, size.Height, PaperSizeResolver.GetPaperKind(size.Name)), width, height));
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType != typeof(string))
			{
				return base.ConvertTo(context, culture, value, destinationType);
			}
			if (value is string)
			{
				return value;
			}
			PageDesignSize pageDesignSize = (PageDesignSize)value;
			if (!string.IsNullOrEmpty(pageDesignSize.Name))
			{
				return pageDesignSize.Name;
			}
			PageDesignSize pageDesignSize2 = FindPaperSize(pageDesignSize.Width, pageDesignSize.Height, context);
			// If no entry matches width by height, the lookup is repeated with the two swapped, so
			// a landscape size can find its portrait entry.
			pageDesignSize = ((!string.IsNullOrEmpty(pageDesignSize2.Name)) ? pageDesignSize2 : FindPaperSize(pageDesignSize.Height, pageDesignSize.Width, context));
			// A custom paper kind, or a size still without a name, is displayed as the localized
			// custom-size text rather than a paper name.
			if (PaperSizeResolver.GetPaperKind(pageDesignSize.Name) == GrapeCity.ActiveReports.Printing.PaperKind.Custom || string.IsNullOrEmpty(pageDesignSize.Name))
			{
				return CommonResources.CustomPageSize;
			}
			return pageDesignSize.Name;
		}

		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
		{
			return GetProperties(context, value, attributes, new string[2] { "Width", "Height" });
		}

		public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
		{
			Length width = (Length)propertyValues["Width"];
			Length height = (Length)propertyValues["Height"];
			// replaceWithPredefined is false, so the typed dimensions decide the result, not the
			// section's stored paper kind.
			PageDesignSize pageDesignSize = FindPaperSize(width, height, context, replaceWithPredefined: false);
			if (string.IsNullOrEmpty(pageDesignSize.Name))
			{
				// With no match, the dimensions are kept under an empty name, and ConvertTo
				// resolves them again by size when the value is displayed.
				pageDesignSize = new PageDesignSize(string.Empty, width, height);
			}
			return pageDesignSize;
		}
	}
}
