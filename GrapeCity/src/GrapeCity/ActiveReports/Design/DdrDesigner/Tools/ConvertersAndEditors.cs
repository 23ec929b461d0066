/*
 * Converts property-grid text to and from ExpressionInfo values for report designer properties.
 * Each ConvertFrom parses the text first. When the descriptor context yields an
 * IExpressionEvaluatorService, it validates the expression and re-parses a constant from its text
 * or its evaluated value. A null context returns the unvalidated parse. The language converter
 * maps between culture names and display names and caches a sorted list of cultures; the boolean
 * converter offers True and False. The image converters read the image source from the edited
 * instance, and the nullable enum converter forwards to its enum base with an extra flag.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.ComponentModel.Design.Serialization;
using System.Drawing.Design;
using System.Drawing.Imaging;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Security;
using System.Text;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.Win.Internal;
using PageTypes = GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	/// <summary>
	/// Parses text with the Variant result type, after expanding shortened text, and throws
	/// ArgumentException when the evaluator rejects the expression.
	/// </summary>
	internal class VariantExpressionInfoConverter : ExpressionInfoConverterBase
	{
		public override object ConvertFrom( ITypeDescriptorContext context, CultureInfo culture, object value )
		{
			if (value is String)
			{
				// The expanded text replaces value, so the later string casts and re-parses all
				// work on the expanded form.
				value = ReportDesignHelpers.ExpandShortenedText(value as String);
				ExpressionInfo exprInfo = ExpressionInfo.Parse((value as String), GrapeCity.Enterprise.Data.Expressions.ExpressionResultType.Variant );
				if ( context == null )
					return exprInfo;
				 
				Core.Rendering.IExpressionEvaluatorService service = ReportDesignHelpers.GetServiceFromTypeDescriptorContext( typeof( Core.Rendering.IExpressionEvaluatorService ), context )
					as Core.Rendering.IExpressionEvaluatorService;
				if ( service != null )
				{
					if ( !service.IsValid( exprInfo ) )
						throw new ArgumentException( Resources.CommonResources.InvalidExpressionFormat );
					// Constants are normalised: a Constant-typed text that IsValueExpression
					// rejects is kept as a String literal; otherwise the evaluated value is
					// written back as invariant-culture text with the original result type.
					if ( exprInfo.IsConstant )
					{
						if ( exprInfo.ResultType == GrapeCity.Enterprise.Data.Expressions.ExpressionResultType.Constant && !IsValueExpression( (string) value ) )
						{
							return ExpressionInfo.Parse( (string) value, GrapeCity.Enterprise.Data.Expressions.ExpressionResultType.String );
						}
						else
						{
							return ExpressionInfo.Parse( Convert.ToString( service.Evaluate( exprInfo ), CultureInfo.InvariantCulture ), exprInfo.ResultType );
						}
					}
				}
				return exprInfo;
			}
			return base.ConvertFrom( context, culture, value );
		}

	}
	
	/// <summary>
	/// Unlike the Variant converter, this one accepts only Variant or Constant result types and
	/// stores evaluated constants as String-typed expressions.
	/// </summary>
	public class StringExpressionInfoConverter : ExpressionInfoConverterBase
	{
		public override object ConvertFrom( ITypeDescriptorContext context, CultureInfo culture, object value )
		{
			if ( value is String )
			{
				ExpressionInfo exprInfo = ExpressionInfo.FromString( (String) value );
                // Null results and texts that FromString does not mark as expressions are returned
                // before any service lookup, so they are never validated.
                if ( exprInfo == null || !exprInfo.IsExpression )
					return exprInfo;
				if ( context == null )
					return exprInfo;

                Core.Rendering.IExpressionEvaluatorService service = ReportDesignHelpers.GetServiceFromTypeDescriptorContext( typeof( Core.Rendering.IExpressionEvaluatorService ), context )
					as Core.Rendering.IExpressionEvaluatorService;
				if ( service != null )
				{
					if ( !service.IsValid( exprInfo ) )
						throw new ArgumentException( Resources.CommonResources.InvalidExpressionFormat );
					if ( exprInfo.ResultType != GrapeCity.Enterprise.Data.Expressions.ExpressionResultType.Variant && exprInfo.ResultType != GrapeCity.Enterprise.Data.Expressions.ExpressionResultType.Constant )
						throw new ArgumentException( Resources.CommonResources.InvalidExpressionString );
					if ( exprInfo.IsConstant )
					{
						if ( exprInfo.ResultType == GrapeCity.Enterprise.Data.Expressions.ExpressionResultType.Constant )
						{
							if ( !IsValueExpression( (string)value ) )
							{
								return ExpressionInfo.Parse( (string)value, GrapeCity.Enterprise.Data.Expressions.ExpressionResultType.String );
							}
						}
						// This step is reached for Variant constants and for Constant ones that
						// IsValueExpression accepts; both become the evaluated value's invariant
						// text, typed as String.
						return ExpressionInfo.Parse( Convert.ToString( service.Evaluate( exprInfo ), CultureInfo.InvariantCulture ), GrapeCity.Enterprise.Data.Expressions.ExpressionResultType.String );
					}
				}
				return exprInfo;
			}
			return base.ConvertFrom( context, culture, value );
		}
	}


	/// <summary>
	/// Tolerant variant: an expression the evaluator rejects is returned as parsed instead of
	/// raising an error, and ConvertTo decides whether the displayed text needs a leading "=".
	/// </summary>
	internal class AnyStringExpressionInfoConverter : ExpressionInfoConverterBase
	{
		public override object ConvertFrom( ITypeDescriptorContext context, CultureInfo culture, object value )
		{
            string strValue = value as string;
            if (strValue == null)
				return base.ConvertFrom( context, culture, value );

            var expr = ExpressionInfo.FromString( strValue );
			if ( context == null )
				return expr;

			Core.Rendering.IExpressionEvaluatorService service = ReportDesignHelpers.GetServiceFromTypeDescriptorContext( typeof( Core.Rendering.IExpressionEvaluatorService ), context ) as Core.Rendering.IExpressionEvaluatorService;
			if ( service != null )
			{
				if (!service.IsValid(expr))
				{
					return expr;
				}

				if ( expr.IsConstant )
				{
					if ( expr.ResultType == GrapeCity.Enterprise.Data.Expressions.ExpressionResultType.Constant )
					{
						if ( !IsValueExpression( strValue ) )
						{
							return ExpressionInfo.Parse( strValue, GrapeCity.Enterprise.Data.Expressions.ExpressionResultType.String );
						}
					}
					return ExpressionInfo.Parse( Convert.ToString( service.Evaluate (expr ), CultureInfo.InvariantCulture ),
						GrapeCity.Enterprise.Data.Expressions.ExpressionResultType.String);
				}
			}

		    return expr;
		}

		/// <summary>
		/// The non-ExpressionInfo branch runs before the destination-type check, so such values
		/// become their ToString text, or an empty string for null, whatever type was requested.
		/// </summary>
		public override object ConvertTo( ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType )
		{
			ExpressionInfo exprInfo = value as ExpressionInfo;
			if ( exprInfo == null )
				return value?.ToString() ?? string.Empty;

			if ( destinationType != typeof( string ) )
				return base.ConvertTo( context, culture, value, destinationType );

			if ( ReportDesignHelpers.IsEmptyExpression( exprInfo ) )
				return string.Empty;

			Core.Rendering.IExpressionEvaluatorService service = ReportDesignHelpers.GetServiceFromTypeDescriptorContext( typeof( Core.Rendering.IExpressionEvaluatorService ), context )
				as Core.Rendering.IExpressionEvaluatorService;
			// Without a service, or for an invalid expression, "=" is prepended so the displayed
			// text parses back as an expression.
			if ( service == null || !service.IsValid( exprInfo ) )
				return "=" + exprInfo.Expression;
			// Only constants that evaluate to a non-null value are shown bare; everything else
			// keeps the "=" prefix.
			if ( service.Evaluate( exprInfo ) == null || !exprInfo.IsConstant )
				return "=" + exprInfo.Expression;
			return exprInfo.Expression;
		}
	}

	internal sealed class LanguageExpressionInfoConverter : ExpressionInfoConverterBase
	{
		/// <summary>
		/// Orders cultures by display name, case-insensitively, under the installed UI culture;
		/// nulls and non-CultureInfo items compare equal.
		/// </summary>
		class CultureComparer : IComparer
		{
			public int Compare( object x, object y )
			{
				if ( x == null || y == null )
					return 0;
				CultureInfo a = x as CultureInfo;
				CultureInfo b = y as CultureInfo;
				if ( a == null || b == null )
					return 0;
				return string.Compare( a.DisplayName, b.DisplayName, true, CultureInfo.InstalledUICulture );
			}
		}

		#region Resources
		/// <summary>
		/// Localized label for the default entry. ConvertFrom maps it, case-insensitively, to an
		/// empty String expression, and ConvertTo maps an empty expression back to it.
		/// </summary>
		private string LanguageDefault = Resources.CommonResources.LanguageDefault;
		#endregion

		/// <summary>
		/// Built lazily on the first GetStandardValues call and reused for the life of this
		/// converter instance.
		/// </summary>
		private StandardValuesCollection _languageValues = null;

		public override object ConvertFrom( ITypeDescriptorContext context, CultureInfo culture, object value )
		{
			if ( !( value is String ) )
				return base.ConvertFrom( context, culture, value );

			ExpressionInfo exprInfo = ExpressionInfo.FromString( value as String );
			if ( context == null )
				return exprInfo;

			if ( ReportDesignHelpers.IsEmptyExpression( exprInfo ) || exprInfo.Expression.ToLower() == this.LanguageDefault.ToLower() )
				return ExpressionInfo.Parse( string.Empty, GrapeCity.Enterprise.Data.Expressions.ExpressionResultType.String );

			Core.Rendering.IExpressionEvaluatorService service = ReportDesignHelpers.GetServiceFromTypeDescriptorContext( typeof( Core.Rendering.IExpressionEvaluatorService ), context )
				as Core.Rendering.IExpressionEvaluatorService;
			if ( service == null )
				return exprInfo;

			if ( !service.IsValid( exprInfo ) )
				throw new ArgumentException( Resources.CommonResources.InvalidExpressionFormat );
			// Non-constant expressions are returned unchanged, so no culture lookup is done on
			// them.
			if ( !exprInfo.IsConstant )
				return exprInfo;
			if ( exprInfo.ResultType != GrapeCity.Enterprise.Data.Expressions.ExpressionResultType.Constant )
				throw new ArgumentException( Resources.CommonResources.InvalidExpressionFormat);

			CultureInfo[] cultures = CultureInfo.GetCultures( CultureTypes.AllCultures );
			
			if ( ReportDesignHelpers.IsEmptyExpression( exprInfo ) )
				throw new ArgumentException( Resources.CommonResources.InvalidExpressionFormat );

			string language = service.Evaluate( exprInfo ) as string;
			string displayString = language.ToLower( CultureInfo.InstalledUICulture );
			// First treats the evaluated text as a culture name and keeps it only if that name is
			// among all known cultures, ignoring case. A failed construction or an unknown name
			// drops to the display-name search.
			try
			{
				CultureInfo cultInfo = new CultureInfo( language );
				if ( !cultures.Select( c => c.Name ).ToList().Contains( cultInfo.Name, StringComparer.InvariantCultureIgnoreCase ) )
					throw new System.Globalization.CultureNotFoundException( language );
				return ExpressionInfo.FromString( cultInfo.Name );
			}
			catch
			{
				// Returns the first culture, in GetCultures order, whose lowercased display name
				// starts with the lowercased input. With English display names, typing "engl"
				// selects the first culture named "English…", and its culture name is what gets
				// stored.
				foreach ( CultureInfo info in cultures )
				{
					if ( info.DisplayName.ToLower( CultureInfo.InstalledUICulture ).StartsWith( displayString ) )
					{
						return ExpressionInfo.FromString( info.Name );				
					}
				}
				// Neither a culture name nor a display-name prefix matched.
				throw new ArgumentException( Resources.CommonResources.InvalidExpressionLanguage );				
			}
		}
		
		public override bool GetStandardValuesSupported( ITypeDescriptorContext context )
		{
			return true;
		}

		/// <summary>
		/// The list holds the default label followed by every specific culture's display name,
		/// sorted by CultureComparer. Picking one sends the display name through ConvertFrom, whose
		/// prefix search turns it back into a culture name.
		/// </summary>
		public override StandardValuesCollection GetStandardValues( ITypeDescriptorContext context )
		{
			if ( _languageValues == null )
			{
				CultureInfo[] cultures = CultureInfo.GetCultures( CultureTypes.SpecificCultures );
				
				Array.Sort( cultures, new CultureComparer() );
				
				int num = cultures.Length;
				// One extra slot for the default label at index 0.
				int numValues = num + 1;
				ExpressionInfo[] values = new ExpressionInfo[numValues];
				values[0] = ExpressionInfo.FromString( LanguageDefault );
				for ( int i = 0; i < num; ++i )
				{
					values[i + 1] = ExpressionInfo.FromString( cultures[i].DisplayName );
				}
				_languageValues = new StandardValuesCollection( values );
			}
			return _languageValues;
		}

		public override object ConvertTo( ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType )
		{
			if ( destinationType == typeof( string ) )
			{
				if ( value is ExpressionInfo )
				{
					ExpressionInfo info = ( ExpressionInfo )value;
					if ( ReportDesignHelpers.IsEmptyExpression( info ) )
						return LanguageDefault;
					string lang;
					// Non-Constant result types and quoted text count as expressions. They are
					// shown as ="culture-name" when GetLanguage recognises them, otherwise as the
					// raw expression with "=".
					if ( info.ResultType != GrapeCity.Enterprise.Data.Expressions.ExpressionResultType.Constant || info.Expression.StartsWith( "\"" ) )
					{
						lang = GetLanguage( info.Expression, true );
						if ( !string.IsNullOrEmpty( lang ) )
							return lang;
						return "=" + info.Expression;
					}
					else
					{
						// A bare constant is shown as its culture's display name when it names a
						// culture, else as the stored text.
						lang = GetLanguage( info.Expression, false );
						if ( !string.IsNullOrEmpty( lang ) )
							return lang;
						return info.Expression;
					}
				}
				return ( value != null ) ? value.ToString() : string.Empty;
			}
			return base.ConvertTo( context, culture, value, destinationType );
		}

		#region functions

		/// <summary>
		/// Trims spaces and strips one pair of enclosing quotes. Text that starts and ends with a
		/// quote but does not have exactly two quote characters returns null. The rest must name a
		/// culture. With isExpr the result is the normalised name, so "en-us" in quotes gives
		/// ="en-US"; otherwise it is the display name, re-quoted if quotes were stripped. Unknown
		/// names raise ArgumentException, which yields null.
		/// </summary>
		private string GetLanguage(string value,bool isExpr)
		{
			bool isConst = false;
			value = value.TrimStart(' ').TrimEnd(' ');
			int first = value.IndexOf('\"');
			int last = value.LastIndexOf('\"');
			StringBuilder language = new StringBuilder(value);
			if ( first == 0 && last == value.Length - 1)			
			{
				if (value.Split('\"').Length == 3)
				{
					isConst = true;
					language = language.Remove(last, 1);
					language = language.Remove(0, 1);
				}
				else
					return null;	
			}
			
			try
			{
				CultureInfo culture = new CultureInfo(language.ToString());
				if (isExpr)
				{
					language = new StringBuilder(culture.Name);
					language = language.Insert(0, '\"');
					language = language.Append('\"');
					language = language.Insert(0, '=');
					return language.ToString();
				}
				language = new StringBuilder(culture.DisplayName);				
				if (isConst)
				{
					language = language.Insert(0, '\"');
					language = language.Append('\"');
				}
				return language.ToString();
			}
			catch (ArgumentException)
			{
				return null;
			}
		}
		#endregion
	}

	internal class BooleanExpressionInfoConverter : ExpressionInfoConverterBase
	{
		private StandardValuesCollection _standardValues = null;

		/// <summary>
		/// Invariant Boolean names, "True" and "False", used to build the standard values.
		/// </summary>
		private string[] _standardValuesStrings = new string[] { Boolean.TrueString, Boolean.FalseString };

		public override object ConvertFrom( ITypeDescriptorContext context, CultureInfo culture, object value )
		{
			if ( !( value is String ) )
				return base.ConvertFrom( context, culture, value );

			// Shortened text is expanded before parsing, as in the Variant converter.
			ExpressionInfo exprInfo = ExpressionInfo.FromString( ReportDesignHelpers.ExpandShortenedText( value as String ) );
			if ( context == null )
				return exprInfo;

			Core.Rendering.IExpressionEvaluatorService service = ReportDesignHelpers.GetServiceFromTypeDescriptorContext( typeof( Core.Rendering.IExpressionEvaluatorService ), context )
				as Core.Rendering.IExpressionEvaluatorService;
			if ( service == null )
				return exprInfo;

			if ( !service.IsValid( exprInfo ) )
				throw new ArgumentException( Resources.CommonResources.InvalidExpressionFormat );
			if ( !exprInfo.IsConstant )
				return exprInfo;

			string result = Convert.ToString( service.Evaluate( exprInfo ), CultureInfo.InvariantCulture );
			if ( result == null )
				throw new ArgumentException( Resources.CommonResources.InvalidExpressionBoolean );

			try
			{
				// An empty evaluated result means false. Otherwise Boolean.Parse accepts only true
				// or false, ignoring case and surrounding whitespace, and any other text falls
				// through to the InvalidExpressionBoolean error. The stored value is the
				// String-typed "True" or "False".
				bool parsedValue = ( !string.IsNullOrEmpty( result ) ) && Boolean.Parse( result );
				return ExpressionInfo.Parse( parsedValue.ToString( CultureInfo.InvariantCulture ), GrapeCity.Enterprise.Data.Expressions.ExpressionResultType.String );
			}
			catch
			{
			}
			throw new ArgumentException( Resources.CommonResources.InvalidExpressionBoolean );
		}

		public override bool GetStandardValuesSupported( ITypeDescriptorContext context )
		{
			return true;
		}

		/// <summary>
		/// Cached after the first call. Each string goes through ConvertFromString, which calls
		/// ConvertFrom without a context, so the entries are parsed but not validated.
		/// </summary>
		public override StandardValuesCollection GetStandardValues( ITypeDescriptorContext context )
		{
			if ( _standardValues == null )
			{
				var values = new object[_standardValuesStrings.Length];
				int index = 0;
				foreach ( var strval in _standardValuesStrings )
					values[index++] = ConvertFromString( strval );
				_standardValues = new StandardValuesCollection( values );
			}
			return _standardValues;

		}
	}

	/// <summary>
	/// Takes the image source from a BackgroundImageDesigner being edited and uses the designer's
	/// default background source for any other instance or a missing context.
	/// </summary>
	internal sealed class BackgroundImageValueExpressionInfoConverter : ImageValueExpressionInfoConverterBase
	{
		protected override PageTypes.ImageSource? GetSource(ITypeDescriptorContext context)
		{
			if (context == null || context.Instance == null || !(context.Instance is BackgroundImageDesigner))
			{
				return DesignerDefaults.BackgroundSource;
			}
			
			return ((BackgroundImageDesigner)context.Instance).Source;
		}
	}

	/// <summary>
	/// Takes the image source from the edited PageTypes.Image and falls back to the default image
	/// source when there is no context or the instance is not an Image.
	/// </summary>
	internal sealed class ReportItemImageValueExpressionInfoConverter : ImageValueExpressionInfoConverterBase
	{
		protected override PageTypes.ImageSource? GetSource(ITypeDescriptorContext context)
		{
			if (context == null)
			{
				return DesignerDefaults.ImageSource;
			}

			var image = context.Instance as PageTypes.Image;
			if (image == null)
			{
				return DesignerDefaults.ImageSource;
			}

			return image.Source;
		}
	}

	/// <summary>
	/// Every ConvertFrom call is forwarded to the base overload with true as the extra argument.
	/// The public constructor passes a null type; CreateForEnum is the only way to bind a specific
	/// enum type through the private constructor.
	/// </summary>
	internal sealed class NullableEnumExpressionInfoConverter : EnumExpressionInfoConverter
	{
		public NullableEnumExpressionInfoConverter() : this(null)
		{
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			return ConvertFrom(context, culture, value, true);
		}

		public static NullableEnumExpressionInfoConverter CreateForEnum(Type enumType)
		{
			return new NullableEnumExpressionInfoConverter(enumType);
		}

		private NullableEnumExpressionInfoConverter(Type type) : base(type)
		{
		}
	}
}
