/*
 * Base class for the annotation list of one page. Its PropertyChanged handlers are ignored, so
 * callers watch changes through the Items collection. NullInstance supplies an empty list.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace GrapeCity.Viewer.Common.Model.Annotations
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public abstract class AnnotationsPage : ActiveModel
    {
        public abstract ObservableCollection<AnnotationItem> Items { get; }

        /// <summary>
        /// No-op handlers: subscribing to a page's property changes has no effect.
        /// </summary>
        protected override void AddPropertyChanged(PropertyChangedEventHandler value)
        {
        }

        protected override void RemovePropertyChanged(PropertyChangedEventHandler value)
        {
        }

        public static readonly AnnotationsPage NullInstance = new NullPage();

        private class NullPage : AnnotationsPage
        {
            public override ObservableCollection<AnnotationItem> Items
            {
                get { return __items; }
            }

            /// <summary>
            /// A single static collection, shared by every read of NullInstance.Items.
            /// </summary>
            private static readonly ObservableCollection<AnnotationItem> __items =
                new ObservableCollection<AnnotationItem>(Enumerable.Empty<AnnotationItem>());
        }
    }
}
