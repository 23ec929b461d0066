/*
 * Provides the report designer's behaviour for a page-report text box. Initialize exposes extra
 * grid properties: some are bound to the text box and others to this designer, whose
 * InitialToggleState and UserSort properties convert values before they reach the model.
 * UpdateRenderingObjects evaluates the computed style expressions into cached alignment,
 * justification and spacing fields. The overridden layout properties read those fields after
 * calling EnsureRenderingObjects. A nested action list builds the smart-tag items from the same
 * extra properties and handles two UI commands: heading level and expression editing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Design;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Core.Rendering.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.Win.Internal.Services;
using DesignerActionItem = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionItem;
using DesignerActionItemCollection = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionItemCollection;
using DesignerActionList = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionList;
using TextBox = GrapeCity.ActiveReports.PageReportModel.TextBox;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
    [ToolboxItem(false), EditorBrowsable(EditorBrowsableState.Never)]
    internal sealed class TextBoxDesigner : TextItemDesigner
    {
        /// <summary>
        /// Style properties this designer reports through StyleProperties. The same static array
        /// instance is returned on every call, so callers must not modify it.
        /// </summary>
        private static readonly Styles[] StylesArray = new Styles[]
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

        /// <summary>
        /// Cached rendering values, assigned only in UpdateRenderingObjects and read by the
        /// matching overridden properties below.
        /// </summary>
        private TextJustify _cashedTextJustify;
        private ComponentAlignment _cachedAlignment;
        private ComponentVerticalAlignment _cachedVertAlignment;
        private Length? _cachedLineSpacing;
        private Length? _cachedCharacterSpacing;

        public TextBoxDesigner()
        {
        }

        /// <summary>
        /// Runs once per type, before first use, and registers the culture service's default text
        /// box width and height as this designer's preferred size. If no DesignerCultureService is
        /// available, no size is registered.
        /// </summary>
        static TextBoxDesigner()
        {
            var cultureService = GlobalServices.Instance.GetService(typeof(DesignerCultureService)) as DesignerCultureService;
            if (cultureService != null)
            {
                cultureService.AddPreferableComponentSize(typeof(TextBoxDesigner), new DesignSize(cultureService.TextboxDefaultWidth, cultureService.TextboxDefaultHeight));
            }
        }

        /// <summary>
        /// Null whenever ReportItem is not a TextBox. Several members return early or fall back to
        /// defaults in that case.
        /// </summary>
        private TextBox TextBox => ReportItem as TextBox;

        public override void InitializeComponentDefaults()
        {
            base.InitializeComponentDefaults();
            if (TextBox == null)
            {
                return;
            }
            // New text boxes may grow by default, except in reports where IsFplReport is true.
            // There CanGrow starts false, and IsApplicable also marks it not applicable.
            TextBox.CanGrow = !ReportItem.IsFplReport();
        }

        public override void CopyReportItemProperties(ReportItem reportItem)
        {
            // Does nothing unless both this designer's item and the source item are text boxes.
            // Only KeepTogether and ToggleImage are copied here.
            if (TextBox == null || !(reportItem is TextBox copyTB))
            {
                return;
            }
            TextBox.KeepTogether = copyTB.KeepTogether;
            TextBox.ToggleImage = copyTB.ToggleImage;
        }

        public override void Initialize(IComponent component)
        {
            base.Initialize(component);
            // Reads component.Site.Name, so the component must already be sited when Initialize
            // runs.
            AccessibleName = component.Site.Name;
            // Add shadow proxies in Designer for original item
            AddShadowProxies(component);

            ActionLists.Add(new TextBoxActionList(this));
        }

        public override Styles[] StyleProperties
        {
            get
            {
                return StylesArray;
            }
        }

        private void AddShadowProxies(IComponent component)
        {
            // The direct cast throws InvalidCastException if the component is not a
            // PageReportModel TextBox.
            var tb = (TextBox)component;
            // KeepTogether is offered for every report kind except dashboard reports. The other
            // properties below are always added.
            if (!tb.IsDashboardReport())
            {
                AddProperty(tb, x => x.KeepTogether, Categories.Layout,
                    new DescriptionAttribute(CommonResources.PropertyKeepTogetherDescription),
                    new DisplayNameAttribute(CommonResources.PropertyKeepTogether));
            }

            AddProperty(tb, x => x.CanGrow, Categories.Layout,
                new DescriptionAttribute(CommonResources.PropertyCanGrowDescription),
                new DisplayNameAttribute(CommonResources.PropertyCanGrow));
            AddProperty(tb, x => x.CanShrink, Categories.Layout,
                new DescriptionAttribute(CommonResources.PropertyCanShrinkDescription),
                new DisplayNameAttribute(CommonResources.PropertyCanShrink));

            AddProperty(tb, x => x.Action, new DescriptionAttribute(CommonResources.PropertyActionDescription), new DisplayNameAttribute(CommonResources.PropertyAction));
            // These two are bound to the designer rather than the text box, so the property grid
            // reads and writes them through the conversion logic in InitialToggleState and
            // UserSort.
            AddProperty<TextBoxDesigner, ExpressionInfo>(this, x => x.InitialToggleState, new DescriptionAttribute(CommonResources.PropertyToggleImageDescription), new DisplayNameAttribute(CommonResources.PropertyToggleImage), Categories.Misc);
            AddProperty<TextBoxDesigner, DesignUserSort>(this, x => x.UserSort, new DescriptionAttribute(CommonResources.PropertyUserSortDescription), new DisplayNameAttribute(CommonResources.PropertyUserSort), Categories.Data);
        }

        protected override void UpdateRenderingObjects()
        {
            base.UpdateRenderingObjects();
            // Each style value is lower-cased with the invariant culture, so "Center" and "CENTER"
            // both match "center". Any unrecognized or empty result falls to the default branch.
            // Example: TextAlign "Right" becomes "right" and caches ComponentAlignment.Right,
            // while "inherit" caches General.
            switch (Evaluator.EvaluateAsString(StyleDesigner.ComputedStyle.TextAlign).ToLower(CultureInfo.InvariantCulture))
            {
                case ("left"):
                    _cachedAlignment = ComponentAlignment.Left;
                    break;
                case ("center"):
                    _cachedAlignment = ComponentAlignment.Center;
                    break;
                case ("right"):
                    _cachedAlignment = ComponentAlignment.Right;
                    break;
                case ("justify"):
                    _cachedAlignment = ComponentAlignment.Justify;
                    break;
                default:
                    _cachedAlignment = ComponentAlignment.General;
                    break;
            }

            // Only "distribute" and "distributealllines" are distinguished. Every other value,
            // including "auto", caches TextJustify.Auto.
            switch (Evaluator.EvaluateAsString(StyleDesigner.ComputedStyle.TextJustify)
                .ToLower(CultureInfo.InvariantCulture))
            {
                case ("distribute"):
                    _cashedTextJustify = TextJustify.Distribute;
                    break;
                case ("distributealllines"):
                    _cashedTextJustify = TextJustify.DistributeAllLines;
                    break;
                default:
                    _cashedTextJustify = TextJustify.Auto;
                    break;
            }

            // Anything other than "middle" or "bottom", including "top" or an empty value, caches
            // Top.
            switch (Evaluator.EvaluateAsString(StyleDesigner.ComputedStyle.VerticalAlign)
                .ToLower(CultureInfo.InvariantCulture))
            {
                case ("middle"):
                    _cachedVertAlignment = ComponentVerticalAlignment.Middle;
                    break;
                case ("bottom"):
                    _cachedVertAlignment = ComponentVerticalAlignment.Bottom;
                    break;
                default:
                    _cachedVertAlignment = ComponentVerticalAlignment.Top;
                    break;
            }

            // Both spacing values are nullable and are stored exactly as GetExpressionAsLength
            // returns them.
            _cachedLineSpacing = GetExpressionAsLength(StyleDesigner.ComputedStyle.LineSpacing);
            _cachedCharacterSpacing = GetExpressionAsLength(StyleDesigner.ComputedStyle.CharacterSpacing);

            // Runs last, after every cached field has been refreshed.
            SynchEditorWithComponent();
        }

        internal override ComponentAlignment Alignment
        {
            get
            {
                // The cached fields are assigned only in UpdateRenderingObjects. Every cached
                // getter calls EnsureRenderingObjects first, before returning its field.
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

        public override RightToLeft RightToLeft
        {
            // Not cached: the Direction style is evaluated on each read. The comparison with "RTL"
            // is ordinal and case-sensitive, so "rtl" yields RightToLeft.No.
            get => GetExpressionAsString(StyleDesigner.ComputedStyle.Direction) == "RTL"
                ? RightToLeft.Yes
                : RightToLeft.No;
            // Direction can only be changed through the style. Assigning this property always
            // throws.
            set => throw new InvalidOperationException();
        }

        internal override Length? CharacterSpacing
        {
            get
            {
                EnsureRenderingObjects();
                return _cachedCharacterSpacing;
            }
        }

        /// <summary>
        /// CanGrow and CanShrink are hidden for items where IsFplReport is true. Every other name
        /// is decided by the base class.
        /// </summary>
        protected override bool IsApplicable(string name)
        {
            switch (name)
            {
                case nameof(TextBox.CanGrow):
                case nameof(TextBox.CanShrink):
                    return !ReportItem.IsFplReport();
            }

            return base.IsApplicable(name);
        }

        /// <summary>
        /// The member names double as the words shown in the grid. The setter parses them with
        /// Enum.Parse, which is case-sensitive.
        /// </summary>
        internal enum InitialToggleStateValue
        {
            Collapsed,
            Expanded
        }

        public ExpressionInfo InitialToggleState
        {
            // Shows a constant, valid toggle state as the word Expanded or Collapsed instead of
            // the stored Boolean. A non-constant or invalid expression, or no evaluator service,
            // passes through unchanged. Returns null when the item is not a text box. As at run
            // time, True or Expanded in any case shows Expanded and any other constant Collapsed.
            get => TextBox == null
                ? null
                : TextBox.ToggleImage.InitialState is var initial && initial.IsConstant &&
                  ReportItem.Site.GetService(typeof(IExpressionEvaluatorService)) is
                      IExpressionEvaluatorService evaluatorService &&
                  evaluatorService.IsValid(initial)
                    ? ExpressionInfo.Parse(Convert.ToString(evaluatorService.Evaluate(initial)) is var text &&
                                           (string.Equals(text, bool.TrueString, StringComparison.OrdinalIgnoreCase) ||
                                            string.Equals(text, nameof(InitialToggleStateValue.Expanded), StringComparison.OrdinalIgnoreCase))
                        ? nameof(InitialToggleStateValue.Expanded)
                        : nameof(InitialToggleStateValue.Collapsed), ExpressionResultType.Variant)
                    : initial;
            // Maps the displayed word back to the stored Boolean. A constant, valid expression
            // that evaluates to the exact string "Expanded" or "Collapsed" is stored as True or
            // False. Example: "Expanded" is stored as True, and the getter then shows Expanded
            // again. "expanded" makes Enum.Parse throw, so the text is stored as typed; the getter
            // still shows Expanded because its check ignores case.
            set
            {
                if (value.IsConstant)
                {
                    if (ReportItem.Site.GetService(typeof(IExpressionEvaluatorService)) is
                            IExpressionEvaluatorService evaluatorService)
                    {
                        if (evaluatorService.IsValid(value))
                        {
                            // A constant whose value is not a string, such as a Boolean, skips
                            // parsing and reaches the final assignment unchanged.
                            if (evaluatorService.Evaluate(value) is string expValue)
                            {
                                try
                                {
                                    var state = (InitialToggleStateValue)Enum.Parse(typeof(InitialToggleStateValue), expValue);
                                    if (state == InitialToggleStateValue.Expanded)
                                    {
                                        TextBox.ToggleImage.InitialState =
                                            ExpressionInfo.Parse(bool.TrueString, ExpressionResultType.Boolean);
                                    }
                                    else if (state == InitialToggleStateValue.Collapsed)
                                    {
                                        TextBox.ToggleImage.InitialState =
                                            ExpressionInfo.Parse(bool.FalseString, ExpressionResultType.Boolean);
                                    }
                                    return;
                                }
                                catch (ArgumentException)
                                {
                                    TextBox.ToggleImage.InitialState = value;
                                    return;
                                }
                            }
                        }
                    }
                }

                // Non-constant or invalid expressions, or a missing evaluator service, also land
                // here and are stored as given.
                TextBox.ToggleImage.InitialState = value;
            }
        }

        public DesignUserSort UserSort
        {
            // Builds a new DesignUserSort from the three user-sort fields on each read. With no
            // text box, all three are null. The setter copies the three fields back one by one.
            get => TextBox == null
                ? new DesignUserSort(null, null, null)
                : new DesignUserSort(TextBox.UserSort.SortExpression, TextBox.UserSort.SortExpressionScope,
                    TextBox.UserSort.SortTarget);
            set
            {
                TextBox.UserSort.SortExpression = value.SortExpression;
                TextBox.UserSort.SortExpressionScope = value.SortExpressionScope;
                TextBox.UserSort.SortTarget = value.SortTarget;
            }
        }

        /// <summary>
        /// Supplies the text box's smart-tag panel. Items are rebuilt from the designer's current
        /// shadow properties each time GetSortedActionItems is called.
        /// </summary>
        private sealed class TextBoxActionList : DesignerActionList
        {
            private readonly TextBoxDesigner _textBoxDesigner;
            public TextBoxActionList(TextBoxDesigner component) : base(component.Component)
            {
                _textBoxDesigner = component;
            }

            public override DesignerActionItemCollection GetSortedActionItems()
            {
                DesignerActionItemCollection designerActionItemCollection = new DesignerActionItemCollection();
                // Only properties that IsDesignerProperty accepts for TextBox become items, in
                // PropertyDescriptors order. Items whose ComponentType is TextBoxDesigner or one
                // of its base types, such as InitialToggleState and UserSort, target the designer.
                // All others target the report item.
                foreach (PropertyDescriptor propertyDescriptor in _textBoxDesigner.ShadowProperties.PropertyDescriptors)
                {
                    if (ReportComponentDesigner.IsDesignerProperty(propertyDescriptor, typeof(TextBox)))
                    {
                        designerActionItemCollection.Add(new PropertyActionItem(propertyDescriptor,
                            !propertyDescriptor.ComponentType.IsAssignableFrom(typeof(TextBoxDesigner))
                                ? (IComponent)_textBoxDesigner.ReportItem
                                : _textBoxDesigner));
                    }
                }

                // General designer actions follow the property items.
                foreach (DesignerActionItem additional in _textBoxDesigner.GetGeneralActionList(this))
                {
                    designerActionItemCollection.Add(additional);
                }

                // InferCommandItems receives this list and the collection built so far, just
                // before it is returned.
                InferCommandItems(this, designerActionItemCollection);
                return designerActionItemCollection;
            }

            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 1024)]
            private CommandStatus OnHeadingLevel(ICollection selection, out ICollection updated)
            {
                updated = null;

                if (selection != null && selection.Count > 0)
                {
                    var data = selection.OfType<ExpressionInfo>().First();
                    _textBoxDesigner.StyleDesigner.HeadingLevelProperty.SetValue(_textBoxDesigner.TextBox, data);
                }

                return CommandStatus.NoError;
            }

            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 298)]
            private CommandStatus OnExpressionEdit(ICollection selection, out ICollection updated)
            {
                updated = null;

                var site = _textBoxDesigner.TextBox.Site;
                IDesignerHost host = site.GetService<IDesignerHost>();
                IUIService uiService = site.GetService<IUIService>();
                var form = new ExpressionForm(host);
                // The cast needs Value to be a string or null; any other type throws
                // InvalidCastException.
                form.Expression = (string)_textBoxDesigner.Value;
                if (uiService.ShowDialog(form) == DialogResult.OK)
                {
                    _textBoxDesigner.SetShadowProperty("Value", ExpressionInfo.FromString(form.Expression));
                }

                return CommandStatus.NoError;
            }
        }
    }
}
