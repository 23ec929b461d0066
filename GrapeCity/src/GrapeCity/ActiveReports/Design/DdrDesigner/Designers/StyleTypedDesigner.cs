/*
 * Wraps a report Style model for a property browser. It exposes the style's name and a hidden
 * parent-style property, and for the four handled style types it builds a StyleDesigner and
 * registers a type-specific set of style properties. Renaming rejects blank names, raises
 * NameChanging before the model is changed and NameChanged after it. StyleTypedDesignerList
 * subscribes to the name events of every designer it holds and throws from NameChanging when a
 * rename would duplicate another item's name, which leaves the old name in place. It re-raises
 * NameChanged as ItemNameChanged, and removing, clearing or disposing unsubscribes its items.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
    /// <summary>
    ///Base class for typed StyleDesigner wrapers. Container for property browser.
    /// </summary>
    internal class StyleTypedDesigner : ItemDesignerBase, IItemDesigner<Style>, IComponent, IDisposable, IComponentInternal
    {
        readonly Style _style;
        /// <summary>
        /// Assigned only inside the constructor's switch, so it stays null for a style Type outside
        /// the four listed cases.
        /// </summary>
        readonly StyleDesigner _styleDesigner;

        /// <summary>
        /// Gets Style
        /// </summary>
        public Style Style
        {
            get { return _style; }
        }

        /// <summary>
        /// Gets or sets Site
        /// </summary>
        public new ISite Site
        {
            get { return base.Site; }
            // The chained assignment gives the inner StyleDesigner the same site as this wrapper.
            set { base.Site = _styleDesigner.Site = value;}
        }


        /// <summary>
        /// Gets or sets Style name
        /// </summary>
        public string Name
        {
            get { return _style.Name; }
            set 
            {
                // Names that are null, empty or only whitespace are rejected, for example "  "
                // trims to empty; an accepted name is stored untrimmed.
                if (value == null || value.Trim() == string.Empty)
                {
                    throw new ArgumentException(StyleSheetResources.ErrorEmptyStyleName);
                }
                string oldName = _style.Name;
                // If a NameChanging handler throws, as the list does for a duplicate, the model
                // keeps its old name and NameChanged is not raised.
                OnNameChanging(oldName, value);
                _style.Name = value;
                OnNameChanged(oldName, value);
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="style">Connected Style model</param>
        public StyleTypedDesigner(Style style)
        {
            _style = style;
            // Name is registered on this wrapper so browser edits go through the validating
            // setter; ParentStyle is registered on the model but hidden from the browser.
            AddProperty(this, x => x.Name, Categories.General);
            AddProperty(style, x => x.ParentStyle, Categories.General, new BrowsableAttribute(false));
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
                case StyleType.TableOfContent:
                    _styleDesigner = new StyleDesigner(style);
                    RegisterTocStyles(_styleDesigner); 
                    break;
                case StyleType.TableOfContentLevel:
                    _styleDesigner = new StyleDesigner(style);
                    RegisterTocLevelStyles(_styleDesigner); 
                    break;
            }
        }

        void RegisterCommonStyles(StyleDesigner styleDesigner)
        {
            RegisterStyles(this, styleDesigner, Styles.BorderColor, Styles.BorderStyle,
                                  Styles.BorderWidth, Styles.BackgroundColor,
                                  Styles.BackgroundImage, Styles.Font, Styles.Format, Styles.TextDecoration, 
                                  Styles.TextAlign, Styles.VerticalAlign, Styles.Color, Styles.Padding, Styles.LineSpacing);
        }
        /// <summary>
        /// Text styles get the whole common set first, then the text-specific properties on top.
        /// </summary>
        void RegisterTextStyles(StyleDesigner styleDesigner)
        {
            RegisterCommonStyles(styleDesigner);
            RegisterStyles(this, styleDesigner, Styles.HeadingLevel, Styles.CharacterSpacing,
                                  Styles.WrapMode, Styles.TextJustify, Styles.ShrinkToFit,
                                  Styles.Angle, Styles.Calendar, Styles.Direction, Styles.WritingMode, 
                                  Styles.UprightInVerticalText, Styles.UnicodeBiDi, 
                                  Styles.NumeralVariant, Styles.NumeralLanguage, 
                                  Styles.Language, Styles.NumberingStyle, Styles.MinCondenseRate);
        }

        void RegisterTocStyles(StyleDesigner styleDesigner)
        {
            // TOC styles do not include the common set; they get only their own background, border
            // and MaxLevel properties, with borders shown as non-expandable.
            styleDesigner.SetBordersNotExpandableTypeConverters();
            styleDesigner.SetRdl2008();

            RegisterStyles(this, styleDesigner, Styles.BackgroundColor,
                                  Styles.BorderColor, Styles.BorderWidth,
                                  Styles.BorderStyle, Styles.MaxLevel);
        }
        void RegisterTocLevelStyles(StyleDesigner styleDesigner)
        {
            styleDesigner.SetRdl2008();

            RegisterStyles(this, styleDesigner, Styles.BackgroundColor,
                                  Styles.Color, Styles.Font, Styles.Padding,
                                  Styles.TextAlign, Styles.TextDecoration, Styles.DisplayFillCharacters,
                                  Styles.DisplayPageNumber, Styles.LeadingChar, Styles.TextIndent);
        }

        internal delegate void NameChageEventHandler(object sender, NameChangeEventArgs e);
        internal event NameChageEventHandler NameChanging;
        internal event NameChageEventHandler NameChanged;

        /// <summary>
        /// The event is raised only when it has subscribers; the args carry both names so a handler
        /// can veto before the model changes.
        /// </summary>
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

        Style IItemDesigner<Style>.Component
        {
            get { return Style; }
        }

        /// <summary>
        /// All properties are set once in the constructor and are read-only to handlers.
        /// </summary>
        internal class NameChangeEventArgs : EventArgs
        {
            public StyleTypedDesigner StyleTypedDesigner { get; private set; }
            public string OldName { get; private set; }
            public string NewName { get; private set; }

            public NameChangeEventArgs(StyleTypedDesigner styleTypedDesigner, string old, string @new)
            {
                StyleTypedDesigner = styleTypedDesigner;
                OldName = old;
                NewName = @new;
            }
        }
    }

    /// <summary>
    /// List of StyleTypedDesigner
    /// </summary>
    internal class StyleTypedDesignerList : IEnumerable<StyleTypedDesigner>, IDisposable
    {
        readonly List<StyleTypedDesigner> _styleTypedDesigners = new List<StyleTypedDesigner>();

        internal event StyleTypedDesigner.NameChageEventHandler ItemNameChanged;

        /// <summary>
        ///	Gets count of designers in collection
        /// </summary>
        public int Count
        {
            get { return _styleTypedDesigners.Count; }
        }

        /// <summary>
        ///	Adds new designer to collection
        /// </summary>
        /// <param name="data">Added designer</param>
        public void Add(StyleTypedDesigner data)
        {
            // Subscribing on add is what lets this list enforce unique names for the item.
            AttachEvents(data);
            _styleTypedDesigners.Add(data);
        }

        /// <summary>
        ///	Removes a specified styleTypeDesigner from collection 
        /// </summary>
        /// <param name="data">Removed designer</param>
        public void Remove(StyleTypedDesigner data)
        {
            DetachEvents(data);
            // Detaching a handler that was never attached is a no-op, so removing a designer that
            // is not in the list is harmless.
            _styleTypedDesigners.Remove(data);
        }

        /// <summary>
        ///	Clears all items; after executing this method count is Zero
        /// </summary>
        public void Clear()
        {
            // Unsubscribing first ensures dropped designers no longer route renames through this
            // list's duplicate check.
            foreach (var item in _styleTypedDesigners)
            {
                DetachEvents(item);
            }
            _styleTypedDesigners.Clear();
        }
        
        private void StyleTypedDesignerOnNameChanging(object sender, StyleTypedDesigner.NameChangeEventArgs e)
        {
            var styleTypedDesigner = (StyleTypedDesigner) sender;
            // The sender is excluded by reference, so renaming a style to its current name passes.
            // The comparison is case-sensitive string equality, so "Title" and "title" can
            // coexist.
            if (_styleTypedDesigners.Any(by => by != styleTypedDesigner && by.Name == e.NewName))
                throw new Exception(StyleSheetResources.ErrorDuplicateStyleName);
        }

        private  void StyleTypedDesignerOnNameChanged(object sender, StyleTypedDesigner.NameChangeEventArgs e)
        {
            // Subscribers receive the list as sender; the renamed designer is in
            // e.StyleTypedDesigner.
            if (ItemNameChanged != null)
                ItemNameChanged(this, e);
        }

        private void AttachEvents(StyleTypedDesigner container)
        {
            container.NameChanging += StyleTypedDesignerOnNameChanging;
            container.NameChanged += StyleTypedDesignerOnNameChanged;
        }

        private void DetachEvents(StyleTypedDesigner container)
        {
            container.NameChanging -= StyleTypedDesignerOnNameChanging;
            container.NameChanged -= StyleTypedDesignerOnNameChanged;
        }

        public IEnumerator<StyleTypedDesigner> GetEnumerator()
        {
            return _styleTypedDesigners.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Disposing only unsubscribes and empties the list; the designers themselves are not
        /// disposed here.
        /// </summary>
        public void Dispose()
        {
            Clear();
        }
    }
}
