/*
 * Builds the smart-panel pages for one table-of-contents level. Each nested page passes its panel
 * key to ItemBasePage and fills its panel in InitializeControls from the level designer it is
 * given. The pages share no state.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ToC;

internal static class LevelPages
{
    internal class GeneralPage : ItemBasePage<TocDesigner.LevelDesigner>
    {
        public GeneralPage(IServiceProvider sp) : base(sp, "General_Panel") { }

        protected override void InitializeControls(
            Control.ControlCollection controls, TocDesigner.LevelDesigner item)
        {
            AddEditor(ToCSmartPanel.LevelGeneralNameText, item, item.NameProperty.Name);
        }
    }

    internal class AppearancePage : ItemBasePage<TocDesigner.LevelDesigner>
    {
        public AppearancePage(IServiceProvider sp) : base(sp, "Appearance_Panel") { }

        protected override void InitializeControls(
            Control.ControlCollection controls, TocDesigner.LevelDesigner item)
        {
            controls.Add(new ControlGroupHeadingLabel(ServiceProvider)
            {
                Text = CommonSmartPanel.BackgroundLabel
            });
            // Indent is applied to the editor that AddEditor returns, so the colour row sits under
            // the Background heading added just before it.
            AddEditor(CommonSmartPanel.BackgroundColorLabel, item, Styles.BackgroundColor)
                .Indent();
        }
    }

    internal class FontPage : ItemBasePage<TocDesigner.LevelDesigner>
    {
        public FontPage(IServiceProvider sp) : base(sp, "Font_Panel") { }
        protected override void InitializeControls(
            Control.ControlCollection controls, TocDesigner.LevelDesigner item)
        {
            AddHeader(CommonSmartPanel.Font);
            // Unlike the other pages, this editor is built directly on the level's Style object
            // rather than bound through AddEditor by property name, and it is indented under the
            // header.
            controls.Add(new StyleFontEditor(ServiceProvider, item.Style).Indent());
        }
    }

    internal class FormatPage : ItemBasePage<TocDesigner.LevelDesigner>
    {
        public FormatPage(IServiceProvider sp) : base(sp, "Format_Panel") { }
        protected override void InitializeControls(
            Control.ControlCollection controls, TocDesigner.LevelDesigner item)
        {
            var s = item.Style;
            controls.Add(new ControlGroupHeadingLabel(ServiceProvider)
            {
                Text = ToCSmartPanel.PaddingLabel
            });
            // The array is four rows by two columns, so editors appear in pairs: left and top
            // padding, right and bottom padding, leading character and text indent, then the two
            // display switches.
            AddTable(new[,]
            {
                {
                    CreateEditor(ToCSmartPanel.FormatLeftLabel, s.Padding, s.Padding.LeftProperty.Name, s, s.PaddingProperty.Name),
                    CreateEditor(ToCSmartPanel.FormatTopLabel, s.Padding, s.Padding.TopProperty.Name, s, s.PaddingProperty.Name)
                },
                {
                    CreateEditor(ToCSmartPanel.FormatRightLabel, s.Padding, s.Padding.RightProperty.Name, s, s.PaddingProperty.Name),
                    CreateEditor(ToCSmartPanel.FormatBottomLabel, s.Padding, s.Padding.BottomProperty.Name, s, s.PaddingProperty.Name) },
                {
                    CreateEditor(ToCSmartPanel.FormatLeadingCharacterLabel,item, s.FillCharacterProperty.Name),
                    CreateEditor(ToCSmartPanel.FormatTextIndent, item, s.TextIndentProperty.Name) },
                {
                    CreateEditor(ToCSmartPanel.FormatDisplayFillCharacters,item, s.DisplayFillCharactersProperty.Name),
                    CreateEditor(ToCSmartPanel.FormatDisplayPageNumber,item, s.DisplayPageNumberProperty.Name) }
            });
        }
    }
}
