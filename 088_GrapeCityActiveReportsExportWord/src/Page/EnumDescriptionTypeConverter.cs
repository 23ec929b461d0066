/*
 * Converts enum values to and from display text taken from the DescriptionAttribute on each enum
 * member, and falls back to the member name when a member has no such attribute. Text is matched
 * against descriptions and names by reflection over the enum's fields. Enum input yields its
 * description text in either direction, and any other source or destination type goes to the base
 * EnumConverter.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;

namespace GrapeCity.ActiveReports.Export.Word.Page
{
	#region EnumDescriptionTypeConverter
	/// <summary>
	/// Implements EnumDescriptionTypeConverter class.
	/// </summary>
	internal class EnumDescriptionTypeConverter : EnumConverter
	{
		#region constructors
		public EnumDescriptionTypeConverter( Type type ) : base( type )
		{}
		#endregion constructors
		#region methods
		/// <summary>
		/// Strings are accepted directly; any other source type is accepted only if the converter
		/// registered for System.Enum accepts it.
		/// </summary>
		public override bool CanConvertFrom( ITypeDescriptorContext context, Type sourceType )
		{
			return sourceType == typeof( string ) || TypeDescriptor.GetConverter( typeof( Enum ) ).CanConvertFrom( context, sourceType );
		}

		/// <summary>
		/// An Enum input returns its description string, not an enum value, and a string that
		/// matches nothing comes back as the same string without an exception.
		/// </summary>
		public override object ConvertFrom( ITypeDescriptorContext context, CultureInfo culture, object value )
		{
			string s = value as string;
			if ( s != null )
				return GetEnumValue( EnumType, s );

			Enum e = value as Enum;
			return ( e != null ) ? GetEnumDescription( e ) : base.ConvertFrom( context, culture, value );
		}

		public override object ConvertTo( ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType )
		{
			Enum e = value as Enum;
			// Both an enum value and a member name converted to string yield the description, so
			// "Foo" and the value Foo give the same text.
			if ( e != null && destinationType == typeof( string ) )
				return GetEnumDescription( e );

			string s = value as string;
			if ( s != null && destinationType == typeof( string ) )
				return GetEnumDescription( EnumType, s );

			return base.ConvertTo( context, culture, value, destinationType );
		}
		#endregion methods
		#region helpers
		/// <summary>
		/// Gets enum description.
		/// </summary>
		/// <param name="value">Enum value</param>
		/// <returns>enum description</returns>
		public static string GetEnumDescription( Enum value )
		{
            // Only the first DescriptionAttribute is used; a member Foo with none returns "Foo".
            DescriptionAttribute[] attributes = (DescriptionAttribute[])value.GetType().GetField( value.ToString() ).GetCustomAttributes( typeof( DescriptionAttribute ), false );
			return ( attributes.Length == 0 ) ? value.ToString() : attributes[0].Description;
		}

		public static string GetEnumDescription( Type value, string name )
		{
			// The name must be a field of the given type, because the lookup goes through
			// GetField.
			DescriptionAttribute[] attributes = (DescriptionAttribute[])value.GetField( name ).GetCustomAttributes( typeof( DescriptionAttribute ), false );
			return ( attributes.Length == 0 ) ? name : attributes[0].Description;
		}

		/// <summary>
		/// Gets enum value.
		/// </summary>
		/// <param name="value">enum type</param>
		/// <param name="description">enum description</param>
		/// <returns>enum value</returns>
		public static object GetEnumValue( Type value, string description )
		{
			// Fields are scanned in declaration order and the first field whose description or
			// name equals the text wins. The comparison is an ordinal, case-sensitive string
			// equality, and a description match is checked before a name match on each field.
			foreach ( FieldInfo fi in value.GetFields() )
			{
                DescriptionAttribute[] attributes = (DescriptionAttribute[])fi.GetCustomAttributes( typeof( DescriptionAttribute ), false );
				if ( attributes.Length > 0 && attributes[0].Description == description )
					return fi.GetValue( fi.Name );

				if ( fi.Name == description )
					return fi.GetValue( fi.Name );
			}
			// With no match the input text is returned unchanged, so callers can get a string
			// rather than an enum value.
			return description;
		}
		#endregion helpers
	}
	#endregion
}
