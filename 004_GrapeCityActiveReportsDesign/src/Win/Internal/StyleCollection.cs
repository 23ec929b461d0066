/*
 * Resolves report style properties for the designer into two per-instance tables: values that
 * differ from the defaults, and the defaults themselves. Add walks a Style and its ParentStyle
 * chain past inherited expressions. It evaluates the first concrete expression against the static
 * Defaults entry and stores the result only when it differs from that default. Each typed property
 * reads by its own member name through GetValueOrDefault, which prefers the stored value, then the
 * registered default, then default(T). Enumeration and IsModified see only the differing values,
 * so a property evaluated to its default counts as unmodified.
 */
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class StyleCollection : IEnumerable<PropertyValue>
	{
		/// <summary>
		/// Start of the parent-chain walk in Add; it is not read anywhere else.
		/// </summary>
		private readonly Style _style;

		/// <summary>
		/// Holds only values that differ from their default, keyed by property name; this is what
		/// IsModified, the indexer and enumeration expose.
		/// </summary>
		private Dictionary<string, PropertyValue> _styleDict;

		/// <summary>
		/// Per-instance copy of each default, filled by Add for every property it processes,
		/// whether or not a differing value was stored.
		/// </summary>
		private Dictionary<string, object> _styleDefaultsDict;

		/// <summary>
		/// Shared fallback table keyed by the same names as the properties below; Add reads from
		/// it, and the boxed type of each entry must match the T its property asks for.
		/// </summary>
		public static Dictionary<string, object> Defaults;

		static StyleCollection()
		{
			Dictionary<string, object> dictionary;
			(dictionary = new Dictionary<string, object>()).Add("DefaultBorderWidth", "1pt");
			dictionary.Add("LeftBorderWidth", "1pt");
			dictionary.Add("TopBorderWidth", "1pt");
			dictionary.Add("RightBorderWidth", "1pt");
			dictionary.Add("BottomBorderWidth", "1pt");
			dictionary.Add("DefaultBorderStyle", "None");
			dictionary.Add("LeftBorderStyle", string.Empty);
			dictionary.Add("TopBorderStyle", string.Empty);
			dictionary.Add("RightBorderStyle", string.Empty);
			dictionary.Add("BottomBorderStyle", string.Empty);
			dictionary.Add("DefaultBorderColor", "Black");
			dictionary.Add("LeftBorderColor", string.Empty);
			dictionary.Add("TopBorderColor", string.Empty);
			dictionary.Add("RightBorderColor", string.Empty);
			dictionary.Add("BottomBorderColor", string.Empty);
			dictionary.Add("BackgroundColor", string.Empty);
			// Padding, Calendar and NumberingStyle defaults are taken from the Expression text of
			// Style.DefaultStyle rather than spelled out here.
			dictionary.Add("PaddingLeft", Style.DefaultStyle.PaddingLeft.Expression);
			dictionary.Add("PaddingTop", Style.DefaultStyle.PaddingTop.Expression);
			dictionary.Add("PaddingRight", Style.DefaultStyle.PaddingRight.Expression);
			dictionary.Add("PaddingBottom", Style.DefaultStyle.PaddingBottom.Expression);
			dictionary.Add("WritingMode", "lr-tb");
			dictionary.Add("FontFamily", "Arial");
			dictionary.Add("FontSize", "10pt");
			dictionary.Add("FontStyle", "Normal");
			dictionary.Add("TextDecoration", "None");
			dictionary.Add("FontWeight", "Normal");
			dictionary.Add("Direction", "LTR");
			dictionary.Add("WrapMode", "WordWrap");
			dictionary.Add("Color", "Black");
			dictionary.Add("TextAlign", "General");
			dictionary.Add("TextJustify", "Auto");
			dictionary.Add("VerticalAlign", "Top");
			dictionary.Add("Format", string.Empty);
			dictionary.Add("LineHeight", "1pt");
			dictionary.Add("Language", string.Empty);
			dictionary.Add("BackgroundGradientType", "None");
			dictionary.Add("BackgroundGradientEndColor", string.Empty);
			dictionary.Add("Calendar", Style.DefaultStyle.Calendar.Expression);
			dictionary.Add("NumeralLanguage", string.Empty);
			dictionary.Add("NumberingStyle", Style.DefaultStyle.NumberingStyle.Expression);
			// Stored as a boxed int because NumeralVariant reads it with GetValueOrDefault<int>; a
			// string here would fail the unboxing cast.
			dictionary.Add("NumeralVariant", 1);
			Dictionary<string, object> dictionary2 = dictionary;
			Length lineSpacing = Length.Zero;
			// Stores the string form of Length.Zero, since LineSpacing rebuilds a Length from a
			// string.
			dictionary2.Add("LineSpacing", lineSpacing.ToString());
			dictionary.Add("CharacterSpacing", "0in");
			dictionary.Add("ShadowOffset", "0pt");
			// Convert yields a boxed bool and boxed ints, matching the bool and int getters below.
			dictionary.Add("ShrinkToFit", Convert.ToBoolean("False"));
			dictionary.Add("MinCondenseRate", Convert.ToInt32("100"));
			dictionary.Add("Angle", Convert.ToInt32("0"));
			dictionary.Add("HeadingLevel", Convert.ToInt32("0"));
			dictionary.Add("MaxLevel", Convert.ToInt32("0"));
			dictionary.Add("LeadingChar", "");
			dictionary.Add("TextIndent", "0.5in");
			dictionary.Add("UnicodeBiDi", ((UnicodeBiDi)0).ToString());
			dictionary.Add("UprightInVerticalText", "None");
			Defaults = dictionary;
		}

		/// <summary>
		/// Both tables start empty, so every getter returns default(T) until Add has run for its
		/// name.
		/// </summary>
		public StyleCollection(Style style)
		{
			_style = style;
			_styleDict = new Dictionary<string, PropertyValue>();
			_styleDefaultsDict = new Dictionary<string, object>();
		}

		/// <summary>
		/// GetValueOrDefault takes the property name from CallerMemberName, so each property's own
		/// name is the lookup key in both tables and in Defaults.
		/// </summary>
		public Length DefaultBorderWidth => new Length(GetValueOrDefault<string>());

		public Length LeftBorderWidth => new Length(GetValueOrDefault<string>());

		public Length TopBorderWidth => new Length(GetValueOrDefault<string>());

		public Length RightBorderWidth => new Length(GetValueOrDefault<string>());

		public Length BottomBorderWidth => new Length(GetValueOrDefault<string>());

		public string DefaultBorderStyle => GetValueOrDefault<string>();

		public string LeftBorderStyle => GetValueOrDefault<string>();

		public string TopBorderStyle => GetValueOrDefault<string>();

		public string RightBorderStyle => GetValueOrDefault<string>();

		public string BottomBorderStyle => GetValueOrDefault<string>();

		public string BackgroundColor => GetValueOrDefault<string>();

		public string DefaultBorderColor => GetValueOrDefault<string>();

		public string LeftBorderColor => GetValueOrDefault<string>();

		public string TopBorderColor => GetValueOrDefault<string>();

		public string RightBorderColor => GetValueOrDefault<string>();

		public string BottomBorderColor => GetValueOrDefault<string>();

		public Length PaddingLeft => new Length(GetValueOrDefault<string>());

		public Length PaddingTop => new Length(GetValueOrDefault<string>());

		public Length PaddingRight => new Length(GetValueOrDefault<string>());

		public Length PaddingBottom => new Length(GetValueOrDefault<string>());

		public string WritingMode => GetValueOrDefault<string>();

		public string FontFamily => GetValueOrDefault<string>();

		public Length FontSize => new Length(GetValueOrDefault<string>());

		public string FontStyle => GetValueOrDefault<string>();

		public string TextDecoration => GetValueOrDefault<string>();

		public string FontWeight => GetValueOrDefault<string>();

		public string Direction => GetValueOrDefault<string>();

		public string WrapMode => GetValueOrDefault<string>();

		public string Color => GetValueOrDefault<string>();

		public string TextAlign => GetValueOrDefault<string>();

		public string TextJustify => GetValueOrDefault<string>();

		public string VerticalAlign => GetValueOrDefault<string>();

		public string Format => GetValueOrDefault<string>();

		public Length LineHeight => new Length(GetValueOrDefault<string>());

		public string Language => GetValueOrDefault<string>();

		public string BackgroundGradientType => GetValueOrDefault<string>();

		public string BackgroundGradientEndColor => GetValueOrDefault<string>();

		public string Calendar => GetValueOrDefault<string>();

		public string NumeralLanguage => GetValueOrDefault<string>();

		public string NumberingStyle => GetValueOrDefault<string>();

		public int NumeralVariant => GetValueOrDefault<int>();

		public Length LineSpacing => new Length(GetValueOrDefault<string>());

		public Length CharacterSpacing => new Length(GetValueOrDefault<string>());

		public Length ShadowOffset => new Length(GetValueOrDefault<string>());

		public bool ShrinkToFit => GetValueOrDefault<bool>();

		public int MinCondenseRate => GetValueOrDefault<int>();

		/// <summary>
		/// The stored value may be the boxed int default or an evaluated value, so it is read as
		/// object and converted rather than unboxed as float.
		/// </summary>
		public float Angle => Convert.ToSingle(GetValueOrDefault<object>());

		public int HeadingLevel => GetValueOrDefault<int>();

		public int MaxLevel => GetValueOrDefault<int>();

		public string LeadingChar => GetValueOrDefault<string>();

		public Length TextIndent => new Length(GetValueOrDefault<string>());

		public string UnicodeBiDi => GetValueOrDefault<string>();

		public string UprightInVerticalText => GetValueOrDefault<string>();

		/// <summary>
		/// None of the background-image properties or DisplayPageNumber has an entry in Defaults,
		/// so their fallback comes only from the per-instance table or default(T).
		/// </summary>
		public bool DisplayPageNumber => GetValueOrDefault<bool>();

		public object BackgroundImageValue => GetValueOrDefault<object>();

		public ImageSource BackgroundImageSource => GetValueOrDefault<ImageSource>();

		public string BackgroundImageMimeType => GetValueOrDefault<string>();

		public string BackgroundRepeat => GetValueOrDefault<string>();

		public Stream BackgroundImage => GetValueOrDefault<Stream>();

		/// <summary>
		/// The getter throws KeyNotFoundException for any property not stored as modified; the
		/// setter adds or replaces without touching the defaults table.
		/// </summary>
		public PropertyValue this[string key]
		{
			get
			{
				return _styleDict[key];
			}
			set
			{
				_styleDict[key] = value;
			}
		}

		/// <summary>
		/// True only when Add stored a value differing from the default or the indexer set one.
		/// </summary>
		public bool IsModified(string propertyName)
		{
			return _styleDict.ContainsKey(propertyName);
		}

		/// <summary>
		/// Yields only the stored differing values, not the defaults.
		/// </summary>
		public IEnumerator<PropertyValue> GetEnumerator()
		{
			return (IEnumerator<PropertyValue>)(object)_styleDict.Values.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		/// <summary>
		/// Lookup order: differing value, then per-instance default, then default(T); a stored null
		/// cast to a reference type returns null.
		/// </summary>
		private T GetValueOrDefault<T>([CallerMemberName] string propertyName = null)
		{
			if (!_styleDict.TryGetValue(propertyName, out PropertyValue value))
			{
				if (_styleDefaultsDict.TryGetValue(propertyName, out object value2))
				{
					// The cast must match the stored type exactly: Angle's default is a boxed
					// int, so Angle reads it as object and converts it to float.
					return (T)value2;
				}

				return default(T);
			}

			return (T)value.Value;
		}

		/// <summary>
		/// evalFunc receives the resolved expression and the default cast to T and returns the
		/// evaluated value; getter selects one expression from a Style.
		/// </summary>
		private void Add<T>(string propertyName, Func<ExpressionInfo, T, T> evalFunc, Func<Style, ExpressionInfo> getter)
		{
			Style style = _style;
			ExpressionInfo styleExpression;
			// Stops at the first non-inherited expression or after reading the root style; for
			// example, with an inherited child and a concrete parent, the parent's expression is
			// used.
			do
			{
				styleExpression = getter(style);
				style = style.ParentStyle;
			} while (styleExpression.IsInheritedValue() && (object)style != null);

			// Leaves defaultValue null when the name has no entry in Defaults.
			Defaults.TryGetValue(propertyName, out var defaultValue);

			// With nothing concrete in the whole chain, or with no evaluator, only the default is
			// recorded.
			if (styleExpression.IsInheritedValue() || evalFunc == null)
			{
				_styleDefaultsDict.Add(propertyName, defaultValue);
				return;
			}

			T localizedValue = evalFunc(styleExpression, (T)defaultValue);
			// object.Equals compares boxed values, so an evaluated "10pt" matching the FontSize
			// default is not stored.
			if (!object.Equals(localizedValue, defaultValue))
			{
				// Dictionary.Add throws if this name was already stored, so each property is
				// processed at most once per instance.
				_styleDict.Add(propertyName, new PropertyValue(propertyName, (object)localizedValue));
			}

			// Runs on both paths, so every processed name gets a fallback in the per-instance
			// table.
			_styleDefaultsDict.Add(propertyName, defaultValue);
		}
	}
}
