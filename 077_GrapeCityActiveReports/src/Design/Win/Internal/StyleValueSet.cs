/*
 * Turns a report style into a flat set of resolved property values. The constructor calls Add once
 * per property name. Add finds the first non-inherited expression by walking from the style to the
 * given parent and then up each ParentStyle, and evaluates it. It stores a StyleBinding only when
 * the result differs from the entry in the static Defaults table, and it keeps that default in a
 * second dictionary either way. The typed properties read back through GetValueOrDefault, keyed by
 * the calling property's name, while the indexer, IsModified and the enumerator see only the
 * stored bindings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.IO;
using Expression = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class StyleValueSet : IEnumerable<StyleBinding>
	{
		/// <summary>
		/// Per-key fallback, passed to conversion and compared with each evaluated result. An
		/// entry's runtime type must match the type its getter casts to. For example,
		/// NumeralVariant holds a boxed int 1 because its getter reads
		/// GetValueOrDefault&lt;int&gt;.
		/// </summary>
		public static Dictionary<string, object> Defaults = new Dictionary<string, object>()
		{
			{ "DefaultBorderWidth", "1pt"},
			{ "LeftBorderWidth", "1pt"},
			{ "TopBorderWidth", "1pt"},
			{ "RightBorderWidth", "1pt"},
			{ "BottomBorderWidth", "1pt"},
			{ "DefaultBorderStyle", "None"},
			{ "LeftBorderStyle", string.Empty},
			{ "TopBorderStyle", string.Empty},
			{ "RightBorderStyle", string.Empty},
			{ "BottomBorderStyle", string.Empty},
			{ "DefaultBorderColor", "Black"},
			{ "LeftBorderColor", string.Empty},
			{ "TopBorderColor", string.Empty},
			{ "RightBorderColor", string.Empty},
			{ "BottomBorderColor", string.Empty},
			{ "BackgroundColor", string.Empty},
			{ "PaddingLeft", Style.DefaultStyle.PaddingLeft.Expression},
			{ "PaddingTop", Style.DefaultStyle.PaddingTop.Expression},
			{ "PaddingRight", Style.DefaultStyle.PaddingRight.Expression},
			{ "PaddingBottom", Style.DefaultStyle.PaddingBottom.Expression},
			{ "WritingMode", "lr-tb"},
			{ "FontFamily", "Arial"},
			{ "FontSize", "10pt"},
			{ "FontStyle", "Normal"},
			{ "TextDecoration", "None"},
			{ "FontWeight", "Normal"},
			{ "Direction", "LTR"},
			{ "WrapMode", "WordWrap"},
			{ "Color", "Black"},
			{ "TextAlign", "General"},
			{ "TextJustify", "Auto"},
			{ "VerticalAlign", "Top"},
			{ "Format", string.Empty},
			{ "LineHeight", "1pt"},
			{ "Language", string.Empty},
			{ "BackgroundGradientType", "None"},
			{ "BackgroundGradientEndColor", string.Empty},
			{ "Calendar", Style.DefaultStyle.Calendar.Expression},
			{ "NumeralLanguage", string.Empty},
			{ "NumberingStyle", Style.DefaultStyle.NumberingStyle.Expression},
			{ "NumeralVariant", 1},
			{ "LineSpacing", Length.Zero.ToString()},
			{ "CharacterSpacing", "0in"},
			{ "ShadowOffset", "0pt"},
			{ "ShrinkToFit", Convert.ToBoolean("False")},
			{ "MinCondenseRate", Convert.ToInt32("100")},
			{ "Angle", Convert.ToInt32("0")},
			{ "HeadingLevel", Convert.ToInt32("0")},
			{ "MaxLevel", Convert.ToInt32("0")},
			{ "LeadingChar", string.Empty},
			{ "TextIndent", "0.5in"},
			{ "UnicodeBiDi", GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Enums.UnicodeBiDi.Normal.ToString()},
			{ "UprightInVerticalText", "None"},
		};

		private readonly Style _style;
		/// <summary>
		/// Holds only values that differ from their default or that were assigned through the
		/// indexer; having a key here is exactly what IsModified reports.
		/// </summary>
		private Dictionary<string, StyleBinding> _styleDict;
		/// <summary>
		/// Default for every key passed to Add, consulted by GetValueOrDefault when _styleDict has
		/// no entry for that key.
		/// </summary>
		private Dictionary<string, object> _styleDefaultsDict;

		/// <summary>
		/// Used as the first step of the inheritance walk in Add, in place of the style's own
		/// ParentStyle.
		/// </summary>
		private readonly Style _parent;

		/// <summary>
		/// Resolves every setting of <paramref name="style"/>: an inherited one is looked up in
		/// <paramref name="parent"/> and its ancestors, each expression is evaluated with
		/// <paramref name="evaluator"/>, and a value that cannot be evaluated or converted keeps its
		/// default. A null style gives an empty set that callers fill through the indexer.
		/// </summary>
		public StyleValueSet(GrapeCity.ActiveReports.Core.Rendering.IExpressionEvaluatorService evaluator, Style style, Style parent)
		{
			_style = style;
			_parent = parent;
			_styleDict = new Dictionary<string, StyleBinding>();
			_styleDefaultsDict = new Dictionary<string, object>();
			// With no style both dictionaries stay empty, so every getter yields default(T) (null,
			// 0 or false) until the indexer supplies entries.
			if (style == null)
				return;
			// Falls back to the default d when the evaluator is null, the evaluation returns null,
			// or evaluation or conversion throws; e.g. Convert.ToInt32 on "abc" throws
			// FormatException and d is returned.
			T Eval<T>(Expression e, T d, Func<object, T> convert)
			{
				try
				{
					object v = evaluator?.Evaluate(e);
					return v == null ? d : convert(v);
				}
				catch (Exception)
				{
					return d;
				}
			}
			Func<Expression, string, string> text = (e, d) => Eval(e, d, Convert.ToString);
			Func<Expression, int, int> number = (e, d) => Eval(e, d, Convert.ToInt32);
			// Each name must equal the property that reads it, because GetValueOrDefault looks
			// values up by caller name. Adding a name twice throws, since Add uses Dictionary.Add.
			Add("DefaultBorderWidth", text, s => s.BorderWidth.Default);
			Add("LeftBorderWidth", text, s => s.BorderWidth.Left);
			Add("TopBorderWidth", text, s => s.BorderWidth.Top);
			Add("RightBorderWidth", text, s => s.BorderWidth.Right);
			Add("BottomBorderWidth", text, s => s.BorderWidth.Bottom);
			Add("DefaultBorderStyle", text, s => s.BorderStyle.Default);
			Add("LeftBorderStyle", text, s => s.BorderStyle.Left);
			Add("TopBorderStyle", text, s => s.BorderStyle.Top);
			Add("RightBorderStyle", text, s => s.BorderStyle.Right);
			Add("BottomBorderStyle", text, s => s.BorderStyle.Bottom);
			Add("DefaultBorderColor", text, s => s.BorderColor.Default);
			Add("LeftBorderColor", text, s => s.BorderColor.Left);
			Add("TopBorderColor", text, s => s.BorderColor.Top);
			Add("RightBorderColor", text, s => s.BorderColor.Right);
			Add("BottomBorderColor", text, s => s.BorderColor.Bottom);
			Add("BackgroundColor", text, s => s.BackgroundColor);
			Add("PaddingLeft", text, s => s.PaddingLeft);
			Add("PaddingTop", text, s => s.PaddingTop);
			Add("PaddingRight", text, s => s.PaddingRight);
			Add("PaddingBottom", text, s => s.PaddingBottom);
			Add("WritingMode", text, s => s.WritingMode);
			Add("FontFamily", text, s => s.FontFamily);
			Add("FontSize", text, s => s.FontSize);
			Add("FontStyle", text, s => s.FontStyle);
			Add("TextDecoration", text, s => s.TextDecoration);
			Add("FontWeight", text, s => s.FontWeight);
			Add("Direction", text, s => s.Direction);
			Add("WrapMode", text, s => s.WrapMode);
			Add("Color", text, s => s.Color);
			Add("TextAlign", text, s => s.TextAlign);
			Add("TextJustify", text, s => s.TextJustify);
			Add("VerticalAlign", text, s => s.VerticalAlign);
			Add("Format", text, s => s.Format);
			Add("LineHeight", text, s => s.LineHeight);
			Add("Language", text, s => s.Language);
			Add("BackgroundGradientType", text, s => s.BackgroundGradientType);
			Add("BackgroundGradientEndColor", text, s => s.BackgroundGradientEndColor);
			Add("Calendar", text, s => s.Calendar);
			Add("NumeralLanguage", text, s => s.NumeralLanguage);
			Add("NumberingStyle", text, s => s.NumberingStyle);
			Add("LineSpacing", text, s => s.LineSpacing);
			Add("CharacterSpacing", text, s => s.CharacterSpacing);
			Add("ShadowOffset", text, s => s.ShadowOffset);
			Add("LeadingChar", text, s => s.LeadingChar);
			Add("TextIndent", text, s => s.TextIndent);
			Add("UnicodeBiDi", text, s => s.UnicodeBiDi);
			Add("UprightInVerticalText", text, s => s.UprightInVerticalText);
			// Numeric defaults are boxed ints, so the (T)value cast in Add succeeds and equality
			// compares numbers. For example, a MinCondenseRate that evaluates to 100 equals its
			// default and is not stored as a binding.
			Add("NumeralVariant", number, s => s.NumeralVariant);
			Add("MinCondenseRate", number, s => s.MinCondenseRate);
			Add("Angle", number, s => s.Angle);
			Add("HeadingLevel", number, s => s.HeadingLevel);
			Add("MaxLevel", number, s => s.MaxLevel);
			// There is no shared bool converter, so the Convert.ToBoolean wrapper is written
			// inline; the default it receives is the bool false from Defaults.
			Add<bool>("ShrinkToFit", (e, d) => Eval(e, d, Convert.ToBoolean), s => s.ShrinkToFit);
		}

		/// <summary>
		/// Length getters wrap the resolved string; an unchanged default width gives a Length built
		/// from "1pt".
		/// </summary>
		public Length DefaultBorderWidth
		{
			get { return new Length(GetValueOrDefault<string>()); }
		}

		public Length LeftBorderWidth
		{
			get { return new Length(GetValueOrDefault<string>()); }
		}

		public Length TopBorderWidth
		{
			get { return new Length(GetValueOrDefault<string>()); }
		}

		public Length RightBorderWidth
		{
			get { return new Length(GetValueOrDefault<string>()); }
		}

		public Length BottomBorderWidth
		{
			get { return new Length(GetValueOrDefault<string>()); }
		}

		public string DefaultBorderStyle
		{
			get { return GetValueOrDefault<string>(); }
		}

		public string LeftBorderStyle
		{
			get { return GetValueOrDefault<string>(); }
		}

		public string TopBorderStyle
		{
			get { return GetValueOrDefault<string>(); }
		}

		public string RightBorderStyle
		{
			get { return GetValueOrDefault<string>(); }
		}

		public string BottomBorderStyle
		{
			get { return GetValueOrDefault<string>(); }
		}

		public string BackgroundColor
		{
			get { return GetValueOrDefault<string>(); }
		}

		public string DefaultBorderColor
		{
			get { return GetValueOrDefault<string>(); }
		}

		public string LeftBorderColor
		{
			get { return GetValueOrDefault<string>(); }
		}

		public string TopBorderColor
		{
			get { return GetValueOrDefault<string>(); }
		}

		public string RightBorderColor
		{
			get { return GetValueOrDefault<string>(); }
		}

		public string BottomBorderColor
		{
			get { return GetValueOrDefault<string>(); }
		}

		public Length PaddingLeft
		{
			get { return new Length(GetValueOrDefault<string>()); }
		}

		public Length PaddingTop
		{
			get { return new Length(GetValueOrDefault<string>()); }
		}

		public Length PaddingRight
		{
			get { return new Length(GetValueOrDefault<string>()); }
		}

		public Length PaddingBottom
		{
			get { return new Length(GetValueOrDefault<string>()); }
		}

		public string WritingMode
		{
			get { return GetValueOrDefault<string>(); }
		}

		public string FontFamily
		{
			get { return GetValueOrDefault<string>(); }
		}

		/// <summary>
		/// A style whose FontSize evaluates to "12pt" differs from the "10pt" default, so the value
		/// comes from the stored binding; "10pt" itself is read from the defaults dictionary.
		/// </summary>
		public Length FontSize
		{
			get { return new Length(GetValueOrDefault<string>()); }
		}

		public string FontStyle
		{
			get { return GetValueOrDefault<string>(); }
		}

		public string TextDecoration
		{
			get { return GetValueOrDefault<string>(); }
		}

		public string FontWeight
		{
			get { return GetValueOrDefault<string>(); }
		}

		public string Direction
		{
			get { return GetValueOrDefault<string>(); }
		}

		public string WrapMode
		{
			get { return GetValueOrDefault<string>(); }
		}

		public string Color
		{
			get { return GetValueOrDefault<string>(); }
		}

		public string TextAlign
		{
			get { return GetValueOrDefault<string>(); }
		}

		public string TextJustify
		{
			get { return GetValueOrDefault<string>(); }
		}

		public string VerticalAlign
		{
			get { return GetValueOrDefault<string>(); }
		}

		public string Format
		{
			get { return GetValueOrDefault<string>(); }
		}

		public Length LineHeight
		{
			get { return new Length(GetValueOrDefault<string>()); }
		}

		public string Language
		{
			get { return GetValueOrDefault<string>(); }
		}

		public string BackgroundGradientType
		{
			get { return GetValueOrDefault<string>(); }
		}

		public string BackgroundGradientEndColor
		{
			get { return GetValueOrDefault<string>(); }
		}

		public string Calendar
		{
			get { return GetValueOrDefault<string>(); }
		}

		public string NumeralLanguage
		{
			get { return GetValueOrDefault<string>(); }
		}

		public string NumberingStyle
		{
			get { return GetValueOrDefault<string>(); }
		}

		public int NumeralVariant
		{
			get { return GetValueOrDefault<int>(); }
		}

		public Length LineSpacing
		{
			get { return new Length(GetValueOrDefault<string>()); }
		}

		public Length CharacterSpacing
		{
			get { return new Length(GetValueOrDefault<string>()); }
		}

		public Length ShadowOffset
		{
			get { return new Length(GetValueOrDefault<string>()); }
		}

		public bool ShrinkToFit
		{
			get { return GetValueOrDefault<bool>(); }
		}

		public int MinCondenseRate
		{
			get { return GetValueOrDefault<int>(); }
		}

		/// <summary>
		/// Read as object because the stored value is an int, then converted;
		/// Convert.ToSingle(null) gives 0 when nothing is stored.
		/// </summary>
		public float Angle
		{
			get { return Convert.ToSingle(GetValueOrDefault<object>()); }
		}

		public int HeadingLevel
		{
			get { return GetValueOrDefault<int>(); }
		}

		public int MaxLevel
		{
			get { return GetValueOrDefault<int>(); }
		}

		public string LeadingChar
		{
			get { return GetValueOrDefault<string>(); }
		}

		public Length TextIndent
		{
			get { return new Length(GetValueOrDefault<string>()); }
		}

		public string UnicodeBiDi
		{
			get { return GetValueOrDefault<string>(); }
		}

		public string UprightInVerticalText
		{
			get { return GetValueOrDefault<string>(); }
		}

		/// <summary>
		/// This key and the background image keys below are never passed to Add and have no
		/// Defaults entry. Their values come only from the indexer; otherwise they return false or
		/// null.
		/// </summary>
		public bool DisplayPageNumber
		{
			get { return GetValueOrDefault<bool>(); }
		}

		public object BackgroundImageValue
		{
			get { return GetValueOrDefault<object>(); }
		}

		public ImageSource BackgroundImageSource
		{
			get { return GetValueOrDefault<ImageSource>(); }
		}

		public string BackgroundImageMimeType
		{
			get { return GetValueOrDefault<string>(); }
		}

		public string BackgroundRepeat
		{
			get { return GetValueOrDefault<string>(); }
		}

		public Stream BackgroundImage
		{
			get { return GetValueOrDefault<Stream>(); }
		}

		/// <summary>
		/// The getter throws KeyNotFoundException for any key without a stored binding, including
		/// keys that only have a default. The setter adds or replaces, which makes IsModified true,
		/// and the binding's Value must have the type the matching property casts to.
		/// </summary>
		public StyleBinding this[string key]
		{
			get { return _styleDict[key]; }
			set { _styleDict[key] = value; }
		}

		/// <summary>
		/// A property whose evaluated value equals its default was never stored, so it reports
		/// false here.
		/// </summary>
		public bool IsModified(string key) => _styleDict.ContainsKey(key);

		/// <summary>
		/// Yields only stored bindings; values left at their defaults are not enumerated.
		/// </summary>
		public IEnumerator<StyleBinding> GetEnumerator() => _styleDict.Values.GetEnumerator();

		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

		/// <summary>
		/// Lookup order is stored binding, then the per-instance default, then default(T). For
		/// example, FontFamily evaluating to "Arial" is not stored, so the default "Arial" is
		/// returned; an unknown key returns null or 0.
		/// </summary>
		private T GetValueOrDefault<T>([CallerMemberName] string propertyName = null)
		{
			if (!_styleDict.TryGetValue(propertyName, out var value))
			{
				if (_styleDefaultsDict.TryGetValue(propertyName, out var value2))
				{
					return (T)value2;
				}
				return default(T);
			}
			return (T)value.Value;
		}

		/// <summary>
		/// Resolves one property: finds the effective expression through inheritance, evaluates it
		/// against its Defaults entry, and records a binding only on a difference. A null convert
		/// records the default alone.
		/// </summary>
		private void Add<T>(string name, Func<Expression, T, T> convert, Func<Style, Expression> selector)
		{
			Style style = _style;
			Expression expression = null;
			do
			{
				expression = selector(style);
				// The first step moves from _style to the constructor's parent; later steps follow
				// ParentStyle. For example, FontFamily inherited on the style and on the parent
				// but set to "Tahoma" on the parent's ParentStyle resolves to "Tahoma".
				style = style == _style ? _parent : style.ParentStyle;
			}
			while (expression.IsInheritedValue() && style != null);

			// A name missing from Defaults leaves value null.
			Defaults.TryGetValue(name, out object value);
			// If every style in the chain inherits, only the default is recorded and IsModified
			// stays false.
			if (expression.IsInheritedValue() || convert == null)
			{
				_styleDefaultsDict.Add(name, value);
				return;
			}
			// The Defaults entry is cast to T here and also serves as the fallback when evaluation
			// fails. A failed evaluation therefore equals the default and is not stored.
			T val = convert(expression, (T)value);
			// object.Equals compares boxed values, so an int 10 equals a boxed default 10, and
			// strings compare by content.
			if (!object.Equals(val, value))
			{
				_styleDict.Add(name, new StyleBinding(name, val));
			}
			// The default is recorded even when a binding exists, so it remains available if the
			// binding is later replaced.
			_styleDefaultsDict.Add(name, value);
		}
	}
}
