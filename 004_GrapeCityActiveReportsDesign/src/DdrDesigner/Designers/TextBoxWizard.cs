/*
 * Defines the smart-panel pages for text report items, each a TextBoxPageBase subclass whose
 * constructor builds editors bound to the designer's report item or to its StyleDesigner. Edits
 * reach the report model in three ways: through the bound editors, through ComponentProperty
 * objects written from event handlers, or through a wrapper around the item's UserSort. Each of
 * these routes then reports the change to the site's IComponentChangeService. VisibilityPage and
 * InteractiveSortPage keep an _isInitialized flag so that handlers fired while the constructor
 * sets initial control state do not write back to the model. Each page exposes a Guid UserContext
 * from SmartPanelContexts.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	using System;
	using System.ComponentModel;
	using System.ComponentModel.Design;
	using System.Resources;
	using GrapeCity.Enterprise.Data.Expressions;
	using GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog.Editor;
	using GrapeCity.ActiveReports.Design.Controls;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
	using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
	using GrapeCity.ActiveReports.Design.Resources;
	using GrapeCity.ActiveReports.Design.Win.Internal;
	using GrapeCity.ActiveReports.PageReportModel;
	using GrapeCity.ActiveReports.Tools;
	using Label = GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls.LabelEx;
	using Label1 = GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls.LabelEx;
	using RadioButton = GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls.RadioButtonEx;

	internal static partial class TextBoxWizard
	{
		/// <summary>
		/// Page with text alignment and padding editors; it reports the same UserContext as
		/// FormatPage.
		/// </summary>
		private sealed class AlignmentPage : TextBoxPageBase
		{
			/// <summary>
			/// Runs once, before the first AlignmentPage is built and before TextBoxSmartPanel
			/// strings are read below.
			/// </summary>
			static AlignmentPage()
			{
				EmbeddedResourceManager.InjectTo(typeof(TextBoxSmartPanel));
			}

			public AlignmentPage(TextItemDesigner designer)
				: base(designer, "Alignment_Panel")
			{
				using(new SuspendLayoutTransaction(this))
				{
					// Both the alignment and the padding editors edit the same style designer, so
					// their changes land on one style.
					var styleDesigner = designer.StyleDesigner;

					// Alignment
					if(designer.ReportItem is CheckBox == false)
					{
						// Alignment
						ControlGroupHeadingLabel labelAlignment = new ControlGroupHeadingLabel(ServiceProvider)
						{
							Text = TextBoxSmartPanel.TextBoxSmartPanelAlignmentTitle
						};
						this.Controls.Add(labelAlignment);

						// The editor is bound by property name to TextAlign and VerticalAlign,
						// taken from the style designer instead of literal strings.
						AlignmentEditor alignmentEditor = new AlignmentEditor(ServiceProvider, styleDesigner, styleDesigner.TextAlignProperty.Name, styleDesigner.VerticalAlignProperty.Name, true, true);
						this.Controls.Add(alignmentEditor);
					}

					// Padding
					ControlGroupHeadingLabel paddingTitle = new ControlGroupHeadingLabel(ServiceProvider)
					{
						Text = TextBoxSmartPanel.PaddingEditorTitle
					};
					var labelPadding = paddingTitle;
					Controls.Add(labelPadding);

					PaddingEditControl paddingEditor = new PaddingEditControl(ServiceProvider, styleDesigner);
					this.Controls.Add(paddingEditor);
				}
			}

			public override Guid UserContext
			{
				get
				{
					return SmartPanelContexts.TextBoxSPFormatContext;
				}
			}
		}

		private sealed class GeneralPage : TextBoxPageBase
		{
			/// <summary>
			/// Page with the item's name and tooltip and, depending on the item type, its Value or
			/// Text.
			/// </summary>
			public GeneralPage(TextItemDesigner actionProvider)
				: base(actionProvider, "General_Panel")
			{
				// TextBox is an 'as' cast, so it is null for any other text item type.
				bool isTextBox = TextBox != null;
				using(new SuspendLayoutTransaction(this, true))
				{
					// A TextBox edits its "Value" property under the Value label; other text items
					// edit "Text" under the Text label.
					TypedValueEditor textOrValueControl = isTextBox ?
						new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, CommonSmartPanel.ValueLabel, TextItem, "Value") :
						new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, CommonSmartPanel.TextLabel, TextItem, "Text");

					// The name and tooltip editor is added before the value editor.
					this.Controls.Add(new ReportItemNameAndToolTipEditor(ServiceProvider, this.ReportItem));
					this.Controls.Add(textOrValueControl);
				}
			}

			public override Guid UserContext
			{
				get
				{
					return SmartPanelContexts.TextBoxSPGeneralContext;
				}
			}
		}

		private sealed class NavigationPage : TextBoxPageBase
		{
			public NavigationPage(TextBoxDesigner designer)
				:base(designer, "Navigation_Panel")
			{
				// The editor is created before the layout scope and only added to Controls inside
				// it.
				DocumentMapLabelBookmarkIdAction documentMapLabelBookmarkIdAction = new DocumentMapLabelBookmarkIdAction(ServiceProvider, this.ReportItem);
				using(SuspendLayoutTransaction.Create(this))
				{
					Controls.Add(documentMapLabelBookmarkIdAction);
				}
			}

			public override Guid UserContext
			{
				get
				{
					return SmartPanelContexts.TextBoxSPNavigationContext;
				}
			}
		}

		/// <summary>
		/// Control group that holds one ActionEditor for the component's Action; ActionPage places
		/// it on a page.
		/// </summary>
		internal class ActionGroup : SmartPanelControlGroupingBase
		{
			public ActionGroup(IServiceProvider serviceProvider, ReportItem component)
				: base(serviceProvider, component)
			{
			}

			/// <summary>
			/// The 'is' test is also false for a null component, in which case no editor is added.
			/// </summary>
			protected override void InitializeComponent()
			{
				base.InitializeComponent();
				if(_component is ReportItem)
				{
					ActionEditor actionEditor = new ActionEditor(this.ServiceProvider, new DesignAction(Component as ReportItem, (Component as ReportItem).Action));
					this.Controls.Add(actionEditor);
				}
			}
		}

		/// <summary>
		/// Shares the "Navigation_Panel" key and the navigation UserContext with NavigationPage,
		/// but accepts any TextItemDesigner.
		/// </summary>
		private sealed class ActionPage : TextBoxPageBase
		{
			public ActionPage(TextItemDesigner designer)
				:base(designer, "Navigation_Panel")
			{
				ActionGroup actionGroup = new ActionGroup(ServiceProvider, ReportItem);
				using(SuspendLayoutTransaction.Create(this))
				{
					Controls.Add(actionGroup);
				}
			}

			public override Guid UserContext
			{
				get
				{
					return SmartPanelContexts.TextBoxSPNavigationContext;
				}
			}
		}

		private sealed partial class VisibilityPage : TextBoxPageBase
		{
			public VisibilityPage(TextItemDesigner designer)
				:base(designer, "Visibility_Panel")
			{
				// The flag stays false until every control has its initial state, so the guarded
				// handlers ignore the CheckedChanged events raised below.
				_isInitialized = false;
				bool isNotTextBox = TextBox == null;
				using(SuspendLayoutTransaction.Create(this))
				{
					VisibilityEditor visibilityEditor = new VisibilityEditor(ServiceProvider, new VisibilityWrapper(ReportItem.Visibility, ReportItem));
					base.Controls.Add(visibilityEditor);

					// For an item that is not a TextBox the constructor returns here: only the
					// visibility editor is shown, no toggle controls exist and _isInitialized
					// stays false.
					if(isNotTextBox)
						return;

					// We need to add controls for toggle image properties
					// to specify Initial State which is an expression
					_toggleImageExpressionButton = new RadioButton(ServiceProvider);
					_toggleImageExpandedButton = new RadioButton(ServiceProvider);
					_toggleImageCollapsedButton = new RadioButton(ServiceProvider);
					// Writes to the toggle image's InitialState go through this ComponentProperty;
					// the ToggleImageState setter uses it.
					_toggleImageState = ComponentProperty.Create(TextBox.ToggleImage, "InitialState");
					_toggleImageEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel, string.Empty, _toggleImageState);
					var toggleImageEditor = new AssociatedControlGroup(_toggleImageExpressionButton, _toggleImageEditor, ServiceProvider);
					var expressionLabel = new Label1(ServiceProvider, null) { Text = CommonSmartPanel.InitialToggleImage };
					var toggleImage = TextBox.ToggleImage;
					_toggleImageExpandedButton.Text = CommonSmartPanel.Expanded;
					// Match is case-insensitive on the expression text: "True" or "true" checks
					// Expanded, "False" checks Collapsed.
					_toggleImageExpandedButton.Checked = toggleImage.InitialState.Expression.ToLower() == bool.TrueString.ToLower();
					_toggleImageExpandedButton.CheckedChanged += toggleImageExpandedButton_CheckedChanged;
					_toggleImageExpandedButton.Indentions = 1;
					_toggleImageCollapsedButton.Text = CommonSmartPanel.Collapsed;
					_toggleImageCollapsedButton.Checked = toggleImage.InitialState.Expression.ToLower() == bool.FalseString.ToLower();
					_toggleImageCollapsedButton.CheckedChanged += toggleImageCollapsedButton_CheckedChanged;
					_toggleImageCollapsedButton.Indentions = 1;
					_toggleImageExpressionButton.Text = CommonSmartPanel.Expression;
					// Anything else, such as a field expression, selects the Expression option,
					// enables the editor and loads the current expression into it.
					_toggleImageExpressionButton.Checked = !_toggleImageExpandedButton.Checked && !_toggleImageCollapsedButton.Checked;
					_toggleImageExpressionButton.CheckedChanged += toggleImageExpressionButton_CheckedChanged;
					_toggleImageEditor.Enabled = _toggleImageExpressionButton.Checked;
					if(_toggleImageEditor.Enabled)
					{
						_toggleImageEditor.ValueAsExpression = toggleImage.InitialState;
					}
					_toggleImageEditor.ValueChanged += toggleImageEditor_ValueChanged;
					toggleImageEditor.Indentions = 1;

					this.Controls.Add(expressionLabel);
					this.Controls.Add(_toggleImageExpandedButton);
					this.Controls.Add(_toggleImageCollapsedButton);
					this.Controls.Add(toggleImageEditor);
				}
				_isInitialized = true;
			}

			/// <summary>
			/// Write-only: stores the expression on InitialState and then notifies the change
			/// service about the text item.
			/// </summary>
			private ExpressionInfo ToggleImageState
			{
				set
				{
					_toggleImageState.SetValue(value);
					this.RaiseComponentChanged();
				}
			}

			/// <summary>
			/// Choosing Expression writes the current InitialState back unchanged and clears the
			/// fixed options; unchecking it only disables the editor.
			/// </summary>
			private void toggleImageExpressionButton_CheckedChanged(object sender, EventArgs e)
			{
				if(_isInitialized == false) return;
				_toggleImageEditor.Enabled = _toggleImageExpressionButton.Checked;
				if(_toggleImageExpressionButton.Checked)
				{
					ToggleImageState = TextBox.ToggleImage.InitialState;
					// Unchecking the other buttons fires their handlers, which act only when their
					// own button is checked.
					_toggleImageCollapsedButton.Checked = _toggleImageExpandedButton.Checked = false;
				}
			}

			/// <summary>
			/// Choosing Expanded stores the literal "True" (bool.ToString()) as InitialState.
			/// </summary>
			private void toggleImageExpandedButton_CheckedChanged(object sender, EventArgs e)
			{
				if(_toggleImageExpandedButton.Checked)
				{
					var expanded = true;
					ToggleImageState = ExpressionInfo.FromString(expanded.ToString());
					// The Expression button is unchecked before the editor is cleared, so if
					// clearing raises ValueChanged, that handler skips the write and the empty
					// expression does not replace "True".
					_toggleImageExpressionButton.Checked = _toggleImageCollapsedButton.Checked = _toggleImageEditor.Enabled = false;
					_toggleImageEditor.ValueAsExpression = ExpressionInfo.FromString(string.Empty);
				}
			}

			/// <summary>
			/// Same as the Expanded handler but stores "False".
			/// </summary>
			private void toggleImageCollapsedButton_CheckedChanged(object sender, EventArgs e)
			{
				if(_isInitialized == false) return;
				if(_toggleImageCollapsedButton.Checked)
				{
					var expanded = false;
					ToggleImageState = ExpressionInfo.FromString(expanded.ToString());
					_toggleImageExpressionButton.Checked = _toggleImageExpandedButton.Checked = _toggleImageEditor.Enabled = false;
					_toggleImageEditor.ValueAsExpression = ExpressionInfo.FromString(string.Empty);
				}
			}

			/// <summary>
			/// Typed expressions reach the model only while the Expression option is selected.
			/// </summary>
			private void toggleImageEditor_ValueChanged(object sender, EventArgs e)
			{
				if(_isInitialized == false) return;
				if(_toggleImageExpressionButton.Checked)
				{
					ToggleImageState = _toggleImageEditor.ValueAsExpression;
				}
			}

			public override Guid UserContext
			{
				get
				{
					return SmartPanelContexts.TextBoxSPVisibilityContext;
				}
			}
		}

		private sealed class AppearancePage : TextBoxPageBase
		{
			public AppearancePage(TextItemDesigner designer)
				: base(designer, "Appearance_Panel")
			{
				using(new SuspendLayoutTransaction(this, true))
				{
					// Border
					StyleBorderEditor styleBorderEditor = new StyleBorderEditor(ServiceProvider, Designer.StyleDesigner, ReportItem);
					this.Controls.Add(styleBorderEditor);
	
					// Background
					Controls.Add(new StyleBackgroundEditor(ServiceProvider, Designer.StyleDesigner, ReportItem));
				}
			}

			public override Guid UserContext
			{
				get
				{
					return SmartPanelContexts.TextBoxSPAppearanceContext;
				}
			}
		}

		private sealed class FontPage : TextBoxPageBase
		{
			public FontPage(TextItemDesigner actionProvider)
				: base(actionProvider, "Font_Panel")
			{
				using(new SuspendLayoutTransaction(this))
				{
					Controls.Add(new StyleFontEditor(ServiceProvider, actionProvider.StyleDesigner, ReportItem)
						{
							Dock = System.Windows.Forms.DockStyle.Fill
						});
				}
			}

			public override Guid UserContext
			{
				get
				{
					return SmartPanelContexts.TextBoxSPFontContext;
				}
			}
		}

		private sealed partial class InteractiveSortPage : TextBoxPageBase
		{
			private sealed partial class UserSortWrapper
			{
				/// <summary>
				/// Wraps the item's UserSort so each property write is also reported for the owning
				/// TextBox; a wrapper made with a null owner only holds values.
				/// </summary>
				public UserSortWrapper(UserSort userSort, TextBox owner)
				{
					this._realUserSort = userSort;
					this._owner = owner;
				}

				/// <summary>
				/// Returns silently when there is no owner, the owner is not sited or no change
				/// service is available; member, old and new value are passed as null.
				/// </summary>
				private void RaiseComponentChanged()
				{
					if(_owner == null || _owner.Site == null) return;
					
					IComponentChangeService componentChangeService = _owner.Site.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
					if(componentChangeService == null) return;

					componentChangeService.OnComponentChanged(_owner, null, null, null);
				}

				[TypeConverter(typeof(FieldsListVariantExpressionInfoConverter))]
				public ExpressionInfo SortExpression
				{
					get
					{
						return _realUserSort.SortExpression;
					}
					set
					{
						// Writes and notifies only when the value differs, so assigning the same
						// value raises no change.
						if(_realUserSort.SortExpression != value)
						{
							_realUserSort.SortExpression = value;
							RaiseComponentChanged();
						}
					}
				}

				[TypeConverter(typeof(SortExpressionScopeConverter))]
				public string SortExpressionScope
				{
					get
					{
						return _realUserSort.SortExpressionScope;
					}
					set
					{
						if(_realUserSort.SortExpressionScope != value)
						{
							_realUserSort.SortExpressionScope = value;
							RaiseComponentChanged();
						}
					}
				}

				[TypeConverter(typeof(SortTargetConverter))]
				public string SortTarget
				{
					get
					{
						return _realUserSort.SortTarget;
					}
					set
					{
						if(_realUserSort.SortTarget != value)
						{
							_realUserSort.SortTarget = value;
							RaiseComponentChanged();
						}
					}
				}
			}

			/// <summary>
			/// The active wrapper edits the TextBox's own UserSort and reports changes for that
			/// TextBox.
			/// </summary>
			public InteractiveSortPage(TextBoxDesigner designer)
				: base(designer, "InteractiveSort_Panel")
			{
				_activeUserSort = new UserSortWrapper(this.TextBox.UserSort, this.TextBox); 

				// UpdateUI sets checked and enabled state on the page's controls, so it runs after
				// Initialize.
				Initialize();
				UpdateUI();

				// Set last, so CheckedChanged events raised by UpdateUI are ignored by the
				// handlers and do not write to the model.
				_isInitialized = true;
			}

			/// <summary>
			/// Detaches the handlers from the check box and the four radio buttons; each is tested
			/// for null first.
			/// </summary>
			protected override void Dispose(bool disposing)
			{
				if(disposing)
				{
					if(_chkAddInteractiveSort != null)
					{
						_chkAddInteractiveSort.CheckedChanged -= this.OnAddInteractiveSortCheckedChanged;
					}
					if(_rbSortTargetCurrent != null)
					{
						_rbSortTargetCurrent.CheckedChanged -= this.OnSortTargetCurrentCheckedChanged;
					}
					if(_rbSortTargetChoose != null)
					{
						_rbSortTargetChoose.CheckedChanged -= this.OnSortTargetChooseCheckedChanged;
					}
					if(_rbSortScopeCurrent != null)
					{
						_rbSortScopeCurrent.CheckedChanged -= this.OnSortScopeCurrentCheckedChanged;
					}
					if(_rbSortScopeChoose != null)
					{
						_rbSortScopeChoose.CheckedChanged -= this.OnSortScopeChooseCheckedChanged;
					}
				}

				base.Dispose(disposing);
			}

			/// <summary>
			/// Unchecking saves the three sort values into a detached cache and clears them on the
			/// model; checking again restores them if a cache exists.
			/// </summary>
			private void OnAddInteractiveSortCheckedChanged(object sender, EventArgs e)
			{
				if(!this._isInitialized) return;

				if(_chkAddInteractiveSort.Checked)
				{
					// Example: with SortTarget "table1", unchecking stores "table1" in the cache
					// and writes "" to the model; checking again writes "table1" back.
					if(_cachedUserSort != null)
					{
						_activeUserSort.SortExpression = _cachedUserSort.SortExpression;
						_activeUserSort.SortExpressionScope = _cachedUserSort.SortExpressionScope;
						_activeUserSort.SortTarget = _cachedUserSort.SortTarget;
					}
					SetControlEnabledState(true);
				}
				else
				{
					// The cache wraps a new UserSort with a null owner, so later writes to it
					// raise no component change.
					_cachedUserSort = new UserSortWrapper(new UserSort
					{
						SortExpression = _activeUserSort.SortExpression,
						SortExpressionScope = _activeUserSort.SortExpressionScope,
						SortTarget = _activeUserSort.SortTarget
					}, null);
					// An empty SortExpression is what UpdateUI treats as no interactive sort.
					_activeUserSort.SortExpression = ExpressionInfo.FromString(string.Empty);
					_activeUserSort.SortExpressionScope = string.Empty;
					_activeUserSort.SortTarget = string.Empty;
					SetControlEnabledState(false);
				}
			}

			/// <summary>
			/// An empty SortTarget stands for the current target, matching UpdateUI, which selects
			/// Choose only for a non-empty value.
			/// </summary>
			private void OnSortTargetCurrentCheckedChanged(object sender, EventArgs e)
			{
				if(!this._isInitialized) return;

				if(_rbSortTargetCurrent.Checked)
				{
					_rbSortTargetChoose.Checked = false;
					_tveSortTarget.Enabled = false;
					_activeUserSort.SortTarget = string.Empty;
				}
			}

			private void OnSortTargetChooseCheckedChanged(object sender, EventArgs e)
			{
				if(!this._isInitialized) return;

				if(_rbSortTargetChoose.Checked)
				{
					_rbSortTargetCurrent.Checked = false;
					_tveSortTarget.Enabled = true;
					// Convert.ToString turns a null editor value into an empty string, so choosing
					// with an empty editor leaves SortTarget empty.
					_activeUserSort.SortTarget = Convert.ToString(_tveSortTarget.Value);
				}
			}

			/// <summary>
			/// An empty SortExpressionScope stands for the current scope, as with the sort target.
			/// </summary>
			private void OnSortScopeCurrentCheckedChanged(object sender, EventArgs e)
			{
				if(!this._isInitialized) return;

				if(_rbSortScopeCurrent.Checked)
				{
					_rbSortScopeChoose.Checked = false;
					_tveSortScope.Enabled = false;
					_activeUserSort.SortExpressionScope = string.Empty;
				}
			}

			private void OnSortScopeChooseCheckedChanged(object sender, EventArgs e)
			{
				if(!this._isInitialized) return;

				if(_rbSortScopeChoose.Checked)
				{
					_rbSortScopeCurrent.Checked = false;
					_tveSortScope.Enabled = true;
					_activeUserSort.SortExpressionScope = Convert.ToString(_tveSortScope.Value);
				}
			}

			/// <summary>
			/// Sets the controls from the model: an empty sort expression only disables the
			/// controls; otherwise the check box is checked and Choose is selected for each
			/// non-empty target or scope.
			/// </summary>
			private void UpdateUI()
			{
				if(DesignerHelper.IsEmptyExpression(_activeUserSort.SortExpression))
				{
					SetControlEnabledState(false);
				}
				else
				{	
					_chkAddInteractiveSort.Checked = true;
					SetControlEnabledState(true);

					if(!string.IsNullOrEmpty(_activeUserSort.SortTarget))
					{
						_rbSortTargetChoose.Checked = true;
						_rbSortTargetCurrent.Checked = false;
						_tveSortTarget.Enabled = true;
					}

					if(!string.IsNullOrEmpty(_activeUserSort.SortExpressionScope))
					{
						_rbSortScopeChoose.Checked = true;
						_rbSortScopeCurrent.Checked = false;
						_tveSortScope.Enabled = true;
					}
				}
			}

			/// <summary>
			/// Toggles the sort expression editor and both target and scope groups together.
			/// </summary>
			private void SetControlEnabledState(bool enable)
			{
				_tveSortExpression.Enabled = enable;
				_lblSortTarget.Enabled = enable;
				_rbSortTargetCurrent.Enabled = enable;
				_sortTargetControlGroup.Enabled = enable;
				_lblSortScope.Enabled = enable;
				_rbSortScopeCurrent.Enabled = enable;
				_sortScopeControlGroup.Enabled = enable;
			}

			public override Guid UserContext
			{
				get
				{
					return SmartPanelContexts.TextBoxSPInteractiveSortContext;
				}
			}
		}

		private sealed partial class DataOutputPage : TextBoxPageBase
		{
			/// <summary>
			/// Write-only member that hides the base name and sends the value through the
			/// ComponentProperty for the item's DataElementStyle.
			/// </summary>
			private new DataElementStyle DataElementStyle
			{
				set
				{
					_dataElementStyle.SetValue(value);
				}
			}
			
			public DataOutputPage(TextItemDesigner designer)
				: base(designer, "DataOutput_Panel")
			{
				// The ComponentProperty is created before the radio buttons, whose handler writes
				// through it.
				_dataElementStyle = ComponentProperty.Create(TextItem, "DataElementStyle");

				using(new SuspendLayoutTransaction(this))
				{
					Label labelRenderAs = new Label(ServiceProvider, null) {
						Text = TextBoxSmartPanel.RenderAs,
						TextAlign = System.Drawing.ContentAlignment.MiddleLeft
					};
					// Each button's initial Checked value is set before its handler is attached,
					// so building the page writes nothing.
					_autoRenderButton = new RadioButton(ServiceProvider)
					{
						Text = CommonSmartPanel.Auto,
						Checked = TextItem.DataElementStyle == DataElementStyle.Auto
					};
					_autoRenderButton.CheckedChanged += RenderAsChangedHandler;
					_autoRenderButton.Indentions = 1;
					_elementRenderButton = new RadioButton(ServiceProvider)
					{
						Text = CommonSmartPanel.Element,
						Checked = TextItem.DataElementStyle == DataElementStyle.Element
					};
					_elementRenderButton.CheckedChanged += RenderAsChangedHandler;
					_elementRenderButton.Indentions = 1;
					_attributeRenderButton = new RadioButton(ServiceProvider)
					{
						Text = CommonSmartPanel.Attribute,
						Checked = TextItem.DataElementStyle == DataElementStyle.Attribute
					};
					_attributeRenderButton.CheckedChanged += RenderAsChangedHandler;
					_attributeRenderButton.Indentions = 1;

					this.Controls.Add(new ElementNameAndOutputEditor(ServiceProvider, TextItem));
					this.Controls.Add(labelRenderAs);
					this.Controls.Add(_autoRenderButton);
					this.Controls.Add(_elementRenderButton);
					this.Controls.Add(_attributeRenderButton);
				}
			}

			/// <summary>
			/// Runs for every button whose state changes and writes the value of whichever button
			/// is checked at that moment; with none checked, nothing is written.
			/// </summary>
			private void RenderAsChangedHandler(object sender, EventArgs e)
			{
				if(_autoRenderButton.Checked)
				{
					this.DataElementStyle = DataElementStyle.Auto;
				}
				else if(_elementRenderButton.Checked)
				{
					this.DataElementStyle = DataElementStyle.Element;
				}
				else if(_attributeRenderButton.Checked)
				{
					this.DataElementStyle = DataElementStyle.Attribute;
				}
			}

			public override Guid UserContext
			{
				get
				{
					return SmartPanelContexts.TextBoxSPDataOutputContext;
				}
			}
		}

		/// <summary>
		/// Base class for all pages here, giving typed views of the designer's report item and a
		/// change notification tied to the text item.
		/// </summary>
		internal class TextBoxPageBase : ReportItemPageBase
		{
			/// <summary>
			/// Passes true for component initialization.
			/// </summary>
			protected TextBoxPageBase(TextItemDesigner designer, string keyName)
				: this(designer, true, keyName)
			{
			}

			protected TextBoxPageBase(TextItemDesigner designer, bool intializeComponent, string keyName)
				: base(designer, intializeComponent, keyName)
			{
			}

			/// <summary>
			/// Null when the report item is not a TextItem; the TextBox and TextBoxDesigner
			/// properties below are 'as' casts in the same way.
			/// </summary>
			protected TextItem TextItem
			{
				get { return ReportItem as TextItem; }
			}

			protected TextBox TextBox
			{
				get { return ReportItem as TextBox; }
			}

			protected TextBoxDesigner TextBoxDesigner
			{
				get { return Designer as TextBoxDesigner; }
			}

			protected new PropertyItemProvider Properties
			{
				get
				{
					return base.Properties;
				}
			}

			/// <summary>
			/// Hides the base method and reports the change for TextItem, doing nothing when it is
			/// null, unsited or no change service is found.
			/// </summary>
			protected new void RaiseComponentChanged()
			{
				if(TextItem == null || TextItem.Site == null) return;
				IComponentChangeService componentChangeService = TextItem.Site.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
				if(componentChangeService == null) return;
				
				componentChangeService.OnComponentChanged(TextItem, null, null, null);
			}
		}

		private sealed partial class FormatPage : TextBoxPageBase
		{
			private sealed partial class FormatEditControl : DesignerActionContainer
			{
				/// <summary>
				/// Runs once before any FormatEditControl is built and before the three resource
				/// classes' strings are read.
				/// </summary>
				static FormatEditControl()
				{
					EmbeddedResourceManager.InjectTo(typeof(ChartDataSmartPanel), typeof(CommonSmartPanel), typeof(TextBoxSmartPanel)); 
				}

				public FormatEditControl(IServiceProvider serviceProvider, StyleDesigner styleDesigner)
					: base(serviceProvider, false)
				{
					// The three editors are bound by name to the style designer's Format,
					// LineSpacing and CharacterSpacing properties.
					_formatCodeEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, ChartDataSmartPanel.FormatCode, styleDesigner, "Format");
					_lineSpacingEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, CommonSmartPanel.LineSpacing, styleDesigner, "LineSpacing");
					_characterSpacingEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, TextBoxSmartPanel.CharacterSpacing, styleDesigner, "CharacterSpacing");

					this.Controls.Add(_formatCodeEditor);
					this.Controls.Add(_lineSpacingEditor);
					this.Controls.Add(_characterSpacingEditor);

					// Lays the editors out once here and again on every resize.
					ArrangeItems();
				}

				/// <summary>
				/// Two-column layout: format code top left, line spacing top right, character
				/// spacing under format code, with height fitted to the last editor.
				/// </summary>
				private void ArrangeItems()
				{
					int gutter = LayoutUtils.GetGutter(ControlRendering, _formatCodeEditor, _lineSpacingEditor);
					// Example: Width 300 and gutter 10 give 300/2 - 10/2 = 145 per column; with
					// integer division Width 301 and gutter 9 give 150 - 4 = 146.
					int halfContainerWidth = base.Width/2 - gutter/2;
					_formatCodeEditor.Width = halfContainerWidth;
					_characterSpacingEditor.Top = _formatCodeEditor.Bottom;
					_characterSpacingEditor.Width = halfContainerWidth;
					// With format code spanning 0 to 145 and a gutter of 10, line spacing starts
					// at 150 and ends at 295.
					_lineSpacingEditor.Left = _formatCodeEditor.Right + gutter/2;
					_lineSpacingEditor.Width = halfContainerWidth;
					Height = _characterSpacingEditor.Bottom;
				}

				protected override void OnResize(EventArgs e)
				{
					base.OnResize(e);
					ArrangeItems();	
				}
			}

			private void canIncreaseBox_CheckedChanged(object sender, EventArgs e)
			{
				// CanGrow and CanShrink are written as plain booleans through the property
				// provider.
				this.Properties["CanGrow"] = canIncreaseBox.Checked;
			}

			private void canDecreaseBox_CheckedChanged(object sender, EventArgs e)
			{
				this.Properties["CanShrink"] = canDecreaseBox.Checked;
			}

			private void ShrinkToFitCheckedChanged(object sender, EventArgs e)
			{
				// ShrinkToFit is written as an expression, so the boolean becomes the text "True"
				// or "False".
				this.Properties["ShrinkToFit"] = ExpressionInfo.FromString(_shrinkToFit.Checked.ToString());
			}

			public override Guid UserContext
			{
				get
				{
					// Shares the format UserContext with AlignmentPage.
					return SmartPanelContexts.TextBoxSPFormatContext;
				}
			}
		}
	}
}
