/*
 * Supplies the design-time behaviour of check box report items. It shows Text (an alias of the
 * inherited Value), Checked, CheckBoxAlignment and Action in the property grid through shadow
 * property proxies, and hides the inherited Value entry. It adds a smart panel action list, and a
 * body glyph draws the item on the design surface. The glyph splits the item's CheckAlignment into
 * horizontal and vertical placement, then draws the check mark from the Checked expression, the
 * fore colour and the border widths. The static constructor fixes the supported style list once
 * and registers a preferred default size.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.Win.Internal;
using IDesignerHost = System.ComponentModel.Design.IDesignerHost;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	// Inside the namespace, so that GetService<T> is this one (null when missing) and not Win.Internal's.
	using GrapeCity.ActiveReports.Core.Rendering.Tools;
	using TextJustify = GrapeCity.ActiveReports.Drawing.TextJustify;
	[ToolboxItem(false)]
	internal sealed class CheckBoxDesigner : TextItemDesigner
	{
		/// <summary>
		/// Shared by every instance and returned by StyleProperties, so only these eleven styles
		/// are offered for a check box.
		/// </summary>
		private static readonly Styles[] StylesArray;

		/// <summary>
		/// Creates a new instance of the <see cref="CheckBoxDesigner" />.
		/// </summary>
		public CheckBoxDesigner() => AddShadowProxies();

		static CheckBoxDesigner()
		{
			StylesArray = new[]
							  {
								  Styles.BackgroundColor,
								  Styles.BackgroundImage,
								  Styles.BorderColor,
								  Styles.BorderStyle,
								  Styles.BorderWidth,
								  Styles.Color,
								  Styles.Font,
								  Styles.Padding,
								  Styles.TextDecoration,
								  Styles.WrapMode,
								  Styles.StyleName,
							  };

			// The culture service may be missing; the null-conditional call then skips the size
			// registration.
			var cultureService = GlobalServices.Instance.GetService(typeof(DesignerCultureService)) as DesignerCultureService;
			// A check box gets the same preferred size as a text box, with width and height read
			// from the culture service.
			cultureService?.AddPreferableComponentSize(typeof(CheckBoxDesigner), new DesignSize(cultureService.TextboxDefaultWidth, cultureService.TextboxDefaultHeight));
		}

		/// <summary>
		/// Initializes the designer with the specified component.
		/// </summary>
		/// <param name="component">The <see cref="IComponent"/> to associate with the <see cref="CheckBoxDesigner"/>.</param>
		public override void Initialize(IComponent component)
		{
			base.Initialize(component);
			// Reads component.Site.Name, so the component must already be sited when Initialize is
			// called.
			AccessibleName = component.Site.Name;
			ActionLists.Add(new CheckBoxActionList(this));
		}

		/// <summary>
		/// Null when ReportItem is not a CheckBox; the members below dereference it without a
		/// check.
		/// </summary>
		private CheckBox CheckBox => ReportItem as CheckBox;

		internal override TextItemBodyGlyph InitializeControlGlyph()
		{
			return new CheckBoxBodyGlyph(BehaviorService, this);
		}

		/// <summary>
		/// A list of style properties which are supported by this designer.
		/// </summary>
		public override Styles[] StyleProperties => StylesArray;

		/// <summary>Gets or sets a text value to be shown in the report item.</summary>
		public ExpressionInfo Text
		{
			// Text reads and writes the inherited Value, so both names edit the same data;
			// IsApplicable hides the Value entry so it appears only once.
			get { return Value; }
			set { Value = value; }
		}

		/// <summary>Gets or sets the alignment of the check box.</summary>
		public ContentAlignment CheckBoxAlignment
		{
			// Converts between the model's CheckAlignment and ContentAlignment by member name, so
			// each name in use must exist in both enums; Enum.Parse throws for a name that is
			// missing from the target enum.
			get { return (ContentAlignment)Enum.Parse(typeof(ContentAlignment), CheckBox.CheckAlignment.ToString()); }
			set { CheckBox.CheckAlignment = (CheckAlignment)Enum.Parse(typeof(CheckAlignment), value.ToString()); }
		}

		private void AddShadowProxies()
		{
			// Serves only as the typed source for the Checked and Action selectors, which belong
			// to the report item rather than to this designer.
			var cbi = new CheckBox();

			AddProperty(this, x => x.Text,
				Categories.Data,
				new DescriptionAttribute(CommonResources.PropertyTextDescription),
				new DisplayNameAttribute(CommonResources.PropertyText),
				new EditorAttribute(typeof(ExpressionInfoUITypeEditor), typeof(UITypeEditor)),
				new TypeConverterAttribute(typeof(FieldsListVariantExpressionInfoConverter)));

			// The DefaultValueAttribute gives the grid DesignerDefaults.Checked, as a string, as
			// the reset value for Checked.
			AddProperty(cbi, x => x.Checked,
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

			AddProperty(cbi, x => x.Action,
				new DescriptionAttribute(CommonResources.PropertyActionDescription),
				new DisplayNameAttribute(CommonResources.PropertyAction));
		}

		protected override bool IsApplicable(string propertyName)
		{
			// Value stays out of the grid because the Text proxy already exposes it.
			if (propertyName == "Value")
			{
				return false;
			}

			return base.IsApplicable(propertyName);
		}

		private sealed class CheckBoxActionList : DesignerActionList
		{
			private readonly CheckBoxDesigner _checkBoxDesigner;
			public CheckBoxActionList(CheckBoxDesigner designer) : base(designer.Component)
			{
				_checkBoxDesigner = designer;
			}

			public override DesignerActionItemCollection GetSortedActionItems()
			{
				var items = new DesignerActionItemCollection();

				foreach (PropertyDescriptor descriptor in _checkBoxDesigner.ShadowProperties.PropertyDescriptors)
				{
					// Only descriptors that IsDesignerProperty accepts for CheckBox become panel
					// items.
					if (!ReportComponentDesigner.IsDesignerProperty(descriptor, typeof(CheckBox)))
						continue;
					// A descriptor declared on CheckBoxDesigner or one of its base types, such as
					// Text or CheckBoxAlignment, is bound to the designer; any other descriptor is
					// bound to the report item.
					items.Add(new DesignerActionPropertyItem(descriptor, descriptor.ComponentType.IsAssignableFrom(typeof(CheckBoxDesigner)) ? _checkBoxDesigner : _checkBoxDesigner.ReportItem));
				}

				foreach (var item in _checkBoxDesigner.GetGeneralActionList(this))
				{
					items.Add(item);
				}

				// Items are added in this order: property items, then general actions, then
				// inferred command items.
				InferCommandItems(this, items);

				return items;
			}

			[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 298)]
			private CommandStatus OnExpressionEdit(ICollection inputs, out ICollection outputs)
			{
				outputs = null;

				// The designer host and UI service are resolved from the report item's site.
				ISite site = _checkBoxDesigner.CheckBox.Site;
				IDesignerHost host = site.GetService<IDesignerHost>();
				IUIService ui = site.GetService<IUIService>();

				ExpressionForm form = new ExpressionForm(host);
				// Seeds the expression editor with the current Checked expression text.
				form.Expression = (string)_checkBoxDesigner.CheckBox.Checked;
				if (ui.ShowDialog(form) == System.Windows.Forms.DialogResult.OK)
				{
					// Checked changes only when the dialog returns OK, and it is written through
					// the shadow property; any other result leaves it unchanged.
					_checkBoxDesigner.SetShadowProperty("Checked", ExpressionInfo.FromString(form.Expression));
				}

				return CommandStatus.NoError;
			}
		}

		private sealed class CheckBoxBodyGlyph : TextItemBodyGlyph
		{
			public CheckBoxBodyGlyph(BehaviorService behaviorService, TextItemDesigner designer) : base(behaviorService, designer)
			{
			}

			public override Guid UIContext
			{
				get
				{
					// A bound check box takes its parent's UI context when the parent has a glyph;
					// in every other case it falls back to the check box context.
					if (ControlIsBound)
					{
						CheckBoxDesigner designer = ComponentDesigner;
						if (designer != null)
						{
							ReportComponentDesigner parent = designer.Parent;
							if (parent != null && parent.ControlGlyph != null)
							{
								return parent.ControlGlyph.UIContext;
							}
						}
					}

					return UIContexts.CheckboxUIContext;
				}
			}

			private CheckBoxDesigner ComponentDesigner => base.ComponentDesigner as CheckBoxDesigner;

			protected override void CalculateAlignments(out ComponentAlignment horizontal, out ComponentVerticalAlignment vertical, out TextJustify justify)
			{
				// Two switches split the nine-way alignment into separate axes. For example,
				// BottomCenter gives Center horizontally and Bottom vertically, and MiddleLeft
				// falls to both defaults, giving Left and Middle.
				CheckAlignment alignment = ComponentDesigner.CheckBox.CheckAlignment;
				switch (alignment)
				{
					case CheckAlignment.BottomRight:
					case CheckAlignment.MiddleRight:
					case CheckAlignment.TopRight:
						horizontal = ComponentAlignment.Right;
						break;

					case CheckAlignment.BottomCenter:
					case CheckAlignment.MiddleCenter:
					case CheckAlignment.TopCenter:
						horizontal = ComponentAlignment.Center;
						break;

					default:
						horizontal = ComponentAlignment.Left;
						break;
				}

				switch (alignment)
				{
					case CheckAlignment.BottomLeft:
					case CheckAlignment.BottomCenter:
					case CheckAlignment.BottomRight:
						vertical = ComponentVerticalAlignment.Bottom;
						break;

					case CheckAlignment.TopLeft:
					case CheckAlignment.TopCenter:
					case CheckAlignment.TopRight:
						vertical = ComponentVerticalAlignment.Top;
						break;

					default:
						vertical = ComponentVerticalAlignment.Middle;
						break;
				}
				// Justification is always Auto, whatever the alignment.
				justify = TextJustify.Auto;
			}

			protected override void RenderDecorations(Graphics graphics, Rectangle bounds, ref float left, ref float top, ref float right, ref float bottom)
			{
				// Checked is an expression, and only text equal to "True" (case-insensitive) draws
				// as checked; an expression such as a field reference draws unchecked at design
				// time.
				bool isChecked = string.Equals((string)ComponentDesigner.CheckBox.Checked, bool.TrueString, StringComparison.InvariantCultureIgnoreCase);
				// Falls back to black when ForeBrush is null or is not a SolidBrush.
				Color color = ((ComponentDesigner.ForeBrush as SolidBrush)?.Color ?? Color.Black);
				CheckSettings settings = new CheckSettings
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
				// The glyph's own Bounds is passed, not the bounds parameter. The edges are passed
				// by reference, so any change RenderCheck makes to them reaches the caller of
				// RenderDecorations.
				DesignTextRenderer.RenderCheck(graphics, Bounds, settings, ComponentDesigner.ConversionService, ref left, ref top, ref right, ref bottom);
			}
		}
	}
}
