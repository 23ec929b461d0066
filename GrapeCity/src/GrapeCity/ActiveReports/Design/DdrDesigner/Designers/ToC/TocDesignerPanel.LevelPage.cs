/*
 * Four property pages for editing one table-of-contents level, each derived from ItemBasePage over
 * TocDesigner.LevelDesigner and passing its own panel key to the base constructor. Each page fills
 * the given control collection in InitializeControls with headings and editors. The editors bind
 * either to the level designer or to its Style object, naming the target property by its Name
 * string.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using Res = GrapeCity.ActiveReports.Design.Resources.ToCSmartPanel;
using ResCommon = GrapeCity.ActiveReports.Design.Resources.CommonSmartPanel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ToC
{
	/// <summary>
	/// Container only: the pages are nested here and the class holds no state.
	/// </summary>
	internal static class LevelPages
	{
		internal class GeneralPage : ItemBasePage<TocDesigner.LevelDesigner>
		{
			public GeneralPage(IServiceProvider serviceProvider) : base(serviceProvider, "General_Panel")
			{
			}

			protected override void InitializeControls(Control.ControlCollection controls, TocDesigner.LevelDesigner designer)
			{
				// The property is passed by its Name string, so the editor binds through the
				// designer instead of holding the value.
				AddEditor(Res.LevelGeneralNameText, designer, designer.NameProperty.Name);
			}
		}

		internal class AppearancePage : ItemBasePage<TocDesigner.LevelDesigner>
		{
			public AppearancePage(IServiceProvider serviceProvider) : base(serviceProvider, "Appearance_Panel")
			{
			}

			protected override void InitializeControls(Control.ControlCollection controls, TocDesigner.LevelDesigner designer)
			{
				controls.Add(new ControlGroupHeadingLabel(ServiceProvider) { Text = ResCommon.BackgroundLabel });
				// Indent(1) is chained on the value AddEditor returns, nesting the colour editor
				// under the Background heading added just above.
				AddEditor(ResCommon.BackgroundColorLabel, designer, Styles.BackgroundColor).Indent(1);
			}
		}

		internal class FontPage : ItemBasePage<TocDesigner.LevelDesigner>
		{
			public FontPage(IServiceProvider serviceProvider) : base(serviceProvider, "Font_Panel")
			{
			}

			protected override void InitializeControls(Control.ControlCollection controls, TocDesigner.LevelDesigner designer)
			{
				AddHeader(ResCommon.Font);
				// The font editor is built directly on designer.Style instead of going through
				// AddEditor.
				controls.Add(new StyleFontEditor(ServiceProvider, designer.Style).Indent(1));
			}
		}

		internal class FormatPage : ItemBasePage<TocDesigner.LevelDesigner>
		{
			public FormatPage(IServiceProvider serviceProvider) : base(serviceProvider, "Format_Panel")
			{
			}

			protected override void InitializeControls(Control.ControlCollection controls, TocDesigner.LevelDesigner designer)
			{
				// Read once so every editor in the table below shares the same style instance.
				var style = designer.Style;
				controls.Add(new ControlGroupHeadingLabel(ServiceProvider) { Text = Res.PaddingLabel });
				// Each row of the 4x2 array holds two editors. The padding rows pass the Padding
				// object, the name of one of its sides, and the style with its Padding property
				// name. The last two rows bind to the designer using the style's property names.
				AddTable(new TypedValueEditor[,] {
					{ CreateEditor(Res.FormatLeftLabel,style.Padding,style.Padding.LeftProperty.Name,style,style.PaddingProperty.Name),
					  CreateEditor(Res.FormatTopLabel,style.Padding,style.Padding.TopProperty.Name,style,style.PaddingProperty.Name)},

					{ CreateEditor(Res.FormatRightLabel,style.Padding,style.Padding.RightProperty.Name,style,style.PaddingProperty.Name),
					  CreateEditor(Res.FormatBottomLabel,style.Padding,style.Padding.BottomProperty.Name,style,style.PaddingProperty.Name) },

					{ CreateEditor(Res.FormatLeadingCharacterLabel,designer,style.FillCharacterProperty.Name),
					  CreateEditor(Res.FormatTextIndent,designer,style.TextIndentProperty.Name)},

					{ CreateEditor(Res.FormatDisplayFillCharacters,designer,style.DisplayFillCharactersProperty.Name),
					  CreateEditor(Res.FormatDisplayPageNumber,designer,style.DisplayPageNumberProperty.Name) }
				});
			}
		}
	}
}
