/*
 * Lets the designer switch a map color rule between three kinds, palette, range and custom, while
 * keeping the settings they share. ColorRuleDesignerSwitcher holds one designer per kind, each
 * built over the incoming rule when the rule is of that kind or over a new rule otherwise. It
 * shows the current designer's properties as its own. When Type changes, it swaps those properties
 * and copies the common MapColorRule fields from the old rule into the new one. Each kind's
 * designer reports rule changes through a callback, and the switcher passes on only those from the
 * current designer. MapCustomColorCollection and MapCustomColorDesigner edit the list of custom
 * color expressions.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.Enterprise.Data.Expressions;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map
{
	internal sealed class ColorRuleDesignerSwitcher : ItemDesignerBase
	{
		public readonly ShadowProperty TypeProperty;

		private readonly Action<MapAppearanceRule> _ruleSetter;
		private readonly ColorRangeRuleDesigner _rangeRuleDesigner;
		private readonly ColorRulePaletteDesigner _paletteRuleDesigner;
		private readonly CustomColorRuleDesigner _customRuleDesigner;
		/// <summary>
		/// If none of the three designers starts enabled, this keeps the enum's default value, and
		/// SetCurrentDesigner throws unless that value is one of its three cases.
		/// </summary>
		private ColorRuleType _colorRuleType;

		public ColorRuleDesignerBase CurrentDesigner { get; private set; }

		public ColorRuleDesignerSwitcher(MapColorRule colorRule, Action<MapAppearanceRule> onRuleChanged)
		{
			_ruleSetter = onRuleChanged;
			// The lambda reads the field when the callback fires, after the constructor has
			// assigned it, so it compares against the finished designer.
			_rangeRuleDesigner = new ColorRangeRuleDesigner(colorRule as MapColorRangeRule, by => SetRule(_rangeRuleDesigner, by));
			_paletteRuleDesigner = new ColorRulePaletteDesigner(colorRule as MapColorPaletteRule, by => SetRule(_paletteRuleDesigner, by));
			_customRuleDesigner = new CustomColorRuleDesigner(colorRule as MapCustomColorRule, cc => SetRule(CustomColorRule, cc));
			// A designer is enabled only when the cast of colorRule to its kind succeeded, so the
			// palette-range-custom order matters only if more than one cast succeeds.
			if (_paletteRuleDesigner.Enabled)
				_colorRuleType = ColorRuleType.ColorPalette;
			else if (_rangeRuleDesigner.Enabled)
				_colorRuleType = ColorRuleType.ColorRange;
			else if (_customRuleDesigner.Enabled)
				_colorRuleType = ColorRuleType.Custom;
			TypeProperty = AddProperty(this, t => t.Type);
			// This must run before the next line, because CurrentDesigner is null until it is set
			// here.
			SetCurrentDesigner();
			// Type stays read-only while the current rule is disabled; SetRule updates this again
			// after each change.
			TypeProperty.SetReadonly(!CurrentDesigner.Enabled);
			// The three sub-designers are registered but hidden from browsing, because their
			// properties are pulled in directly by GrabProperties.
			AddProperty(this, t => t.ColorRangeRule, new BrowsableAttribute(false));
			AddProperty(this, t => t.ColorPaletteRule, new BrowsableAttribute(false));
			AddProperty(this, t => t.CustomColorRule, new BrowsableAttribute(false));
		}

		public ColorRangeRuleDesigner ColorRangeRule => _rangeRuleDesigner;

		public ColorRulePaletteDesigner ColorPaletteRule => _paletteRuleDesigner;

		public CustomColorRuleDesigner CustomColorRule => _customRuleDesigner;

		public bool Enabled
		{
			get { return CurrentDesigner.Enabled; }
			set { CurrentDesigner.EnabledProperty.SetValue(CurrentDesigner, value); }
		}

		/// <summary>
		/// Callbacks from the designers that are not shown are ignored, so only the active kind can
		/// replace the owner's rule.
		/// </summary>
		private void SetRule(ColorRuleDesignerBase designer, MapAppearanceRule rule)
		{
			if (designer != CurrentDesigner) return;
			_ruleSetter(rule);
			TypeProperty.SetReadonly(!CurrentDesigner.Enabled);
		}

		/// <summary>
		/// RefreshProperties.All makes a property grid reload the whole property list, which is
		/// needed because changing Type replaces that list.
		/// </summary>
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(ColorRuleType.ColorRange)]
		public ColorRuleType Type
		{
			get { return _colorRuleType; }
			set
			{
				_colorRuleType = value;
				SetCurrentDesigner();
			}
		}

		private void SetCurrentDesigner()
		{
			var oldDesigner = CurrentDesigner;
			switch (_colorRuleType)
			{
				case ColorRuleType.ColorPalette:
					CurrentDesigner = _paletteRuleDesigner;
					break;
				case ColorRuleType.ColorRange:
					CurrentDesigner = _rangeRuleDesigner;
					break;
				case ColorRuleType.Custom:
					CurrentDesigner = _customRuleDesigner;
					break;
				default:
					throw new Exception("Unknown color rule type");
			}
			// On a swap, the old designer's properties are removed by name, the enabled state is
			// carried over (only turned on, never off), the shared fields are copied, and then the
			// new designer's properties are grabbed. On the first call oldDesigner is null, so its
			// properties are only grabbed.
			if (oldDesigner != CurrentDesigner)
			{
				if (oldDesigner != null)
				{
					foreach (PropertyDescriptor property in oldDesigner.GetProperties())
					{
						RemoveProperty(property.Name);
					}
					if (oldDesigner.Enabled)
						CurrentDesigner.Enabled = true;
					CurrentDesigner.FillBaseFieldsFrom(oldDesigner);
				}
				GrabProperties(CurrentDesigner);
			}
		}
	}

	internal abstract class ColorRuleDesignerBase : AppearanceRuleDesigner
	{
		private MapColorRangeRule _colorRangeRule;
		private MapColorPaletteRule _colorPaletteRule;
		private MapCustomColorRule _customColorsRule;
		private ShadowProperty[] _properties;
		public readonly ShadowProperty ShowInColorScaleProperty;

		protected ColorRuleDesignerBase(MapColorRule rule, Action<MapAppearanceRule> ruleSetter, bool isEnabled) : base(rule, ruleSetter, isEnabled)
		{
			// UpdateStateDependentProperties runs here once, and each subclass runs it again after
			// adding its own state-dependent properties, since this base constructor runs before
			// theirs.
			ShowInColorScaleProperty = AddProperty((MapColorRule)AppearanceRule, t => t.ShowInColorScale);
			LegendNameTextProperties.Add(ShowInColorScaleProperty);
			UpdateStateDependentProperties();
		}

		/// <summary>
		/// Copies the fields every MapColorRule shares so that switching kind keeps the data value,
		/// distribution, bucket settings, legend and data output.
		/// </summary>
		internal void FillBaseFieldsFrom(ColorRuleDesignerBase old)
		{
			var self = (MapColorRule)AppearanceRule;
			var oldRule = (MapColorRule)old.AppearanceRule;
			self.DataValue = oldRule.DataValue;
			self.DistributionType = oldRule.DistributionType;
			self.StartValue = oldRule.StartValue;
			self.EndValue = oldRule.EndValue;
			self.BucketCount = oldRule.BucketCount;
			self.LegendName = oldRule.LegendName;
			self.LegendText = oldRule.LegendText;
			self.DataElementName = oldRule.DataElementName;
			self.DataElementOutput = oldRule.DataElementOutput;
			self.ShowInColorScale = oldRule.ShowInColorScale;
			// The buckets are cleared first so the old rule's buckets replace, rather than add to,
			// the ones already there.
			self.MapBuckets.Clear();
			foreach (var mapBucket in oldRule.MapBuckets)
			{
				self.MapBuckets.Add(mapBucket);
			}
			UpdateStateDependentProperties();
		}
	}

	internal sealed class ColorRulePaletteDesigner : ColorRuleDesignerBase
	{
		public ShadowProperty PaletteProperty { get; private set; }

		/// <summary>
		/// When no palette rule is given, a new one is edited and the designer starts disabled; the
		/// range and custom designers follow the same pattern.
		/// </summary>
		public ColorRulePaletteDesigner(MapColorPaletteRule rule, Action<MapAppearanceRule> ruleSetter) : base(rule ?? new MapColorPaletteRule(), ruleSetter, rule != null)
		{
			PaletteProperty = AddProperty((MapColorPaletteRule)AppearanceRule, t => t.Palette);
			StateDependentProperties.Add(PaletteProperty);
			UpdateStateDependentProperties();
		}
	}

	internal sealed class ColorRangeRuleDesigner : ColorRuleDesignerBase
	{
		public ShadowProperty StartColorProperty { get; private set; }
		public ShadowProperty MiddleColorProperty { get; private set; }
		public ShadowProperty EndColorProperty { get; private set; }

		public ColorRangeRuleDesigner(MapColorRangeRule rule, Action<MapAppearanceRule> ruleSetter) : base(rule ?? new MapColorRangeRule(), ruleSetter, rule != null)
		{
			StartColorProperty = AddProperty((MapColorRangeRule)AppearanceRule, t => t.StartColor);
			MiddleColorProperty = AddProperty((MapColorRangeRule)AppearanceRule, t => t.MiddleColor);
			EndColorProperty = AddProperty((MapColorRangeRule)AppearanceRule, t => t.EndColor);
			StateDependentProperties.AddRange(new[] { StartColorProperty, MiddleColorProperty, EndColorProperty });
			UpdateStateDependentProperties();
		}
	}

	internal sealed class CustomColorRuleDesigner : ColorRuleDesignerBase
	{
		private MapCustomColorCollection _customColors;

		public CustomColorRuleDesigner(MapColorRule rule, Action<MapAppearanceRule> ruleSetter) : base(rule ?? new MapCustomColorRule(), ruleSetter, rule != null)
		{
			// The custom colors are exposed on the designer itself, through the collection
			// wrapper, rather than on the rule object.
			var customColorsProp = AddProperty(this, t => t.CustomColors);
			StateDependentProperties.Add(customColorsProp);

			UpdateStateDependentProperties();
		}

		/// <summary>
		/// Created on first read; if AppearanceRule is not a MapCustomColorRule, the collection is
		/// built without being initialized from any list.
		/// </summary>
		public MapCustomColorCollection CustomColors => _customColors ?? (_customColors = new MapCustomColorCollection(AppearanceRule as MapCustomColorRule));
	}

	internal sealed class MapCustomColorCollection : DesignCollection<ExpressionInfo, MapCustomColorDesigner>
	{
		internal MapCustomColorCollection(MapCustomColorRule customColorRule)
		{
			if (customColorRule != null)
				Initialize(customColorRule.MapCustomColors);
		}

		/// <summary>
		/// New items start as the expression "White", which matches the DefaultValue on
		/// MapCustomColorDesigner.Color.
		/// </summary>
		protected override ExpressionInfo CreateItem(Type type)
		{
			return ExpressionInfo.FromString("White");
		}

		public override MapCustomColorDesigner CreateDesigner(ExpressionInfo component)
		{
			return new MapCustomColorDesigner(component);
		}
	}

	internal class MapCustomColorDesigner : ItemDesignerBase, IItemDesigner<ExpressionInfo>
	{
		[Browsable(false)]
		public ExpressionInfo Component { get; private set; }

		public MapCustomColorDesigner(ExpressionInfo customColor)
		{
			Component = customColor;
			AddProperty(this, t => t.Color);
		}

		[ExpressionBaseType(typeof(System.Drawing.Color))]
		[DefaultValue("White")]
		public ExpressionInfo Color
		{
			// Color is a direct view of Component: reading it returns Component and setting it
			// replaces Component.
			get { return Component; }
			set { Component = value; }
		}

		/// <summary>
		/// Returns fixed text, so every item of this type gives the same label wherever its
		/// ToString is used.
		/// </summary>
		public override string ToString()
		{
			return "MapColor";
		}
	}
}
