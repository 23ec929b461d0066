/*
 * Lets the property grid show a DesignMargins value as one comma-separated line and expand it into
 * four Length sub-properties. ConvertTo and ConvertFrom use the same order, Left, Right, Top,
 * Bottom, so text written by one reads back through the other. CreateInstance rebuilds the value
 * from the edited sub-properties by the same four names that GetProperties exposes.
 */
using System;
using System.CodeDom;
using System.ComponentModel;
using System.Globalization;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DdrDesigner;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	/// <summary>
	/// Summary description for DesignMarginsConverter.
	/// </summary>
	/// <exclude/>
	internal sealed class DesignMarginsConverter:BaseExpandableConverter
	{
		public DesignMarginsConverter()
		{
		}

		public override bool CanConvertTo( ITypeDescriptorContext context, Type destinationType)
		{
			if ( destinationType == typeof( string ) )
			{
				return true;
			}
			return base.CanConvertTo( context, destinationType);
		}			
	
		public override object ConvertTo( ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if ( destinationType == typeof( string ) )
			{
				DesignMargins margins = (DesignMargins)value;

				// Left L, Right R, Top T and Bottom B join as "L, R, T, B"; each part is formatted
				// with the current culture, not the culture argument.
				string val = margins.Left.ToString( CultureInfo.CurrentCulture ) + ", " +
					margins.Right.ToString( CultureInfo.CurrentCulture ) + ", " +
					margins.Top.ToString( CultureInfo.CurrentCulture ) + ", " +
					margins.Bottom.ToString( CultureInfo.CurrentCulture );
				return val;
			}
			return base.ConvertTo( context, culture, value, destinationType );
		}

		public override object ConvertFrom( ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if ( value is string )
			{
				// The text is split by the shared list helper using the given culture; entries 0
				// to 3 are taken as Left, Right, Top and Bottom, each parsed by the Length
				// constructor.
				string[] values = BaseExpandableConverter.GetValuesFromList( (string)value , culture );

				return new DesignMargins( new PageReportModel.Length( values[0] ),
					new PageReportModel.Length( values[1] ),
					new PageReportModel.Length( values[2] ),
					new PageReportModel.Length( values[3] ));
			}
			return base.ConvertFrom( context, culture, value);
		}
	
		public override bool GetCreateInstanceSupported( ITypeDescriptorContext context)
		{
			return true;
		}

		public override object CreateInstance( ITypeDescriptorContext context, System.Collections.IDictionary propertyValues)
		{
			// The keys must match the names passed to GetProperties; a null dictionary yields null
			// instead of a value.
			if ( propertyValues != null )
			{
				return new DesignMargins(
					(GrapeCity.ActiveReports.PageReportModel.Length)propertyValues[ "Left" ],
					(GrapeCity.ActiveReports.PageReportModel.Length)propertyValues[ "Right" ],
					(GrapeCity.ActiveReports.PageReportModel.Length)propertyValues[ "Top" ],
					(GrapeCity.ActiveReports.PageReportModel.Length)propertyValues[ "Bottom" ] );
			}
			return null;
		}

		public override PropertyDescriptorCollection GetProperties( ITypeDescriptorContext context, 
			object value, 
			Attribute[] attributes)
		{
			return GetProperties( context, value, attributes, new String[]{ "Left", "Right", "Top", "Bottom" } );
		}
	}
}
