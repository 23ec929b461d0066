/*
 * Converts paper sizes for a property grid between a name string and a PaperSize carrying Width
 * and Height, using the PageDescriptor behind the context as the source of the available sizes and
 * the current paper. Converting to text returns the size's name, or else searches by width and
 * height, then by the swapped dimensions, and falls back to the custom-paper string. Converting
 * from a name, or creating an instance from edited Width and Height, also updates the descriptor's
 * current paper, so these calls change page state as well as returning a value. Without a
 * PageDescriptor in the context, the list of sizes is empty.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FixedPage;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools.TypeConverters
{
	internal sealed class PaperSizeTypeConverter : ExpandableObjectConverter
	{
		/// <summary>
		/// Tries matches in this order: the descriptor's current paper, then the paper kind stored
		/// on the page when usePredefinedValue is set, then the first available size that compares
		/// equal; callers treat an empty Name on the result as no match.
		/// </summary>
		private static PaperSize FindPaperSize(PageReportModel.Length width, PageReportModel.Length height, ITypeDescriptorContext context, Boolean usePredefinedValue = true)
		{
			var descriptor = context?.Instance as PageDescriptor;
			if(descriptor != null)
			{
				var paper = descriptor.GetCurrentPaper();
				if(paper != null && PaperSizeComparer.CompareSizes(string.Empty, paper, width, height))
				{
					return new PaperSize(paper.Name, paper.Width, paper.Height);
				}

				if(usePredefinedValue)
				{
					// The predefined kind is read from the page custom property keyed by
					// PaperKindKey, and the lookup below is given whatever FirstOrDefault returns.
					var predefined = descriptor.Page.CustomProperties.FirstOrDefault(x => x.Name == ReportPropertyKeys.PaperKindKey);
					var papersize = PaperKindLookup.GetPredefinedPaperSize(predefined);
					if(papersize != null)
					{
						return new PaperSize(papersize.Name, papersize.Width, papersize.Height);
					}
				}
			}

			var paperSizes = GetPaperSizesForContext(context);

			var availablePaperSizes = (context?.Instance as PageDescriptor)?.GetAvailablePaperSizes();
			
			return paperSizes.FirstOrDefault(ps =>
			{
				// Each candidate is wrapped as a DesignPaperSize with its paper kind looked up by
				// name, or the default kind if none is found, so the comparer gets the same type
				// as for the current paper.
				var paperKind = PaperKindLookup.FindPaperKind(ps.Name, availablePaperSizes);
				var designPaperSize = new DesignPaperSize(ps.Name, ps.Width, ps.Height, paperKind ?? default);
				return PaperSizeComparer.CompareSizes(string.Empty, designPaperSize, width, height);
			});
		}

		private static List<PaperSize> GetPaperSizesForContext(ITypeDescriptorContext context)
		{
			var pageDescriptor = context?.Instance as PageDescriptor;
			// Without a page descriptor there are no sizes, so the dropdown is empty and name
			// conversion finds nothing.
			if (pageDescriptor == null)
				 return new List<PaperSize>();
				 
			return pageDescriptor.GetAvailablePaperSizes().Select(x => new PaperSize(x.Name, x.Width, x.Height)).ToList();
		}

		/// <summary>
		/// Returning true makes the grid offer the sizes from GetStandardValues as a dropdown.
		/// </summary>
		public override Boolean GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			return new StandardValuesCollection(GetPaperSizesForContext(context));
		}

		public override Object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, Object value)
		{
			if(value is String strValue)
			{
				// The name match is exact and case-sensitive, and result is null when no size has
				// that name.
				var result = GetPaperSizesForContext(context).FirstOrDefault(ps => ps.Name.Equals(strValue));
				var pageDescriptor = context?.Instance as PageDescriptor;
				if (pageDescriptor != null)
				{
					var desSize = pageDescriptor.GetAvailablePaperSizes().FirstOrDefault(ps => ps.Name.Equals(strValue));
					if (desSize != null)
					{
						// The current paper changes only when the descriptor's own list also has a
						// size with this name.
						pageDescriptor.SetCurrentPaper(desSize);
					}
				}
				return result;
			}

			return base.ConvertFrom(context, culture, value);
		}

		public override Boolean CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			if(sourceType == typeof(String) ||
				sourceType == typeof(DesignPaperSize) ||
				sourceType == typeof(PaperSize))
			{
				return true;
			}

			return base.CanConvertFrom(context, sourceType);
		}

		public override Boolean CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			if(destinationType == typeof(String) ||
				destinationType == typeof(DesignPaperSize) ||
				destinationType == typeof(PaperSize))
			{
				return true;
			}

			return base.CanConvertTo(context, destinationType);
		}

		public override Object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, Object value, Type destinationType)
		{
			if(destinationType != typeof(String))
			{
				return base.ConvertTo(context, culture, value, destinationType);
			}

			if(value is String)
			{
				return value;
			}

			if(!(value is PaperSize))
			{
				return base.ConvertTo(context, culture, value, destinationType);
			}

			var paperSize = (PaperSize)value;

			// A named size is shown by its name without any search.
			if(!String.IsNullOrEmpty(paperSize.Name))
			{
				return paperSize.Name;
			}

			// The second search swaps height and width, so a size entered in the other orientation
			// can still find its named entry.
			var result = FindPaperSize(paperSize.Width, paperSize.Height, context);
			paperSize = !String.IsNullOrEmpty(result.Name) ? result : FindPaperSize(paperSize.Height, paperSize.Width, context);

			if(String.IsNullOrEmpty(paperSize.Name))
			{
				return PaperKindLookup.CustomPaperString;
			}

			return paperSize.Name;
		}

		public override Boolean GetCreateInstanceSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		public override Boolean GetPropertiesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, Object value, Attribute[] attributes)
		{
			// Sorting lists Width before Height in the expanded property.
			return base.GetProperties(context, value, attributes).Sort(new [] { "Width", "Height" });
		}

		public override Object CreateInstance(ITypeDescriptorContext context, System.Collections.IDictionary propertyValues)
		{
			var width = (PageReportModel.Length)propertyValues["Width"];
			var height = (PageReportModel.Length)propertyValues["Height"];
			// Passing false skips the stored predefined kind, so the edited dimensions decide the
			// match rather than the page's saved paper kind.
			var paperSize = FindPaperSize(width, height, context, false);

			if(String.IsNullOrEmpty(paperSize.Name))
			{
				// When nothing matches, an unnamed size keeps the edited values and is later shown
				// as the custom-paper string.
				paperSize = new PaperSize(string.Empty, width, height);
			}

			var pageDescriptor =  context?.Instance as PageDescriptor;
			// The chosen size is written back to the page so that the descriptor agrees with the
			// returned value.
			pageDescriptor?.SetCurrentPaperBySize(paperSize.Width, paperSize.Height, paperSize.Name);
			return paperSize;
		}
	}
}
