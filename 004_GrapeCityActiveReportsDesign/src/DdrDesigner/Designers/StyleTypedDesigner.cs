/*
 * Presents one named Style from the report model as a designer component. Its property set depends
 * on the style's type: common, text, TOC and TOC level each register their own list through a
 * StyleDesigner. Renames are validated, and they raise NameChanging before the model is updated
 * and NameChanged after it. A handler, such as the one in StyleTypedDesignerList, can therefore
 * veto a rename by throwing. Assigning Site also passes the site on to the inner StyleDesigner.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
    using Win.Internal;

    /// <summary>
    /// _styleDesigner stays null for a style type outside the four handled cases.
    /// </summary>
    class StyleTypedDesigner : ItemDesignerBase, IItemDesigner<Style>, IComponent, IDisposable, IComponentInternal
    {
        private readonly Style _style;
        private readonly StyleDesigner _styleDesigner;
        internal class NameChangeEventArgs : EventArgs
        {
            public StyleTypedDesigner StyleTypedDesigner { get; private set; }
            public string OldName { get; private set; }
            public string NewName { get; private set; }

            public NameChangeEventArgs(StyleTypedDesigner styleTypedDesigner, string oldName, string newName)
            {
                StyleTypedDesigner = styleTypedDesigner;
                OldName = oldName;
                NewName = newName;
            }
        }

        internal delegate void NameChageEventHandler(object sender, NameChangeEventArgs e);

        internal event NameChageEventHandler NameChanging;
        internal event NameChageEventHandler NameChanged;

        public Style Style
        {
            get { return _style; }
        }

        public new System.ComponentModel.ISite Site
        {
            get { return base.Site; }
            // Both the base site and the inner style designer receive the same site, so services
            // resolve identically for either.
            set { base.Site = _styleDesigner.Site = value; }
        }

        /// <summary>
        /// A name that is null, empty or only whitespace, such as "   ", is rejected before any
        /// event fires.
        /// </summary>
        public string Name
        {
            get { return _style.Name; }
            set
            {
                if (value == null || value.Trim() == string.Empty)
                {
                    throw new ArgumentException(StyleSheetResources.ErrorEmptyStyleName);
                }
                var oldName = _style.Name;
                // Raised before the assignment, so an exception from a handler leaves _style.Name
                // unchanged.
                OnNameChanging(oldName, value);
                _style.Name = value;
                OnNameChanged(oldName, value);
            }
        }

        private void OnNameChanging(string oldName, string newName)
        {
            if (NameChanging != null)
            {
                NameChanging(this, new NameChangeEventArgs(this, oldName, newName));
            }
        }

        private void OnNameChanged(string oldName, string newName)
        {
            if (NameChanged != null)
            {
                NameChanged(this, new NameChangeEventArgs(this, oldName, newName));
            }
        }

        public StyleTypedDesigner(Style style)
        {
            _style = style;
            // Name is bound to this designer, so renames go through the validating setter.
            // ParentStyle is bound directly to the style and hidden from browsing.
            AddProperty(this, x => x.Name, Categories.General);
            AddProperty(style, x => x.ParentStyle,
              Categories.General
              , new BrowsableAttribute(false)
              );
            // For any other type the constructor returns with only Name and ParentStyle
            // registered.
            switch (style.Type)
            {
                case StyleType.Common:
                    _styleDesigner = new StyleDesigner(style);
                    RegisterCommonStyles(_styleDesigner);
                    break;
                case StyleType.Text:
                    _styleDesigner = new StyleDesigner(style);
                    RegisterTextStyles(_styleDesigner);
                    break;
                case StyleType.Toc:
                    _styleDesigner = new StyleDesigner(style);
                    RegisterTocStyles(_styleDesigner);
                    break;
                case StyleType.TocLevel:
                    _styleDesigner = new StyleDesigner(style);
                    RegisterTocLevelStyles(_styleDesigner);
                    break;
                default:
                    return;
            }
        }

        private void RegisterCommonStyles(StyleDesigner styleDesigner)
        {
            RegisterStyles(this, styleDesigner,
                Styles.BorderColor,
                Styles.BorderStyle,
                Styles.BorderWidth,
                Styles.BackgroundColor,
                Styles.BackgroundImage,
                Styles.Font,
                Styles.Format,
                Styles.TextDecoration,
                Styles.TextAlign,
                Styles.VerticalAlign,
                Styles.Color,
                Styles.Padding,
                Styles.LineSpacing
            );
        }

        /// <summary>
        /// The text list adds to the common list, so a text style shows all thirteen common
        /// properties plus its own.
        /// </summary>
        private void RegisterTextStyles(StyleDesigner styleDesigner)
        {
            RegisterCommonStyles(styleDesigner);
            RegisterStyles(this, styleDesigner,
                Styles.HeadingLevel,
                Styles.CharacterSpacing,
                Styles.WrapMode,
                Styles.TextJustify,
                Styles.ShrinkToFit,
                Styles.Angle,
                Styles.Calendar,
                Styles.Direction,
                Styles.WritingMode,
                Styles.UprightInVerticalText,
                Styles.UnicodeBiDi,
                Styles.NumeralVariant,
                Styles.NumeralLanguage,
                Styles.Language,
                Styles.NumberingStyle,
                Styles.MinCondenseRate
            );
        }

        /// <summary>
        /// Unlike the common list, TOC styles show only background, borders and MaxLevel. Border
        /// properties are made non-expandable and the designer is switched to its 2008 mode before
        /// registration.
        /// </summary>
        private void RegisterTocStyles(StyleDesigner styleDesigner)
        {
            styleDesigner.SetBordersNotExpandableTypeConverters();
            styleDesigner.SetRdl2008();
            RegisterStyles(this, styleDesigner, 
                Styles.BackgroundColor,
                Styles.BorderColor,
                Styles.BorderWidth,
                Styles.BorderStyle,
                Styles.MaxLevel
            );
        }

        /// <summary>
        /// TOC level styles also use the 2008 mode but keep expandable borders, and they add fill
        /// character, page number, leading character and indent properties.
        /// </summary>
        private void RegisterTocLevelStyles(StyleDesigner styleDesigner)
        {
            styleDesigner.SetRdl2008();
            RegisterStyles(this, styleDesigner, 
                Styles.BackgroundColor,
                Styles.Color,
                Styles.Font,
                Styles.Padding,
                Styles.TextAlign,
                Styles.TextDecoration,
                Styles.DisplayFillCharacters,
                Styles.DisplayPageNumber,
                Styles.LeadingChar,
                Styles.TextIndent
                );
        }

        #region IItemDesigner Members


        Style IItemDesigner<Style>.Component
        {
            get { return Style; }
        }

        #endregion
    }
}
