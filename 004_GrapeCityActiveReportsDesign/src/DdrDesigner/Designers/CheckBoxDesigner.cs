/*
 * Supplies the design-time behaviour of a report check box item: property-grid entries, a
 * smart-tag action list and the check mark painted on the design surface. The constructor
 * registers shadow properties, and Initialize then sets the accessible name and attaches the
 * action list, which lists those same properties. Text simply forwards to the inherited Value, and
 * IsApplicable hides Value so that the data shows up only once. The expression-edit command writes
 * the Checked expression back through SetShadowProperty. The body glyph reads Checked, the
 * alignment and the border widths on each paint.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using GrapeCity.ActiveReports.Core.Rendering.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Dialogs;
using GrapeCity.ActiveReports.Design.DdrDesigner.Reports;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.Win.Internal.Borders;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
    [System.ComponentModel.ToolboxItem(false), System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
    internal sealed class CheckBoxDesigner : TextItemDesigner
    {
        /// <summary>
        /// These are the style entries returned by StyleProperties, which limits the styles this
        /// item offers to the listed ones.
        /// </summary>
        private static readonly Styles[] StylesArray = new[] {
            Styles.BackgroundColor, Styles.BackgroundImage, Styles.BorderColor, Styles.BorderStyle, Styles.BorderWidth,
            Styles.Color,
            Styles.Font, Styles.Padding, Styles.TextDecoration, Styles.WrapMode, Styles.StyleName
        };

        public CheckBoxDesigner()
        {
            // The proxies are registered here, before Initialize runs, so the action list built in
            // Initialize can already enumerate them.
            AddShadowProxies();
        }

        static CheckBoxDesigner()
        {
            // The static constructor runs once per type. If no culture service is registered, the
            // null-conditional call skips it, and no preferred size is recorded for this designer.
            var designerCultureService = GlobalServices.Instance.GetService(typeof(DesignerCultureService)) as DesignerCultureService;
            designerCultureService?.AddPreferableComponentSize(typeof(CheckBoxDesigner), new DesignSize(designerCultureService.TextboxDefaultWidth, designerCultureService.TextboxDefaultHeight));
        }

        public override void Initialize(IComponent component)
        {
            base.Initialize(component);

            // Initialize needs component.Site to be non-null, because the site name becomes the
            // accessible name.
            AccessibleName = component.Site.Name;

            ActionLists.Add(new CheckBoxActionList(this));
        }

        /// <summary>
        /// This is null when ReportItem is not a CheckBox, and any member below that dereferences
        /// it would then throw.
        /// </summary>
        private CheckBox CheckBox => ReportItem as CheckBox;

        internal override TextItemBodyGlyph InitializeControlGlyph()
        {
            return new CheckBoxBodyGlyph(BehaviorService, this);
        }

        public override Styles[] StyleProperties => StylesArray;

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public ExpressionInfo Text
        {
            get
            {
                return Value;
            }
            set
            {
                Value = value;
            }
        }


        public ContentAlignment CheckBoxAlignment
        {
            // Both accessors convert by member name through Enum.Parse. For example, a
            // CheckAlignment value named MiddleLeft becomes ContentAlignment.MiddleLeft. A name
            // that has no match in the other enum makes Enum.Parse throw.
            get => (ContentAlignment)Enum.Parse(typeof(ContentAlignment), CheckBox.CheckAlignment.ToString());
            set => CheckBox.CheckAlignment = (CheckAlignment)Enum.Parse(typeof(CheckAlignment), value.ToString());
        }

        private void AddShadowProxies()
        {
            // This instance gives the selectors for Checked and Action a typed target. Those two
            // are report-item properties, unlike Text and CheckBoxAlignment, which belong to this
            // designer.
            var checkBox = new CheckBox();

            AddProperty(this, x => x.Text,
                Categories.Data,
                new DescriptionAttribute(CommonResources.PropertyTextDescription),
                new DisplayNameAttribute(CommonResources.PropertyText),
                new EditorAttribute(typeof(ExpressionInfoUITypeEditor), typeof(UITypeEditor)),
                new TypeConverterAttribute(typeof(FieldsListVariantExpressionInfoConverter)));
            // The default value is cast to string, so the grid compares the Checked expression as
            // text.
            AddProperty(checkBox, x => x.Checked,
                Categories.Data,
                new DescriptionAttribute(CommonResources.PropertyCheckedDescription),
                new DisplayNameAttribute(CommonResources.PropertyChecked),
                new EditorAttribute(typeof(ExpressionInfoUITypeEditor), typeof(UITypeEditor)),
                new TypeConverterAttribute(typeof(BooleanExpressionInfoConverter)),
                new DefaultValueAttribute((string)DesignerDefaults.Checked));
            AddProperty(this, x => x.CheckBoxAlignment,
                Categories.Appearance,
                new DescriptionAttribute(CommonResources.PropertyCheckAlignmentDescription),
                new DisplayNameAttribute(CommonResources.PropertyCheckAlignment));
            AddProperty(checkBox, x => x.Action,
                new DescriptionAttribute(CommonResources.PropertyActionDescription),
                new DisplayNameAttribute(CommonResources.PropertyAction));
        }

        protected override bool IsApplicable(string propertyName)
        {
            // Value is hidden because Text already edits the same data.
            if (propertyName == "Value")
                return false;
            return base.IsApplicable(propertyName);
        }

        private sealed class CheckBoxActionList : DesignerActionList
        {
            private readonly CheckBoxDesigner _checkBoxDesigner;

            public CheckBoxActionList(CheckBoxDesigner checkBoxDesigner) : base(checkBoxDesigner.Component)
            {
                _checkBoxDesigner = checkBoxDesigner;
            }

            public override DesignerActionItemCollection GetSortedActionItems()
            {
                var collection = new DesignerActionItemCollection();

                // Each descriptor is given a target by its declaring type. Descriptors declared on
                // this designer, such as Text and CheckBoxAlignment, edit the designer, and all
                // other descriptors edit the report item.
                foreach (PropertyDescriptor descriptor in _checkBoxDesigner.ShadowProperties.PropertyDescriptors)
                {
                    if (ReportComponentDesigner.IsDesignerProperty(descriptor, typeof (CheckBox)))
                    {
                        collection.Add(new ShadowPropertyActionItem(descriptor, descriptor.ComponentType.IsAssignableFrom(_checkBoxDesigner.GetType()) ? _checkBoxDesigner : (IComponent) _checkBoxDesigner.ReportItem));
                        continue;
                    }
                }

                // General items come after the property items, so they appear below them in the
                // smart tag.
                foreach (var actionItem in _checkBoxDesigner.GetGeneralActionList(this))
                {
                    collection.Add(actionItem);
                }

                InferCommandItems(this, collection);

                return collection;
            }

            [UICommand("2D90350B-D0EE-4198-ABAD-5F731569A074", 298)]
            private CommandStatus OnExpressionEdit(ICollection paramsIn, out ICollection paramsOut)
            {
                // Nothing is returned to the caller, so paramsOut is always null.
                paramsOut = null;
                var site = _checkBoxDesigner.CheckBox.Site;
                var designerHost = site.GetService<System.ComponentModel.Design.IDesignerHost>();
                var service = site.GetService<System.Windows.Forms.Design.IUIService>();
                var expressionForm = new ExpressionForm(designerHost);
                // The current Checked expression seeds the dialog, so the user edits the existing
                // value rather than starting from an empty one.
                expressionForm.Expression = (string)_checkBoxDesigner.CheckBox.Checked;
                // If the dialog is cancelled, Checked stays unchanged. The command reports NoError
                // in both cases.
                if (service.ShowDialog(expressionForm) == System.Windows.Forms.DialogResult.OK)
                {
                    // The string "Checked" must match the name of the shadow proxy registered in
                    // AddShadowProxies.
                    _checkBoxDesigner.SetShadowProperty("Checked", ExpressionInfo.FromString(expressionForm.Expression));
                }
                return CommandStatus.NoError;
            }
        }

        private sealed class CheckBoxBodyGlyph : TextItemBodyGlyph
        {
            public CheckBoxBodyGlyph(BehaviorService behaviorService, TextItemDesigner textBoxDesigner) : base(behaviorService, textBoxDesigner)
            {

            }

            public override Guid UIContext
            {
                get
                {
                    // A bound item that has a parent glyph takes on the parent's UI context.
                    // Otherwise it falls back to the check box's own context.
                    if (ControlIsBound && ComponentDesigner != null)
                    {
                        var component = ComponentDesigner.Parent;
                        if (component?.ControlGlyph != null)
                            return component.ControlGlyph.UIContext;
                    }
                    return UIContexts.CheckboxUIContext;
                }
            }

            private CheckBoxDesigner ComponentDesigner => base.ComponentDesigner as CheckBoxDesigner;

            protected override void RenderDecorations(Graphics graphics, Rectangle bounds,
                    ref float paddingLeft, ref float paddingTop, ref float paddingRight, ref float paddingBottom)
            {
                var checkValue = ComponentDesigner.CheckBox.Checked;
                // The box is drawn checked only when the Checked text equals "True", ignoring
                // case. For example, "true" draws a checked box, while "False" or any expression
                // such as "=Fields!X.Value" draws an unchecked one.
                var isChecked = string.Equals((string)checkValue, bool.TrueString, StringComparison.InvariantCultureIgnoreCase);
                // The check colour falls back to black when the fore brush is missing or is not a
                // SolidBrush.
                var color = (ComponentDesigner.ForeBrush as SolidBrush)?.Color ?? Color.Black;
                var settings = new CheckSettings
                {
                    CheckAlignment = ComponentDesigner.CheckBox.CheckAlignment,
                    Color = color,
                    IsChecked = isChecked,
                    BottomWidthBorder = ComponentDesigner.BorderStyles.BottomWidth,
                    LeftWidthBorder = ComponentDesigner.BorderStyles.LeftWidth,
                    RightWidthBorder = ComponentDesigner.BorderStyles.RightWidth,
                    TopWidthBorder = ComponentDesigner.BorderStyles.TopWidth,
                    NeedBorder = true
                };

                // The paddings are passed by reference, so the renderer can change them before the
                // text is laid out inside the item. The glyph's Bounds property is used here, not
                // the bounds parameter.
                DesignTextRenderer.RenderCheck(graphics, Bounds, settings,
                    ComponentDesigner.ConversionService, ref paddingLeft, ref paddingTop, ref paddingRight, ref paddingBottom);
            }
        }
    }
}
