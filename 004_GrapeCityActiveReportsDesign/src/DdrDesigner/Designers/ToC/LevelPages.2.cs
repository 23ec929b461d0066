/*
 * Builds the smart-panel pages for a table-of-contents level designer. Each nested page derives
 * from ItemBasePage for that level type, passes a panel key to the base constructor and fills its
 * controls in InitializeControls. Editors are bound by property-name strings, either to the level
 * component itself or to its Style and that style's Padding.
 */
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ToC;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using System;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ToC
{
	/// <summary>
	/// Static holder that groups the four page types, so no instance of it is ever created.
	/// </summary>
	internal static class LevelPages
	{
		internal class GeneralPage : ItemBasePage<TocDesigner.LevelDesigner>
		{
			public GeneralPage(IServiceProvider sp) : base(sp, "General_Panel")
			{
			}

			protected override void InitializeControls(Control.ControlCollection controls, TocDesigner.LevelDesigner component)
			{
				// The editor is bound through the name string of NameProperty rather than a
				// literal, so it follows that property's declared name.
				AddEditor(ToCSmartPanel.LevelGeneralNameText, component, component.NameProperty.Name);
			}
		}

		internal class AppearancePage : ItemBasePage<TocDesigner.LevelDesigner>
		{
			public AppearancePage(IServiceProvider sp) : base(sp, "Appearance_Panel")
			{
			}

			protected override void InitializeControls(Control.ControlCollection controls, TocDesigner.LevelDesigner component)
			{
				// The heading label goes straight into the control collection, while the
				// background colour editor below is indented so it reads as part of that group.
				controls.Add(new ControlGroupHeadingLabel(ServiceProvider) { Text = CommonSmartPanel.BackgroundLabel});
				AddEditor(CommonSmartPanel.BackgroundColorLabel, component, Styles.BackgroundColor)
					.Indent();
			}
		}

		internal class FontPage : ItemBasePage<TocDesigner.LevelDesigner>
		{
			public FontPage(IServiceProvider sp) : base(sp, "Font_Panel")
			{
			}

			protected override void InitializeControls(Control.ControlCollection controls, TocDesigner.LevelDesigner component)
			{
				AddHeader(CommonSmartPanel.Font);
				// The font editor takes the Style object itself instead of a property name, and is
				// indented under the Font header.
				controls.Add(new StyleFontEditor(ServiceProvider, component.Style).Indent());
			}
		}

		internal class FormatPage : ItemBasePage<TocDesigner.LevelDesigner>
		{
			public FormatPage(IServiceProvider sp) : base(sp, "Format_Panel")
			{
			}

			protected override void InitializeControls(Control.ControlCollection controls, TocDesigner.LevelDesigner component)
			{
				var s = component.Style;
				controls.Add(new ControlGroupHeadingLabel(ServiceProvider) { Text = ToCSmartPanel.PaddingLabel });
				// Lays out a four-row, two-column grid: left/top and right/bottom padding, then
				// leading character with text indent, then the fill-character and page-number
				// toggles. The padding editors pass both the Padding object and the style's
				// PaddingProperty name, whereas the other four are bound to the component using
				// style property names.
				AddTable(
					new[,]
					{
						{CreateEditor(ToCSmartPanel.FormatLeftLabel,s.Padding, s.Padding.LeftProperty.Name, s, s.PaddingProperty.Name), 
							CreateEditor(ToCSmartPanel.FormatTopLabel, s.Padding, s.Padding.TopProperty.Name, s, s.PaddingProperty.Name)},
						{CreateEditor(ToCSmartPanel.FormatRightLabel, s.Padding, s.Padding.RightProperty.Name, s, s.PaddingProperty.Name), 
							CreateEditor(ToCSmartPanel.FormatBottomLabel, s.Padding, s.Padding.BottomProperty.Name, s, s.PaddingProperty.Name)},
						{CreateEditor(ToCSmartPanel.FormatLeadingCharacterLabel, component, s.FillCharacterProperty.Name), 
							CreateEditor(ToCSmartPanel.FormatTextIndent, component, s.TextIndentProperty.Name)},
						{CreateEditor(ToCSmartPanel.FormatDisplayFillCharacters, component, s.DisplayFillCharactersProperty.Name),
							CreateEditor(ToCSmartPanel.FormatDisplayPageNumber, component, s.DisplayPageNumberProperty.Name)}
					});
			}
		}
	}
}
