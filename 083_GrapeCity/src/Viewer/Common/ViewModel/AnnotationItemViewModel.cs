/*
 * Wraps one annotation item and re-raises its property changes for binding. Changes to Bounds or
 * PaintBounds are forwarded under the same names, and any other change raises InternalsUpdate. In
 * a design tool no listener is attached, and Dispose releases the listener.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.Viewer.Common.Model.Annotations;
using DesignToolDetector = GrapeCity.Viewer.Common.DesignModeDetector;

namespace GrapeCity.Viewer.Common.ViewModel
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class AnnotationItemViewModel : ActiveModel, IDisposable
    {
        private readonly AnnotationItem _item;
        private readonly DisposablesCollection _dispose = new DisposablesCollection();

        public AnnotationItemViewModel(AnnotationItem item)
        {
            // Property names are resolved from expressions once, so each notification is a plain
            // string comparison.
            var boundsPropertyName = item.GetPropertyName(i => i.Bounds);
            var paintBoundsPropertyName = item.GetPropertyName(i => i.PaintBounds);
            
            if (DesignToolDetector.NotInDesignTool)
            {
                _dispose.Add(
                    item.Listen(
                        s =>
                        {
                            if(s == boundsPropertyName)
                                RaisePropertyChanged(() => Bounds);
                            else if (s == paintBoundsPropertyName)
                                RaisePropertyChanged(() => PaintBounds);
                            else
                                RaisePropertyChanged(() => InternalsUpdate);
                        }));
            }
            
            
            _item = item;
        }


        public Rect Bounds => _item.Bounds;

        public Rect PaintBounds => _item.PaintBounds;

        /// <summary>
        /// Constant value; only its change notification matters, telling bindings to re-read the
        /// item.
        /// </summary>
        public bool InternalsUpdate => true;

        public void Dispose()
        {
            _dispose.Dispose();
        }

        /// <summary>
        /// The wrapped native item, typed as object.
        /// </summary>
        public Object Annotation => _item.NativeItem;
    }
}
