using GrapeCity.ActiveReports.Design.ArDesigner.Designers;
using GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog.Editor;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog
{
	internal static partial class GroupHeaderWizard
	{
		/// <summary>
		/// Represents the General page of the Group Header smart panel.
		/// </summary>
		private sealed class GeneralPage : ReportSectionPageBase
		{
			/// <summary>
			/// Initializes an instance of the GeneralPage class.
			/// </summary>
			/// <param name="groupHeaderDesigner">
			/// An instance of the <see cref="ReportSectionDesigner"/> that establishes context, 
			/// and provides metadata about the report group header component.
			/// </param>
			public GeneralPage(ReportSectionDesigner groupHeaderDesigner)
				: base(groupHeaderDesigner)
			{
				// Layout is suspended while child editors are added so the page lays out once when
				// the transaction is disposed, not once per added control.
				using (new SuspendLayoutTransaction(this))
				{
					Controls.Add(new NameVisibilityTagDataFieldEditor(ServiceProvider, Section));
				}
			}

			/// <summary>
			/// Gets the UserContext of the current page.
			/// </summary>
			public override Guid UserContext
			{
				get
				{
					// Each page returns a fixed context identifier so the smart panel can tell
					// which group header page is showing.
					return SmartPanelContexts.SRGroupHeaderSPGeneralContext;
				}
			}
		}

		/// <summary>
		/// Represents the Appearance page of the Group Header smart panel.
		/// </summary>
		private sealed class AppearancePage : ReportSectionPageBase
		{
			/// <summary>
			/// Initializes an instance of the AppearancePage class.
			/// </summary>
			/// <param name="groupHeaderDesigner">
			/// An instance of the <see cref="ReportSectionDesigner"/> that establishes context, 
			/// and provides metadata about the report group header component.
			/// </param>
			public AppearancePage(ReportSectionDesigner groupHeaderDesigner)
				: base(groupHeaderDesigner)
			{
				using (new SuspendLayoutTransaction(this))
				{
					// The property is named by the string "BackColor", so renaming the section's
					// property breaks this editor without a compile error.
					Controls.Add(new TypedValueEditor(
						ServiceProvider, LayoutStyle.LabelAbove, CommonSmartPanel.SectionBasedBackgroundColorLabel, Section, "BackColor"));
				}
			}

			/// <summary>
			/// Gets the UserContext of the current page.
			/// </summary>
			public override Guid UserContext
			{
				get
				{
					return SmartPanelContexts.SRGroupHeaderSPAppearanceContext;
				}
			}
		}

		/// <summary>
		/// Represents the Layout page of the Group Header smart panel.
		/// </summary>
		private sealed partial class LayoutPage : ReportSectionPageBase
		{
			/// <summary>
			/// Initializes an instance of the LayoutPage class.
			/// </summary>
			/// <param name="groupHeaderDesigner">
			/// An instance of the <see cref="ReportSectionDesigner"/> that establishes context, 
			/// and provides metadata about the report group header component.
			/// </param>
			public LayoutPage(ReportSectionDesigner groupHeaderDesigner)
				: base(groupHeaderDesigner)
			{
				using (new SuspendLayoutTransaction(this))
				{
					// The column container is built with a value of 3, matching the three break
					// and repeat editors added to it below.
					SmartPanelControlWithColumn controlWithColumn = new SmartPanelControlWithColumn(ServiceProvider, Section, 3);
					controlWithColumn.Controls.Add(new TypedValueEditor(
						ServiceProvider, LayoutStyle.LabelAbove, CommonSmartPanel.NewPage, Section, "NewPage"));
					controlWithColumn.Controls.Add(new TypedValueEditor(
						ServiceProvider, LayoutStyle.LabelAbove, GroupHeaderSmartPanel.InsertNewColumn, Section, "NewColumn"));
					controlWithColumn.Controls.Add(new TypedValueEditor(
						ServiceProvider, LayoutStyle.LabelAbove, GroupHeaderSmartPanel.RepeatSection, Section, "RepeatStyle"));
					// The column container is added only after its three editors are in it, so
					// they sit side by side above the keep-together and size editors.
					Controls.Add(controlWithColumn);

					Controls.Add(new LayoutEditor(ServiceProvider, Section));
					Controls.Add(new CanGrowShrinkEditor(ServiceProvider, Section, GroupHeaderSmartPanel.SectionHeightLabel));
				}
			}

			/// <summary>
			/// Gets the UserContext of the current page.
			/// </summary>
			public override Guid UserContext
			{
				get
				{
					return SmartPanelContexts.SRGroupHeaderSPLayoutContext;
				}
			}

			/// <summary>
			/// Represents the editor for KeepTogether option.
			/// </summary>
			private sealed partial class LayoutEditor : DesignerActionContainer
			{
				/// <summary>
				/// Initializes the members of the LayoutEditor.
				/// </summary>
				public LayoutEditor(IServiceProvider serviceProvider, IComponent component)
					: base(serviceProvider, false)
				{

					// Only the first keep-together editor shows a label; the four below use
					// NoLabel and read as options under that one heading.
					_groupKeepTogetherEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, GroupHeaderSmartPanel.KeepSectionAndItsFooterOnSinglePage, component, "GroupKeepTogether");
					_keepTogetherEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel, GroupHeaderSmartPanel.KeepSectionOnSinglePage, component, "KeepTogether");
					_columnGroupKeepTogetherEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel, GroupHeaderSmartPanel.KeepSectionAndItsFooterOnSingleColumn, component, "ColumnGroupKeepTogether");
					_underlayNextEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel, GroupHeaderSmartPanel.KeepSectionUnderNeathFollowingSection, component, "UnderlayNext");
					_columnLayoutEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel, GroupHeaderSmartPanel.UseColumnLayout, component, "ColumnLayout");

					Controls.Add(_groupKeepTogetherEditor);
					Controls.Add(_keepTogetherEditor);
					Controls.Add(_columnGroupKeepTogetherEditor);
					Controls.Add(_underlayNextEditor);
					Controls.Add(_columnLayoutEditor);
					// This is called once here because the constructor adds the editors before any
					// resize has run; after that, OnResize keeps the layout current.
					ArrangeItems();
				}

				/// <summary>
				/// Lays out the keep together editors base on the width, and height of the LayoutEditor.
				/// </summary>
				private void ArrangeItems()
				{
					// The first editor takes four sevenths of the width, so a 350 pixel container
					// gives it 200 pixels; every editor below it spans the full width.
					_groupKeepTogetherEditor.Width = Width * 4 / 7;

					// Each editor is placed at the bottom of the one above, so the stacking order
					// here must match the order the editors are meant to appear in.
					_keepTogetherEditor.Top = _groupKeepTogetherEditor.Bottom;
					_keepTogetherEditor.Width = Width;

					_columnGroupKeepTogetherEditor.Top = _keepTogetherEditor.Bottom;
					_columnGroupKeepTogetherEditor.Width = Width;

					_underlayNextEditor.Top = _columnGroupKeepTogetherEditor.Bottom;
					_underlayNextEditor.Width = Width;

					_columnLayoutEditor.Top = _underlayNextEditor.Bottom;
					_columnLayoutEditor.Width = Width;

					// The container height follows the last editor, so a parent stack layout sees
					// the real height of the stacked options.
					Height = _columnLayoutEditor.Bottom;
				}

				/// <summary>
				/// Overrides the OnResize method to update the positions of the child elements.
				/// </summary>
				/// <param name="e">An EventArg that contains the event data.</param>
				protected override void OnResize(EventArgs e)
				{
					base.OnResize(e);
					// The base call comes first so the new Width is in place before the editors
					// are measured against it.
					ArrangeItems();
				}
			}
		}
	}
}
