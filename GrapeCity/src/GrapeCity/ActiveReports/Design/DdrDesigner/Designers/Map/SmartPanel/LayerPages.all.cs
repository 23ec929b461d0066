/*
 * Builds the smart-panel pages that edit a map layer in the report designer: size, color and
 * marker rules, visibility, and template appearance. The rule pages follow one pattern. A radio
 * group or radio buttons switch the rule on or off, and a fixed-height tab panel (a
 * CustomSizedSmartPanel holding a WizardGroup) hosts general, distribution and legend sub-pages
 * bound to the same rule designer. SizeRulePage and MarkerRulePage register a value-changed
 * handler on the rule's EnabledProperty and remove it in Dispose, so the tab panel's Enabled state
 * follows the rule. ColorRulePage keeps its sub-pages so that a change of color rule type can
 * rebuild editors and rebind them to the new current designer.
 */
using RadioButtonEx = GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls.RadioButtonEx;
using LabelEx = GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls.LabelEx;
using CheckBoxEx = GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls.CheckBoxEx;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map.SmartPanel
{
	using DesignerActionUI = GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
	using Action = System.Action;
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.ComponentModel.Design;
	using System.Drawing;
	using System.Windows.Forms;
	using ReportViewerWinForms.UI;
	using GrapeCity.Enterprise.Data.Expressions;
	using Design;
	using Designers.Common.SmartPanel;
	using Services.UI.DesignerActionUI;
	using Services.UI.DesignerActionUI.Controls;
	using Services.UI.DataWindowControls.Toolbar;
	using Controls;
	using GrapeCity.ActiveReports.Design.Win.Internal;
	using Tools;
	using Core.Rendering;
	using PageReportModel;
	using Services;

	/// <summary>
	/// Provides a set of implementations of panels for layer settings.
	/// </summary>
	internal static class LayerPages
	{
		/// <summary>
		/// Implements the size rule panel.
		/// </summary>
		[CLSCompliant(false)]
		public class SizeRulePage : ItemBasePage<VectorLayerDesigner>
		{
			/// <summary>
			/// Height in pixels given to the tab panel as DesiredHeight; GetDesiredSize reports it
			/// in place of the panel's current Height.
			/// </summary>
			private const int TabsHeight = 440;

			/// <summary>
			/// Captions supplied by the caller, kept until InitializeControls builds the radio
			/// options and the general sub-page from them.
			/// </summary>
			private readonly string _defaultLabel;
			private readonly string _customLabel;
			private readonly string _startSizeLabel;
			private readonly string _endSizeLabel;

			/// <summary>
			/// Rule designer resolved by the latest InitializeControls call; kept so the Enabled
			/// handler can later be removed from that same instance, on rebuild or in Dispose.
			/// </summary>
			private SizeRuleDesigner _sizeRuleDesigner;
			private CustomSizedSmartPanel _tabs;

			/// <summary>
			/// Creates new instance of this class with specified labels of radio buttons and sub-pages in tabs.
			/// </summary>
			/// <param name="serviceProvider">Service provider.</param>
			/// <param name="defaultLabel">Label of the <see cref="RadioButton"/> corresponding to the rule that is not enabled.</param>
			/// <param name="customLabel">Label of the <see cref="RadioButton"/> corresponding to the rule that is enabled.</param>
			/// <param name="startSizeLabel">Lable of the editor corresponding to the <see cref="SizeRuleDesigner.StartSizeProperty"/>.</param>
			/// <param name="endSizeLabel">Lable of the editor corresponding to the <see cref="SizeRuleDesigner.EndSizeProperty"/>.</param>
			public SizeRulePage(
				IServiceProvider serviceProvider, string defaultLabel, string customLabel,
				string startSizeLabel, string endSizeLabel)
				: base(serviceProvider, "SizeRule_Panel")
			{
				_defaultLabel = defaultLabel;
				_customLabel = customLabel;
				_startSizeLabel = startSizeLabel;
				_endSizeLabel = endSizeLabel;
			}

			/// <summary>
			/// Rebuilds the page for a layer designer in a fixed order: detach from the old rule,
			/// resolve rule and template, add the enable/disable radio group, the template size
			/// editor and the three-step tab panel, then subscribe to the new rule.
			/// </summary>
			protected override void InitializeControls(ControlCollection controls, VectorLayerDesigner layerDesigner)
			{
				// Must run before ResolveTargets overwrites _sizeRuleDesigner, since afterwards
				// the old rule can no longer be reached to detach it. On the first call the field
				// is null and the helper returns at once.
				UnsubscribeFromSizeRule(_sizeRuleDesigner);

				ResolveTargets(layerDesigner,
					out _sizeRuleDesigner, out SpatialElementTemplateDesigner template, out PropertyDescriptor templateSizeProperty);

				// ResolveTargets leaves every output null when the layer is not a point, line or
				// polygon layer designer, so such layers are rejected here.
				if (_sizeRuleDesigner == null)
					throw new ArgumentException("The size rule designer is not resolved.", nameof(layerDesigner));

				// The radio group writes the rule's EnabledProperty: the default label stores
				// false and the custom label stores true.
				var radioOptions = new RadioButtonsGroupEditor(this.ServiceProvider, _sizeRuleDesigner, this._sizeRuleDesigner.EnabledProperty);
				radioOptions.AddOption(_defaultLabel, false);
				radioOptions.AddOption(_customLabel, true);
				this.Controls.Add(radioOptions);

				// Edits the template property chosen by ResolveTargets: the marker Size for point
				// and polygon layers, the line Width for line layers.
				this.AddEditor(Resources.MapSmartPanel.SizeRuleDefaultLabel, template, templateSizeProperty.Name);

				// All three steps work on the same rule. The general page receives the designer
				// through its constructor, while the distribution and legend pages are bound
				// through Attach.
				var wizardGroup = new DesignerActionUI.WizardGroup(null, null, this.ServiceProvider);

				wizardGroup.Steps.Add(new DesignerActionUI.WizardStep(
					wizardGroup,
					new SizeRuleGeneralPage(this.ServiceProvider, this._sizeRuleDesigner, this._startSizeLabel, this._endSizeLabel),
					Resources.MapSmartPanel.AppearanceRuleGeneralTitle
				));

				wizardGroup.Steps.Add(new DesignerActionUI.WizardStep(
					wizardGroup,
					new AppearanceRuleDistributionPage(this.ServiceProvider)
						.Attach(this._sizeRuleDesigner),
					Resources.MapSmartPanel.AppearanceRuleDistributionTitle
				));

				wizardGroup.Steps.Add(new DesignerActionUI.WizardStep(
					wizardGroup,
					new AppearanceRuleLegendPage(this.ServiceProvider)
						.Attach(this._sizeRuleDesigner),
					Resources.MapSmartPanel.AppearanceRuleLegendTitle
				));

				// The tab panel starts enabled only if the rule is already enabled. It is stored
				// in _tabs so OnRuleEnabledChanged can keep it in step afterwards.
				controls.Add(this._tabs = new CustomSizedSmartPanel(this.ServiceProvider)
				{
					Enabled = this._sizeRuleDesigner.Enabled,
					WizardGroup = wizardGroup,
					Style = DesignerActionUI.SmartPanelStyle.DocumentView,
					DesiredHeight = TabsHeight
				});

				SubscribeOnSizeRule(this._sizeRuleDesigner); // subscriptions causes memory leak, so the handler must be removed on reinitialization
			}

			/// <summary>
			/// Maps the layer type to its size rule, template and template size property, using
			/// three independent type checks. Example: a PolygonLayerDesigner yields
			/// CenterPointRules.SizeRule, CenterPointTemplate and the marker SizeProperty. For a
			/// designer of none of the three types, all outputs stay null. The template casts throw
			/// InvalidCastException if the template is of another designer type.
			/// </summary>
			private static void ResolveTargets(
				VectorLayerDesigner designer,
				out SizeRuleDesigner ruleDesigner,
				out SpatialElementTemplateDesigner templateDesigner,
				out PropertyDescriptor templateSizeProperty)
			{
				ruleDesigner = null;
				templateDesigner = null;
				templateSizeProperty = null;

				var pointLayer = designer as PointLayerDesigner;

				if (pointLayer != null)
				{
					ruleDesigner = pointLayer.PointRules.SizeRule;
					templateDesigner = pointLayer.PointTemplate;
					templateSizeProperty = ((MarkerTemplateDesigner)templateDesigner).SizeProperty;
				}

				var lineLayer = designer as LineLayerDesigner;

				if (lineLayer != null)
				{
					ruleDesigner = lineLayer.LineRules.SizeRule;
					templateDesigner = lineLayer.LineTemplate;
					templateSizeProperty = ((LineTemplateDesigner)templateDesigner).WidthProperty;
				}

				var polygonLayer = designer as PolygonLayerDesigner;

				if (polygonLayer != null)
				{
					ruleDesigner = polygonLayer.CenterPointRules.SizeRule;
					templateDesigner = polygonLayer.CenterPointTemplate;
					templateSizeProperty = ((MarkerTemplateDesigner)templateDesigner).SizeProperty;
				}
			}

			/// <inheritdoc/>
			protected override void Dispose(bool disposing)
			{
				// Runs only for managed disposal and detaches from whichever rule the last
				// initialization resolved.
				if (disposing)
					UnsubscribeFromSizeRule(_sizeRuleDesigner);

				base.Dispose(disposing);
			}

			/// <summary>
			/// Tolerates null so it can be called whatever the page's state.
			/// PropertyDescriptor.AddValueChanged calls the handler with the rule as sender.
			/// </summary>
			private void SubscribeOnSizeRule(AppearanceRuleDesigner rule)
			{
				if (rule == null)
					return;

				// for some reason property sheet stops tracking changes, so we have to do it manually
				rule.EnabledProperty.AddValueChanged(rule, this.OnRuleEnabledChanged);
			}

			/// <summary>
			/// Removes exactly the pair registered by SubscribeOnSizeRule: same component, same
			/// delegate. If nothing was resolved yet, the call does nothing.
			/// </summary>
			private void UnsubscribeFromSizeRule(AppearanceRuleDesigner rule)
			{
				if (rule == null)
					return;

				rule.EnabledProperty.RemoveValueChanged(rule, this.OnRuleEnabledChanged);
			}

			/// <summary>
			/// Ignores notifications from any object other than the rule currently held, then
			/// copies that rule's Enabled onto the tab panel.
			/// </summary>
			private void OnRuleEnabledChanged(object sender, EventArgs e)
			{
				if (object.Equals(_sizeRuleDesigner, sender))
					this._tabs.Enabled = this._sizeRuleDesigner.Enabled;
			}
		}

		/// <summary>
		/// Smart panel whose reported layout size can be pinned per axis. An axis left null falls
		/// back to the control's current size on that axis.
		/// </summary>
		internal class CustomSizedSmartPanel : SmartPanelControl, ILayoutElement
		{
			public int? DesiredWidth { get; set; }

			public int? DesiredHeight { get; set; }

			public CustomSizedSmartPanel(IServiceProvider serviceProvider) : base(serviceProvider) { }

			/// <summary>
			/// The suggested size is ignored. Example: DesiredHeight 440, DesiredWidth null and a
			/// current Width of 300 give 300 x 440.
			/// </summary>
			public Size GetDesiredSize(Size suggested)
			{
				return new Size(this.DesiredWidth ?? this.Width, this.DesiredHeight ?? this.Height);
			}
		}

		/// <summary>
		/// General tab of a size rule: the data field editor stacked above a one-row table with the
		/// start and end size editors.
		/// </summary>
		[CLSCompliant(false)]
		public class SizeRuleGeneralPage : ItemBasePage<SizeRuleDesigner>
		{
			private readonly string _startSizeLabel;
			private readonly string _endSizeLabel;
			private Control _layout;

			/// <summary>
			/// Builds its controls in the constructor, unlike pages bound later through Attach. The
			/// labels are assigned first because InitializeControls reads them.
			/// </summary>
			public SizeRuleGeneralPage(IServiceProvider serviceProvider, SizeRuleDesigner designer,
				string startSizeLabel, string endSizeLabel)
				: base(serviceProvider, "General_Panel")
			{
				_startSizeLabel = startSizeLabel;
				_endSizeLabel = endSizeLabel;

				InitializeControls(this.Controls, designer);
			}

			protected override void InitializeControls(ControlCollection controls, SizeRuleDesigner designer)
			{
				// The data field editor and the size table are combined into one stacked control,
				// which is then added to the page as a single child.
				_layout = Stack(
					this.AddEditor(Resources.MapSmartPanel.SizeRuleDataFieldLabel, designer, designer.DataValueProperty.Name),
					this.AddTable(new TypedValueEditor[,] {
						{
							CreateEditor(_startSizeLabel, designer, designer.StartSizeProperty.Name),
							CreateEditor(_endSizeLabel, designer, designer.EndSizeProperty.Name)
						}
					})
				);

				using (new Design.Controls.SuspendLayoutTransaction(this, true))
					this.Controls.Add(_layout);
			}
		}

		/// <summary>
		/// Legend tab shared by appearance rules. A check box decides whether the legend name and
		/// text editors are active.
		/// </summary>
		[CLSCompliant(false)]
		public class AppearanceRuleLegendPage : ItemBasePage<AppearanceRuleDesigner>
		{
			public AppearanceRuleLegendPage(IServiceProvider serviceProvider) : base(serviceProvider, "Legend_Panel")
			{
			}

			protected override void InitializeControls(ControlCollection controls, AppearanceRuleDesigner designer)
			{
				// The check box is bound to no property; its state comes from whether LegendName
				// holds a value.
				var showInLegendChecker = new CheckBoxEx(ServiceProvider) { Text = Resources.MapSmartPanel.AppearanceRuleLegendShowLabel };
				this.Controls.Add(showInLegendChecker);

				var legendNameEditor = this.AddEditor(Resources.MapSmartPanel.AppearanceRuleLegendNameLabel, designer, designer.LegendNameProperty.Name);
				var legendTextEditor = this.AddEditor(Resources.MapSmartPanel.AppearanceRuleLegendTextLabel, designer, designer.LegendTextProperty.Name);

				// Writes to the attached Designer rather than to the designer parameter. Clearing
				// covers both the stored property and the editor's displayed value.
				Action updateEditorsState = () =>
				{
					bool showInLegend = showInLegendChecker.Checked;

					legendNameEditor.Enabled = showInLegend;
					legendTextEditor.Enabled = showInLegend;

					// if there is no legend name value, the legend text value is ignored
					// so if the user unchecks the check box, we have to switch off the legend name
					if (!showInLegend)
					{
						Designer.LegendNameProperty.SetValue(Designer, null);
						legendNameEditor.Value = null;
					}
				};

				// Set before the CheckedChanged handler is attached, so this assignment runs no
				// handler. A null or empty name gives an unchecked box. In that case the explicit
				// call below still runs, disables both editors and stores null as LegendName.
				// Example: LegendName "" becomes null.
				showInLegendChecker.Checked = !string.IsNullOrEmpty((string)designer.LegendNameProperty.GetValue(designer));
				showInLegendChecker.CheckedChanged += (s, e) => updateEditorsState();

				updateEditorsState();
			}
		}

		[CLSCompliant(false)]
		public class AppearanceRuleDistributionPage : ItemBasePage<AppearanceRuleDesigner>
		{
			/// <summary>
			/// Height in pixels of the blank label placed between the distribution type editor and
			/// the bucket list.
			/// </summary>
			private const int BucketsSpacing = 8;
			private BucketsCollectionEditor _bucketsEditor;
			/// <summary>
			/// Starts as a no-op so UpdateDesigner does not fail if it runs before
			/// InitializeControls has built the real delegate.
			/// </summary>
			private Action _updateEditors = () => { };

			public AppearanceRuleDistributionPage(IServiceProvider serviceProvider) : base(serviceProvider, "Distribution_Panel")
			{
			}

			/// <summary>
			/// The distribution type editor is always shown. Below it _updateEditors shows either
			/// the sub-range count and range start/end editors or the custom bucket list, depending
			/// on the type.
			/// </summary>
			protected override void InitializeControls(ControlCollection controls, AppearanceRuleDesigner designer)
			{
				var distributionTypeEditor = this.AddEditor(
					Resources.MapSmartPanel.MarkerRuleDistributionTypeLabel, designer, designer.DistributionTypeProperty.Name);

				var distributionSettingsEditors = new Control[]
				{
					CreateEditor(Resources.MapSmartPanel.MarkerRuleDistributionSubrangesLabel, designer, designer.BucketCountProperty.Name),
					CreateEditor(Resources.MapSmartPanel.MarkerRUleDistributionRangeStartLabel, designer, designer.StartValueProperty.Name),
					CreateEditor(Resources.MapSmartPanel.MarkerRuleDistributionRangeEndLabel, designer, designer.EndValueProperty.Name)
				};

				var separator = new LabelEx(ServiceProvider) { Height = BucketsSpacing, Text = "" };
				_bucketsEditor = new BucketsCollectionEditor(ServiceProvider, designer.Buckets);

				// Removes both alternative sets before adding one, so it can run any number of
				// times; removing a control that is not in the collection has no effect. The type
				// is read from this.Designer, so after UpdateDesigner it follows the new designer.
				_updateEditors = () =>
				{
					distributionSettingsEditors.ForEach(c => this.Controls.Remove(c));
					this.Controls.Remove(separator);
					this.Controls.Remove(_bucketsEditor);

					// Only the Custom type shows the separator and bucket list. Any other value
					// shows the three range editors, including null or a value that is not an
					// ExpressionInfo.
					if (IsCustomDistribution(this.Designer.DistributionTypeProperty.GetValue(this.Designer) as ExpressionInfo))
					{
						this.Controls.Add(separator);
						this.Controls.Add(_bucketsEditor);
					}
					else
					{
						this.Controls.AddRange(distributionSettingsEditors);
					}
				};

				// Re-evaluates the layout each time the user changes the distribution type.
				distributionTypeEditor.ValueChanged += (sender, args) => _updateEditors();

				_updateEditors();
			}

			/// <summary>
			/// Called when the color rule type changes, so the current designer is a different
			/// object. The old bucket editor is removed before the field is replaced. Otherwise
			/// _updateEditors would only know the new editor and the old one would stay on the
			/// page. The page is then rebound through Update, and _updateEditors decides whether
			/// the new bucket editor is shown.
			/// </summary>
			public void UpdateDesigner(AppearanceRuleDesigner designer)
			{
				Controls.Remove(_bucketsEditor);
				_bucketsEditor = new BucketsCollectionEditor(ServiceProvider, designer.Buckets);
				this.Update(designer);
				_updateEditors();
			}

			/// <summary>
			/// Compares the expression text with the enum name using invariant culture,
			/// case-sensitive. Example: text "Custom" matches, while "custom" or a field expression
			/// does not. Null is never custom.
			/// </summary>
			private static bool IsCustomDistribution(ExpressionInfo distribution)
			{
				return distribution != null &&
					StringComparer.InvariantCulture.Equals(MapRuleDistributionType.Custom.ToString(), distribution.ToString());
			}

			/// <summary>
			/// Sortable list of buckets, each shown as its start and end values joined by a colon.
			/// </summary>
			private class BucketsCollectionEditor : SortableCollectionEditor<MapBucket, MapBucketDesigner>
			{
				public BucketsCollectionEditor(IServiceProvider serviceProvider,
					DesignCollection<MapBucket, MapBucketDesigner> collection)
					: base(serviceProvider, collection, Resources.MapSmartPanel.MapRuleBucketsTitle)
				{
					Initialize();
				}

				protected override IEnumerable<Control> CreateItemEditors()
				{
					// It's not necessary to put actual designer here. TypedValueEditor expects MapBucketDesigner to obtain property names.
					// If we implement some inheritors of TypedValueEditor for concrete map rule types, an actual designer will be required.
					var designer = new MapBucketDesigner(new MapBucket());

					return new[]
					{
						new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, Resources.MapSmartPanel.MapRuleBucketStartValueLabel, designer,
							designer.StartValueProperty.Name),

						new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, Resources.MapSmartPanel.MapRuleBucketEndValueLabel, designer,
							designer.EndValueProperty.Name),
					};
				}

				protected override ListViewItem ToNestedViewItem(MapBucketDesigner bucket)
				{
					return new ListViewItem(GetString(bucket));
				}

				/// <summary>
				/// Null values become empty text. Example: a bucket from 0 to 10 shows "0:10", and
				/// a bucket without an end value shows "0:".
				/// </summary>
				private static string GetString(MapBucketDesigner bucket)
				{
					string startValueString = bucket.StartValueProperty.GetValue(bucket)?.ToString();
					string endValueString = bucket.EndValueProperty.GetValue(bucket)?.ToString();

					return $"{startValueString ?? ""}:{endValueString ?? ""}";
				}
			}
		}

		/// <summary>
		/// Color rule page: one radio button turns the rule off (default template), three select
		/// the color rule type, and a tab panel holds general, distribution and legend sub-pages.
		/// </summary>
		[CLSCompliant(false)]
		public class ColorRulePage : ItemBasePage<ColorRuleDesignerSwitcher>
		{
			private const int TabsHeight = 440;

			/// <summary>
			/// Sub-pages are kept as fields because a change of rule type must refresh each of
			/// them.
			/// </summary>
			private ColorRuleGeneralPage _generalPage;
			private AppearanceRuleDistributionPage _distributionPage;
			private ColorRuleLegendPage _legendPage;

			public ColorRulePage(IServiceProvider serviceProvider) : base(serviceProvider, "ColorRule_Panel")
			{
			}

			/// <summary>
			/// The initial checked states are set after all controls exist and before any handler
			/// is attached, so they do not write to the designer. Example: Enabled false checks
			/// only the default button and disables the tabs. Enabled true with Type ColorRange
			/// checks only the ranges button.
			/// </summary>
			protected override void InitializeControls(ControlCollection controls, ColorRuleDesignerSwitcher designer)
			{
				var applyDefaultTemplate = new RadioButtonEx(ServiceProvider) { Text = Resources.MapSmartPanel.ColorRuleApplyDefaultTemplateLabel };
				this.Controls.Add(applyDefaultTemplate);
				var applyColorPalette = new RadioButtonEx(ServiceProvider) { Text = Resources.MapSmartPanel.ColorRuleApplyColorPaletteLabel };
				this.Controls.Add(applyColorPalette);
				var applyColorRanges = new RadioButtonEx(ServiceProvider) { Text = Resources.MapSmartPanel.ColorRuleApplyColorRangesLabel };
				this.Controls.Add(applyColorRanges);
				var applyCustomColors = new RadioButtonEx(ServiceProvider) { Text = Resources.MapSmartPanel.ColorRuleApplyCustomColorsLabel };
				this.Controls.Add(applyCustomColors);

				var wizardGroup = new DesignerActionUI.WizardGroup(null, null, this.ServiceProvider);

				_generalPage = new ColorRuleGeneralPage(this.ServiceProvider);
				// The general page is attached to the switcher itself. The distribution and legend
				// pages are attached to CurrentDesigner, the designer of the currently selected
				// type.
				wizardGroup.AddStep(_generalPage.Attach(designer), Resources.MapSmartPanel.AppearanceRuleGeneralTitle);

				_distributionPage = new AppearanceRuleDistributionPage(this.ServiceProvider);
				wizardGroup.AddStep(_distributionPage.Attach(designer.CurrentDesigner), Resources.MapSmartPanel.AppearanceRuleDistributionTitle);

				_legendPage = new ColorRuleLegendPage(this.ServiceProvider);
				wizardGroup.AddStep(_legendPage.Attach(designer.CurrentDesigner), Resources.MapSmartPanel.AppearanceRuleLegendTitle);

				var tabs = new CustomSizedSmartPanel(this.ServiceProvider)
				{
					WizardGroup = wizardGroup,
					Style = DesignerActionUI.SmartPanelStyle.DocumentView,
					DesiredHeight = TabsHeight
				};
				controls.Add(tabs);

				applyDefaultTemplate.Checked = !designer.Enabled;
				applyColorPalette.Checked = designer.Enabled && designer.Type == ColorRuleType.ColorPalette;
				applyColorRanges.Checked = designer.Enabled && designer.Type == ColorRuleType.ColorRange;
				applyCustomColors.Checked = designer.Enabled && designer.Type == ColorRuleType.Custom;
				tabs.Enabled = designer.Enabled;

				// The rule's Enabled follows the default button: checking it disables the rule,
				// unchecking it enables the rule, and the tab panel follows either way.
				applyDefaultTemplate.CheckedChanged += (sender, args) =>
				{
					designer.Enabled = !applyDefaultTemplate.Checked;
					tabs.Enabled = designer.Enabled;
				};
				applyColorPalette.CheckedChanged += (sender, args) => OnColorRuleTypeChecked(applyColorPalette, ColorRuleType.ColorPalette, designer);
				applyColorRanges.CheckedChanged += (sender, args) => OnColorRuleTypeChecked(applyColorRanges, ColorRuleType.ColorRange, designer);
				applyCustomColors.CheckedChanged += (sender, args) => OnColorRuleTypeChecked(applyCustomColors, ColorRuleType.Custom, designer);
			}

			/// <summary>
			/// Both the newly checked and the newly unchecked button raise CheckedChanged, so only
			/// the checked one proceeds. Type is set first so CurrentDesigner already refers to the
			/// new type's designer. The three sub-pages are then refreshed against it.
			/// </summary>
			private void OnColorRuleTypeChecked(RadioButtonEx button, ColorRuleType type, ColorRuleDesignerSwitcher designer)
			{
				if (!button.Checked)
					return;

				designer.TypeProperty.SetValue(designer, type);
				_generalPage.UpdateTypeSpecificControls(designer);
				_distributionPage.UpdateDesigner(designer.CurrentDesigner);
				_legendPage.Update(designer.CurrentDesigner);
			}

			[CLSCompliant(false)]
			private class ColorRuleGeneralPage : ItemBasePage<ColorRuleDesignerSwitcher>
			{
				[CLSCompliant(false)]
				public ColorRuleGeneralPage(IServiceProvider serviceProvider) : base(serviceProvider, "General_Panel")
				{
				}

				/// <summary>
				/// The data field editor is bound to the switcher, using the property name taken
				/// from the current designer.
				/// </summary>
				protected override void InitializeControls(ControlCollection controls, ColorRuleDesignerSwitcher designer)
				{
					controls.Add(this.CreateEditor(Resources.MapSmartPanel.ColorRuleDataFieldLabel, designer, designer.CurrentDesigner.DataValueProperty.Name));

					AddTypeSpecificControls(designer, controls);
				}

				private const int CustomColorsSpacing = 8;

				/// <summary>
				/// Controls created for the current rule type, tracked so a type change removes and
				/// disposes exactly these.
				/// </summary>
				private Control[] _typeSpecificControls;

				public void UpdateTypeSpecificControls(ColorRuleDesignerSwitcher designer)
				{
					RemoveTypeSpecificControls();
					AddTypeSpecificControls(designer, this.Controls);
				}

				/// <summary>
				/// Adds to the given collection: during initialization that is the collection being
				/// built, and on update it is this.Controls.
				/// </summary>
				private void AddTypeSpecificControls(ColorRuleDesignerSwitcher designer, ControlCollection controls)
				{
					_typeSpecificControls = CreateTypeSpecificControls(designer);
					foreach (var control in _typeSpecificControls)
						controls.Add(control);
				}

				/// <summary>
				/// Null before the first add. Removed controls are disposed because a type change
				/// always creates fresh ones.
				/// </summary>
				private void RemoveTypeSpecificControls()
				{
					if (_typeSpecificControls == null)
						return;

					foreach (var control in _typeSpecificControls)
					{
						this.Controls.Remove(control);
						control.Dispose();
					}

					_typeSpecificControls = null;
				}

				/// <summary>
				/// Chooses editors by the runtime type of CurrentDesigner: one palette editor,
				/// three range color editors (start, middle, end), or a spacer plus the custom
				/// colors list. Any other designer gets an empty array, leaving only the data
				/// field. Palette and range editors are bound to the switcher by property name.
				/// </summary>
				private Control[] CreateTypeSpecificControls(ColorRuleDesignerSwitcher designer)
				{
					var paletteDesigner = designer.CurrentDesigner as ColorRulePaletteDesigner;

					if (paletteDesigner != null)
					{
						return new Control[]
						{
							CreateEditor(Resources.MapSmartPanel.ColorRulePaletteLabel, designer, paletteDesigner.PaletteProperty.Name)
						};
					}

					var rangeDesigner = designer.CurrentDesigner as ColorRangeRuleDesigner;

					if (rangeDesigner != null)
					{
						return new Control[]
						{
							CreateEditor(Resources.MapSmartPanel.ColorRuleStartColorLabel, designer, rangeDesigner.StartColorProperty.Name),
							CreateEditor(Resources.MapSmartPanel.ColorRuleMiddleColorLabel, designer, rangeDesigner.MiddleColorProperty.Name),
							CreateEditor(Resources.MapSmartPanel.ColorRuleEndColorLabel, designer, rangeDesigner.EndColorProperty.Name)
						};
					}

					var customColorsDesigner = designer.CurrentDesigner as CustomColorRuleDesigner;

					if (customColorsDesigner != null)
					{
						return new Control[]
						{
							new LabelEx(ServiceProvider) { Height = CustomColorsSpacing, Text = "" },
							new CustomColorsCollectionEditor(ServiceProvider, customColorsDesigner.CustomColors)
						};
					}

					return new Control[0];
				}
			}

			/// <summary>
			/// List of custom color expressions, each shown by its text, whose add button is
			/// replaced by a color picker drop-down.
			/// </summary>
			private class CustomColorsCollectionEditor : CollectionEditor<ExpressionInfo, MapCustomColorDesigner>
			{
				private readonly DesignCollection<ExpressionInfo, MapCustomColorDesigner> _collection;

				public CustomColorsCollectionEditor(IServiceProvider serviceProvider, DesignCollection<ExpressionInfo, MapCustomColorDesigner> collection)
					: base(serviceProvider, collection)
				{
					// Kept for the drop-down handler, which adds new colors directly to this
					// collection.
					_collection = collection;
					Initialize();
					CustomizeToolbar();
				}

				private void CustomizeToolbar()
				{
					var colorsDropdownButton = new ToolStripColorExpressionSelector(ServiceProvider)
					{
						Image = Resources.CommonSmartPanel.Add,
						Text = Resources.CommonSmartPanel.AddButtonText,
						DisplayStyle = ToolStripItemDisplayStyle.Image
					};

					// Picking a color creates a custom color designer through the collection, sets
					// its Color, then appends it.
					colorsDropdownButton.SelectedValueChanged += (sender, args) =>
					{
						var colorExpression = colorsDropdownButton.Value as ExpressionInfo;

						// Values that are null or not an ExpressionInfo add nothing.
						if (null == colorExpression)
							return;

						MapCustomColorDesigner colorDesigner = _collection.CreateInstance(typeof(ExpressionInfo));
						colorDesigner.Color = colorExpression;

						_collection.Add(colorDesigner);
					};

					var dropDownToolbar = new ToolbarDropDown()
					{
						Alignment = LeftRightAlignment.Right
					};
					var toolstrip = ((ToolStrip)dropDownToolbar.Control);
					toolstrip.GripStyle = ToolStripGripStyle.Hidden;
					toolstrip.Anchor = AnchorStyles.None;

					toolstrip.Items.Add(colorsDropdownButton);

					// Swaps the toolbar item at index 1 for the drop-down, keeping its position.
					// The base toolbar must already hold at least two items, or RemoveAt throws
					// ArgumentOutOfRangeException.
					this.Toolbar.Items.RemoveAt(1);
					this.Toolbar.Items.Insert(1, dropDownToolbar);
				}

				protected override ListViewItem ToNestedViewItem(MapCustomColorDesigner colorDesigner)
				{
					return new ListViewItem(colorDesigner.Color.ToString());
				}
			}

			/// <summary>
			/// Legend tab for color rules: adds the show-in-color-scale editor before the shared
			/// legend controls. The cast throws InvalidCastException for a designer that is not a
			/// ColorRuleDesignerBase.
			/// </summary>
			[CLSCompliant(false)]
			private class ColorRuleLegendPage : AppearanceRuleLegendPage
			{
				public ColorRuleLegendPage(IServiceProvider serviceProvider) : base(serviceProvider)
				{
				}

				protected override void InitializeControls(ControlCollection controls, AppearanceRuleDesigner designer)
				{
					ColorRuleDesignerBase colorDesigner = (ColorRuleDesignerBase)designer;
					this.AddEditor(Resources.MapSmartPanel.ColorRuleShowInColorScaleLabel, colorDesigner, colorDesigner.ShowInColorScaleProperty.Name);
					base.InitializeControls(controls, designer);
				}
			}
		}

		/// <summary>
		/// Visibility page: four mutually exclusive radio buttons (show, hide, zoom-based,
		/// expression-based), plus expression, zoom range and transparency editors.
		/// </summary>
		[CLSCompliant(false)]
		public class VisibilityPage : ItemBasePage<LayerDesigner>
		{
			LabelEx _visibilityLabel;
			TypedValueEditor _minimumZoomEditor;
			TypedValueEditor _maximumZoomEditor;
			TypedValueEditor _visibilityExpressionEditor;
			RadioButtonEx _showButton;
			RadioButtonEx _hideButton;
			RadioButtonEx _zoomBasedButton;
			RadioButtonEx _expressionBasedButton;
			Control _layout;
			/// <summary>
			/// Designer captured at initialization; every CheckedChanged handler writes to it.
			/// </summary>
			LayerDesigner _designer;

			[CLSCompliant(false)]
			public VisibilityPage(IServiceProvider serviceProvider, LayerDesigner designer) : base(serviceProvider, "Visibility_Panel")
			{
				InitializeControls(this.Controls, designer);
			}

			protected override void InitializeControls(ControlCollection controls, LayerDesigner designer)
			{
				_designer = designer;

				_visibilityLabel = new LabelEx(ServiceProvider) { Text = Resources.MapSmartPanel.LayerPagesVisibility };

				_showButton = new RadioButtonEx(ServiceProvider) { Text = Resources.MapSmartPanel.LayerPagesShow, Indentions = 1 };
				_showButton.CheckedChanged += ShowButtonCheckedChanged;
				_hideButton = new RadioButtonEx(ServiceProvider) { Text = Resources.MapSmartPanel.LayerPagesHide, Indentions = 1 };
				_hideButton.CheckedChanged += HideButtonCheckedChanged;
				_zoomBasedButton = new RadioButtonEx(ServiceProvider) { Text = Resources.MapSmartPanel.LayerPagesZoomBased, Indentions = 1 };
				_zoomBasedButton.CheckedChanged += ZoomBasedButtonCheckedChanged;
				_expressionBasedButton = new RadioButtonEx(ServiceProvider) { Text = Resources.MapSmartPanel.LayerPagesExpressionBased, Indentions = 1, Checked = !designer.Component.VisibilityMode.IsConstant };
				_expressionBasedButton.CheckedChanged += ExpressionBasedButtonCheckedChanged;

				_visibilityExpressionEditor = this.CreateEditor(Resources.CommonSmartPanel.Expression, designer, designer.VisibilityProperty.Name);

				var table = TableLayoutContainer.Create(this.ServiceProvider, new[,] 
				{
					{
						_minimumZoomEditor = this.CreateEditor(Resources.MapSmartPanel.LayerPagesMinimumZoom, designer, designer.MinimumZoomProperty.Name),
						_maximumZoomEditor = this.CreateEditor(Resources.MapSmartPanel.LayerPagesMaximumZoom, designer, designer.MaximumZoomProperty.Name)
					}
				});

				var transparencyEditor = this.CreateEditor(Resources.MapSmartPanel.LayerPagesTransparency, designer, designer.TransparencyProperty.Name);

				_layout = Stack(
					_visibilityLabel,
					_showButton,
					_hideButton,
					_zoomBasedButton,
					_expressionBasedButton,
					_visibilityExpressionEditor,
					table,
					transparencyEditor
				);

				// Handlers are already attached, so these assignments run them. Example: a
				// constant "ZoomBased" checks the zoom button, and its handler writes ZoomBased
				// back, enables the zoom editors and clears the expression editor. Enum.Parse
				// throws if the constant text is not a MapVisibilityMode name.
				if (!designer.Component.VisibilityMode.IsConstant)
				{
					_expressionBasedButton.Checked = true;
				}
				else
				{
					MapVisibilityMode visibilityMode = (MapVisibilityMode)Enum.Parse(typeof(MapVisibilityMode), (string)designer.Component.VisibilityMode);

					_showButton.Checked = visibilityMode == MapVisibilityMode.Visible;
					_hideButton.Checked = visibilityMode == MapVisibilityMode.Hidden;
					_zoomBasedButton.Checked = visibilityMode == MapVisibilityMode.ZoomBased;
				}

				using (new Design.Controls.SuspendLayoutTransaction(this, true))
					controls.Add(_layout);
			}

			/// <summary>
			/// Acts only when checked, so the unchecks it causes in the other buttons return at
			/// once. It stores the mode name as a constant expression, clears and disables the
			/// expression editor, and disables the zoom editors.
			/// </summary>
			private void ShowButtonCheckedChanged(object sender, EventArgs e)
			{
				if (_showButton.Checked)
				{
					_designer.VisibilityProperty.SetValue(_designer, ExpressionInfo.FromString(MapVisibilityMode.Visible.ToString()));
					_visibilityExpressionEditor.Enabled = false;
					_visibilityExpressionEditor.ValueAsExpression = string.Empty;
					_minimumZoomEditor.Enabled = false;
					_maximumZoomEditor.Enabled = false;
					_expressionBasedButton.Checked = false;
					_hideButton.Checked = false;
					_zoomBasedButton.Checked = false;
				}
			}

			/// <summary>
			/// Same steps as the show handler, storing Hidden.
			/// </summary>
			private void HideButtonCheckedChanged(object sender, EventArgs e)
			{
				if (_hideButton.Checked)
				{
					_designer.VisibilityProperty.SetValue(_designer, ExpressionInfo.FromString(MapVisibilityMode.Hidden.ToString()));
					_visibilityExpressionEditor.Enabled = false;
					_visibilityExpressionEditor.ValueAsExpression = string.Empty;
					_minimumZoomEditor.Enabled = false;
					_maximumZoomEditor.Enabled = false;
					_expressionBasedButton.Checked = false;
					_showButton.Checked = false;
					_zoomBasedButton.Checked = false;
				}
			}

			/// <summary>
			/// Same steps as the show handler, storing ZoomBased, but enables the minimum and
			/// maximum zoom editors.
			/// </summary>
			private void ZoomBasedButtonCheckedChanged(object sender, EventArgs e)
			{
				if (_zoomBasedButton.Checked)
				{
					_designer.VisibilityProperty.SetValue(_designer, ExpressionInfo.FromString(MapVisibilityMode.ZoomBased.ToString()));
					_visibilityExpressionEditor.Enabled = false;
					_visibilityExpressionEditor.ValueAsExpression = string.Empty;
					_minimumZoomEditor.Enabled = true;
					_maximumZoomEditor.Enabled = true;
					_expressionBasedButton.Checked = false;
					_showButton.Checked = false;
					_hideButton.Checked = false;
				}
			}

			/// <summary>
			/// Stores an empty expression and leaves the expression editor enabled for the user to
			/// type into. The zoom editors are disabled.
			/// </summary>
			private void ExpressionBasedButtonCheckedChanged(object sender, EventArgs e)
			{
				if (_expressionBasedButton.Checked)
				{
					_visibilityExpressionEditor.Enabled = true;
					_designer.VisibilityProperty.SetValue(_designer, ExpressionInfo.FromString(string.Empty));
					_minimumZoomEditor.Enabled = false;
					_maximumZoomEditor.Enabled = false;
					_zoomBasedButton.Checked = false;
					_showButton.Checked = false;
					_hideButton.Checked = false;
				}
			}
		}

		/// <summary>
		/// Template appearance page built with the shadow offset option. It adds a one-row table
		/// holding the shadow offset editor.
		/// </summary>
		[CLSCompliant(false)]
		public class AppearancePage : MapPages.AppearancePage<SpatialElementTemplateDesigner>
		{
			public AppearancePage(IServiceProvider serviceProvider)
				: base(serviceProvider, MapPages.AppearancePage<SpatialElementTemplateDesigner>.Options.ShadowOffset)
			{
			}

			protected override void InitializeControls(ControlCollection controls, SpatialElementTemplateDesigner designer)
			{
				base.InitializeControls(controls, designer);

				// The null cell leaves the second column of the row empty.
				this.AddTable(new TypedValueEditor[,]
				{
					{
						CreateEditor(Resources.MapSmartPanel.ShadowOffsetLabel, designer, Styles.ShadowOffset),
						null
					}
				});
			}
		}

		/// <summary>
		/// Implements the marker rule panel.
		/// </summary>
		[CLSCompliant(false)]
		public class MarkerRulePage : ItemBasePage
		{
			/// <summary>
			/// The page is built entirely in the constructor from the marker and rule passed in;
			/// both are fixed for its lifetime.
			/// </summary>
			private readonly MarkerDesigner _marker;
			private readonly MarkerRuleDesigner _markerRule;
			private readonly CustomSizedSmartPanel _tabs;
			private const int TabsHeight = 440;

			public MarkerRulePage(IServiceProvider serviceProvider, MarkerDesigner marker, MarkerRuleDesigner markerRule)
				: base(serviceProvider, "MarkerRule_Panel")
			{
				// Both designers are required, because every editor and the Enabled handler use
				// them.
				if (marker == null)
					throw new ArgumentNullException(nameof(marker));
				if (markerRule == null)
					throw new ArgumentNullException(nameof(markerRule));

				_marker = marker;
				_markerRule = markerRule;

				// Registered in ComponentsToDispose so the vertical stack layout manager is
				// disposed with the page.
				this.ComponentsToDispose.Add(new Design.Controls.StackLayoutManager(this, ServiceProvider) { Direction = Design.Controls.StackLayoutDirection.Vertical });

				using (new Design.Controls.SuspendLayoutTransaction(this, true))
				{
					// Radio group writes EnabledProperty: "use default" stores false and "use
					// custom" stores true.
					var radioOptions = new RadioButtonsGroupEditor(this.ServiceProvider, markerRule, this._markerRule.EnabledProperty);
					radioOptions.AddOption(Resources.MapSmartPanel.MarkerRuleUseDefaultLabel, false);
					radioOptions.AddOption(Resources.MapSmartPanel.MarkerRuleUseCustomLabel, true);
					this.Controls.Add(radioOptions);

					this.AddEditor(Resources.MapSmartPanel.MarkerRuleDefaultLabel, _marker, _marker.MarkerStyleProperty.Name);

					var wizardGroup = new DesignerActionUI.WizardGroup(null, null, this.ServiceProvider);

					wizardGroup.AddStep(new PointLayerPages.MarkerRuleGeneralPage(this.ServiceProvider)
						.Attach(_markerRule), Resources.MapSmartPanel.AppearanceRuleGeneralTitle);

					wizardGroup.AddStep(new AppearanceRuleDistributionPage(this.ServiceProvider)
						.Attach(_markerRule), Resources.MapSmartPanel.AppearanceRuleDistributionTitle);

					wizardGroup.AddStep(new AppearanceRuleLegendPage(this.ServiceProvider)
						.Attach(_markerRule), Resources.MapSmartPanel.AppearanceRuleLegendTitle);

					this.Controls.Add(this._tabs = new CustomSizedSmartPanel(this.ServiceProvider)
					{
						Enabled = this._markerRule.Enabled,
						WizardGroup = wizardGroup,
						Style = DesignerActionUI.SmartPanelStyle.DocumentView,
						DesiredHeight = TabsHeight
					});

					// Subscribed last, after _tabs exists, because the handler dereferences it.
					// Dispose removes the handler from the same rule instance.
					_markerRule.EnabledProperty.AddValueChanged(_markerRule, OnRuleEnabledChanged);
				}
			}

			/// <inheritdoc/>
			protected override void Dispose(bool disposing)
			{
				if (disposing)
					_markerRule.EnabledProperty.RemoveValueChanged(_markerRule, OnRuleEnabledChanged);

				base.Dispose(disposing);
			}

			private void OnRuleEnabledChanged(object sender, EventArgs e)
			{
				// Updates the tab panel only for notifications coming from this page's rule.
				if (object.Equals(_markerRule, sender))
					this._tabs.Enabled = this._markerRule.Enabled;
			}
		}
	}
}
