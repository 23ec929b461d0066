/*
 * Builds the font style drop-down: the major and minor theme font style expressions come first,
 * then the enum values from the base converter. The combined list is cached once built.
 */
using System;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	/// <summary>
	/// Summary description for FontStyleExpressionInfoConverter.
	/// </summary>
	/// <exclude/>
	internal sealed class FontStyleExpressionInfoConverter:EnumExpressionInfoConverter
	{
		private StandardValuesCollection _standardValues;
		
		public override StandardValuesCollection GetStandardValues( System.ComponentModel.ITypeDescriptorContext context)
		{
			if ( _standardValues == null)
			{
				StandardValuesCollection values = 
					base.GetStandardValues( context );
				// When the base gives no values, nothing is cached and null is returned, so a
				// later call tries again; otherwise the enum values start at index 2.
				if( values != null )
				{
					object[] enumUnitValues = new object[values.Count + 2];
					enumUnitValues[0] = ConvertFromString( "=Theme.Fonts!MajorFont.Style" );
					enumUnitValues[ 1 ] = ConvertFromString( "=Theme.Fonts!MinorFont.Style" );
					values.CopyTo( enumUnitValues , 2 );
					_standardValues = new StandardValuesCollection( enumUnitValues );
				}
			}
			return _standardValues;
		}
	}
}
