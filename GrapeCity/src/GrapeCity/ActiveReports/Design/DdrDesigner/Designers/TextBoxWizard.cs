/*
 * Builds the smart-panel wizards for text box and check box report items. Each factory makes a
 * WizardGroup that uses the item's site as its service provider, then adds one WizardStep per
 * page. Every page derives from TextBoxPageBase: it takes the item's designer, builds its editor
 * controls inside a SuspendLayoutTransaction scope, and reports a context GUID through
 * UserContext. Edits reach the model in one of several ways: editors bound by property name to the
 * item, its StyleDesigner or a wrapper; ComponentProperty objects; or the Properties provider.
 * Some pages set an _isInitialized flag only after their constructor has assigned the initial
 * check states, and their handlers return early until it is set.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	using ActionStyleFontEditor = GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.StyleFontEditor;
	using System.ComponentModel.Design;
	using System.Drawing;
	using System.Windows.Forms;
	using GrapeCity.ActiveReports.Design.Win.Internal;
	using GrapeCity.ActiveReports.Design;
	using GrapeCity.ActiveReports.Design.Controls;
	using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
	using GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog.Editor;
	using GrapeCity.ActiveReports.PageReportModel;
	using GrapeCity.Enterprise.Data.Expressions;
	using GrapeCity.ActiveReports.Design.Resources;

	internal static class TextBoxWizard
	{
		/// <summary>
		/// Passes both resource types to EmbeddedResourceManager.InjectTo once, before any factory
		/// below reads their titles and 16-pixel icons.
		/// </summary>
		static TextBoxWizard()
		{
			GrapeCity.ActiveReports.Tools.EmbeddedResourceManager.InjectTo(new System.Type[]
			{
				typeof(CommonSmartPanel),
				typeof(TextBoxSmartPanel)
			});
		}

		/// <summary>
		/// Adds nine steps, and Add order is step order: General, Visibility, Navigation,
		/// Appearance, Font, Format, Alignment, Interactive Sort, Data Output. Alignment reuses the
		/// Format_16 icon. Each page receives the same designer, so all of them edit the same
		/// report item.
		/// </summary>
		public static IWizardNavigator CreateHomePageWizard(TextBoxDesigner designer)
		{
			System.IServiceProvider serviceProvider = designer.ReportItem.Site;
			WizardGroup group = new WizardGroup(null, null, serviceProvider);

			group.Steps.Add(new WizardStep(group, new GeneralPage(designer), TextBoxSmartPanel.TextBoxSmartPanelGeneralPageTitle, TextBoxSmartPanel.TextBoxSmartPanelGeneralTitle, TextBoxSmartPanel.General_16));
			group.Steps.Add(new WizardStep(group, new VisibilityPage(designer), TextBoxSmartPanel.TextBoxSmartPanelVisibilityPageTitle, TextBoxSmartPanel.TextBoxSmartPanelVisibilityTitle, TextBoxSmartPanel.Visibility_16));
			group.Steps.Add(new WizardStep(group, new NavigationPage(designer), TextBoxSmartPanel.TextBoxSmartPanelNavigationPageTitle, TextBoxSmartPanel.TextBoxSmartPanelNavigationTitle, TextBoxSmartPanel.Navigation_16));
			group.Steps.Add(new WizardStep(group, new AppearancePage(designer), TextBoxSmartPanel.TextBoxSmartPanelAppearancePageTitle, TextBoxSmartPanel.TextBoxSmartPanelAppearanceTitle, TextBoxSmartPanel.Appearance_16));
			group.Steps.Add(new WizardStep(group, new FontPage(designer), TextBoxSmartPanel.TextBoxSmartPanelFontPageTitle, TextBoxSmartPanel.TextBoxSmartPanelFontTitle, TextBoxSmartPanel.Font_16));
			group.Steps.Add(new WizardStep(group, new FormatPage(designer), TextBoxSmartPanel.TextBoxSmartPanelFormatPageTitle, TextBoxSmartPanel.TextBoxSmartPanelFormatTitle, TextBoxSmartPanel.Format_16));
			group.Steps.Add(new WizardStep(group, new AlignmentPage(designer), TextBoxSmartPanel.TextBoxSmartPanelAlignmentPageTitle, TextBoxSmartPanel.TextBoxSmartPanelAlignmentTitle, TextBoxSmartPanel.Format_16));
			group.Steps.Add(new WizardStep(group, new InteractiveSortPage(designer), TextBoxSmartPanel.TextBoxSmartPanelInteractiveSortPageTitle, TextBoxSmartPanel.TextBoxSmartPanelInteractiveSortTitle, TextBoxSmartPanel.Interactive_Sort_16));
			group.Steps.Add(new WizardStep(group, new DataOutputPage(designer), TextBoxSmartPanel.TextBoxSmartPanelDataOutputPageTitle, TextBoxSmartPanel.TextBoxSmartPanelDataOutputTitle, TextBoxSmartPanel.DataOutput_16));

			return group;
		}

		/// <summary>
		/// The check box home page has seven steps. There is no Format or Interactive Sort step,
		/// and the Navigation step is replaced by the ActionPage step from
		/// CreateCheckBoxActionWizardStep. Page titles use the CheckBox strings, while the group
		/// titles and icons are shared with the text box wizard.
		/// </summary>
		public static IWizardNavigator CreateCheckBoxHomePageWizard(CheckBoxDesigner designer)
		{
			System.IServiceProvider serviceProvider = designer.ReportItem.Site;
			WizardGroup group = new WizardGroup(null, null, serviceProvider);

			group.Steps.Add(new WizardStep(group, new GeneralPage(designer), TextBoxSmartPanel.CheckBoxSmartPanelGeneralPageTitle, TextBoxSmartPanel.TextBoxSmartPanelGeneralTitle, TextBoxSmartPanel.General_16));
			group.Steps.Add(new WizardStep(group, new VisibilityPage(designer), TextBoxSmartPanel.CheckBoxSmartPanelVisibilityPageTitle, TextBoxSmartPanel.TextBoxSmartPanelVisibilityTitle, TextBoxSmartPanel.Visibility_16));
			group.Steps.Add(CreateCheckBoxActionWizardStep(designer, group));
			group.Steps.Add(new WizardStep(group, new AppearancePage(designer), TextBoxSmartPanel.CheckBoxSmartPanelAppearancePageTitle, TextBoxSmartPanel.TextBoxSmartPanelAppearanceTitle, TextBoxSmartPanel.Appearance_16));
			group.Steps.Add(new WizardStep(group, new FontPage(designer), TextBoxSmartPanel.CheckBoxSmartPanelFontPageTitle, TextBoxSmartPanel.TextBoxSmartPanelFontTitle, TextBoxSmartPanel.Font_16));
			group.Steps.Add(new WizardStep(group, new AlignmentPage(designer), TextBoxSmartPanel.CheckBoxSmartPanelAlignmentPageTitle, TextBoxSmartPanel.TextBoxSmartPanelAlignmentTitle, TextBoxSmartPanel.Format_16));

			group.Steps.Add(new WizardStep(group, new DataOutputPage(designer), TextBoxSmartPanel.CheckBoxSmartPanelDataOutputPageTitle, TextBoxSmartPanel.TextBoxSmartPanelDataOutputTitle, TextBoxSmartPanel.DataOutput_16));

			return group;
		}

		/// <summary>
		/// Both the check box home wizard and the single-page check box action wizard call this
		/// helper, so the two build an identical navigation step.
		/// </summary>
		private static WizardStep CreateCheckBoxActionWizardStep(CheckBoxDesigner designer, WizardGroup group)
		{
			return new WizardStep(group, new ActionPage(designer), TextBoxSmartPanel.CheckBoxSmartPanelNavigationPageTitle, TextBoxSmartPanel.CheckBoxSmartPanelNavigationTitle, TextBoxSmartPanel.Navigation_16);
		}

		/// <summary>
		/// Builds a group with a single NavigationPage step. It calls the four-argument WizardStep
		/// overload, which passes one title and the icon, unlike the home wizard's five-argument
		/// call.
		/// </summary>
		public static IWizardNavigator CreateActionPageWizard(TextBoxDesigner designer)
		{
			System.IServiceProvider serviceProvider = designer.ReportItem.Site;
			WizardGroup group = new WizardGroup(null, null, serviceProvider);

			group.Steps.Add(new WizardStep(group, new NavigationPage(designer), TextBoxSmartPanel.TextBoxSmartPanelNavigationPageTitle, TextBoxSmartPanel.Navigation_16));

			return group;
		}

		/// <summary>
		/// Check box counterpart of the overload above: a one-step group holding the shared
		/// ActionPage step.
		/// </summary>
		public static IWizardNavigator CreateActionPageWizard(CheckBoxDesigner designer)
		{
			WizardGroup group = new WizardGroup(null, null, designer.ReportItem.Site);
			group.Steps.Add(CreateCheckBoxActionWizardStep(designer, group));
			return group;
		}

		#region AlignmentPage
		/// <summary>
		/// The alignment editor and its heading are shown only when the item is not a
		/// PageReportModel CheckBox; every item gets the padding editor. UserContext returns the
		/// format context, the same GUID that FormatPage returns.
		/// </summary>
		private sealed class AlignmentPage : TextBoxPageBase
		{
			static AlignmentPage()
			{
				// Injects TextBoxSmartPanel again at this type's first use, because this page
				// reads PaddingEditorTitle and the alignment title from it.
				GrapeCity.ActiveReports.Tools.EmbeddedResourceManager.InjectTo(typeof(TextBoxSmartPanel));
			}
			public AlignmentPage(TextItemDesigner designer)
				: base(designer, "Alignment_Panel")
			{
				using(new SuspendLayoutTransaction(this))
				{
					// Despite the local's name, this is the designer's StyleDesigner. Both editors
					// below bind to it, so their edits go through the style designer and not the
					// item directly.
					StyleDesigner computedStyle = designer.StyleDesigner;
					if(!(designer.ReportItem is GrapeCity.ActiveReports.PageReportModel.CheckBox))
					{
						var spacer1 = new ControlGroupHeadingLabel(this.ServiceProvider) { Text = TextBoxSmartPanel.TextBoxSmartPanelAlignmentTitle };
						this.Controls.Add(spacer1);
						// The property names come from the StyleDesigner's own property
						// descriptors (TextAlignProperty, VerticalAlignProperty) and are not
						// literal strings.
						var alignment = new AlignmentEditor(this.ServiceProvider, computedStyle, computedStyle.TextAlignProperty.Name, computedStyle.VerticalAlignProperty.Name, true, true);
						this.Controls.Add(alignment);
					}
					var spacer2 = new ControlGroupHeadingLabel(this.ServiceProvider) { Text = TextBoxSmartPanel.PaddingEditorTitle };
					this.Controls.Add(spacer2);
					var padding = new PaddingEditControl(this.ServiceProvider, computedStyle);
					this.Controls.Add(padding);
				}
			}

			public override System.Guid UserContext { get { return SmartPanelContexts.TextBoxSPFormatContext; } }
		}
		#endregion

		#region GeneralPage
		private sealed class GeneralPage : TextBoxPageBase
		{
			public GeneralPage(TextItemDesigner designer)
				: base(designer, "General_Panel")
			{
				// TextBox is ReportItem cast with "as", so this is true for any TextItem that is
				// not a TextBox, including a CheckBox. Such items get an editor bound to "Text";
				// text boxes get one bound to "Value".
				bool isTextOrStaticText = this.TextBox == null;
				using(new SuspendLayoutTransaction(this, true))
				{
					var valueEditor = isTextOrStaticText
						? new TypedValueEditor(this.ServiceProvider, LayoutStyle.LabelAbove, CommonSmartPanel.TextLabel, this.TextItem, "Text")
						: new TypedValueEditor(this.ServiceProvider, LayoutStyle.LabelAbove, CommonSmartPanel.ValueLabel, this.TextItem, "Value");

					// The name and tooltip editor is added ahead of the value editor and edits the
					// report item itself, not the TextItem view.
					this.Controls.Add(new ReportItemNameAndToolTipEditor(this.ServiceProvider, this.ReportItem));
					this.Controls.Add(valueEditor);
				}
			}

			public override System.Guid UserContext { get { return SmartPanelContexts.TextBoxSPGeneralContext; } }
		}
		#endregion

		#region NavigationPage
		/// <summary>
		/// Only the text box wizards create this page, because its constructor takes a
		/// TextBoxDesigner. It holds one DocumentMapLabelBookmarkIdAction editor for the item and
		/// shares the navigation context GUID with ActionPage.
		/// </summary>
		private sealed class NavigationPage : TextBoxPageBase
		{
			public NavigationPage(TextBoxDesigner designer)
				: base(designer, "Navigation_Panel")
			{
				// The editor is constructed before the layout transaction starts; only the Add
				// runs while layout is suspended.
				DocumentMapLabelBookmarkIdAction navigationGroup = new DocumentMapLabelBookmarkIdAction(this.ServiceProvider, this.ReportItem);

				using(SuspendLayoutTransaction.Create(this))
				{
					this.Controls.Add(navigationGroup);
				}
			}

			public override System.Guid UserContext { get { return SmartPanelContexts.TextBoxSPNavigationContext; } }
		}
		#endregion

		/// <summary>
		/// A grouping control that hosts one ActionEditor. The editor edits a DesignAction built
		/// from the report item and that item's Action.
		/// </summary>
		internal class ActionGroup : SmartPanelControlGroupingBase
		{
			public ActionGroup(System.IServiceProvider serviceProvider, GrapeCity.ActiveReports.PageReportModel.ReportItem component)
				: base(serviceProvider, component)
			{
			}

			/// <summary>
			/// Runs base initialization first, then adds the editor only when the component is a
			/// ReportItem. Any other component leaves the group without an editor, and the casts
			/// below are reached only after that check.
			/// </summary>
			protected override void InitializeComponent()
			{
				base.InitializeComponent();
				if(this._component is GrapeCity.ActiveReports.PageReportModel.ReportItem)
				{
					var action = new ActionEditor(this.ServiceProvider, new DesignAction((GrapeCity.ActiveReports.PageReportModel.ReportItem)this.Component, ((GrapeCity.ActiveReports.PageReportModel.ReportItem)this.Component).Action));
					this.Controls.Add(action);
				}
			}
		}

		/// <summary>
		/// Check box version of the navigation page. It uses the same panel name,
		/// "Navigation_Panel", and the same navigation context as NavigationPage, but edits the
		/// item's Action through ActionGroup.
		/// </summary>
		private sealed class ActionPage : TextBoxPageBase
		{
			public ActionPage(TextItemDesigner designer)
				: base(designer, "Navigation_Panel")
			{
				ActionGroup actionGroup = new ActionGroup(this.ServiceProvider, this.ReportItem);
				using(SuspendLayoutTransaction.Create(this))
					this.Controls.Add(actionGroup);
			}

			public override System.Guid UserContext { get { return SmartPanelContexts.TextBoxSPNavigationContext; } }
		}

		#region VisibilityPage
		/// <summary>
		/// Every item gets a visibility editor. A TextBox also gets toggle-image initial-state
		/// controls: Expanded and Collapsed radio buttons, which store the fixed expressions "True"
		/// and "False", and an Expression radio paired with a free expression editor. The handlers
		/// keep exactly one of the three checked by clearing the others themselves.
		/// </summary>
		private sealed class VisibilityPage : TextBoxPageBase
		{
			private readonly RadioButtonEx _toggleImageExpressionButton;
			private readonly RadioButtonEx _toggleImageExpandedButton;
			private readonly RadioButtonEx _toggleImageCollapsedButton;
			private readonly TypedValueEditor _toggleImageEditor;
			/// <summary>
			/// Stays false while the constructor assigns the initial Checked values. The handlers
			/// that test it then skip writing to the model.
			/// </summary>
			private readonly bool _isInitialized;
			/// <summary>
			/// ComponentProperty over TextBox.ToggleImage's "InitialState". All writes go through
			/// the ToggleImageState setter, which also raises a component change.
			/// </summary>
			private ComponentProperty _toggleImageState;

			public VisibilityPage(TextItemDesigner designer)
				: base(designer, "Visibility_Panel")
			{
				this._isInitialized = false;
				bool isTextOrStaticText = this.TextBox == null;
				using(SuspendLayoutTransaction.Create(this))
				{
					var visibilityEditor = new VisibilityEditor(ServiceProvider, new VisibilityWrapper(this.ReportItem.Visibility, this.ReportItem));
					this.Controls.Add(visibilityEditor);
					if(isTextOrStaticText)
					{
						// This return still disposes the layout transaction through the using
						// block. It also skips the final _isInitialized assignment and leaves the
						// toggle fields null. No toggle handlers are attached for such items.
						return;
					}
					_toggleImageExpressionButton = new RadioButtonEx(ServiceProvider);
					_toggleImageExpandedButton = new RadioButtonEx(ServiceProvider);
					_toggleImageCollapsedButton = new RadioButtonEx(ServiceProvider);
					this._toggleImageState = ComponentProperty.Create(TextBox.ToggleImage, "InitialState");
					_toggleImageEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel, string.Empty, this._toggleImageState);
					var toggleImageEditorGroup = new AssociatedControlGroup(_toggleImageExpressionButton, _toggleImageEditor, ServiceProvider);
					var lblToggleImageState = new LabelEx(this.ServiceProvider) { Text = CommonSmartPanel.InitialToggleImage };
					var toggleImage = TextBox.ToggleImage;
					_toggleImageExpandedButton.Text = CommonSmartPanel.Expanded;
					// The stored expression text is lower-cased and compared with "true"
					// (bool.ToString gives "True"), so "TRUE" or "true" both select Expanded.
					// Collapsed uses the same test with "false". Any other text selects neither,
					// and the Expression radio is then checked.
					_toggleImageExpandedButton.Checked = toggleImage.InitialState.Expression.ToLower() == true.ToString().ToLower();
					// Each handler is attached only after its button's initial Checked value is
					// set, so the initial assignment does not reach that handler.
					_toggleImageExpandedButton.CheckedChanged += toggleImageExpandedButton_CheckedChanged;
					_toggleImageExpandedButton.Indentions = 1;
					_toggleImageCollapsedButton.Text = CommonSmartPanel.Collapsed;
					_toggleImageCollapsedButton.Checked = toggleImage.InitialState.Expression.ToLower() == false.ToString().ToLower();
					_toggleImageCollapsedButton.CheckedChanged += toggleImageCollapsedButton_CheckedChanged;
					_toggleImageCollapsedButton.Indentions = 1;
					_toggleImageExpressionButton.Text = CommonSmartPanel.Expression;
					_toggleImageExpressionButton.Checked = !_toggleImageExpandedButton.Checked && !_toggleImageCollapsedButton.Checked;
					_toggleImageExpressionButton.CheckedChanged += toggleImageExpressionButton_CheckedChanged;
					// The editor is enabled only in expression mode, and only then is it loaded
					// with the current InitialState. Fixed true or false states therefore leave it
					// empty.
					_toggleImageEditor.Enabled = _toggleImageExpressionButton.Checked;
					if(_toggleImageEditor.Enabled)
						_toggleImageEditor.ValueAsExpression = toggleImage.InitialState;
					_toggleImageEditor.ValueChanged += toggleImageEditor_ValueChanged;
					toggleImageEditorGroup.Indentions = 1;
					this.Controls.Add(lblToggleImageState);
					this.Controls.Add(_toggleImageExpandedButton);
					this.Controls.Add(_toggleImageCollapsedButton);
					this.Controls.Add(toggleImageEditorGroup);
				}
				_isInitialized = true;
			}

			/// <summary>
			/// Write-only setter: stores the value through the ComponentProperty and then notifies
			/// the change service with the TextItem via the base helper.
			/// </summary>
			private ExpressionInfo ToggleImageState
			{
				set
				{
					this._toggleImageState.SetValue(value);
					this.RaiseComponentChanged();
				}
			}

			/// <summary>
			/// When Expression becomes checked, the page writes back the toggle image's current
			/// InitialState and clears the other two radios. When Expression is unchecked, the only
			/// effect is disabling the editor.
			/// </summary>
			private void toggleImageExpressionButton_CheckedChanged(object sender, System.EventArgs e)
			{
				if(!this._isInitialized)
					return;
				this._toggleImageEditor.Enabled = _toggleImageExpressionButton.Checked;
				if(_toggleImageExpressionButton.Checked)
				{
					this.ToggleImageState = TextBox.ToggleImage.InitialState;
					this._toggleImageCollapsedButton.Checked = this._toggleImageExpandedButton.Checked = false;
				}
			}

			/// <summary>
			/// Stores the expression "True" from bool.ToString(). The chained assignment then sets
			/// false right to left: editor Enabled, then Collapsed, then Expression. Finally the
			/// editor is emptied.
			/// </summary>
			private void toggleImageExpandedButton_CheckedChanged(object sender, System.EventArgs e)
			{
				if(_toggleImageExpandedButton.Checked)
				{
					var newVal = true;
					this.ToggleImageState = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.FromString(newVal.ToString());
					// Expression is unchecked before the editor text is cleared on the next line.
					// Any ValueChanged raised by that clearing finds Expression unchecked and
					// writes nothing.
					_toggleImageExpressionButton.Checked = _toggleImageCollapsedButton.Checked = this._toggleImageEditor.Enabled = false;
					this._toggleImageEditor.ValueAsExpression = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.FromString(string.Empty);
				}
			}

			/// <summary>
			/// Mirror of the Expanded handler, storing "False". Here _isInitialized guards the
			/// write during construction.
			/// </summary>
			private void toggleImageCollapsedButton_CheckedChanged(object sender, System.EventArgs e)
			{
				if(!this._isInitialized)
					return;
				if(_toggleImageCollapsedButton.Checked)
				{
					var newVal = false;
					this.ToggleImageState = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.FromString(newVal.ToString());
					_toggleImageExpressionButton.Checked = _toggleImageExpandedButton.Checked = this._toggleImageEditor.Enabled = false;
					this._toggleImageEditor.ValueAsExpression = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.FromString(string.Empty);
				}
			}

			/// <summary>
			/// Editor edits reach the model only in expression mode. Values set while a fixed state
			/// is active, such as the empty text from the Expanded and Collapsed handlers, are
			/// ignored.
			/// </summary>
			private void toggleImageEditor_ValueChanged(object sender, System.EventArgs e)
			{
				if(!this._isInitialized)
					return;
				if(_toggleImageExpressionButton.Checked)
					this.ToggleImageState = _toggleImageEditor.ValueAsExpression;
			}

			public override System.Guid UserContext
			{ get { return SmartPanelContexts.TextBoxSPVisibilityContext; } }
		}
		#endregion

		#region AppearancePage
		/// <summary>
		/// Shows border and background editors, both bound to the designer's StyleDesigner and
		/// given the report item.
		/// </summary>
		private sealed class AppearancePage : TextBoxPageBase
		{
			public AppearancePage(TextItemDesigner designer)
				: base(designer, "Appearance_Panel")
			{
				using(new SuspendLayoutTransaction(this, true))
				{
					StyleBorderEditor border = new StyleBorderEditor(this.ServiceProvider, this.Designer.StyleDesigner, ReportItem);
					this.Controls.Add(border);

					StyleBackgroundEditor background = new StyleBackgroundEditor(this.ServiceProvider, this.Designer.StyleDesigner, ReportItem);
					this.Controls.Add(background);
				}
			}

			public override System.Guid UserContext { get { return SmartPanelContexts.TextBoxSPAppearanceContext; } }
		}
		#endregion

		#region FontPage
		/// <summary>
		/// Holds a single font editor filling the page. The alias picks the StyleFontEditor from
		/// the designer-action controls namespace.
		/// </summary>
		private sealed class FontPage : TextBoxPageBase
		{
			public FontPage(TextItemDesigner designer)
				: base(designer, "Font_Panel")
			{
				using(new SuspendLayoutTransaction(this))
				{
					var styleFontEditor = new ActionStyleFontEditor(this.ServiceProvider, designer.StyleDesigner, this.ReportItem);
					styleFontEditor.Dock = DockStyle.Fill;
					this.Controls.Add(styleFontEditor);
				}
			}

			public override System.Guid UserContext { get { return SmartPanelContexts.TextBoxSPFontContext; } }
		}
		#endregion

		#region InteractiveSortPage
		/// <summary>
		/// Only the text box home wizard creates this page, and it needs a TextBox because it wraps
		/// TextBox.UserSort. The checkbox turns the sort on or off. Turning it off caches the three
		/// values and blanks them in the model; turning it back on restores the cache. Target and
		/// scope each choose between "Current" (an empty string stored) and a chosen value taken
		/// from their editor.
		/// </summary>
		private sealed class InteractiveSortPage : TextBoxPageBase
		{
			private CheckBoxEx _chkAddInteractiveSort;

			private TypedValueEditor _tveSortExpression;

			private LabelEx _lblSortTarget;
			private RadioButtonEx _rbSortTargetCurrent;
			private RadioButtonEx _rbSortTargetChoose;
			private TypedValueEditor _tveSortTarget;
			private AssociatedControlGroup _sortTargetControlGroup;

			private LabelEx _lblSortScope;
			private RadioButtonEx _rbSortScopeCurrent;
			private RadioButtonEx _rbSortScopeChoose;
			private TypedValueEditor _tveSortScope;
			private AssociatedControlGroup _sortScopeControlGroup;

			/// <summary>
			/// Wraps the live UserSort with the TextBox as owner, so each changed value raises a
			/// component change. The three editors bind to this wrapper by property name.
			/// </summary>
			private readonly UserSortWrapper _activeUserSort;
			/// <summary>
			/// A detached copy whose owner is null, so setting it notifies nobody. It stays null
			/// until the first time the checkbox is unchecked.
			/// </summary>
			private UserSortWrapper _cachedUserSort;
			private readonly bool _isInitialized;

			public InteractiveSortPage(TextBoxDesigner designer)
				: base(designer, "InteractiveSort_Panel")
			{
				// The order matters. The wrapper must exist before Initialize binds editors to it.
				// UpdateUI then sets checks from the model while _isInitialized is still false, so
				// the handlers it triggers do not write back.
				this._activeUserSort = new UserSortWrapper(this.TextBox.UserSort, this.TextBox);
				this.Initialize();
				this.UpdateUI();
				this._isInitialized = true;
			}

			private void Initialize()
			{
				this._chkAddInteractiveSort = new CheckBoxEx(this.ServiceProvider);
				// "SortExpression", "SortTarget" and "SortExpressionScope" must match
				// UserSortWrapper's property names. Those properties' attributes supply the
				// converters and editor the TypedValueEditors use.
				this._tveSortExpression = new TypedValueEditor(this.ServiceProvider, LayoutStyle.LabelAbove, CommonSmartPanel.SortExpression, this._activeUserSort, "SortExpression");
				this._lblSortTarget = new LabelEx(this.ServiceProvider);
				this._rbSortTargetCurrent = new RadioButtonEx(this.ServiceProvider);
				this._rbSortTargetChoose = new RadioButtonEx(this.ServiceProvider);
				this._tveSortTarget = new TypedValueEditor(this.ServiceProvider, LayoutStyle.NoLabel, string.Empty, this._activeUserSort, "SortTarget");
				this._sortTargetControlGroup = new AssociatedControlGroup(_rbSortTargetChoose, this._tveSortTarget, this.ServiceProvider);
				this._lblSortScope = new LabelEx(this.ServiceProvider);
				this._rbSortScopeCurrent = new RadioButtonEx(this.ServiceProvider);
				this._rbSortScopeChoose = new RadioButtonEx(this.ServiceProvider);
				this._tveSortScope = new TypedValueEditor(this.ServiceProvider, LayoutStyle.NoLabel, string.Empty, this._activeUserSort, "SortExpressionScope");
				this._sortScopeControlGroup = new AssociatedControlGroup(this._rbSortScopeChoose, this._tveSortScope, this.ServiceProvider);
				using(new SuspendLayoutTransaction(this))
				{
					// These are the defaults for a text box with no sort: box unchecked, both
					// "Current" radios on, both choice editors disabled. UpdateUI overrides them
					// from the model afterwards.
					this._chkAddInteractiveSort.Checked = false;
					this._chkAddInteractiveSort.Text = CommonSmartPanel.AddInteractiveSort;
					this._chkAddInteractiveSort.CheckedChanged += this.OnAddInteractiveSortCheckedChanged;
					this._tveSortExpression.Indentions = 1;
					this._lblSortTarget.Text = CommonSmartPanel.SortTargetLabel;
					this._lblSortTarget.Indentions = 1;
					this._rbSortTargetCurrent.Checked = true;
					this._rbSortTargetCurrent.Text = CommonSmartPanel.CurrentScope;
					this._rbSortTargetCurrent.Indentions = 2;
					this._rbSortTargetCurrent.CheckedChanged += this.OnSortTargetCurrentCheckedChanged;
					this._rbSortTargetChoose.Checked = false;
					this._rbSortTargetChoose.Text = CommonSmartPanel.InteractiveSortChoice;
					this._rbSortTargetChoose.CheckedChanged += this.OnSortTargetChooseCheckedChanged;
					this._tveSortTarget.Enabled = false;
					this._sortTargetControlGroup.Indentions = 2;
					this._lblSortScope.Text = CommonSmartPanel.SortExpressionScopeLabel;
					this._lblSortScope.Indentions = 1;
					this._rbSortScopeCurrent.Checked = true;
					this._rbSortScopeCurrent.Text = CommonSmartPanel.CurrentScope;
					this._rbSortScopeCurrent.Indentions = 2;
					this._rbSortScopeCurrent.CheckedChanged += this.OnSortScopeCurrentCheckedChanged;
					this._rbSortScopeChoose.Checked = false;
					this._rbSortScopeChoose.Text = CommonSmartPanel.InteractiveSortChoice;
					this._rbSortScopeChoose.CheckedChanged += this.OnSortScopeChooseCheckedChanged;
					this._tveSortScope.Enabled = false;
					this._sortScopeControlGroup.Indentions = 2;
					this.Controls.Add(this._chkAddInteractiveSort);
					this.Controls.Add(this._tveSortExpression);
					// Target and scope controls sit in separate containers. The handlers below
					// also uncheck each radio's partner explicitly.
					DesignerActionContainer sortTargetContainer = new DesignerActionContainer(this.ServiceProvider);
					sortTargetContainer.Controls.Add(this._lblSortTarget);
					sortTargetContainer.Controls.Add(this._rbSortTargetCurrent);
					sortTargetContainer.Controls.Add(this._sortTargetControlGroup);
					this.Controls.Add(sortTargetContainer);
					DesignerActionContainer sortScopeContainer = new DesignerActionContainer(this.ServiceProvider);
					sortScopeContainer.Controls.Add(this._lblSortScope);
					sortScopeContainer.Controls.Add(this._rbSortScopeCurrent);
					sortScopeContainer.Controls.Add(this._sortScopeControlGroup);
					this.Controls.Add(sortScopeContainer);
				}
			}

			/// <summary>
			/// The null checks let Dispose run on a page whose controls were never created, and
			/// they detach every handler that Initialize attached.
			/// </summary>
			protected override void Dispose(bool disposing)
			{
				if(disposing)
				{
					if(this._chkAddInteractiveSort != null)
						this._chkAddInteractiveSort.CheckedChanged -= this.OnAddInteractiveSortCheckedChanged;
					if(this._rbSortTargetCurrent != null)
						this._rbSortTargetCurrent.CheckedChanged -= this.OnSortTargetCurrentCheckedChanged;
					if(this._rbSortTargetChoose != null)
						this._rbSortTargetChoose.CheckedChanged -= this.OnSortTargetChooseCheckedChanged;
					if(this._rbSortScopeCurrent != null)
						this._rbSortScopeCurrent.CheckedChanged -= this.OnSortScopeCurrentCheckedChanged;
					if(this._rbSortScopeChoose != null)
						this._rbSortScopeChoose.CheckedChanged -= this.OnSortScopeChooseCheckedChanged;
				}
				base.Dispose(disposing);
			}

			/// <summary>
			/// Checking restores the cached values, if any; unchecking caches them and blanks them.
			/// For example, a sort expression set, then unchecked, then checked again, comes back
			/// unchanged. A page that started with no sort restores nothing the first time the box
			/// is checked.
			/// </summary>
			private void OnAddInteractiveSortCheckedChanged(object sender, System.EventArgs e)
			{
				if(!this._isInitialized)
					return;
				if(this._chkAddInteractiveSort.Checked)
				{
					if(this._cachedUserSort != null)
					{
						this._activeUserSort.SortExpression = this._cachedUserSort.SortExpression;
						this._activeUserSort.SortExpressionScope = this._cachedUserSort.SortExpressionScope;
						this._activeUserSort.SortTarget = this._cachedUserSort.SortTarget;
					}
					this.SetControlEnabledState(true);
				}
				else
				{
					// Copies the values into a new UserSort, so blanking the active sort below
					// does not also blank the cache.
					this._cachedUserSort = new UserSortWrapper(new UserSort
					{
						SortExpression = this._activeUserSort.SortExpression,
						SortExpressionScope = this._activeUserSort.SortExpressionScope,
						SortTarget = this._activeUserSort.SortTarget
					}, null);
					this._activeUserSort.SortExpression = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.FromString(string.Empty);
					this._activeUserSort.SortExpressionScope = string.Empty;
					this._activeUserSort.SortTarget = string.Empty;
					this.SetControlEnabledState(false);
				}
			}

			/// <summary>
			/// Selecting "Current" clears the partner radio, disables the target editor and stores
			/// an empty target.
			/// </summary>
			private void OnSortTargetCurrentCheckedChanged(object sender, System.EventArgs e)
			{
				if(!this._isInitialized)
					return;
				if(this._rbSortTargetCurrent.Checked)
				{
					this._rbSortTargetChoose.Checked = false;
					this._tveSortTarget.Enabled = false;
					this._activeUserSort.SortTarget = string.Empty;
				}
			}

			private void OnSortTargetChooseCheckedChanged(object sender, System.EventArgs e)
			{
				if(!this._isInitialized)
					return;
				if(this._rbSortTargetChoose.Checked)
				{
					this._rbSortTargetCurrent.Checked = false;
					this._tveSortTarget.Enabled = true;
					// Convert.ToString turns a null editor value into an empty string. Choosing
					// with an empty editor therefore stores the same value as "Current" until the
					// user types. Later typing reaches SortTarget through the editor's binding.
					this._activeUserSort.SortTarget = System.Convert.ToString(this._tveSortTarget.Value);
				}
			}

			/// <summary>
			/// Same pattern as the target pair, applied to SortExpressionScope.
			/// </summary>
			private void OnSortScopeCurrentCheckedChanged(object sender, System.EventArgs e)
			{
				if(!this._isInitialized)
					return;
				if(this._rbSortScopeCurrent.Checked)
				{
					this._rbSortScopeChoose.Checked = false;
					this._tveSortScope.Enabled = false;
					this._activeUserSort.SortExpressionScope = string.Empty;
				}
			}

			private void OnSortScopeChooseCheckedChanged(object sender, System.EventArgs e)
			{
				if(!this._isInitialized)
					return;
				if(this._rbSortScopeChoose.Checked)
				{
					this._rbSortScopeCurrent.Checked = false;
					this._tveSortScope.Enabled = true;
					this._activeUserSort.SortExpressionScope = System.Convert.ToString(this._tveSortScope.Value);
				}
			}

			/// <summary>
			/// Runs once, from the constructor, and maps the model onto the controls. An empty sort
			/// expression disables everything. Otherwise the box is checked, and a non-empty target
			/// or scope switches that pair to its choice radio with the editor enabled.
			/// </summary>
			private void UpdateUI()
			{
				if(ReportDesignHelpers.IsEmptyExpression(this._activeUserSort.SortExpression))
					this.SetControlEnabledState(false);
				else
				{
					this._chkAddInteractiveSort.Checked = true;
					this.SetControlEnabledState(true);
					if(!string.IsNullOrEmpty(this._activeUserSort.SortTarget))
					{
						this._rbSortTargetChoose.Checked = true;
						this._rbSortTargetCurrent.Checked = false;
						this._tveSortTarget.Enabled = true;
					}
					if(!string.IsNullOrEmpty(this._activeUserSort.SortExpressionScope))
					{
						this._rbSortScopeChoose.Checked = true;
						this._rbSortScopeCurrent.Checked = false;
						this._tveSortScope.Enabled = true;
					}
				}
			}

			/// <summary>
			/// The choice radios and their editors sit inside the control groups, so they follow
			/// the group's Enabled state. The add checkbox itself is never disabled here, so the
			/// user can always re-enable the sort.
			/// </summary>
			private void SetControlEnabledState(bool enabled)
			{
				this._tveSortExpression.Enabled = enabled;
				this._lblSortTarget.Enabled = enabled;
				this._rbSortTargetCurrent.Enabled = enabled;
				this._sortTargetControlGroup.Enabled = enabled;
				this._lblSortScope.Enabled = enabled;
				this._rbSortScopeCurrent.Enabled = enabled;
				this._sortScopeControlGroup.Enabled = enabled;
			}

			public override System.Guid UserContext { get { return SmartPanelContexts.TextBoxSPInteractiveSortContext; } }

			/// <summary>
			/// A facade that binding editors can target by property name. Each setter compares with
			/// the stored value, writes only on a difference, and then notifies the owner's change
			/// service. String comparison is ordinal, so changing null to "" counts as a change.
			/// </summary>
			private sealed class UserSortWrapper
			{
				private readonly UserSort _realUserSort;

				private readonly GrapeCity.ActiveReports.PageReportModel.TextBox _owner;

				public UserSortWrapper(UserSort userSort, GrapeCity.ActiveReports.PageReportModel.TextBox owner)
				{
					this._realUserSort = userSort;
					this._owner = owner;
				}

				/// <summary>
				/// Returns without notifying when there is no owner, no site or no change service.
				/// The cached copy built with a null owner always takes the first exit.
				/// </summary>
				private void RaiseComponentChanged()
				{
					if(this._owner == null || this._owner.Site == null)
						return;
					IComponentChangeService ccs = this._owner.Site.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
					if(ccs == null)
						return;
					ccs.OnComponentChanged(this._owner, null, null, null);
				}

				[System.ComponentModel.TypeConverter(typeof(GrapeCity.ActiveReports.Design.DdrDesigner.Tools.FieldsListVariantExpressionInfoConverter))]
				[System.ComponentModel.Editor(typeof(GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ExpressionInfoUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
				public ExpressionInfo SortExpression
				{
					get { return this._realUserSort.SortExpression; }
					set
					{
						if(this._realUserSort.SortExpression != value)
						{
							this._realUserSort.SortExpression = value;
							this.RaiseComponentChanged();
						}
					}
				}

				[System.ComponentModel.TypeConverter(typeof(SortExpressionScopeConverter))]
				public string SortExpressionScope
				{
					get { return this._realUserSort.SortExpressionScope; }
					set
					{
						if(this._realUserSort.SortExpressionScope != value)
						{
							this._realUserSort.SortExpressionScope = value;
							this.RaiseComponentChanged();
						}
					}
				}

				[System.ComponentModel.TypeConverter(typeof(SortTargetConverter))]
				public string SortTarget
				{
					get { return this._realUserSort.SortTarget; }
					set
					{
						if(this._realUserSort.SortTarget != value)
						{
							this._realUserSort.SortTarget = value;
							this.RaiseComponentChanged();
						}
					}
				}
			}
		}
		#endregion

		#region DataOutputPage
		/// <summary>
		/// The "Render As" radios map to DataElementStyle Auto, ElementNormal and AttributeNormal.
		/// A stored style that is none of these three leaves all radios unchecked until the user
		/// picks one.
		/// </summary>
		private sealed class DataOutputPage : TextBoxPageBase
		{
			private readonly RadioButtonEx _autoRenderButton;
			private readonly RadioButtonEx _elementRenderButton;
			private readonly RadioButtonEx _attributeRenderButton;

			private ComponentProperty _dataElementStyle;

			/// <summary>
			/// Write-only; the value goes through a ComponentProperty bound to the TextItem's
			/// "DataElementStyle".
			/// </summary>
			private DataElementStyle DataElementStyle
			{
				set { this._dataElementStyle.SetValue(value); }
			}

			public DataOutputPage(TextItemDesigner designer)
				: base(designer, "DataOutput_Panel")
			{
				// Created before the radios so that RenderAsChangedHandler always has a target.
				this._dataElementStyle = ComponentProperty.Create(this.TextItem, "DataElementStyle");
				using(new SuspendLayoutTransaction(this))
				{
					LabelEx lblRenderAs = new LabelEx(ServiceProvider);
					lblRenderAs.Text = TextBoxSmartPanel.RenderAs;
					lblRenderAs.TextAlign = ContentAlignment.BottomLeft;
					_autoRenderButton = new RadioButtonEx(ServiceProvider);
					_autoRenderButton.Text = CommonSmartPanel.Auto;
					_autoRenderButton.Checked = this.TextItem.DataElementStyle == GrapeCity.ActiveReports.PageReportModel.DataElementStyle.Auto;
					// All three radios share one handler, and each is attached after that radio's
					// initial Checked value is set.
					_autoRenderButton.CheckedChanged += new System.EventHandler(this.RenderAsChangedHandler);
					_autoRenderButton.Indentions = 1;
					_elementRenderButton = new RadioButtonEx(ServiceProvider);
					_elementRenderButton.Text = CommonSmartPanel.Element;
					_elementRenderButton.Checked = this.TextItem.DataElementStyle == GrapeCity.ActiveReports.PageReportModel.DataElementStyle.ElementNormal;
					_elementRenderButton.CheckedChanged += new System.EventHandler(this.RenderAsChangedHandler);
					_elementRenderButton.Indentions = 1;
					_attributeRenderButton = new RadioButtonEx(ServiceProvider);
					_attributeRenderButton.Text = CommonSmartPanel.Attribute;
					_attributeRenderButton.Checked = this.TextItem.DataElementStyle == GrapeCity.ActiveReports.PageReportModel.DataElementStyle.AttributeNormal;
					_attributeRenderButton.CheckedChanged += new System.EventHandler(this.RenderAsChangedHandler);
					_attributeRenderButton.Indentions = 1;
					this.Controls.Add(new ElementNameAndOutputEditor(this.ServiceProvider, this.TextItem));
					this.Controls.Add(lblRenderAs);
					this.Controls.Add(_autoRenderButton);
					this.Controls.Add(_elementRenderButton);
					this.Controls.Add(_attributeRenderButton);
				}
			}

			/// <summary>
			/// The handler ignores the sender and checks the buttons in priority order: Auto, then
			/// Element, then Attribute. It runs for the button losing its check as well as the one
			/// gaining it, each time writing the style of whichever button is checked at that
			/// moment, and it writes nothing when none is.
			/// </summary>
			private void RenderAsChangedHandler(object sender, System.EventArgs e)
			{
				if(_autoRenderButton.Checked)
				{
					this.DataElementStyle = GrapeCity.ActiveReports.PageReportModel.DataElementStyle.Auto;
				}
				else if(_elementRenderButton.Checked)
				{
					this.DataElementStyle = GrapeCity.ActiveReports.PageReportModel.DataElementStyle.ElementNormal;
				}
				else if(_attributeRenderButton.Checked)
				{
					this.DataElementStyle = GrapeCity.ActiveReports.PageReportModel.DataElementStyle.AttributeNormal;
				}
			}

			public override System.Guid UserContext { get { return SmartPanelContexts.TextBoxSPDataOutputContext; } }
		}
		#endregion

		/// <summary>
		/// Common base for these pages. The TextItem, TextBox and TextBoxDesigner views use "as"
		/// casts, so each returns null when the item or designer is of another type; pages test
		/// TextBox for null to tell text boxes apart.
		/// </summary>
		internal class TextBoxPageBase : ReportItemPageBase
		{
			/// <summary>
			/// The short constructor turns formula auto-complete on.
			/// </summary>
			protected TextBoxPageBase(TextItemDesigner designer, string name)
				: this(designer, true, name)
			{
			}

			protected TextBoxPageBase(TextItemDesigner designer, bool allowFormulaAutoComplete, string name)
				: base(designer, allowFormulaAutoComplete, name)
			{
			}

			protected GrapeCity.ActiveReports.PageReportModel.TextItem TextItem
			{
				get { return this.ReportItem as GrapeCity.ActiveReports.PageReportModel.TextItem; }
			}

			protected GrapeCity.ActiveReports.PageReportModel.TextBox TextBox
			{
				get { return this.ReportItem as GrapeCity.ActiveReports.PageReportModel.TextBox; }
			}

			protected TextBoxDesigner TextBoxDesigner
			{
				get { return this.Designer as TextBoxDesigner; }
			}

			/// <summary>
			/// Re-exposes the base Properties typed as PropertyItemProvider, so FormatPage can
			/// write values by name through its indexer.
			/// </summary>
			protected new GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.PropertyItemProvider Properties
			{
				get { return base.Properties; }
			}

			/// <summary>
			/// Notifies the change service with a null member and null old and new values, which
			/// reports only that the TextItem changed. It does nothing when the item is not a
			/// TextItem, has no site, or the site has no change service.
			/// </summary>
			protected void RaiseComponentChanged()
			{
				if(this.TextItem == null || this.TextItem.Site == null)
					return;
				IComponentChangeService ccs = this.TextItem.Site.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
				if(ccs == null)
					return;
				ccs.OnComponentChanged(this.TextItem, null, null, null);
			}
		}

		#region FormatPage
		/// <summary>
		/// Groups format code, spacing, height growth, shrink-to-fit, text direction and writing
		/// mode, upright, angle and minimum condense rate. The StyleDesigner editors write through
		/// their bindings, while CanGrow, CanShrink and ShrinkToFit go through the Properties
		/// provider.
		/// </summary>
		private sealed class FormatPage : TextBoxPageBase
		{
			private readonly FormatEditControl _formatEditor;
			private readonly TypedValueEditor directionEditor;
			private readonly TypedValueEditor modeEditor;
			private readonly TypedValueEditor uprightEditor;
			private readonly CheckBoxEx canIncreaseBox;
			private readonly CheckBoxEx canDecreaseBox;
			private readonly TypedValueEditor angleEditor;
			private readonly CheckBoxEx _shrinkToFit;
			private readonly TypedValueEditor _minCondenseRateEditor;

			public FormatPage(TextItemDesigner designer)
				: base(designer, "Format_Panel")
			{
				using(new SuspendLayoutTransaction(this))
				{
					this._formatEditor = new FormatEditControl(this.ServiceProvider, designer.StyleDesigner);
					this.Controls.Add(this._formatEditor);
					ControlGroupHeadingLabel lblTextBoxHeight = new ControlGroupHeadingLabel(ServiceProvider);
					lblTextBoxHeight.Text = CommonSmartPanel.TextBoxHeight;
					this.Controls.Add(lblTextBoxHeight);
					// CanGrow and CanShrink are offered only when IsFplReport returns false for
					// the text box; otherwise those two fields stay null.
					if(!ReportDesignHelpers.IsFplReport(this.TextBox))
					{
						canIncreaseBox = new CheckBoxEx(this.ServiceProvider);
						canIncreaseBox.Text = CommonSmartPanel.CanIncreaseToAccommodateContents;
						canIncreaseBox.Checked = this.TextBox.CanGrow;
						canIncreaseBox.CheckedChanged += new System.EventHandler(this.canIncreaseBox_CheckedChanged);
						canIncreaseBox.Indentions = 1;
						this.Controls.Add(canIncreaseBox);
						canDecreaseBox = new CheckBoxEx(this.ServiceProvider);
						canDecreaseBox.Text = CommonSmartPanel.CanDescreaseToAccommodateContents;
						canDecreaseBox.Checked = this.TextBox.CanShrink;
						canDecreaseBox.CheckedChanged += new System.EventHandler(this.canDecreaseBox_CheckedChanged);
						canDecreaseBox.Indentions = 1;
						this.Controls.Add(canDecreaseBox);
					}
					// ShrinkToFit is round-tripped through its string form. bool.TryParse accepts
					// only "True" or "False" in any case, and any other expression text leaves
					// the box unchecked.
					bool value;
					bool.TryParse(this.TextBoxDesigner.StyleDesigner.ComputedStyle.ShrinkToFit.ToString(), out value);
					this._shrinkToFit = new CheckBoxEx(this.ServiceProvider)
					{
						Text = CommonSmartPanel.ShrinkToFit,
						Checked = value
					};
					this._shrinkToFit.CheckedChanged += this.ShrinkToFitCheckedChanged;
					this._shrinkToFit.Indentions = 1;
					this.Controls.Add(this._shrinkToFit);

					var lblDirectionAndMode = new ControlGroupHeadingLabel(ServiceProvider);
					lblDirectionAndMode.Text = TextBoxSmartPanel.TextDirectionAndWritingModeTitle;
					var computedStyle = designer.StyleDesigner;
					// The bound property names come from the StyleDesigner's descriptors, as on
					// the alignment page.
					directionEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, TextBoxSmartPanel.Direction, computedStyle, computedStyle.DirectionProperty.Name) { Indentions = 1 };
					modeEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, TextBoxSmartPanel.Mode, computedStyle, computedStyle.WritingModeProperty.Name) { Indentions = 1 };
					uprightEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, TextBoxSmartPanel.Upright, computedStyle, computedStyle.UprightInVerticalTextProperty.Name) { Indentions = 1 };
					this.Controls.Add(lblDirectionAndMode);
					this.Controls.Add(directionEditor);
					this.Controls.Add(modeEditor);
					this.Controls.Add(uprightEditor);
					angleEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, TextBoxSmartPanel.TextboxAngle, computedStyle, computedStyle.AngleProperty.Name) { Indentions = 1 };
					_minCondenseRateEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, TextBoxSmartPanel.MinCondenseRate, computedStyle, computedStyle.MinCondenseRateProperty.Name) { Indentions = 1 };
					this.Controls.Add(angleEditor);
					this.Controls.Add(_minCondenseRateEditor);
				}
			}

			/// <summary>
			/// CanGrow is stored as a plain bool through the Properties indexer.
			/// </summary>
			private void canIncreaseBox_CheckedChanged(object sender, System.EventArgs e)
			{
				this.Properties["CanGrow"] = this.canIncreaseBox.Checked;
			}

			private void canDecreaseBox_CheckedChanged(object sender, System.EventArgs e)
			{
				this.Properties["CanShrink"] = this.canDecreaseBox.Checked;
			}

			private void ShrinkToFitCheckedChanged(object sender, System.EventArgs e)
			{
				// Stores the expression "True" or "False", the text the constructor later parses
				// back with bool.TryParse.
				this.Properties["ShrinkToFit"] = ExpressionInfo.FromString(_shrinkToFit.Checked.ToString());
			}

			public override System.Guid UserContext { get { return SmartPanelContexts.TextBoxSPFormatContext; } }

			/// <summary>
			/// Lays out three spacing and format editors in two columns. Format code and character
			/// spacing stack on the left, and line spacing sits to the right of format code. The
			/// control's height follows the left column.
			/// </summary>
			private sealed class FormatEditControl : DesignerActionContainer
			{
				private readonly TypedValueEditor _formatCodeEditor;
				private readonly TypedValueEditor _lineSpacingEditor;
				private readonly TypedValueEditor _characterSpacingEditor;
				static FormatEditControl()
				{
					GrapeCity.ActiveReports.Tools.EmbeddedResourceManager.InjectTo(new System.Type[]
					{
						typeof(ChartDataSmartPanel),
						typeof(CommonSmartPanel),
						typeof(TextBoxSmartPanel)
					});
				}

				public FormatEditControl(System.IServiceProvider serviceProvider, StyleDesigner styleDesigner)
					: base(serviceProvider, false)
				{
					this._formatCodeEditor = new TypedValueEditor(this.ServiceProvider, LayoutStyle.LabelAbove, ChartDataSmartPanel.FormatCode, styleDesigner, "Format");
					this._lineSpacingEditor = new TypedValueEditor(this.ServiceProvider, LayoutStyle.LabelAbove, CommonSmartPanel.LineSpacing, styleDesigner, "LineSpacing");
					this._characterSpacingEditor = new TypedValueEditor(this.ServiceProvider, LayoutStyle.LabelAbove, TextBoxSmartPanel.CharacterSpacing, styleDesigner, "CharacterSpacing");

					this.Controls.Add(this._formatCodeEditor);
					this.Controls.Add(this._lineSpacingEditor);
					this.Controls.Add(this._characterSpacingEditor);

					// Layout is computed here once and again on every resize, since the column
					// width depends on this control's Width.
					this.ArrangeItems();
				}

				private void ArrangeItems()
				{
					// Example: with Width 300 and gutter 10, itemWidth is 150 - 5 = 145. The line
					// spacing editor's Left becomes the format editor's Right plus 5. With the
					// format editor at Left 0, that is 150, giving columns 0-145 and 150-295.
					var gutter = LayoutUtils.GetGutter(this.ControlRendering, this._formatCodeEditor, this._lineSpacingEditor);
					var itemWidth = this.Width / 2 - gutter / 2;

					this._formatCodeEditor.Width = itemWidth;

					this._characterSpacingEditor.Top = this._formatCodeEditor.Bottom;
					this._characterSpacingEditor.Width = itemWidth;

					this._lineSpacingEditor.Left = this._formatCodeEditor.Right + gutter / 2;
					this._lineSpacingEditor.Width = itemWidth;
					// The height is taken from the left column's bottom only; the right column
					// holds just the line spacing editor, beside format code.
					this.Height = this._characterSpacingEditor.Bottom;
				}

				/// <summary>
				/// Base resize handling runs first, then the columns are recomputed for the new
				/// width.
				/// </summary>
				protected override void OnResize(System.EventArgs e)
				{
					base.OnResize(e);
					this.ArrangeItems();
				}
			}
		}
		#endregion
	}
}
