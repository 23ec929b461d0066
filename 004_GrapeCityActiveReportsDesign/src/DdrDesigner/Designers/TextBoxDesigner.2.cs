/*
 * Provides the designer for a page-report text box: it lists the styles the text box supports,
 * adds its extra properties to the property grid, builds its smart-tag action list and caches the
 * evaluated style values used for drawing. A static constructor fills the shared style array and
 * registers a default size with the culture service. Initialize calls the base designer first,
 * then AddShadowProxies, then attaches a TextBoxActionList. UpdateRenderingObjects turns evaluated
 * style strings into enum and length caches, and each cached property calls EnsureRenderingObjects
 * before returning them. InitialToggleState and UserSort convert between the model's stored values
 * and the forms shown in the designer.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;
using EE = GrapeCity.Enterprise.Data.Expressions;
using System.Windows.Forms.Design;
using System.Windows.Forms.VisualStyles;
using GrapeCity.ActiveReports.Core.Rendering;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rendering.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using DesignerActionList = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionList;
using DesignerActionItemCollection = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionItemCollection;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    [ToolboxItem(false)]
    internal sealed partial class TextBoxDesigner : TextItemDesigner
    {
        /// <summary>
        /// Runs once for the type, so every TextBoxDesigner instance shares the same StylesArray
        /// and the size registration happens only once.
        /// </summary>
        static TextBoxDesigner()
        {
            StylesArray = new Styles[] {
                Styles.BackgroundColor, Styles.BackgroundImage, Styles.BorderColor, Styles.BorderStyle, Styles.BorderWidth,
                Styles.Font, Styles.Padding, Styles.Format,
                Styles.TextDecoration, Styles.TextAlign, Styles.VerticalAlign, Styles.Color, Styles.Direction, Styles.WritingMode, Styles.UprightInVerticalText,
                Styles.Language, Styles.UnicodeBiDi, Styles.Calendar, Styles.NumeralLanguage, Styles.NumeralVariant, Styles.LineSpacing, Styles.CharacterSpacing,
                Styles.TextJustify, Styles.WrapMode, Styles.StyleName, Styles.ShrinkToFit, Styles.MinCondenseRate, Styles.Angle, Styles.HeadingLevel};
            // If the culture service is not registered, no preferred size is added.
            var designerCultureService = GlobalServices.Instance.GetService(typeof(DesignerCultureService)) as DesignerCultureService;
            if (designerCultureService != null)
            {
                // The preferred size is keyed by the designer type and taken from the culture
                // service's default text box width and height.
                designerCultureService.AddPreferableComponentSize(typeof(TextBoxDesigner),
                    new DesignSize(designerCultureService.TextboxDefaultWidth,
                        designerCultureService.TextboxDefaultHeight));
            }
        }

        /// <summary>
        /// Null when ReportItem is not a TextBox, because of the as cast, so callers check it
        /// before use.
        /// </summary>
        PageReportModel.TextBox TextBox => ReportItem as PageReportModel.TextBox;

        public override void InitializeComponentDefaults()
        {
            base.InitializeComponentDefaults();
            if (TextBox == null)
                return;
            // A text box may grow by default, except in a report where IsFplReport is true;
            // IsApplicable hides CanGrow and CanShrink for those same reports.
            TextBox.CanGrow = !ReportItem.IsFplReport();
        }

        /// <summary>
        /// Copies only KeepTogether and ToggleImage from another text box and does nothing if
        /// either item is not a text box.
        /// </summary>
        public override void CopyReportItemProperties(PageReportModel.ReportItem reportItem)
        {
            var textBox = reportItem as PageReportModel.TextBox;
            if (TextBox == null || textBox == null)
                return;
            TextBox.KeepTogether = textBox.KeepTogether;
            TextBox.ToggleImage = textBox.ToggleImage;
        }

        public override void Initialize(IComponent component)
        {
            base.Initialize(component);
            // Needs component.Site to be set, since its Name becomes the accessible name.
            AccessibleName = component.Site.Name;
            // The proxies must be added before the action list is built, because
            // GetSortedActionItems reads ShadowProperties.
            AddShadowProxies(component);

            // add action lists
            ActionLists.Add(new TextBoxActionList(this));
        }

        private sealed partial class TextBoxActionList : DesignerActionList
        {
            /// <summary>
            /// Holds the designer so the commands can reach its shadow properties, style designer
            /// and TextBox.
            /// </summary>
            public TextBoxActionList(TextBoxDesigner designer) : base(designer.Component)
            {
                _textBoxDesigner = designer;
            }

            public override DesignerActionItemCollection GetSortedActionItems()
            {
                DesignerActionItemCollection items = new DesignerActionItemCollection();
                // Only shadow properties that pass IsDesignerProperty for TextBox become action
                // items, and they keep the order of the descriptor collection.
                foreach (PropertyDescriptor descriptor in _textBoxDesigner.ShadowProperties.PropertyDescriptors)
                {
                    // A property declared on the designer, such as InitialToggleState or UserSort,
                    // is edited on the designer itself; any other property is edited on the report
                    // item.
                    if (ReportComponentDesigner.IsDesignerProperty(descriptor, typeof(PageReportModel.TextBox)))
                        items.Add(new PropertyActionItem(descriptor, descriptor.ComponentType.IsAssignableFrom(typeof(TextBoxDesigner)) ? (IComponent)_textBoxDesigner : _textBoxDesigner.ReportItem));
                }
                foreach (var action in this._textBoxDesigner.GetGeneralActionList(this))
                    items.Add(action);
                // Command items are added last, after the property and general action items.
                InferCommandItems(this, items);
                return items;
            }

            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 0x400)]
            private CommandStatus OnHeadingLevel(ICollection items, out ICollection result)
            {
                result = null;
                // An empty or null selection leaves the heading level unchanged, yet the command
                // still reports NoError.
                if (items != null && items.Count > 0)
                {
                    // Uses only the first ExpressionInfo in the selection, so the collection must
                    // hold at least one.
                    var expr = items.OfType<EE.ExpressionInfo>().First();
                    _textBoxDesigner.StyleDesigner.HeadingLevelProperty.SetValue(_textBoxDesigner.TextBox, expr);
                }
                return CommandStatus.NoError;
            }

            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 298)]
            private CommandStatus OnExpressionEdit(ICollection items, out ICollection result)
            {
                result = null;
                var site = _textBoxDesigner.TextBox.Site;
                var host = site.GetService<IDesignerHost>();
                IUIService service = site.GetService<IUIService>();
                ExpressionForm ef = new ExpressionForm(host);
                // The dialog starts from the current Value, read through the designer as a string.
                ef.Expression = (string)_textBoxDesigner.Value;
                if (service.ShowDialog(ef) == DialogResult.OK)
                {
                    // On OK the edited text is parsed and written through the shadow property
                    // "Value"; a cancelled dialog leaves Value untouched.
                    _textBoxDesigner.SetShadowProperty("Value", EE.ExpressionInfo.FromString(ef.Expression));
                }
                return CommandStatus.NoError;
            }
        }

        /// <summary>
        /// Returns the same static array for every text box designer.
        /// </summary>
        public override Styles[] StyleProperties => StylesArray;

        void AddShadowProxies(IComponent component)
        {
            PageReportModel.TextBox reportItem = (PageReportModel.TextBox) component;
            // KeepTogether is offered only when the item is not in a dashboard report; the other
            // properties are always added.
            if (!reportItem.IsDashboardReport())
            {
                this.AddProperty(reportItem, x => x.KeepTogether, Categories.Layout,
                    new DescriptionAttribute(GrapeCity.ActiveReports.Design.Resources.CommonResources
                        .PropertyKeepTogetherDescription),
                    new DisplayNameAttribute(GrapeCity.ActiveReports.Design.Resources.CommonResources.PropertyKeepTogether));
            }

            this.AddProperty(reportItem, x => x.CanGrow, Categories.Layout,
                new DescriptionAttribute(GrapeCity.ActiveReports.Design.Resources.CommonResources
                    .PropertyCanGrowDescription),
                new DisplayNameAttribute(GrapeCity.ActiveReports.Design.Resources.CommonResources.PropertyCanGrow));
            this.AddProperty(reportItem, x => x.CanShrink, Categories.Layout,
                new DescriptionAttribute(GrapeCity.ActiveReports.Design.Resources.CommonResources
                    .PropertyCanShrinkDescription),
                new DisplayNameAttribute(GrapeCity.ActiveReports.Design.Resources.CommonResources.PropertyCanShrink));
            this.AddProperty(reportItem, x => x.Action, new DescriptionAttribute(GrapeCity.ActiveReports.Design.Resources.CommonResources.PropertyActionDescription), new DisplayNameAttribute(GrapeCity.ActiveReports.Design.Resources.CommonResources.PropertyAction));
            // These two are registered on the designer rather than the report item, so the grid
            // goes through the designer's converting getters and setters.
            this.AddProperty(this, x => x.InitialToggleState, new DescriptionAttribute(GrapeCity.ActiveReports.Design.Resources.CommonResources.PropertyToggleImageDescription), new DisplayNameAttribute(GrapeCity.ActiveReports.Design.Resources.CommonResources.PropertyToggleImage), Categories.Misc);
            this.AddProperty(this, x => x.UserSort, new DescriptionAttribute(GrapeCity.ActiveReports.Design.Resources.CommonResources.PropertyUserSortDescription), new DisplayNameAttribute(GrapeCity.ActiveReports.Design.Resources.CommonResources.PropertyUserSort), Categories.Data);
        }
        #region Rendering Data

        /// <summary>
        /// Updates drawing objects and cached members
        /// </summary>
        protected override void UpdateRenderingObjects()
        {
            // The base update runs first, then each computed style is evaluated to a string and
            // mapped to a cached value.
            base.UpdateRenderingObjects();
            // Matching is case-insensitive through invariant lowercasing, so "Center" and "CENTER"
            // both give Center; any other text, including an empty string, gives General.
            switch (Evaluator.EvaluateAsString(StyleDesigner.ComputedStyle.TextAlign).ToLower(System.Globalization.CultureInfo.InvariantCulture))
            {
                case "left": _cachedAlignment = ComponentAlignment.Left; break;
                case "center": _cachedAlignment = ComponentAlignment.Center; break;
                case "right": _cachedAlignment = ComponentAlignment.Right; break;
                case "justify": _cachedAlignment = ComponentAlignment.Justify; break;
                default: _cachedAlignment = ComponentAlignment.General; break;
            }
            // Only "distribute" and "distributealllines" are recognised; every other value gives
            // Auto.
            switch (Evaluator.EvaluateAsString(StyleDesigner.ComputedStyle.TextJustify).ToLower(System.Globalization.CultureInfo.InvariantCulture))
            {
                case "distribute": _cashedTextJustify = Drawing.TextJustify.Distribute; break;
                case "distributealllines": _cashedTextJustify = Drawing.TextJustify.DistributeAllLines; break;
                default: _cashedTextJustify = Drawing.TextJustify.Auto; break;
            }
            // "middle" and "bottom" are recognised; "top" and any unknown value give Top.
            switch (Evaluator.EvaluateAsString(StyleDesigner.ComputedStyle.VerticalAlign).ToLower(System.Globalization.CultureInfo.InvariantCulture))
            {
                case "middle": _cachedVertAlignment = ComponentVerticalAlignment.Middle; break;
                case "bottom": _cachedVertAlignment = ComponentVerticalAlignment.Bottom; break;
                default: _cachedVertAlignment = ComponentVerticalAlignment.Top; break;
            }
            // Both spacings are nullable lengths produced by GetExpressionAsLength.
            _cachedLineSpacing = GetExpressionAsLength(StyleDesigner.ComputedStyle.LineSpacing);
            
            _cachedCharacterSpacing = GetExpressionAsLength(StyleDesigner.ComputedStyle.CharacterSpacing);
            // Runs after every cache is refreshed, so anything it reads from these properties sees
            // the new values.
            SynchEditorWithComponent();
        }

        /// <summary>
        /// Gets the cached alignment for the control
        /// </summary>
        internal override ComponentAlignment Alignment
        {
            get
            {
                // Makes sure the rendering caches have been built before the cached value is
                // returned.
                EnsureRenderingObjects();
                return _cachedAlignment;
            }
        }

        /// <summary>
        /// Gets the cached text justification for the control
        /// </summary>
        internal override Drawing.TextJustify TextJustify
        {
            get
            {
                EnsureRenderingObjects();
                return _cashedTextJustify;
            }
        }

        /// <summary>
        /// Gets the cached vertical alignment for the control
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
        /// Gets the cached line spacing for the control
        /// </summary>
        internal override PageReportModel.Length? LineSpacing
        {
            get
            {
                EnsureRenderingObjects();
                return _cachedLineSpacing;
            }
        }

        public override RightToLeft RightToLeft
        {
            // Not cached: the direction is evaluated on every read and compared exactly with
            // "RTL", so "rtl" or "LTR" both give No.
            get => GetExpressionAsString(StyleDesigner.ComputedStyle.Direction) == "RTL" ? RightToLeft.Yes : RightToLeft.No;
            // Direction comes only from the style, so setting it here always throws.
            set => throw new InvalidOperationException();
        }

        internal override PageReportModel.Length? CharacterSpacing
        {
            get
            {
                EnsureRenderingObjects();
                return _cachedCharacterSpacing;
            }
        }
        #endregion
        protected override bool IsApplicable(string propertyName)
        {
            switch (propertyName)
            {
                // CanGrow and CanShrink do not apply when IsFplReport is true; every other
                // property is decided by the base designer.
                case nameof(PageReportModel.TextBox.CanGrow):
                case nameof(PageReportModel.TextBox.CanShrink):
                    return !ReportItem.IsFplReport();
            }
            return base.IsApplicable(propertyName);
        }

        /// <summary>
        /// The model stores the initial toggle state as a Boolean expression, while the designer
        /// shows and accepts Expanded or Collapsed.
        /// </summary>
        public EE.ExpressionInfo InitialToggleState
        {
            get
            {
                if (TextBox == null)
                    return null;

                EE.ExpressionInfo state = TextBox.ToggleImage.InitialState;
                // A valid constant is shown as the enum name rather than as a Boolean: as at run
                // time, true or "Expanded" in any case becomes "Expanded" and any other constant
                // "Collapsed". Non-constant expressions, or a missing
                // evaluator service, return the stored expression unchanged.
                if (state.IsConstant)
                {
                    var evaluator = ReportItem.Site.GetService(typeof(IExpressionEvaluatorService)) as IExpressionEvaluatorService;
                    if (evaluator != null)
                    {
                        // A constant that the evaluator reports as invalid also falls through and
                        // returns the stored expression unchanged.
                        if (evaluator.IsValid(state))
                            return EE.ExpressionInfo.Parse(
                                Convert.ToString(evaluator.Evaluate(state)) is var text &&
                                (string.Equals(text, bool.TrueString, StringComparison.OrdinalIgnoreCase) ||
                                 string.Equals(text, InitialToggleStateValue.Expanded.ToString(), StringComparison.OrdinalIgnoreCase))
                                    ? InitialToggleStateValue.Expanded.ToString()
                                    : InitialToggleStateValue.Collapsed.ToString(),
                                EE.ExpressionResultType.String);
                    }
                }

                return state;
            }
            set
            {
                // Only constants are converted; an expression such as a field reference is stored
                // as given.
                if (value.IsConstant)
                {
                    var evaluator = ReportItem.Site.GetService(typeof(IExpressionEvaluatorService)) as IExpressionEvaluatorService;
                    if (evaluator != null && evaluator.IsValid(value))
                    {
                        // A constant that does not evaluate to a string, such as a Boolean True,
                        // yields null here and is stored unchanged.
                        var val = evaluator.Evaluate(value) as string;
                        if (val != null)
                        {
                            try
                            {
                                // Enum.Parse with this overload is case-sensitive, so "Expanded"
                                // is stored as the Boolean True, while "expanded" throws
                                // ArgumentException and is stored unchanged as text.
                                InitialToggleStateValue initialState = (InitialToggleStateValue)Enum.Parse(typeof(InitialToggleStateValue), val);
                                if (initialState == InitialToggleStateValue.Expanded)
                                {
                                    TextBox.ToggleImage.InitialState = EE.ExpressionInfo.Parse("True", EE.ExpressionResultType.Boolean);
                                    return;
                                }

                                if (initialState == InitialToggleStateValue.Collapsed)
                                {
                                    TextBox.ToggleImage.InitialState = EE.ExpressionInfo.Parse("False", EE.ExpressionResultType.Boolean);
                                }
                                return;
                            }
                            catch (ArgumentException)
                            {
                                // Ignore 
                            }
                        }
                    }
                }
                // Reached for non-constant, invalid, non-string or unparsable values, which are
                // kept exactly as entered.
                TextBox.ToggleImage.InitialState = value;
            }
        }

        public DesignUserSort UserSort
        {
            // Wraps the three user-sort fields into a DesignUserSort; with no text box it returns
            // one whose fields are all null.
            get => TextBox != null ? new DesignUserSort(TextBox.UserSort.SortExpression, TextBox.UserSort.SortExpressionScope, TextBox.UserSort.SortTarget) : new DesignUserSort(null, null, null);
            set
            {
                // Copies the three fields back one at a time, which requires a text box to be
                // present.
                TextBox.UserSort.SortExpression = value.SortExpression;
                TextBox.UserSort.SortExpressionScope = value.SortExpressionScope;
                TextBox.UserSort.SortTarget = value.SortTarget;
            }
        }
    }
}
