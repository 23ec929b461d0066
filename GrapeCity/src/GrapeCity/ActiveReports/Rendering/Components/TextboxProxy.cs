/*
 * Wraps an ITextBox and forwards nearly every report-item and text-box member to it. Value and
 * ContentValue are the exception: when the wrapped box exposes a ValueExpression, the proxy parses
 * it once, evaluates it through the injected expression evaluator, and uses the wrapped results
 * only when there is no expression or evaluation throws. Style can be replaced by a StyleWrapper,
 * which DisableBackgroundImage and SetFontSizePoints create on first use and keep changing
 * afterwards. Toggle and sorting members defer to the wrapped box only when it implements those
 * interfaces; otherwise they answer false, None or an empty string, or do nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Core.Rendering.Internal;

using DataElementStyle = GrapeCity.ActiveReports.Extensibility.Rendering.Components.DataElementStyle;
using DataElementOutput = GrapeCity.ActiveReports.Extensibility.Rendering.Components.DataElementOutput;

namespace GrapeCity.ActiveReports.Rendering.Components
{
	/// <summary>
	/// Represents a proxy object that wraps the ITextBox object.
	/// </summary>
	internal sealed class TextboxProxy : IReportItedalteVik, IDocumentMapItem, ITextBoxHost,
		ITextBox, ITextItem, IToggleController, ISortingControllerInternal, ISortingController
	{
		#region fields

		/// <summary>
		/// The wrapped text box. The constructor guarantees it is non-null, and every forwarded
		/// member reads from it.
		/// </summary>
		private readonly ITextBox _textBox;
		private readonly GrapeCity.ActiveReports.Core.Rendering.IExpressionEvaluatorService _expressionEvaluator;
		/// <summary>
		/// Holds the parsed form of ValueExpression, shared by Value and ContentValue. It stays
		/// null while the expression is null or empty, so every access repeats that check.
		/// </summary>
		private GrapeCity.Enterprise.Data.Expressions.ExpressionInfo _valueExpression;
		/// <summary>
		/// Null until a style override is requested. Once set, Style returns this wrapper instead
		/// of the wrapped box's style.
		/// </summary>
		private StyleWrapper _style;

		#endregion

		#region construction

		/// <summary>
		/// Initializes a new instance of the TextboxProxy class.
		/// </summary>
		/// <param name="textBox">The wrapped text box.</param>
		/// <param name="expressionEvaluator">Expression Evaluator</param>
		public TextboxProxy(ITextBox textBox, GrapeCity.ActiveReports.Core.Rendering.IExpressionEvaluatorService expressionEvaluator)
		{
			if (textBox == null)
				throw new ArgumentNullException("textBox");
			if (expressionEvaluator == null)
				throw new ArgumentNullException(nameof(expressionEvaluator));

			_textBox = textBox;
			_expressionEvaluator = expressionEvaluator;

			// When the wrapped box is not an IReportItedalteVik, DataScope and Program stay null.
			// ReportItemDefinition, ReportItemKey and RequiresRenderingServices all read Program,
			// so they depend on this branch having run.
			if (textBox is IReportItedalteVik reportItedalteVik)
			{
				DataScope = reportItedalteVik.DataScope;
				Program = reportItedalteVik.Program;
			}
		}

		/// <summary>
		/// Returns the prototype textbox instance for SOD textbox component.
		/// </summary>
		public ITextBox Prototype => _textBox;

		#endregion

		#region IRenderComponent members

		/// <summary>
		/// FormatValue also finds the formatting service through this call, so service lookup
		/// always goes to the wrapped box.
		/// </summary>
		public object GetService(Type serviceType)
		{
			return _textBox.GetService(serviceType);
		}

		public IEnumerable<IRenderComponent> RenderComponents
		{
			// The proxy exposes no child components, whatever the wrapped box contains.
			get { return Enumerable.Empty<IRenderComponent>(); }
		}
		#endregion

		#region IReportItem members

		public string Key
		{
			get { return _textBox.Key; }
		}

		public string Name
		{
			get { return _textBox.Name; }
		}

		public string DataElementName
		{
			get { return _textBox.DataElementName; }
		}

		public DataElementOutput DataElementOutput
		{
			get { return _textBox.DataElementOutput; }
		}

		public Length Top
		{
			get { return _textBox.Top; }
		}

		public Length Left
		{
			get { return _textBox.Left; }
		}

		public Length Width
		{
			get { return _textBox.Width; }
		}

		public Length Height
		{
			get { return _textBox.Height; }
		}

		public string Bookmark
		{
			get { return _textBox.Bookmark; }
		}

		public string ToolTip
		{
			get { return _textBox.ToolTip; }
		}

		public string Label
		{
			get { return _textBox.Label; }
		}

		public int ZIndex
		{
			get { return _textBox.ZIndex; }
		}

		public IStyle Style
		{
			get
			{
				// Reads the field once, so the override wrapper wins whenever one exists.
				var style = this._style;
				return style ?? _textBox.Style;
			}
		}

		public bool Hidden
		{
			get { return _textBox.Hidden; }
		}

		public IAction Action
		{
			get { return _textBox.Action; }
		}

		public string ToggleItem
		{
			get { return _textBox.ToggleItem; }
		}

		public void Initialize(IDataScope scope, Extensibility.Rendering.IPropertyBag propertyBag)
		{
			_textBox.Initialize(scope, propertyBag);
		}

		/// <summary>
		/// The arguments are passed on unchanged, so the wrapped box interprets the image-map ids
		/// (".toggle", ".sorting", ".action" in the TextBox renderer).
		/// </summary>
		public ChangeResult OnClick(IReportItem reportItem, int x, int y, string imageMapId, MouseButton button)
		{
			return _textBox.OnClick(reportItem, x, y, imageMapId, button);
		}

		public bool IsDynamicallyHidden
		{
			get { return _textBox.IsDynamicallyHidden; }
		}

		public string StyleName
		{
			get { return _textBox.StyleName; }
		}

		public TargetDeviceKind TargetDevice
		{
			get { return _textBox.TargetDevice; }
		}

		public bool KeepTogether
		{
			get { return _textBox.KeepTogether; }
		}
		#endregion

		#region ITextBox members

		public DataElementStyle DataElementStyle
		{
			get { return _textBox.DataElementStyle; }
		}

		public object Value
		{
			get
			{
				// The TextBox renderer returns a ValueExpression only when its program must always
				// evaluate, so for other boxes this parse is skipped.
				if (_valueExpression == null && !string.IsNullOrEmpty(ValueExpression))
					_valueExpression = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.Parse(ValueExpression);

				// A throwing evaluation is swallowed and falls through to the wrapped Value. The
				// parse stays cached, but evaluation is retried on every access.
				if (_valueExpression != null)
					try
					{
						// evaluate value expression for params
						return _expressionEvaluator.Evaluate(_valueExpression);
					}
					catch (Exception)
					{
						// if it's failed it may not support real evaluate
					}

				return _textBox.Value;
			}
		}

		public bool CanGrow
		{
			get { return _textBox.CanGrow; }
		}

		public bool CanShrink
		{
			get { return _textBox.CanShrink; }
		}

		public string ContentValue
		{
			get
			{
				if (_valueExpression == null && !string.IsNullOrEmpty(ValueExpression))
					_valueExpression = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.Parse(ValueExpression);
				
				// Unlike the fallback, this result comes from the proxy's own FormatValue, which
				// receives the proxy's Style, including any override.
				if (_valueExpression != null)
					try
					{
						// evaluate value expression for params
						return FormatValue(_expressionEvaluator.Evaluate(_valueExpression));
					}
					catch (Exception)
					{
						// if it's failed it may not support real evaluate
					}
				
				return _textBox.ContentValue;
			}
		}

		/// <summary>
		/// Strings pass through and null becomes an empty string. Anything else goes to the wrapped
		/// box's formatting service with the proxy's Style, or to ToString when no service is
		/// returned. DBNull is not special-cased here, so it reaches the service or ToString.
		/// </summary>
		private string FormatValue(object value)
		{
			if(value is string str)
				return str;

			if(value == null)
				return "";

			if(GetService(typeof(Rendering.Components.Interfaces.IFormattingService)) is Rendering.Components.Interfaces.IFormattingService formatService)
				return formatService.Format(value, Style);

			return value.ToString();
		}

		public Characteristics Characteristics
		{
			get { return _textBox.Characteristics; }
		}

		public string ValueExpression
		{
			get { return _textBox.ValueExpression; }
		}

		public IItemCollection<TabStop> TabStops
		{
			get { return _textBox.TabStops; }
		}
		#endregion

		#region Style overrides

		/// <summary>
		/// The first call wraps whatever Style returns at that moment, which is the wrapped box's
		/// style. Later calls reuse the same wrapper, so this override and the font-size override
		/// accumulate.
		/// </summary>
		internal void DisableBackgroundImage()
		{
			if (_style == null) this._style = new StyleWrapper(this.Style);
			this._style.HideBackgroundImage();
		}

		/// <summary>
		/// Shares the lazily created wrapper with DisableBackgroundImage, so calling the two in
		/// either order keeps both changes.
		/// </summary>
		internal void SetFontSizePoints(float value)
		{
			if (_style == null) this._style = new StyleWrapper(this.Style);
			this._style.SetFontSizePoints(value);
		}

		#endregion

		#region IToggleController members

		/// <summary>
		/// The comparison with true turns a missing interface (null) into false. The same pattern
		/// applies to IsExpanded, InitialState and CanSort.
		/// </summary>
		bool IToggleController.IsToggle => ((_textBox as IToggleController)?.IsToggle) == true;

		bool IToggleController.IsExpanded => ((_textBox as IToggleController)?.IsExpanded) == true;

		void IToggleController.Toggle()
		{
			if (_textBox is IToggleController toggle)
				toggle.Toggle();
		}

		/// <summary>
		/// The initial state reports the wrapped box's initial state.
		/// </summary>
		bool IToggleController.InitialState => ((_textBox as IToggleController)?.InitialState) == true;

		/// <summary>
		/// Returns an empty string when the wrapped box has no toggle support. The TextBox renderer
		/// itself returns null for a non-toggle item, so callers can see either value.
		/// </summary>
		string IToggleController.ActionKey
		{
			get
			{
				if (!(_textBox is IToggleController toggle))
					return string.Empty;
				return toggle.ActionKey;
			}
		}

		#endregion

		#region ISortingController members

		/// <summary>
		/// Same convention as the toggle key: an empty string when the interface is absent,
		/// otherwise whatever the wrapped box returns.
		/// </summary>
		string ISortingController.ActionKey
		{
			get
			{
				if (!(_textBox is ISortingController sorting))
					return string.Empty;
				return sorting.ActionKey;
			}
		}

		bool ISortingController.CanSort => ((_textBox as ISortingController)?.CanSort) == true;

		SortState ISortingController.SortTargetState
		{
			get => (_textBox as ISortingController)?.SortTargetState ?? SortState.None;
		}

		/// <summary>
		/// Does nothing without the interface. The TextBox renderer's DoSort throws
		/// InvalidOperationException when it cannot resolve a sort target, and that exception
		/// propagates through here.
		/// </summary>
		void ISortingControllerInternal.DoSort()
		{
			if (_textBox is ISortingControllerInternal s)
				s.DoSort();
		}

		#endregion

		#region IReportItedalteVik members

		/// <summary>
		/// Gets the data scope context for which this report item is instantiated.
		/// </summary>
		public IDataScopeInternal DataScope { get; private set; }

		/// <summary>
		/// Gets the report item program object.
		/// </summary>
		public IReportItemProgram<PageReportModel.ReportItem> Program { get; private set; }
		/// <summary>
		/// Gets the defintion of this report item.
		/// </summary>
		public PageReportModel.ReportItem ReportItemDefinition => Program.Definition;

		/// <summary>
		/// Gets the key which uniquely identifies this report item in the context of report execution.
		/// </summary>
		public ReportItemKey ReportItemKey => new ReportItemKey(DataScope != null ? DataScope.Id : -1, ReportItemDefinition.Name, Program.RenderingContext.ReportInternalName);

		/// <summary>
		/// Indicates whether this report item instance needs extra services from the prepared report.
		/// </summary>
		public bool RequiresRenderingServices => Program.RequiresRenderingServices;

		#endregion
	}
}
