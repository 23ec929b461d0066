/*
 * Presents one table-of-contents entry as a growable text box whose click follows a bookmark. The
 * constructor fixes the label, the dotted level path, the data element name and the bookmark
 * action from a Data bundle. The padded style and the tab stops are created on first read, so tab
 * stop positions use the style padding at that moment. ContentValue evaluates the label expression
 * against a context that adds a DocumentMap value describing this entry.
 */
using System;
using System.Globalization;
using System.Linq;
using GrapeCity.ActiveReports.Expressions.Remote.GlobalDataTypes;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.Enterprise.Data.DataEngine.ExpressionEvaluation;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;
using GrapeCity.Enterprise.Data.Expressions.Tools;
using IExpressionEvaluatorService = GrapeCity.ActiveReports.Core.Rendering.IExpressionEvaluatorService;
using DataElementStyle = GrapeCity.ActiveReports.Extensibility.Rendering.Components.DataElementStyle;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal sealed class TocTextBox : MemoryReportItem, ITextBox, IDocumentMapItem, ITocItem, IDocumentMapEntry
	{
		private readonly string levelNumbering;
		/// <summary>
		/// Per-entry inputs; the properties without storage read through LevelDef and its Style on
		/// every access, so LevelDef must be set before any of them is used.
		/// </summary>
		public struct Data
		{
			public ITocLevel LevelDef;
			public ExpressionInfo LabelExpression;
			public IExpressionEvaluatorService Evaluator;
			public string Label;
			public int[] Levels;
			public string Bookmark;
			public string LeadingChar => LevelDef.Style.LeadingChar;
			public Length Indent;
			public string DataElementName => LevelDef.DataElementName;
			public string Name => LevelDef.Name;
			public Length TextIndent => LevelDef.Style.TextIndent;
			public bool DisplayPageNumber => LevelDef.Style.DisplayPageNumber;
			public bool IsLicenseBanner;
			public bool displayFillCharacters;
		}

		private Lazy<IStyle> _style;
		private readonly Data _data;
		private readonly Lazy<IItemCollection<TabStop>> _tabStops;
		private readonly IReport _report;
		private readonly IProgramServices _programServices;
		private Characteristics _characteristics;
		private int _index;

		public TocTextBox(IReport report, IReportItem sourceItem, IProgramServices programServices, Data data, IStyle style, int index)
		{
			TargetDevice = sourceItem.TargetDevice;
			Width = sourceItem.Width;
			Height = sourceItem.Height;
			_report = report;
			_programServices = programServices;
			_data = data;
			// The indent becomes PaddingLeft of a wrapper around the given style; the wrapper is
			// built on the first Style read, and setting Style before then means it is never
			// built.
			_style = new Lazy<IStyle>(() => new PaddedStyle(style, data.Indent));
			// The path is computed once here, so later changes to the report's numbering styles do
			// not alter it.
			levelNumbering = JoinLevelNumbers(data.Levels, () => report);
			Index = index;
			if (_data.TextIndent <= Length.Zero)
			{
				// it's not possible to stop the editor removing '\t' inside label text when its style TextIndent == 0 in. 
				// so I can not use '\t' to split the changeable label and Page Number after rendering
				// I need to switch to just use space to split the changable text now.

				// There is only one tab
				var pos2 = _data.Label.IndexOf('\t');
				// Only the first tab is replaced; for example "Intro\tPage" becomes "Intro Page".
				// A second tab, if any, stays and still triggers the left tab stop below.
				if (pos2 >= 0)
				{
					var str = _data.Label.ToCharArray();
					str[pos2] = ' ';
					_data.Label = new string(str);
				}
			}
			_tabStops = new Lazy<IItemCollection<TabStop>>(() => {
				var tabStops = new System.Collections.Generic.List<TabStop>();
				// This is reached with a tab only when TextIndent is positive or the label held
				// more than one tab; the left stop sits at TextIndent converted to twips.
				if (_data.Label != null && _data.Label.Any(c => c == '\t'))
				{
					// add Tabstop that is customized for TextIndent > 0
					tabStops.Add(new TabStop((int)_data.TextIndent.ToTwips(), " ", TabType.Left));
				}
				if (_data.DisplayPageNumber)
				{
					// We need to add a tabstop to make "TOC text + blank + trailing dots + right-aligned page number" come to an effect.
					// A toc style (toc level object) style's padding may be set after the toc item is generated. So put this calculation to the end of the rendering process.
					var tabStopPosition = this.Width - this.Style.PaddingLeft - this.Style.PaddingRight;
					// Without fill characters the leader is a space, so the gap before the page
					// number stays blank.
					string fillCorner = _data.displayFillCharacters ? _data.LeadingChar : " ";

					tabStops.Add(new TabStop((int)tabStopPosition.ToTwips(), fillCorner, TabType.Right));
				}
				return tabStops.ToItemCollection();
			});
			Name = _data.Name ?? "";
			// Without a configured name the element is named after the depth, so Levels {1, 2}
			// gives "Level2".
			DataElementName = _data.DataElementName ?? "Level" + _data.Levels.Length;
			Characteristics = Characteristics.HasDelayedContent;
			// OnClick returns this action as the change to perform.
			Action = new SimpleBookmarkAction(_data.Bookmark);
		}

		/// <summary>
		/// Service requests go to the owning report rather than to the source item.
		/// </summary>
		public override object GetService(Type serviceType) => _report.GetService(serviceType);

		#region Item Overrides
		public override IStyle Style
		{
			get => _style.Value;
			set
			{
				if (value == null) throw new ArgumentNullException(nameof(value));
				// The supplied style replaces the padded wrapper entirely, so the indent no longer
				// applies unless the caller's style carries it; tab stops not yet built will read
				// this style's padding.
				_style = new Lazy<IStyle>(() => value);
			}
		}
		public string Key => string.Empty;
		public DataElementStyle DataElementStyle => DataElementStyle.AttributeNormal;
		/// <summary>
		/// Value and Text return the stored label, after any tab replacement, not the evaluated
		/// label expression.
		/// </summary>
		public object Value => _data.Label;
		/// <summary>
		/// Evaluated on every read, compiling the label expression each time, with this entry as
		/// the DocumentMap value.
		/// </summary>
		public string ContentValue => EvaluateLabel(this);
		string IDocumentMapEntry.Label => _data.Label;

		public IItemCollection<TabStop> TabStops => _tabStops.Value;

		public bool CanGrow => true;

		public bool CanShrink => true;

		public Characteristics Characteristics
		{
			get => _characteristics;
			set => _characteristics = value;
		}

		public string ValueExpression => null;
		public string Text => _data.Label;
		public string LeadingChar => _data.LeadingChar;
		/// <summary>
		/// Returns the depth, which is the number of elements in Levels.
		/// </summary>
		public int Level => _data.Levels.Length;
		public ITocLevel TocLevel => _data.LevelDef;
		public bool IsLicenceBanner => _data.IsLicenseBanner;

		public int Index
		{
			get => _index;
			private set => _index = value;
		}

		public override ChangeResult OnClick(IReportItem nameTarget, int layoutX, int layoutY, string mouseCursor, MouseButton clickedButton)
		{
			// When more than one theme is present a click produces no change; otherwise it yields
			// the bookmark action. The click coordinates, target and button are not consulted.
			if (_programServices != null && _programServices.ThemeCount > 1)
				return ChangeResult.None;
			return new ChangeResult(this.Action, ChangeType.Action);
		}

		internal static string JoinLevelNumbers(int[] levels, Func<IReport> getReport)
		{
			var report = getReport();
			// Each level number is formatted with the report's numbering style for its one-based
			// depth, and empty results are dropped before joining, so levels {1, 2, 3} whose
			// depth-two style yields an empty string give "1.3".
			return string.Join(".", levels
				.Select((level, index) => {
					var levelStyle = report.GetLevelNumberingStyle(index + 1);
					return ConvertNumber.ToString(level, levelStyle);
				})
				.Where(str => !string.IsNullOrEmpty(str))
				.ToArray());
		}

		public string Path => levelNumbering;
		#endregion

		private sealed class DocumentMapExpressionContext : IExpressionContext
		{
			private readonly IExpressionContext _original;
			private readonly DocumentMapProperties _documentMap;

			public DocumentMapExpressionContext(IDocumentMapEntry item, IExpressionContext original)
			{
				_original = original ?? EmptyExpressionContext.Instance;
				// Path, label and level are captured here, so the context reflects the entry as it
				// was when evaluation began; a null entry gives empty strings and level 0.
				_documentMap = new DocumentMapProperties { Path = item?.Path ?? string.Empty, Label = item?.Label ?? string.Empty, Level = item?.Level ?? 0 };
			}
			public CultureInfo Culture => _original.Culture;

			public object GetValue(string name)
			{
				// Only the name DocumentMap, in any letter case, is answered here; every other
				// name and every Invoke go to the wrapped context.
				if (string.Equals(name, "DocumentMap", StringComparison.OrdinalIgnoreCase))
					return _documentMap;
				return _original.GetValue(name);
			}

			public object Invoke(string name, object[] parameters) => _original.Invoke(name, parameters);
		}

		private class EmptyExpressionContext : IExpressionContext
		{
			/// <summary>
			/// Shared fallback used when no evaluation context exists; every lookup and call yields
			/// null, and the culture is the current thread's.
			/// </summary>
			public static readonly IExpressionContext Instance = new EmptyExpressionContext();

			private EmptyExpressionContext()
			{
			}

			public CultureInfo Culture => CultureInfo.CurrentCulture;

			public object GetValue(string name) => null;

			public object Invoke(string name, object[] parameters) => null;
		}

		internal string EvaluateLabel(IDocumentMapEntry item)
		{
			// Without an evaluator the label is empty rather than an error.
			if (this._data.Evaluator == null)
				return "";
			// Convert.ToString turns a null result into an empty string, and the invariant culture
			// keeps numbers and dates independent of the current culture.
			return Convert.ToString(Eval.Compile(_data.LabelExpression, null)(Eval.CreateContext(new DocumentMapExpressionContext(item, ExpressionContext))).ToObject(), CultureInfo.InvariantCulture);
		}
		/// <summary>
		/// Get the current context, some times a context may not be available during item creation and this context should be changed if available.
		/// </summary>
		private IExpressionContext ExpressionContext => (_data.Evaluator as IDataScopeInternal)?.EvaluationContext;

		// A style that wraps another style, but overrides the PaddingLeft property with the configured indent value.
		private sealed class PaddedStyle : IStyle
		{
			private readonly IStyle _original;
			private readonly Length _indent;

			public PaddedStyle(IStyle original, Length indent)
			{
				_original = original;
				_indent = indent;
			}

			public Length DefaultBorderWidth => _original.DefaultBorderWidth;

			public Length LeftBorderWidth => _original.LeftBorderWidth;

			public Length TopBorderWidth => _original.TopBorderWidth;

			public Length RightBorderWidth => _original.RightBorderWidth;

			public Length BottomBorderWidth => _original.BottomBorderWidth;

			public string DefaultBorderStyle => _original.DefaultBorderStyle;

			public string LeftBorderStyle => _original.LeftBorderStyle;

			public string TopBorderStyle => _original.TopBorderStyle;

			public string RightBorderStyle => _original.RightBorderStyle;

			public string BottomBorderStyle => _original.BottomBorderStyle;

			public string BackgroundColor => _original.BackgroundColor;

			public string DefaultBorderColor => _original.DefaultBorderColor;

			public string LeftBorderColor => _original.LeftBorderColor;

			public string TopBorderColor => _original.TopBorderColor;

			public string RightBorderColor => _original.RightBorderColor;

			public string BottomBorderColor => _original.BottomBorderColor;

			public object BackgroundImageValue => _original.BackgroundImageValue;

			public ImageSource BackgroundImageSource => _original.BackgroundImageSource;

			public string BackgroundImageMimeType => _original.BackgroundImageMimeType;

			public string BackgroundRepeat => _original.BackgroundRepeat;

			public System.IO.Stream BackgroundImage => _original.BackgroundImage;

			public Length PaddingLeft => _indent;

			public Length PaddingTop => _original.PaddingTop;

			public Length PaddingRight => _original.PaddingRight;

			public Length PaddingBottom => _original.PaddingBottom;

			public string WritingMode => _original.WritingMode;

			public string FontFamily => _original.FontFamily;

			public Length FontSize => _original.FontSize;

			public string FontStyle => _original.FontStyle;

			public string TextDecoration => _original.TextDecoration;

			public string FontWeight => _original.FontWeight;

			public string Direction => _original.Direction;

			public string WrapMode => _original.WrapMode;

			public string Color => _original.Color;

			public string TextAlign => _original.TextAlign;

			public string TextJustify => _original.TextJustify;

			public string VerticalAlign => _original.VerticalAlign;

			public string Format => _original.Format;

			public Length LineHeight => _original.LineHeight;

			public string Language => _original.Language;

			public string BackgroundGradientType => _original.BackgroundGradientType;

			public string BackgroundGradientEndColor => _original.BackgroundGradientEndColor;

			public string Calendar => _original.Calendar;

			public string NumeralLanguage => _original.NumeralLanguage;

			public int NumeralVariant => _original.NumeralVariant;

			public Length LineSpacing => _original.LineSpacing;

			public Length CharacterSpacing => _original.CharacterSpacing;

			public Length ShadowOffset => _original.ShadowOffset;

			/// <summary>
			/// These four values ignore the wrapped style: the entry never shrinks to fit,
			/// condenses at 100 percent, is not rotated and carries no heading level.
			/// </summary>
			public bool ShrinkToFit => false;

			public int MinCondenseRate => 100;

			public float Angle => 0f;

			public int HeadingLevel => 0;

			public int MaxLevel => _original.MaxLevel;

			public string LeadingChar => _original.LeadingChar;

			public string LabelExpression => _original.LabelExpression;

			public bool DisplayPageNumber => _original.DisplayPageNumber;

			public Length TextIndent => _original.TextIndent;
		}
	}
}
