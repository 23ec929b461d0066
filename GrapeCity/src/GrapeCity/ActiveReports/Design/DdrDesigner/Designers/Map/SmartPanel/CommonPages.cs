/*
 * Builds several smart-panel pages, each deriving from ItemBasePage and filling its controls in
 * InitializeControls from the designer it receives. The navigation page is the most involved. A
 * combo box of action types writes the designer's ActionType and selects the matching page of a
 * tab control, one page per action type. When the binding context changes, the combo box is set
 * again from the designer. The font, visibility and data-output pages each place one editor, and
 * the visibility page wraps the designer's Hidden property so that its editor never reads null.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common.SmartPanel;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common.SmartPanel.Base;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using Attribute = System.Attribute;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map.SmartPanel
{
	internal static class CommonPages
	{
		public class NavigationPage: ItemBasePage<ActionDesigner>
		{
			public NavigationPage(IServiceProvider serviceProvider) : base(serviceProvider, "Navigation_Panel") {}

			private TabControlEx _actionTabControl;
			private TabPage _noneTabPage;
			private TabPage _bookmarkTabPage;
			private TabPage _hyperlinkTabPage;
			private TabPage _sliceTabPage;
			private TabPage _applyParametersTabPage;
			private TabPage _drillthroughTabPage;
			private ComboBoxEx _actionTypeComboBox;
			/// <summary>
			/// Kept so the combo-box handler and OnBindingContextChanged can read and write the
			/// action type after initialization.
			/// </summary>
			private ActionDesigner _designer;

			protected override void InitializeControls(Control.ControlCollection controls, ActionDesigner designer)
			{
				_designer = designer;
				var serviceProvider = ServiceProvider;
				// A List rather than an array, because the Slice and ApplyParameters entries are
				// appended further down. The combo box shows Title and yields Type as its
				// SelectedValue.
				var actionTypes = new List<object>(new[] {
					new {Title = Design.Resources.CommonResources.ActionRootConverter_None, Type = DesignActionType.None},
					new {Title = Design.Resources.CommonResources.ActionRootConverter_Drillthrough, Type = DesignActionType.Drillthrough},
					new {Title = Design.Resources.CommonResources.ActionRootConverter_Bookmark, Type = DesignActionType.Bookmark},
					new {Title = Design.Resources.CommonResources.ActionRootConverter_Hyperlink, Type = DesignActionType.Hyperlink}
				});
				_actionTypeComboBox = new ComboBoxEx(ServiceProvider)
				{
					DataSource = actionTypes,
					ValueMember = "Type",
					DisplayMember = "Title",
					DropDownStyle = ComboBoxStyle.DropDownList,
					Margin = new Padding(0),
					Padding = new Padding(0)
				};
				_actionTypeComboBox.SelectedValueChanged += ActionTypeComboBoxOnSelectedValueChanged;

				var reportEditor = new TypedValueEditor(serviceProvider, LayoutStyle.LabelAbove, Design.Resources.CommonSmartPanel.ActionEditor_ReportLabel, designer, designer.ReportNameProperty.Name) { Indentions = 0 };
				var parameters = new ParameterEditor(serviceProvider, designer.Parameters) { Indentions = 0, Height = 150 };
				var bookmarkEditor = new TypedValueEditor(serviceProvider, LayoutStyle.LabelAbove, Design.Resources.CommonSmartPanel.ActionEditor_BookmarkLabel, designer, designer.BookmarkProperty.Name) { Indentions = 0 };
				var urlEditor = new TypedValueEditor(serviceProvider, LayoutStyle.LabelAbove, Design.Resources.CommonSmartPanel.ActionEditor_HyperlinkLabel, designer, designer.HyperlinkProperty.Name) { Indentions = 0 };

				_actionTabControl = new TabControlEx(ServiceProvider) {
					TabAppearance = TabAppearanceEx.None
				};

				// The None page holds no editors, so choosing None shows an empty area below the
				// combo box.
				_noneTabPage = _actionTabControl.AddTabPage(Design.Resources.CommonSmartPanel.JumpToReport);
				// Drillthrough needs both the target report name and the parameter list passed to
				// it, so both editors share this page.
				_drillthroughTabPage = _actionTabControl.AddTabPage(Design.Resources.CommonSmartPanel.JumpToReport, reportEditor, parameters);
				_bookmarkTabPage = _actionTabControl.AddTabPage(Design.Resources.CommonSmartPanel.JumpToBookmark, bookmarkEditor);
				_hyperlinkTabPage = _actionTabControl.AddTabPage(Design.Resources.CommonSmartPanel.JumpToUrl, urlEditor);

				var reportDesigner = GetReportDesigner();
				// Slice support depends on the report designer. A null designer (no PageReport
				// root) counts as disabled. In that case _sliceTabPage stays null and no Slice
				// entry is offered, so the handler can't select it.
				if (reportDesigner?.SlicersEnabled ?? false)
				{
					var sliceEditor = new SliceActionEditor(serviceProvider, designer.Slice);
					_sliceTabPage = _actionTabControl.AddTabPage(Design.Resources.CommonSmartPanel.SliceAction, sliceEditor);

					actionTypes.Add(new {Title = Design.Resources.CommonResources.ActionRootConverter_Slice, Type = DesignActionType.Slice});
				}

				var applyParametersEditor = new ApplyParametersActionEditor(serviceProvider, designer.ApplyParameters);
				_applyParametersTabPage = _actionTabControl.AddTabPage(Design.Resources.CommonResources.ActionRootConverter_ApplyParameters, applyParametersEditor);

				// Added unconditionally and last. The combo order is therefore None, Drillthrough,
				// Bookmark, Hyperlink, then Slice when enabled, then ApplyParameters.
				actionTypes.Add(new {Title = Design.Resources.CommonResources.ActionRootConverter_ApplyParameters, Type = DesignActionType.ApplyParameters});

				AutoScroll = true;
				Controls.Add(Stack(0, true, new ControlGroupHeadingLabel(serviceProvider) { Text = Design.Resources.CommonSmartPanel.ActionCaption }, _actionTypeComboBox, _actionTabControl));
			}

			/// <summary>
			/// Finds the designer of the report owned by the root PageReport. It returns null when
			/// the root isn't a PageReport or has no Report. The cast assumes that designer is a
			/// ReportDesigner.
			/// </summary>
			private ReportDesigner GetReportDesigner()
			{
				var designerHost = (System.ComponentModel.Design.IDesignerHost)ServiceProvider.GetService(typeof(System.ComponentModel.Design.IDesignerHost));
				var report = (designerHost.RootComponent as PageReport)?.Report;
				if (report == null)
				{
					return null;
				}
				return (ReportDesigner)designerHost.GetDesigner(report);
			}

			/// <summary>
			/// Rebinding can reset the combo box's selection. Detaching the handler around the base
			/// call keeps those transient values from being written into the designer. Setting
			/// SelectedValue afterwards fires the handler once with the designer's own type, which
			/// selects the right tab.
			/// </summary>
			protected override void OnBindingContextChanged(EventArgs e)
			{
				_actionTypeComboBox.SelectedValueChanged -= ActionTypeComboBoxOnSelectedValueChanged;
				base.OnBindingContextChanged(e);
				_actionTypeComboBox.SelectedValueChanged += ActionTypeComboBoxOnSelectedValueChanged;

				_actionTypeComboBox.SelectedValue = _designer.ActionType;
			}

			/// <summary>
			/// Called for every selection change. It pushes the chosen type into the designer
			/// first, then shows the tab that edits that type's settings.
			/// </summary>
			private void ActionTypeComboBoxOnSelectedValueChanged(object s, EventArgs e)
			{
				var actionType = _actionTypeComboBox.SelectedValue;
				// A null SelectedValue occurs while the combo box has no selection, for example
				// during binding, and is ignored.
				if (actionType == null)
				{
					return;
				}

				var newActionType = (DesignActionType)actionType;
				_designer.ActionType = newActionType;

				switch (newActionType)
				{
					case DesignActionType.None:
						_actionTabControl.SelectTab(_noneTabPage);
						break;
					case DesignActionType.Bookmark:
						_actionTabControl.SelectTab(_bookmarkTabPage);
						break;
					case DesignActionType.Drillthrough:
						_actionTabControl.SelectTab(_drillthroughTabPage);
						break;
					case DesignActionType.Hyperlink:
						_actionTabControl.SelectTab(_hyperlinkTabPage);
						break;
					case DesignActionType.Slice:
						_actionTabControl.SelectTab(_sliceTabPage);
						break;
					case DesignActionType.ApplyParameters:
						_actionTabControl.SelectTab(_applyParametersTabPage);
						break;
					default:
						// Reached only for a DesignActionType value that has no tab page here.
						throw new ArgumentOutOfRangeException();
				}
			}

			/// <summary>
			/// Edits the drillthrough parameter list as a sortable list, labelling each row with
			/// the parameter's name.
			/// </summary>
			internal class ParameterEditor : SortableCollectionEditor<Parameter, ActionDesigner.ParameterDesigner>
			{
				private readonly IList<ActionDesigner.ParameterDesigner> _ownerCollection;

				public ParameterEditor(IServiceProvider serviceProvider, DesignCollection<Parameter, ActionDesigner.ParameterDesigner> designers) : base(serviceProvider, designers, Design.Resources.CommonSmartPanel.Parameters)
				{
					Initialize();
					_ownerCollection = designers;
				}

				protected override IEnumerable<Control> CreateItemEditors()
				{
					// The item editors bind to a fresh placeholder designer over a new Parameter
					// in the owner collection. This gives them the property descriptors for the
					// name, value and omit fields.
					var designer = new ActionDesigner.ParameterDesigner(new Parameter(), _ownerCollection);
					return new[] {
						new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, Design.Resources.CommonResources.ParameterEditor_RebindGrid_Name, designer, designer.NameProperty.Name),
						new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, Design.Resources.CommonResources.ParameterEditor_RebindGrid_Value, designer, designer.ValueProperty.Name),
						new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, Design.Resources.CommonResources.ParameterEditor_RebindGrid_Omit, designer, designer.OmitProperty.Name)
					};
				}

				protected override ListViewItem ToNestedViewItem(ActionDesigner.ParameterDesigner item)
				{
					return new ListViewItem(GetString(item));
				}

				/// <summary>
				/// Returns the Name property's value as text, or null when the name is unset.
				/// </summary>
				private static string GetString(ActionDesigner.ParameterDesigner designer)
				{
					return designer.NameProperty.GetValue(designer)?.ToString();
				}
			}
		}

		public class FontPage : ItemBasePage<StyleDesigner>
		{
			public FontPage(IServiceProvider serviceProvider) : base(serviceProvider, "Font_Panel") { }

			protected override void InitializeControls(Control.ControlCollection controls, StyleDesigner designer)
			{
				AddHeader(Design.Resources.CommonSmartPanel.Font);
				// The font editor is indented one level under the header added above it.
				controls.Add(new StyleFontEditor(ServiceProvider, designer).Indent(1));
			}
		}

		public class VisibilityPage : ItemBasePage<ItemDesignerBase>
		{
			/// <summary>
			/// Presents the designer's Hidden property to InitialVisibilityEditor through
			/// IVisibilityWrapper. The property is looked up by name, so any ItemDesignerBase that
			/// has a Hidden member can be used.
			/// </summary>
			internal class VisibilityWrapper : IVisibilityWrapper
			{
				private readonly ItemDesignerBase _designer;
				private readonly PropertyDescriptor _hiddenProperty;

				public VisibilityWrapper(ItemDesignerBase designer)
				{
					_designer = designer;
					// nameof(Hidden) ties the looked-up name to this wrapper's own property name.
					// A designer without that member fails here with ArgumentException rather than
					// later in the editor.
					_hiddenProperty = _designer.GetProperties().Find(nameof(Hidden), false);
					if (_hiddenProperty == null)
						throw new ArgumentException("Designer does not implement Hidden member");
				}

				/// <summary>
				/// The converter and editor let the grid treat this as a boolean expression with an
				/// expression editor.
				/// </summary>
				[TypeConverter(typeof(BooleanExpressionInfoConverter))]
				[Editor(typeof(ExpressionInfoUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
				public GrapeCity.Enterprise.Data.Expressions.ExpressionInfo Hidden
				{
					get
					{
						// An unset Hidden reads as the expression "False", so an item with no
						// setting is shown as visible.
						return (GrapeCity.Enterprise.Data.Expressions.ExpressionInfo)_hiddenProperty.GetValue(_designer)
							   ?? GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.FromString(
								   bool.FalseString);
					}
					set
					{
						_hiddenProperty.SetValue(_designer, value);
					}
				}
			}

			public VisibilityPage(IServiceProvider serviceProvider) : base(serviceProvider, "Visibility_Panel")
			{
			}

			protected override void InitializeControls(Control.ControlCollection controls, ItemDesignerBase designer)
			{
				Controls.Add(new ControlGroupHeadingLabel(ServiceProvider) { Text = GrapeCity.ActiveReports.Design.Resources.CommonSmartPanel.Visibility });
				Controls.Add(new VisibilityEditor.InitialVisibilityEditor(ServiceProvider, new VisibilityWrapper(designer)) );
			}
		}

		/// <summary>
		/// Each bit enables one part of ElementNameAndOutputEditor. The bits combine freely, and
		/// the default constructor sets all three (0b_0111).
		/// </summary>
		[Flags]
		public enum DataOutputOptions
		{
			HasContentsOnly = 0b_0001,
			HasAuto = 0b_0010,
			HasElementLabel = 0b_0100,
		}

		public class DataOutputPage : ItemBasePage<ItemDesignerBase>
		{
			private readonly DataOutputOptions _options;
			public DataOutputPage(IServiceProvider serviceProvider) : this(serviceProvider, DataOutputOptions.HasContentsOnly | DataOutputOptions.HasAuto | DataOutputOptions.HasElementLabel)
			{ }

			public DataOutputPage(IServiceProvider serviceProvider, DataOutputOptions options) : base(serviceProvider, "DataOutput_Panel")
			{
				_options = options;
			}

			protected override void InitializeControls(Control.ControlCollection controls, ItemDesignerBase designer)
			{
				// Each option is tested by masking. For example, HasAuto | HasElementLabel
				// (0b_0110) passes false, true, true.
				Controls.Add(new ElementNameAndOutputEditor(ServiceProvider, designer, (_options & DataOutputOptions.HasContentsOnly) != 0, (_options & DataOutputOptions.HasAuto) != 0, (_options & DataOutputOptions.HasElementLabel) != 0));
			}
		}
	}
}
