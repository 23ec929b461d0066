/*
 * Edits a font size as a length expression whose default unit is points. Sizes the Length type can
 * parse must lie from 1pt to 200pt. The drop-down starts with the two theme font size expressions,
 * followed by the system size list, and is built once and then cached in the converter instance.
 */
using System;
using System.Globalization;
using System.ComponentModel;
using System.Collections;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
    /// <summary>
    /// Summary description for FontSizeExpressionInfoConverter.
    /// </summary>
    /// <exclude/>
	internal sealed class FontSizeExpressionInfoConverter:LengthExpressionInfoConverter
	{
		private StandardValuesCollection _standardValues;
		public FontSizeExpressionInfoConverter()
		{
			_defaultUnit = "pt";
		}

		public override bool GetStandardValuesSupported( ITypeDescriptorContext context)
		{
			return true;
		}

		public override object ConvertFrom( ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			object result = base.ConvertFrom( context, culture, value );

			string desValue = Convert.ToString( result ); 
			PageReportModel. Length length = new PageReportModel.Length( desValue );
			PageReportModel.Length MinValue = new PageReportModel.Length( "1pt" );
			PageReportModel.Length MaxValue = new PageReportModel.Length( "200pt" );
			
			// Only a value the Length type reports as valid is range-checked; others are returned
			// without a bound check. The bounds are inclusive, so 1pt and 200pt pass and 0.5pt
			// throws.
			if ( length.IsValid )
			{
				//The Min size of font is 1, the max size is 200
				if( length < MinValue || length > MaxValue )
				{
					throw new ArgumentException( ( GrapeCity.ActiveReports.Design.Resources.CommonResources.OutOfRangeExpressionLength ) );
				}
			}

			return result;

		}

		public override StandardValuesCollection GetStandardValues( ITypeDescriptorContext context )
		{
			if( _standardValues == null )
			{

				System.Collections.ICollection values = GrapeCity.ActiveReports.Design.Win.Internal.SystemFonts2.SizeList;
				object[] unitValues = new object[values.Count + 2];
				unitValues[0] = ConvertFromString( "=Theme.Fonts!MajorFont.Size" );
				unitValues[1] = ConvertFromString( "=Theme.Fonts!MinorFont.Size" );
				int index = 2;
				foreach( string s in values )
				{
					// A list entry such as "12" becomes "12pt". Because ConvertFromString goes
					// through ConvertFrom, each entry also passes the range check.
					unitValues[index++] = ConvertFromString( s + "pt" );
				}

				_standardValues = new StandardValuesCollection( unitValues );
			}
			return _standardValues;
		}
	}
}
