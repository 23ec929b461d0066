/*
 * Provides the designer for a page-report text box. At type load it registers a preferred default
 * size and fixes the list of styles the property grid offers. Initialize adds grid-level proxies
 * for selected model properties and a smart-tag action list. UpdateRenderingObjects turns the
 * computed style into cached alignment and spacing values, which the overridden properties read
 * after calling EnsureRenderingObjects. InitialToggleState and UserSort sit on the designer itself
 * and translate to and from the model's ToggleImage and UserSort.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Globalization;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Core.Rendering.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Dialogs;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	[EditorBrowsable(EditorBrowsableState.Never), ToolboxItem(false)]
	internal sealed class TextBoxDesigner : TextItemDesigner
	{
		#region static constructor
		/// <summary>
		/// Names that the InitialToggleState proxy shows for a constant initial state and parses
		/// back when one is assigned.
		/// </summary>
		internal enum InitialToggleStateValue
		{
			Collapsed = 0,
			Expanded = 1
		}

		/// <summary>
		/// Built once in the static constructor and shared by every instance through
		/// StyleProperties.
		/// </summary>
		private static readonly Styles[] StylesArray;

		static TextBoxDesigner()
		{
			StylesArray = new[]
			{
				Styles.BackgroundColor,
				Styles.BackgroundImage,
				Styles.BorderColor,
				Styles.BorderStyle,
				Styles.BorderWidth,
				Styles.Font,
				Styles.Padding,
				Styles.Format,
				Styles.TextDecoration,
				Styles.TextAlign,
				Styles.VerticalAlign,
				Styles.Color,
				Styles.Direction,
				Styles.WritingMode,
				Styles.UprightInVerticalText,
				Styles.Language,
				Styles.UnicodeBiDi,
				Styles.Calendar,
				Styles.NumeralLanguage,
				Styles.NumeralVariant,
				Styles.LineSpacing,
				Styles.CharacterSpacing,
				Styles.TextJustify,
				Styles.WrapMode,
				Styles.StyleName,
				Styles.ShrinkToFit,
				Styles.MinCondenseRate,
				Styles.Angle,
				Styles.HeadingLevel
			};
			// The culture service may not be registered, in which case no preferred size is
			// recorded; the static constructor runs once, so registration happens once per type.
			var culture = GlobalServices.Instance.GetService(typeof(DesignerCultureService)) as DesignerCultureService;
			if (culture != null)
			{
				culture.AddPreferableComponentSize(typeof(TextBoxDesigner), new DesignSize(culture.TextboxDefaultWidth, culture.TextboxDefaultHeight));
			}
		}
		#endregion
		#region properties

		private PageReportModel.TextBox TextBox
		{
			get => ReportItem as PageReportModel.TextBox;
		}

		#endregion
		public override void InitializeComponentDefaults()
		{
			base.InitializeComponentDefaults();
			if (TextBox == null)
				return;

			// CanGrow defaults to true except in FPL reports, where IsApplicable also treats
			// CanGrow and CanShrink as not applicable.
			TextBox.CanGrow = !ReportItem.IsFplReport();
		}

		/// <summary>
		/// Only KeepTogether and ToggleImage are carried over, and nothing is copied unless both
		/// this item and the source are text boxes.
		/// </summary>
		public override void CopyReportItemProperties(ReportItem fromItem)
		{
			var frTextBox = fromItem as PageReportModel.TextBox;
			if (TextBox == null || frTextBox == null)
				return;
			TextBox.KeepTogether = frTextBox.KeepTogether;
			TextBox.ToggleImage = frTextBox.ToggleImage;
		}

		public override void Initialize(IComponent component)
		{
			base.Initialize(component);
			// Reads component.Site, so the component must already be sited when Initialize runs.
			AccessibleName = component.Site.Name;
			AddShadowProxies(component);
			ActionLists.Add(new TextBoxActionList(this));
		}

		#region styles
		public override Styles[] StyleProperties => StylesArray;

		#endregion

		private void AddShadowProxies(IComponent component)
		{
			// The direct cast means Initialize only accepts a PageReportModel.TextBox; any other
			// component throws InvalidCastException here.
			var textBoxItem = (PageReportModel.TextBox)component;
			// KeepTogether is offered for every report kind except dashboard reports.
			if (!textBoxItem.IsDashboardReport())
			{
				AddProperty(textBoxItem,
					x => x.KeepTogether,
					Categories.Layout,
					new DescriptionAttribute(CommonResources.PropertyKeepTogetherDescription),
					new DisplayNameAttribute(CommonResources.PropertyKeepTogether));
			}

			AddProperty(textBoxItem,
				x => x.CanGrow,
				Categories.Layout,
				new DescriptionAttribute(CommonResources.PropertyCanGrowDescription),
				new DisplayNameAttribute(CommonResources.PropertyCanGrow));
			AddProperty(textBoxItem,
				x => x.CanShrink,
				Categories.Layout,
				new DescriptionAttribute(CommonResources.PropertyCanShrinkDescription),
				new DisplayNameAttribute(CommonResources.PropertyCanShrink));
			AddProperty(textBoxItem,
				x => x.Action,
				new DescriptionAttribute(CommonResources.PropertyActionDescription),
				new DisplayNameAttribute(CommonResources.PropertyAction));
			// These two proxies target the designer rather than the model item, so their
			// descriptors' ComponentType is the designer; the action list relies on that to pick
			// the right target object.
			AddProperty(this, x => x.InitialToggleState,
				new DescriptionAttribute(CommonResources.PropertyToggleImageDescription),
				new DisplayNameAttribute(CommonResources.PropertyToggleImage),
				Categories.Misc);

			AddProperty(this, x => x.UserSort,
				new DescriptionAttribute(CommonResources.PropertyUserSortDescription),
				new DisplayNameAttribute(CommonResources.PropertyUserSort),
				Categories.Data);
		}

		#region cached properties
		/// <summary>
		/// Filled by UpdateRenderingObjects and returned by the matching overridden properties
		/// below.
		/// </summary>
		private TextJustify _cashedTextJustify;
		private ComponentAlignment _cachedAlignment;
		private ComponentVerticalAlignment _cachedVertAlignment;
		private Length? _cachedLineSpacing;
		private Length? _cachedCharacterSpacing;

		protected override void UpdateRenderingObjects()
		{
			base.UpdateRenderingObjects();

			// Each alignment is updated only when its evaluated string is non-empty, so an empty
			// result keeps the previous cached value. Matching ignores case, for example "Center"
			// becomes center and maps to Center; an unrecognised word such as "Start" maps to
			// General.
			var txtAlign = Evaluator.EvaluateAsString(StyleDesigner.ComputedStyle.TextAlign);
			if (!string.IsNullOrEmpty(txtAlign))
			{
				switch (txtAlign.ToLower(CultureInfo.InvariantCulture))
				{
					case "left":
						_cachedAlignment = ComponentAlignment.Left;
						break;
					case "center":
						_cachedAlignment = ComponentAlignment.Center;
						break;
					case "right":
						_cachedAlignment = ComponentAlignment.Right;
						break;
					case "justify":
						_cachedAlignment = ComponentAlignment.Justify;
						break;
					default:
						_cachedAlignment = ComponentAlignment.General;
						break;
				}
			}

			// "DistributeAllLines" lowercases to distributealllines; any other non-empty text
			// resets to Default.
			var textJustify = Evaluator.EvaluateAsString(StyleDesigner.ComputedStyle.TextJustify);
			if (!string.IsNullOrEmpty(textJustify))
			{
				switch (textJustify.ToLower(CultureInfo.InvariantCulture))
				{
					case "distribute":
						_cashedTextJustify = TextJustify.Distribute;
						break;
					case "distributealllines":
						_cashedTextJustify = TextJustify.DistributeAllLines;
						break;
					default:
						_cashedTextJustify = TextJustify.Default;
						break;
				}
			}

			// Only middle and bottom are recognised; "Top" or any other non-empty value gives Top.
			var vertAlign = Evaluator.EvaluateAsString(StyleDesigner.ComputedStyle.VerticalAlign);
			if (!string.IsNullOrEmpty(vertAlign))
			{
				switch (vertAlign.ToLower(CultureInfo.InvariantCulture))
				{
					case "middle":
						_cachedVertAlignment = ComponentVerticalAlignment.Middle;
						break;
					case "bottom":
						_cachedVertAlignment = ComponentVerticalAlignment.Bottom;
						break;
					default:
						_cachedVertAlignment = ComponentVerticalAlignment.Top;
						break;
				}
			}
			// Unlike the alignments, the spacing values are reassigned on every update whatever
			// the style holds.
			_cachedLineSpacing = GetExpressionAsLength(StyleDesigner.ComputedStyle.LineSpacing);
			_cachedCharacterSpacing = GetExpressionAsLength(StyleDesigner.ComputedStyle.CharacterSpacing);
			SynchEditorWithComponent();
		}

		internal override ComponentAlignment Alignment
		{
			get
			{
				// Each cached getter refreshes the rendering objects first so it never returns a
				// value from before a style change.
				EnsureRenderingObjects();
				return _cachedAlignment;
			}
		}

		internal override TextJustify TextJustify
		{
			get
			{
				EnsureRenderingObjects();
				return _cashedTextJustify;
			}
		}

		internal override ComponentVerticalAlignment VerticalAlignment
		{
			get
			{
				EnsureRenderingObjects();
				return _cachedVertAlignment;
			}
		}

		internal override Length? LineSpacing
		{
			get
			{
				EnsureRenderingObjects();
				return _cachedLineSpacing;
			}
		}

		public override System.Windows.Forms.RightToLeft RightToLeft
		{
			get
			{
				// Not cached: Direction is read on each call, and the comparison is exact and
				// case-sensitive, so only "RTL" gives Yes while "rtl" or "LTR" gives No.
				var direction = GetExpressionAsString(StyleDesigner.ComputedStyle.Direction);
				return (direction == "RTL") ? System.Windows.Forms.RightToLeft.Yes : System.Windows.Forms.RightToLeft.No;
			}
			set
			{
				// The direction can only be changed through the Direction style, so assigning here
				// always throws.
				throw new InvalidOperationException();
			}
		}

		internal override Length? CharacterSpacing
		{
			get
			{
				EnsureRenderingObjects();
				return _cachedCharacterSpacing;
			}
		}

		#endregion cached properties

		/// <summary>
		/// Hides CanShrink and CanGrow for FPL reports; every other name is decided by the base
		/// class.
		/// </summary>
		protected override bool IsApplicable(string propertyName)
		{
			return (propertyName switch
			{
				"CanShrink" or "CanGrow" => !ReportItem.IsFplReport(),
				_ => base.IsApplicable(propertyName)
			});
		}

		#region properties Expression proxies

		public ExpressionInfo InitialToggleState
		{
			get
			{
				// With no model text box the grid shows an empty value.
				if (TextBox == null)
					return null;
				var expression = TextBox.ToggleImage.InitialState;
				// A constant is shown as Expanded or Collapsed rather than True or False, matching
				// the names the setter accepts; as at run time, True or Expanded in any case shows
				// Expanded and any other constant Collapsed. Expressions, and constants the service cannot
				// evaluate, are returned as they are.
				if (expression.IsConstant)
				{
					if (ReportItem.Site.GetService(typeof(IExpressionEvaluatorService)) is IExpressionEvaluatorService expressionEvaluatorService &&
						expressionEvaluatorService.IsValid(expression))
					{
						var text = Convert.ToString(expressionEvaluatorService.Evaluate(expression));
						var value = (string.Equals(text, bool.TrueString, StringComparison.OrdinalIgnoreCase) || string.Equals(text, InitialToggleStateValue.Expanded.ToString(), StringComparison.OrdinalIgnoreCase))
							? InitialToggleStateValue.Expanded.ToString()
							: InitialToggleStateValue.Collapsed.ToString();
						return ExpressionInfo.FromString(value, ExpressionResultType.String);
					}
				}
				return expression;
			}
			// Constants evaluating to "Expanded" or "Collapsed" are stored as Boolean True or
			// False. Enum.Parse here is case-sensitive, so "expanded" or "True" throw
			// ArgumentException, which is caught and the value is then stored unchanged, as are
			// non-constant expressions and constants that do not evaluate to a string.
			set
			{
				if (value.IsConstant)
				{
					if (ReportItem.Site.GetService(typeof(IExpressionEvaluatorService)) is IExpressionEvaluatorService expressionEvaluatorService &&
						expressionEvaluatorService.IsValid(value) &&
						expressionEvaluatorService.Evaluate(value) is string stringValue)
					{
						try
						{
							InitialToggleStateValue initialToggleEnumState = (InitialToggleStateValue)Enum.Parse(typeof(InitialToggleStateValue), stringValue);
							if (initialToggleEnumState == InitialToggleStateValue.Expanded)
							{
								TextBox.ToggleImage.InitialState = ExpressionInfo.FromString("True", ExpressionResultType.Boolean);

								return;
							}

							if (initialToggleEnumState == InitialToggleStateValue.Collapsed)
							{
								TextBox.ToggleImage.InitialState = ExpressionInfo.FromString("False", ExpressionResultType.Boolean);

								return;
							}

							return;
						}
						catch (ArgumentException)
						{}
					}
				}

				TextBox.ToggleImage.InitialState = value;
			}
		}

		/// <summary>
		/// The getter builds a new snapshot each call, so editing one has no effect until it is
		/// assigned back; the setter copies its three fields into the model's UserSort. Without a
		/// model text box the snapshot has all three fields null.
		/// </summary>
		public DesignUserSort UserSort
		{
			get
			{
				if (TextBox == null)
					return new DesignUserSort(null, null, null);
				return new DesignUserSort(TextBox.UserSort.SortExpression,
					TextBox.UserSort.SortExpressionScope,
					TextBox.UserSort.SortTarget);
			}
			set
			{
				TextBox.UserSort.SortExpression = value.SortExpression;
				TextBox.UserSort.SortExpressionScope = value.SortExpressionScope;
				TextBox.UserSort.SortTarget = value.SortTarget;
			}
		}
		#endregion properties

		#region actions
		/// <summary>
		/// Builds the smart-tag panel: shadow property items first, then the general items, then
		/// items inferred from the UICommand methods below.
		/// </summary>
		private sealed class TextBoxActionList : DesignerActionList
		{
			private readonly TextBoxDesigner _textBoxDesigner;

			public TextBoxActionList(TextBoxDesigner textBoxDesigner) : base(textBoxDesigner.Component)
			{
				_textBoxDesigner = textBoxDesigner;
			}

			public override DesignerActionItemCollection GetSortedActionItems()
			{
				var actionItems = new DesignerActionItemCollection();
				foreach (PropertyDescriptor descriptor in _textBoxDesigner.ShadowProperties.PropertyDescriptors)
				{
					if (IsDesignerProperty(descriptor, typeof(PageReportModel.TextBox)))
					{
						// A descriptor whose ComponentType accepts the designer belongs to a
						// designer-level proxy such as UserSort, so the designer is the target;
						// every other descriptor edits the model text box.
						actionItems.Add(new ShadowPropertyActionItem(descriptor, descriptor.ComponentType.IsAssignableFrom(typeof(TextBoxDesigner)) ? _textBoxDesigner : (IComponent)_textBoxDesigner.ReportItem));
					}
				}
				foreach (var specificActionItem in _textBoxDesigner.GetGeneralActionList(this))
				{
					actionItems.Add(specificActionItem);
				}
				InferCommandItems(this, actionItems);
				return actionItems;
			}

			/// <summary>
			/// A null or empty parameter collection leaves the heading level unchanged; otherwise
			/// the first ExpressionInfo among the parameters is written through the style designer,
			/// and First() needs at least one to be present.
			/// </summary>
			[UICommand("2D90350B-D0EE-4198-ABAD-5F731569A074", CommandID.CellIndent)]
			private CommandStatus OnHeadingLevel(System.Collections.ICollection paramsIn, out System.Collections.ICollection paramsOut)
			{
				paramsOut = null;
				if (paramsIn != null)
				{
					if (paramsIn.Count > 0)
					{
						var value = paramsIn.OfType<ExpressionInfo>().First();
						_textBoxDesigner.StyleDesigner.HeadingLevelProperty.SetValue(_textBoxDesigner.TextBox, value);
					}
				}
				return CommandStatus.NoError;
			}

			[UICommand("2D90350B-D0EE-4198-ABAD-5F731569A074", CommandID.ExpressionEdit)]
			private CommandStatus OnExpressionEdit(System.Collections.ICollection paramsIn, out System.Collections.ICollection paramsOut)
			{
				paramsOut = null;
				var site = _textBoxDesigner.TextBox.Site;
				var designerHost = site.GetService<System.ComponentModel.Design.IDesignerHost>();
				var uiService = site.GetService<System.Windows.Forms.Design.IUIService>();
				var expressionForm = new ExpressionForm(designerHost);
				// The current Value is handed to the dialog as a string.
				expressionForm.Expression = (string)_textBoxDesigner.Value;
				if (uiService.ShowDialog(expressionForm) == System.Windows.Forms.DialogResult.OK)
				{
					// Only an OK result writes the edited text back, through the shadow property
					// named Value; cancelling leaves the value unchanged.
					_textBoxDesigner.SetShadowProperty(nameof(Value), ExpressionInfo.FromString(expressionForm.Expression));
				}
				return CommandStatus.NoError;
			}
		}

		#endregion actions
	}
}
