/*
 * Provides the design-time behaviour of the TextBox report item. The constructor registers shadow
 * properties, and Initialize adds a smart-tag action list that shows them next to general items
 * and expression and heading-level commands. Some shadow properties point at the report item.
 * InitialToggleState and UserSort point at this designer instead, which converts values between
 * the report model and the property grid. UpdateRenderingObjects reads the computed style into
 * cached alignment, justification and spacing fields. The overriding getters call
 * EnsureRenderingObjects before returning those fields. In fixed-page-layout reports, CanGrow
 * defaults to false and CanGrow and CanShrink are hidden.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.Enterprise.Data.Expressions;
using ExpressionResultType = GrapeCity.Enterprise.Data.Expressions.ExpressionResultType;
using Action = GrapeCity.ActiveReports.PageReportModel.Action;
using DesignerActionList = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionList;
using DesignerActionItemCollection = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionItemCollection;
using DesignerActionPropertyItem = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionPropertyItem;
using RightToLeft = System.Windows.Forms.RightToLeft;
using DialogResult = System.Windows.Forms.DialogResult;
using GrapeCity.ActiveReports.Design.Resources;
using System.Globalization;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
    // Inside the namespace, so that GetService<T> is this one (null when missing) and not Win.Internal's.
    using GrapeCity.ActiveReports.Core.Rendering.Tools;
    using TextJustify = GrapeCity.ActiveReports.Drawing.TextJustify;
    /// <summary>
    /// Designer for the TextBox report item
    /// </summary>
    [ToolboxItem(false)]
    internal sealed class TextBoxDesigner : TextItemDesigner
    {
        /// <summary>
        /// Style kinds the designer accepts, returned by StyleProperties. It is one static array,
        /// so every instance and caller gets the same array object.
        /// </summary>
        private static readonly Styles[] StylesArray = new[]
        {
            Styles.BackgroundColor, Styles.BackgroundImage, Styles.BorderColor,
            Styles.BorderStyle, Styles.BorderWidth, Styles.Font, Styles.Padding, Styles.Format,
            Styles.TextDecoration, Styles.TextAlign, Styles.VerticalAlign, Styles.Color, Styles.Direction,
            Styles.WritingMode, Styles.UprightInVerticalText, Styles.Language, Styles.UnicodeBiDi, Styles.Calendar,
            Styles.NumeralLanguage, Styles.NumeralVariant, Styles.LineSpacing, Styles.CharacterSpacing, Styles.TextJustify,
            Styles.WrapMode, Styles.StyleName, Styles.ShrinkToFit, Styles.MinCondenseRate, Styles.Angle, Styles.HeadingLevel,
        };

        /// <summary>
        /// These five caches are written only in UpdateRenderingObjects and read by the matching
        /// overriding getters below.
        /// </summary>
        private TextJustify _cashedTextJustify;
        private ComponentAlignment _cachedAlignment;
        private ComponentVerticalAlignment _cachedVertAlignment;
        private Length? _cachedLineSpacing;
        private Length? _cachedCharacterSpacing;
        /// <summary>
        /// The member names are the words shown for a constant toggle state, and the
        /// InitialToggleState setter parses them back with Enum.Parse, which matches case exactly.
        /// </summary>
        internal enum InitialToggleStateValue
        {
            Collapsed,
            Expanded
        }
        /// <summary>
        /// TextBoxDesigner
        /// </summary>
        public TextBoxDesigner()
        {
            // Runs in the constructor, before Initialize, so the shadow descriptors already exist
            // when the action list reads ShadowProperties.
            AddShadowProxies();
        }
        /// <summary>
        /// Runs once per type. It registers a preferred default size only when the global culture
        /// service can be found; otherwise no size is added here.
        /// </summary>
        static TextBoxDesigner()
        {
            var designerSvc = GlobalServices.Instance.GetService(typeof(DesignerCultureService)) as DesignerCultureService;
            if (designerSvc != null)
            {
                designerSvc.AddPreferableComponentSize(typeof(TextBoxDesigner), new DesignSize(designerSvc.TextboxDefaultWidth, designerSvc.TextboxDefaultHeight));
            }
        }

        private TextBox TextBox => ReportItem as TextBox;

        /// <summary>
        /// Initializes the new component directly after creation.
        /// </summary>
        /// <remarks>
        /// Perform any basic initialization here.  Don't depend on all
        /// components on the designer surface to be finished as this is not
        /// guaranteed.  Define the default size here.
        /// </remarks>
        public override void InitializeComponentDefaults()
        {
            base.InitializeComponentDefaults();

            if (TextBox == null)
                return;

            // A new text box gets CanGrow false in a fixed-page-layout report and true in any
            // other report.
            TextBox.CanGrow = !ReportDesignHelpers.IsFplReport(ReportItem);
        }

        /// <summary>
        /// Copies content report item properties from the imported report item to the new ddr item
        /// </summary>
        /// <param name="fromItem"></param>
        public override void CopyReportItemProperties(ReportItem fromItem)
        {
            // Only KeepTogether and ToggleImage are copied. If either this item or the source is
            // not a TextBox, nothing changes.
            var textbox = fromItem as TextBox;

            if (TextBox == null || textbox == null)
            {
                return;
            }
            
            TextBox.KeepTogether = textbox.KeepTogether;
            TextBox.ToggleImage = textbox.ToggleImage;
        }

        /// <summary>
        /// First routine called in the component lifetime
        /// </summary>
        /// <param name="component">ReportItem the designer is associated with</param>
        public override void Initialize(IComponent component)
        {
            base.Initialize(component);

            // The site name is used as the accessible name, and the action list is added only
            // after base.Initialize has set up the component.
            AccessibleName = component.Site.Name;
            ActionLists.Add(new TextBoxActionList(this));
        }

        /// <summary>
        /// Returns an array of acceptable report style property names.
        /// </summary>
        public override Styles[] StyleProperties => StylesArray;

        /// <summary>
        /// A throwaway TextBox serves as the template that the first four descriptors are built
        /// from. The last two bind to this designer, so their get and set go through the designer's
        /// converting properties.
        /// </summary>
        private void AddShadowProxies()
        {
            var tb = new TextBox();

            AddProperty<TextBox, bool>(tb, c => c.KeepTogether,
                Categories.Layout,
                new DescriptionAttribute(CommonResources.PropertyKeepTogetherDescription),
                new DisplayNameAttribute(CommonResources.PropertyKeepTogether));

            AddProperty<TextBox, bool>(tb, c => c.CanGrow,
                Categories.Layout,
                new DescriptionAttribute(CommonResources.PropertyCanGrowDescription),
                new DisplayNameAttribute(CommonResources.PropertyCanGrow));

            AddProperty<TextBox, bool>(tb, c => c.CanShrink,
                Categories.Layout,
                new DescriptionAttribute(CommonResources.PropertyCanShrinkDescription),
                new DisplayNameAttribute(CommonResources.PropertyCanShrink));

            AddProperty<TextBox, Action>(tb, c => c.Action,
                new DescriptionAttribute(CommonResources.PropertyActionDescription),
                new DisplayNameAttribute(CommonResources.PropertyAction));

            AddProperty<TextBoxDesigner, ExpressionInfo>(this, c => c.InitialToggleState,
                new DescriptionAttribute(CommonResources.PropertyToggleImageDescription),
                new DisplayNameAttribute(CommonResources.PropertyToggleImage),
                Categories.Misc);

            AddProperty<TextBoxDesigner, DesignUserSort>(this, c => c.UserSort,
                new DescriptionAttribute(CommonResources.PropertyUserSortDescription),
                new DisplayNameAttribute(CommonResources.PropertyUserSort),
                Categories.Data);
        }

        /// <summary>
        /// Builds the smart-tag panel for one text box. Item order is shadow properties first, then
        /// the general items, then whatever InferCommandItems appends.
        /// </summary>
        private sealed class TextBoxActionList : DesignerActionList
        {
            private TextBoxDesigner _textBoxDesigner;

            public TextBoxActionList(TextBoxDesigner a)
                : base(a.Component)
            {
                _textBoxDesigner = a;
            }

            public override DesignerActionItemCollection GetSortedActionItems()
            {
                var actions = new DesignerActionItemCollection();

                // Each shadow property that passes IsDesignerProperty for TextBox becomes an item.
                // Its target is the designer when the descriptor's component type accepts
                // TextBoxDesigner (InitialToggleState, UserSort) and the report item otherwise.
                foreach (PropertyDescriptor prop in _textBoxDesigner.ShadowProperties.PropertyDescriptors)
                {
                    if (!IsDesignerProperty(prop, typeof(TextBox)))
                        continue;

                    actions.Add(
                        new DesignerActionPropertyItem(prop, prop.ComponentType.IsAssignableFrom(typeof(TextBoxDesigner))
                                ? (IComponent)_textBoxDesigner
                                : _textBoxDesigner.ReportItem));
                }

                var generalActionList = _textBoxDesigner.GetGeneralActionList(this);

                foreach (var item in generalActionList)
                {
                    actions.Add(item);
                }

                InferCommandItems(this, actions);

                return actions;
            }

            /// <summary>
            /// Opens the expression editor on the current Value. On OK, the edited text is parsed
            /// and written through the Value shadow property. Cancel leaves the value as it was.
            /// The result is NoError either way.
            /// </summary>
            [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 298)]
            CommandStatus OnExpressionEdit(ICollection args, out ICollection res)
            {
                res = null;
                var site = _textBoxDesigner.TextBox.Site;
                var host = site.GetService<IDesignerHost>();
                var uiService = site.GetService<IUIService>();
                var expressionForm = new ExpressionForm(host) {Expression = (string) _textBoxDesigner.Value};
                if (uiService.ShowDialog(expressionForm) == DialogResult.OK)
                {
                    _textBoxDesigner.SetShadowProperty("Value", ExpressionInfo.FromString(expressionForm.Expression));
                }

                return CommandStatus.NoError;
            }

            /// <summary>
            /// Sets the heading level from the first ExpressionInfo found in args, through the
            /// style designer's property descriptor. A null or empty args leaves the style
            /// unchanged.
            /// </summary>
            [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 1024)]
            CommandStatus OnHeadingLevel(ICollection args, out ICollection res)
            {
                res = null;
                if (args != null && args.Count > 0)
                {
                    ExpressionInfo headingLevelValue = args.OfType<ExpressionInfo>().First();
                    _textBoxDesigner.StyleDesigner.HeadingLevelProperty.SetValue(_textBoxDesigner.TextBox, headingLevelValue);
                }

                return CommandStatus.NoError;
            }
        }

        /// <summary>
        /// Updates visual representation of the report item
        /// </summary>
        protected override void UpdateRenderingObjects()
        {
            // The base update runs first. Each style value is then evaluated to a string and
            // lower-cased invariantly, so "Center", "CENTER" and "center" all give Center. A value
            // that matches no case, such as "General" or an empty result, falls to the default
            // branch.
            base.UpdateRenderingObjects();

            string align = Evaluator.EvaluateAsString(StyleDesigner.ComputedStyle.TextAlign).ToLower(CultureInfo.InvariantCulture);
            switch (align)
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

            // Only Distribute and DistributeAllLines are recognised. For example
            // "DistributeAllLines" becomes "distributealllines" and maps to DistributeAllLines,
            // and anything else gives Auto.
            string textJustify = Evaluator.EvaluateAsString(StyleDesigner.ComputedStyle.TextJustify).ToLower(CultureInfo.InvariantCulture);
            switch (textJustify)
            {
                case "distribute":
                    _cashedTextJustify = TextJustify.Distribute;
                    break;
                case "distributealllines":
                    _cashedTextJustify = TextJustify.DistributeAllLines;
                    break;
                default:
                    _cashedTextJustify = TextJustify.Auto;
                    break;
            }
            
            // Top is the default, so "top", an unrecognised word and an empty result all give Top.
            string vertAlign = Evaluator.EvaluateAsString(StyleDesigner.ComputedStyle.VerticalAlign).ToLower(CultureInfo.InvariantCulture);
            switch (vertAlign)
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

            // The spacing values are kept as nullable Length values taken from
            // GetExpressionAsLength.
            _cachedLineSpacing = GetExpressionAsLength(StyleDesigner.ComputedStyle.LineSpacing);
            _cachedCharacterSpacing = GetExpressionAsLength(StyleDesigner.ComputedStyle.CharacterSpacing);

            // The editor sync comes last, after every cache field has been assigned in this pass.
            SynchEditorWithComponent();
        }

        /// <summary>
        /// Gets alignment for  string
        /// </summary>
        internal override ComponentAlignment Alignment
        {
            // This getter and the three like it below follow the same pattern: call
            // EnsureRenderingObjects, then return the field that UpdateRenderingObjects wrote.
            get
            {
                EnsureRenderingObjects();
                return _cachedAlignment;
            }
        }

        /// <summary>
        /// Gets value for justification of a text
        /// </summary>
        internal override TextJustify TextJustify
        {
            get
            {
                EnsureRenderingObjects();
                return _cashedTextJustify;
            }
        }

        /// <summary>
        /// Gets vertical alignment
        /// </summary>
        internal override ComponentVerticalAlignment VerticalAlignment
        {
            get
            {
                EnsureRenderingObjects();
                return _cachedVertAlignment;
            }
        }

        /// <summary>
        /// Gets line spacing
        /// </summary>
        internal override Length? LineSpacing
        {
            get
            {
                EnsureRenderingObjects();
                return _cachedLineSpacing;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether text of this control should be right to left.
        /// </summary>
        public override RightToLeft RightToLeft
        {
            // Only the exact, case-sensitive string "RTL" gives right-to-left; direction is driven
            // by the style, so the setter always throws. Before Initialize has made the style designer
            // (Mono's control collection asks while the designer is added) the control's own value stands.
            get { return StyleDesigner == null ? base.RightToLeft : (GetExpressionAsString(StyleDesigner.ComputedStyle.Direction) == "RTL") ? RightToLeft.Yes : RightToLeft.No; }
            set { throw new InvalidOperationException(); }
        }

        /// <summary>
        /// Same pattern as LineSpacing, reading the character spacing cached by
        /// UpdateRenderingObjects.
        /// </summary>
        internal override Length? CharacterSpacing
        {
            get
            {
                EnsureRenderingObjects();
                return _cachedCharacterSpacing;
            }
        }

        /// <summary>
        /// For CanGrow and CanShrink the answer depends only on whether the report is
        /// fixed-page-layout. Every other property name is passed on to the base check.
        /// </summary>
        protected override bool IsApplicable(string propertyName)
        {
            if (propertyName == nameof(TextBox.CanGrow) || propertyName == nameof(TextBox.CanShrink))
            {
                // FPL ReportItems should not be allowed to hide by the end user to keep the constructed page content consistent
                return !ReportDesignHelpers.IsFplReport(ReportItem);
            }
            return base.IsApplicable(propertyName);
        }

        /// <summary>
        /// Gets or sets the initial toggle state of the text box.
        /// </summary>
        public ExpressionInfo InitialToggleState
        {
            // Returns null when the item is not a TextBox. A state that is not constant, or that
            // has no evaluator service, or that does not validate, is returned unchanged.
            get
            {
                if (TextBox == null)
                    return null;

                var state = TextBox.ToggleImage.InitialState;
                if (state.IsConstant)
                {
                    var evaluator = ReportItem.Site.GetService(typeof(IExpressionEvaluatorService)) as IExpressionEvaluatorService;
                    // A constant state is shown as the word Expanded or Collapsed rather than
                    // True/False. As when the report is run, True or Expanded in any case means
                    // expanded and any other constant collapsed.
                    if(evaluator != null && evaluator.IsValid(state))
                    {
                        // For example, a Boolean constant true converts to "True" and is shown as
                        // Expanded. The text "expanded" also gives Expanded, while "Yes" or False
                        // gives Collapsed. The result is parsed as a Variant expression.
                        var text = Convert.ToString(evaluator.Evaluate(state));
                        var expanded = string.Equals(text, "True", StringComparison.OrdinalIgnoreCase) || string.Equals(text, InitialToggleStateValue.Expanded.ToString(), StringComparison.OrdinalIgnoreCase);
                        return ExpressionInfo.Parse(expanded ? InitialToggleStateValue.Expanded.ToString() : InitialToggleStateValue.Collapsed.ToString(), ExpressionResultType.Variant);
                    }
                }

                return state;
            }
            set
            {
                // Only a valid constant that evaluates to a string is translated. A constant that
                // evaluates to a Boolean, a non-string value, or any non-constant expression is
                // stored unchanged by the last line.
                if (value.IsConstant)
                {
                    var evaluator = ReportItem.Site.GetService(typeof(IExpressionEvaluatorService)) as IExpressionEvaluatorService;
                    if (evaluator != null && evaluator.IsValid(value))
                    {
                        var strValue = evaluator.Evaluate(value) as string;
                        if (strValue != null)
                        {
                            try
                            {
                                // An exact name gives a Boolean expression: "Expanded" stores True
                                // and "Collapsed" stores False. A numeric string also parses, so
                                // "1" is treated as Expanded and "0" as Collapsed.
                                var state = (InitialToggleStateValue) Enum.Parse(typeof(InitialToggleStateValue), strValue);
                                if (state == InitialToggleStateValue.Expanded)
                                {
                                    TextBox.ToggleImage.InitialState = ExpressionInfo.Parse("True", ExpressionResultType.Boolean);
                                    return;
                                }
                                if (state == InitialToggleStateValue.Collapsed)
                                {
                                    TextBox.ToggleImage.InitialState = ExpressionInfo.Parse("False", ExpressionResultType.Boolean);
                                    return;
                                }
                                return;
                            }
                            catch (ArgumentException){}
                        }
                    }
                }

                TextBox.ToggleImage.InitialState = value;
            }
        }

        /// <summary>
        /// Tablix group, data region name, User Sorting Expression Scope
        /// </summary>
        public DesignUserSort UserSort
        {
            // Each read builds a new DesignUserSort from the item's three user-sort values. When
            // the item is not a TextBox, all three values are null.
            get
            {
                return TextBox == null
                    ? new DesignUserSort(null, null, null)
                    : new DesignUserSort(TextBox.UserSort.SortExpression, TextBox.UserSort.SortExpressionScope, TextBox.UserSort.SortTarget);
            }
            // The setter copies the three values back onto the item's UserSort one at a time, in
            // the order expression, scope, target.
            set
            {
                TextBox.UserSort.SortExpression = value.SortExpression;
                TextBox.UserSort.SortExpressionScope = value.SortExpressionScope;
                TextBox.UserSort.SortTarget = value.SortTarget;
            }
        }
    }
}
