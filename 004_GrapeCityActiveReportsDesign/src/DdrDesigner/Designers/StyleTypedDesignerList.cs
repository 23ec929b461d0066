/*
 * Holds the StyleTypedDesigner objects for a style sheet and keeps their names unique. Adding an
 * item subscribes to its rename events, and removing or clearing unsubscribes them. A rename to a
 * name already held by another item is rejected by throwing from NameChanging, before the style is
 * changed. A completed rename is forwarded as ItemNameChanged, with the list as sender.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
    using Win.Internal;

    class StyleTypedDesignerList : IEnumerable<StyleTypedDesigner>, IDisposable
    {
        private readonly List<StyleTypedDesigner> _styleTypedDesigners = new List<StyleTypedDesigner>();

        internal event StyleTypedDesigner.NameChageEventHandler ItemNameChanged;

        public int Count
        {
            get { return _styleTypedDesigners.Count; }
        }

        /// <summary>
        /// The name of the designer being added is not checked against existing items; uniqueness
        /// is enforced only on later renames.
        /// </summary>
        public void Add(StyleTypedDesigner styleTypedDesigner)
        {
            AttachEvents(styleTypedDesigner);
            _styleTypedDesigners.Add(styleTypedDesigner);
        }

        public void Remove(StyleTypedDesigner styleTypedDesigner)
        {
            DetachEvents(styleTypedDesigner);
            _styleTypedDesigners.Remove(styleTypedDesigner);
        }

        public void Clear()
        {
            foreach (var sd in _styleTypedDesigners)
            {
                DetachEvents(sd);
            }
            _styleTypedDesigners.Clear();
        }

        /// <summary>
        /// Runs before the new name is assigned, so throwing cancels the rename. The designer being
        /// renamed is skipped, so reapplying its current name passes. The comparison is ordinal and
        /// case-sensitive, so "Title" and "title" can coexist.
        /// </summary>
        private void StyleTypedDesignerOnNameChanging(object sender, StyleTypedDesigner.NameChangeEventArgs e)
        {
            var changed = (StyleTypedDesigner)sender;
            if (_styleTypedDesigners.Any((s) => !ReferenceEquals(s, changed) && s.Name == e.NewName ))
            {
                throw new Exception(StyleSheetResources.ErrorDuplicateStyleName);
            }
        }

        private void StyleTypedDesignerOnNameChanged(object sender, StyleTypedDesigner.NameChangeEventArgs e)
        {
            if (ItemNameChanged != null)
            {
                ItemNameChanged(this, e);
            }
        }

        private void AttachEvents(StyleTypedDesigner styleTypedDesigner)
        {
            styleTypedDesigner.NameChanging += StyleTypedDesignerOnNameChanging;
            styleTypedDesigner.NameChanged += StyleTypedDesignerOnNameChanged;
        }

        private void DetachEvents(StyleTypedDesigner styleTypedDesigner)
        {
            styleTypedDesigner.NameChanging -= StyleTypedDesignerOnNameChanging;
            styleTypedDesigner.NameChanged -= StyleTypedDesignerOnNameChanged;
        }

        public IEnumerator<StyleTypedDesigner> GetEnumerator()
        {
            return _styleTypedDesigners.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Only unsubscribes and empties the list; the contained designers are not disposed.
        /// </summary>
        public void Dispose()
        {
            Clear();
        }
    }
}
