/*
 * Presents one document map or table-of-contents entry as a growable, shrinkable text box built in
 * memory. The constructor takes its size and target device from the parent item and wraps the
 * given style so the left padding equals the entry's indent. It also computes the dotted numbering
 * path and prepares tab stops lazily for the label tab and the page-number column. Content comes
 * from evaluating the level's label expression in a context that exposes the entry itself as
 * DocumentMap. A click yields a bookmark action unless several themes are in use.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using GrapeCity.ActiveReports.Expressions.Remote.GlobalDataTypes;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.Enterprise.Data.DataEngine.ExpressionEvaluation;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	using DataElementStyle = GrapeCity.ActiveReports.Extensibility.Rendering.Components.DataElementStyle;
	internal sealed class NumberingLabels : MemoryReportItem, ITextBox, IDocumentMapItem, ITocItem, ITocEntry
	{
		/// <summary>
		/// Lazy so the ContainerStyle is created on first read; the Style setter replaces it with
		/// the assigned style as is, which drops the indent-based left padding.
		/// </summary>
		private Lazy<IStyle> _style;
		private readonly string _tocPath;
		private readonly Data _data;
		private readonly Lazy<IItemCollection<TabStop>> _tabStops;
		private readonly IReport _report;
		private readonly IProgramServices _services;
		private Characteristics _characteristics;
		private int _index;

		public NumberingLabels(IReport report, IReportItem parent, IProgramServices services, Data data, IStyle style, int index)
		{
			TargetDevice = parent.TargetDevice;
			Width = parent.Width;
			Height = parent.Height;

			_report = report;
			_services = services;
			_data = data;
			// Expressing the indent as left padding also shrinks the page-number tab position
			// computed from Style below.
			_style = new Lazy<IStyle>(() => new ContainerStyle(style, data.Indent));
			_tocPath = ToTocPath(data.Levels, () => report);
			Index = index;

			// With a zero or negative text indent, only the first tab in the label becomes a
			// space; any later tabs remain.
			if (_data.TextIndent <= Length.Zero)
			{
				var tabPosition = _data.Label.IndexOf('\t');
				if (tabPosition >= 0)
				{
					var charactersOfLabel = _data.Label.ToCharArray();
					charactersOfLabel[tabPosition] = ' ';
					_data.Label = new string(charactersOfLabel);
				}
			}

			// Built on first read, so the right stop uses Style as it is at that moment, including
			// a style assigned after construction.
			_tabStops = new Lazy<IItemCollection<TabStop>>(() =>
			{
				var tabStops = new List<TabStop>();
				if (data.Label != null)
				{
					var hasTabCharacter = data.Label.Any(c => c == '\t');
					if (hasTabCharacter)
					{
						// Example: a 0.25in text indent gives a left stop at 360 twips (1440 per
						// inch), filled with a space.
						tabStops.Add(new TabStop((int) _data.TextIndent.ToTwips(), " ", TabType.Left));
					}
				}

				if (data.DisplayPageNumber)
				{
					// Right stop at the inner width so the page number ends at the right padding;
					// e.g. width 6in, left padding 0.5in and right padding 0.1in put it at 5.4in,
					// 7776 twips.
					var tabPosition = Width - Style.PaddingLeft - Style.PaddingRight;
					// The gap before the number is filled with the level's leading character only
					// when fill characters are enabled, otherwise with spaces.
					var leader = data.displayFillCharacters ? data.LeadingChar : " ";
					tabStops.Add(new TabStop((int) tabPosition.ToTwips(), leader, TabType.Right));
				}

				return tabStops.ToItemCollection();
			});
			Name = data.Name ?? string.Empty;
			// Falls back to the depth, e.g. Levels [1, 3, 2] gives Level3.
			DataElementName = data.DataElementName ?? $"Level{data.Levels.Length}";
			Characteristics = Characteristics.HasDelayedContent;
			Action = new BookmarkAction(data.Bookmark);
		}

		public override object GetService(Type serviceType)
		{
			return _report.GetService(serviceType);
		}

		public override IStyle Style
		{
			get => _style.Value;
			set
			{
				if (value == null)
					throw new ArgumentNullException(nameof(value));
				_style = new Lazy<IStyle>(() => value);
			}
		}

		public string Key => string.Empty;

		public DataElementStyle DataElementStyle => DataElementStyle.AttributeNormal;

		public object Value => _data.Label;

		/// <summary>
		/// Re-evaluated on every read, with this entry supplying the DocumentMap values.
		/// </summary>
		public string ContentValue => EvaluateContentValue(this);

		public IItemCollection<TabStop> TabStops => _tabStops.Value;

		public bool CanGrow => true;

		public bool CanShrink => true;

		public Characteristics Characteristics { get => _characteristics; set => _characteristics = value; }

		public string ValueExpression => null;

		public string Text => _data.Label;

		public string LeadingChar => _data.LeadingChar;

		/// <summary>
		/// Returns the depth, which is the number of elements in Levels.
		/// </summary>
		public int Level => _data.Levels.Length;

		public ITocLevel TocLevel => _data.LevelDef;

		public bool IsLicenceBanner => _data.IsLicenseBanner;

		public int Index { get => _index; private set => _index = value; }

		public override ChangeResult OnClick(IReportItem reportItem, int xPosition, int yPosition, string imageMapId, MouseButton button)
		{
			// With a null services object the comparison is false, so the bookmark action is still
			// returned; only more than one theme suppresses it.
			if (_services?.ThemeCount > 1)
			{
				return ChangeResult.None;
			}

			return new ChangeResult(Action, ChangeType.Action);
		}

		/// <summary>
		/// Formats each level number with the numbering style of its 1-based depth, drops levels
		/// whose text is empty, and joins the rest with dots; e.g. [3, 1] gives "3.1" when both
		/// styles yield digits, or "3" if the second yields empty text.
		/// </summary>
		internal static string ToTocPath(int[] levels, Func<IReport> getReport)
		{
			var report = getReport();
			return string.Join(".",
				levels.Select((t, i) => ConvertNumber.ToString(t, ReportExtensions2.GetLevelNumberingStyle(report, i + 1)))
					.Where(s => !string.IsNullOrEmpty(s))
					.ToArray());
		}

		public string Path => _tocPath;

		string ITocEntry.Label => _data.Label;

		/// <summary>
		/// Returns an empty string when there is no evaluator. Otherwise it compiles the label
		/// expression on each call, runs it in a DocumentMapContext over the entry and the data
		/// scope's context, and formats the result with the invariant culture.
		/// </summary>
		internal string EvaluateContentValue(ITocEntry documentMap)
		{
			return _data.Evaluator == null
				? ""
				: Convert.ToString(Eval.Compile(_data.LabelExpression).Invoke(Eval.CreateContext(new DocumentMapContext(documentMap, GetEvaluationContext()))).ToObject(), CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Null when the evaluator is not an IDataScopeInternal; DocumentMapContext then falls back
		/// to UnevaluatableContext.
		/// </summary>
		private IExpressionContext GetEvaluationContext()
		{
			return (_data.Evaluator as IDataScopeInternal)?.EvaluationContext;
		}

		/// <summary>
		/// Per-entry input; as a struct it is copied into each NumberingLabels, so the
		/// constructor's label edit does not reach the caller. The read-only members read LevelDef
		/// on each access.
		/// </summary>
		public struct Data
		{
			public ITocLevel LevelDef;
			public ExpressionInfo LabelExpression;
			public IExpressionEvaluatorService Evaluator;
			public string Label;
			public int[] Levels;
			public string Bookmark;
			public Length Indent;
			public bool IsLicenseBanner;
			public bool displayFillCharacters;
			public string LeadingChar => LevelDef.Style.LeadingChar;
			public string DataElementName => LevelDef.DataElementName;

			public string Name => LevelDef.Name;
			public Length TextIndent => LevelDef.Style.TextIndent;
			public bool DisplayPageNumber => LevelDef.Style.DisplayPageNumber;
		}

		/// <summary>
		/// Expression context that adds one name, DocumentMap, exposing the entry's path, label and
		/// level; a null entry or field becomes empty text or level 0.
		/// </summary>
		private class DocumentMapContext : IExpressionContext, IDynamicObject
		{
			private readonly IExpressionContext _expressionContext;
			private readonly DocumentMapProperties _documentMapProperties;

			public DocumentMapContext(ITocEntry documentMap, IExpressionContext context)
			{
				_expressionContext = context ?? UnevaluatableContext.Instance;
				_documentMapProperties = new DocumentMapProperties
				{
					Path = documentMap?.Path ?? string.Empty,
					Label = documentMap?.Label ?? string.Empty,
					Level = documentMap?.Level ?? 0
				};
			}

			public CultureInfo Culture => _expressionContext.Culture;

			/// <summary>
			/// The name match ignores case; every other name and each function call goes to the
			/// wrapped context.
			/// </summary>
			public object GetValue(string name)
			{
				return string.Equals(name, "DocumentMap", StringComparison.OrdinalIgnoreCase)
					? _documentMapProperties
					: ((IDynamicObject)_expressionContext).GetValue(name);
			}
			public object Invoke(string name, object[] args) => ((IDynamicObject)_expressionContext).Invoke(name, args);
		}

		/// <summary>
		/// Fallback when no data scope context exists: every name and function resolves to null,
		/// under the current culture.
		/// </summary>
		private class UnevaluatableContext : IExpressionContext, IDynamicObject
		{
			private UnevaluatableContext()
			{
			}

			public CultureInfo Culture => CultureInfo.CurrentCulture;
			public object GetValue(string name) => null;
			public object Invoke(string name, object[] args) => null;
			public static readonly IExpressionContext Instance = new UnevaluatableContext();
		}

		/// <summary>
		/// Passes each property through to the base style except left padding, which is the indent,
		/// and shrink-to-fit, condense rate, angle and heading level, fixed at false, 100, 0 and 0.
		/// </summary>
		private class ContainerStyle : IStyle
		{
			private readonly IStyle _baseStyle;
			private readonly Length _indent;

			public ContainerStyle(IStyle style, Length indent)
			{
				_baseStyle = style;
				_indent = indent;
			}

			public Length DefaultBorderWidth => _baseStyle.DefaultBorderWidth;

			public Length LeftBorderWidth => _baseStyle.LeftBorderWidth;

			public Length TopBorderWidth => _baseStyle.TopBorderWidth;

			public Length RightBorderWidth => _baseStyle.RightBorderWidth;

			public Length BottomBorderWidth => _baseStyle.BottomBorderWidth;

			public string DefaultBorderStyle => _baseStyle.DefaultBorderStyle;

			public string LeftBorderStyle => _baseStyle.LeftBorderStyle;

			public string TopBorderStyle => _baseStyle.TopBorderStyle;

			public string RightBorderStyle => _baseStyle.RightBorderStyle;

			public string BottomBorderStyle => _baseStyle.BottomBorderStyle;

			public string BackgroundColor => _baseStyle.BackgroundColor;

			public string DefaultBorderColor => _baseStyle.DefaultBorderColor;

			public string LeftBorderColor => _baseStyle.LeftBorderColor;

			public string TopBorderColor => _baseStyle.TopBorderColor;

			public string RightBorderColor => _baseStyle.RightBorderColor;

			public string BottomBorderColor => _baseStyle.BottomBorderColor;

			public object BackgroundImageValue => _baseStyle.BackgroundImageValue;

			public ImageSource BackgroundImageSource => _baseStyle.BackgroundImageSource;

			public string BackgroundImageMimeType => _baseStyle.BackgroundImageMimeType;

			public string BackgroundRepeat => _baseStyle.BackgroundRepeat;

			public Stream BackgroundImage => _baseStyle.BackgroundImage;

			public Length PaddingLeft => _indent;

			public Length PaddingTop => _baseStyle.PaddingTop;

			public Length PaddingRight => _baseStyle.PaddingRight;

			public Length PaddingBottom => _baseStyle.PaddingBottom;

			public string WritingMode => _baseStyle.WritingMode;

			public string FontFamily => _baseStyle.FontFamily;

			public Length FontSize => _baseStyle.FontSize;

			public string FontStyle => _baseStyle.FontStyle;

			public string TextDecoration => _baseStyle.TextDecoration;

			public string FontWeight => _baseStyle.FontWeight;

			public string Direction => _baseStyle.Direction;

			public string WrapMode => _baseStyle.WrapMode;

			public string Color => _baseStyle.Color;

			public string TextAlign => _baseStyle.TextAlign;

			public string TextJustify => _baseStyle.TextJustify;

			public string VerticalAlign => _baseStyle.VerticalAlign;

			public string Format => _baseStyle.Format;

			public Length LineHeight => _baseStyle.LineHeight;

			public string Language => _baseStyle.Language;

			public string BackgroundGradientType => _baseStyle.BackgroundGradientType;

			public string BackgroundGradientEndColor => _baseStyle.BackgroundGradientEndColor;

			public string Calendar => _baseStyle.Calendar;

			public string NumeralLanguage => _baseStyle.NumeralLanguage;

			public int NumeralVariant => _baseStyle.NumeralVariant;

			public Length LineSpacing => _baseStyle.LineSpacing;

			public Length CharacterSpacing => _baseStyle.CharacterSpacing;

			public Length ShadowOffset => _baseStyle.ShadowOffset;

			public bool ShrinkToFit => false;

			public int MinCondenseRate => 100;

			public float Angle => 0f;

			public int HeadingLevel => 0;
			public int MaxLevel => _baseStyle.MaxLevel;
			public string LeadingChar => _baseStyle.LeadingChar;
			public string LabelExpression => _baseStyle.LabelExpression;
			public bool DisplayPageNumber => _baseStyle.DisplayPageNumber;
			public Length TextIndent => _baseStyle.TextIndent;
		}
	}
}
