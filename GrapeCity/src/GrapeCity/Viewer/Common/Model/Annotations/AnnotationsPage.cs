/*
 * Abstract page that exposes its annotations as an observable collection. NullInstance is a page
 * whose Items is one shared empty collection. The AddPropertyChanged and RemovePropertyChanged
 * overrides have empty bodies, so subclasses that do not override them again store no handlers
 * passed to those methods.
 */
using System.Collections.ObjectModel;

namespace GrapeCity.Viewer.Common.Model.Annotations
{
    /// <summary>
    /// Represents a single page of the report that has annotations.
    /// </summary>
    public abstract class AnnotationsPage : ActiveModel
    {
        public static readonly AnnotationsPage NullInstance = new NullAnnotationsPage();

        public abstract ObservableCollection<AnnotationItem> Items { get; }

        protected AnnotationsPage()
        {
        }

        private class NullAnnotationsPage : AnnotationsPage
        {
            /// <summary>
            /// A static field, so every use of the null page returns this same collection.
            /// </summary>
            private static readonly ObservableCollection<AnnotationItem> __items = new ObservableCollection<AnnotationItem>(new AnnotationItem[0]);

            public override ObservableCollection<AnnotationItem> Items => __items;
        }

        protected override void AddPropertyChanged(System.ComponentModel.PropertyChangedEventHandler value) { }
        protected override void RemovePropertyChanged(System.ComponentModel.PropertyChangedEventHandler value) { }
    }
}
