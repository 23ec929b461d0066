/*
 * Shows annotations in a Windows Forms PropertyGrid hosted inside this WPF control, through a
 * wrapper that takes over their layout properties. OnApplyTemplate builds the grid, places it in
 * the templated "WindowGrid" Grid and sets up the wrapper factory. SetSelectedObject reads both of
 * those, so it has to run after the template is applied. The wrapper hands the grid the
 * annotation's own property descriptors, except X, Y, Width, Height, Bounds and PageRectangle,
 * whose descriptors are replaced by ones on the wrapper. Edits to those properties therefore pass
 * through setters that check the candidate rectangle against the page before writing it to the
 * annotation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using GrapeCity.ActiveReports.Document.Section.Annotations;
using GrapeCity.ActiveReports.Viewer.Wpf.Internal;

namespace GrapeCity.ActiveReports.Viewer.Wpf.View
{
    [TemplatePart(Name = WindowGrid, Type = typeof(Grid))]
    [DesignTimeVisible(false)]
    internal sealed partial class AnnotationPropertiesWindow : UserControl
    {
        private const string WindowGrid = "WindowGrid";

        /// <summary>
        /// Implements wrapper for annotation. Properties that need to be changed - X, Y, Width, Height.
        /// On any change: only annotation bounds should be changed, all other things should remain the same.
        /// Been changed, current annotation rectangle must contains into report page.
        /// </summary>
        private partial class AnnotationWrapper : ICustomTypeDescriptor
        {
            /// <summary>
            /// Names and types of the properties the wrapper takes over. FilterProperties uses this
            /// to swap their descriptors, and GetPropertyOwner uses it to route reads and writes
            /// for them to the wrapper instead of the annotation.
            /// </summary>
            private static readonly IDictionary<string, Type> __properties =
                new System.Collections.Generic.Dictionary<string, Type>
                {
                    { "X", typeof(float) },
                    { "Y", typeof(float) },
                    { "Height", typeof(float) },
                    { "Width", typeof(float) },
                    { "Bounds", typeof(RectangleF) },
                    { "PageRectangle", typeof(RectangleF) }
                };

            private readonly Annotation _annotation;

            public AnnotationWrapper(Annotation annotation)
            {
                _annotation = annotation;
                // The descriptor set is built once here, so both GetProperties overloads return
                // the same collection and ignore any attribute filter passed to them.
                _pdc = FilterProperties(TypeDescriptor.GetProperties(annotation, true));
            }

            private readonly PropertyDescriptorCollection _pdc;

            [Category("Layout")]
            public float X
            {
                get => _annotation.X;
                set
                {
                    // An unchanged value returns before validation, so committing the current
                    // value again never throws, even when the current rectangle is already off the
                    // page.
                    if (X == value)
                        return;
                    // The candidate is the current Bounds with only X replaced. For example, with
                    // Bounds (10,10,50,20), a scaled page width of 100 and X set to 60, Right
                    // becomes 110 > 100, so Error_AnnotationX is thrown and X is left unchanged.
                    ValidateBoundsIf(r => { r.X = value; return r; }, r => r, WpfResources.Error_AnnotationX);
                    _annotation.X = value;
                }
            }

            [Category("Layout")]
            public float Y
            {
                get => _annotation.Y;
                set
                {
                    if (Y == value)
                        return;
                    ValidateBoundsIf(r => { r.Y = value; return r; }, r => r, WpfResources.Error_AnnotationY);
                    _annotation.Y = value;
                }
            }

            [Category("Layout")]
            public float Width
            {
                get => _annotation.Width;
                set
                {
                    if (Width == value)
                        return;
                    ValidateBoundsIf(r => { r.Width = value; return r; }, r => r, WpfResources.Error_AnnotationWidth);
                    _annotation.Width = value;
                }
            }

            [Category("Layout")]
            public float Height
            {
                get => _annotation.Height;
                set
                {
                    if (Height == value)
                        return;
                    ValidateBoundsIf(r => { r.Height = value; return r; }, r => r, WpfResources.Error_AnnotationHeight);
                    _annotation.Height = value;
                }
            }

            [Browsable(false)]
            public RectangleF Bounds
            {
                get => _annotation.Bounds;
                set
                {
                    ValidateBoundsIf(r => r, r => r, WpfResources.Error_AnnotationBounds);
                    _annotation.Bounds = value;
                }
            }

            private RectangleF PageRectangle => _annotation.PageRectangle;

            AttributeCollection ICustomTypeDescriptor.GetAttributes() =>
                TypeDescriptor.GetAttributes(_annotation, true);

            string ICustomTypeDescriptor.GetClassName() =>
                TypeDescriptor.GetClassName(_annotation, true);

            string ICustomTypeDescriptor.GetComponentName() =>
                TypeDescriptor.GetComponentName(_annotation, true);

            TypeConverter ICustomTypeDescriptor.GetConverter() =>
                TypeDescriptor.GetConverter(_annotation, true);

            EventDescriptor ICustomTypeDescriptor.GetDefaultEvent() =>
                TypeDescriptor.GetDefaultEvent(_annotation, true);

            PropertyDescriptor ICustomTypeDescriptor.GetDefaultProperty() =>
                TypeDescriptor.GetDefaultProperty(_annotation);

            object ICustomTypeDescriptor.GetEditor(Type editorBaseType) =>
                TypeDescriptor.GetEditor(_annotation, editorBaseType, true);

            EventDescriptorCollection ICustomTypeDescriptor.GetEvents() =>
                TypeDescriptor.GetEvents(_annotation, true);

            EventDescriptorCollection ICustomTypeDescriptor.GetEvents(Attribute[] attributes) =>
                TypeDescriptor.GetEvents(_annotation, attributes, true);

            PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties() => _pdc;

            PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties(Attribute[] attributes) => _pdc;

            /// <summary>
            /// Descriptors for the taken-over names were created on AnnotationWrapper, so they must
            /// be invoked on this object. Every other descriptor belongs to the annotation, and a
            /// null descriptor also maps to the annotation.
            /// </summary>
            object ICustomTypeDescriptor.GetPropertyOwner(PropertyDescriptor? pd) =>
                pd == null || !__properties.ContainsKey(pd.Name) ? _annotation : this;

            private PropertyDescriptorCollection FilterProperties(PropertyDescriptorCollection collection)
            {
                // The descriptors are copied into a collection built with readOnly false so that
                // the Remove and Add calls below are allowed.
                var descriptors = new PropertyDescriptor[collection.Count];
                collection.CopyTo(descriptors, 0);
                var res = new PropertyDescriptorCollection(descriptors, false);
                foreach (var p in __properties)
                {
                    var name = p.Key;
                    var descriptor = res[name];
                    // A name the annotation does not expose is skipped, so the wrapper adds no
                    // descriptor for it.
                    if (descriptor != null)
                    {
                        res.Remove(descriptor);
                        // The replacement descriptor is created from the wrapper's own member of
                        // the same name, so the grid runs the wrapper's getter and setter for it.
                        _ = res.Add(TypeDescriptor.CreateProperty(typeof(AnnotationWrapper), name, p.Value,
                            Array.Empty<Attribute>()));
                    }
                }

                return res;
            }

            /// <summary>
            /// ifAction builds the candidate rectangle from the current Bounds. pageRect maps
            /// PageRectangle before use, and every caller here passes the identity.
            /// </summary>
            private void ValidateBoundsIf(Func<RectangleF, RectangleF> ifAction, Func<RectangleF, RectangleF> pageRect,
                string message)
            {
                var bounds = ifAction(Bounds);
                // The page rectangle is scaled by 1/ScreenDpi on both axes before the comparison.
                // For example, a page width of 960 with ScreenDpi 96 gives a limit of 10.
                var pageBounds = GraphicsConversions.ToSystem(GraphicsConversions.ToRect(pageRect(PageRectangle))
                    .Scale(1f / ScreenInfo.ScreenDpi, 1f / ScreenInfo.ScreenDpi));
                // Only the page's Width and Height are used, not its origin, so valid bounds lie
                // between 0 and the scaled page size on each axis.
                var isValid = bounds.X >= 0 && bounds.Y >= 0 && bounds.Right >= 0 && bounds.Right <= pageBounds.Width &&
                              bounds.Bottom >= 0 && bounds.Bottom <= pageBounds.Height;
                // The exception is thrown before any setter assigns, so the annotation keeps its
                // previous value.
                if (!isValid)
                    throw new Exception(message);
            }
        }

        /// <summary>
        /// Sets UserPaint, DoubleBuffer and AllPaintingInWmPaint so the grid paints itself
        /// double-buffered, with all painting done in WM_PAINT.
        /// </summary>
        private class PropertyGridHost : System.Windows.Forms.PropertyGrid
        {
            public PropertyGridHost()
            {
                SetStyle(
                    System.Windows.Forms.ControlStyles.UserPaint |
                    System.Windows.Forms.ControlStyles.DoubleBuffer |
                    System.Windows.Forms.ControlStyles.AllPaintingInWmPaint,
                    true);
            }
        }

        /// <summary>
        /// Set in OnApplyTemplate; it turns each annotation into the wrapper the grid displays.
        /// </summary>
        private Func<Annotation, object> _wrapperCreator;
        private object _propertyGrid;
        /// <summary>
        /// Holds either an array of wrappers or a single wrapper, depending on which grid property
        /// was found.
        /// </summary>
        private object _selectedValue;

        public AnnotationPropertiesWindow()
        {
            DefaultStyleKey = typeof(AnnotationPropertiesWindow);
        }

        /// <summary>
        /// Exposes the wrappers handed to the grid, not the annotations themselves.
        /// </summary>
        internal object? SelectedObject => _selectedValue;

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            var windowGrid = GetTemplateChild(WindowGrid) as Grid;
            var host = new WindowsFormsHost();
            var propertyGrid = new PropertyGridHost();
            host.Child = propertyGrid;
            _propertyGrid = propertyGrid;
            // The factory is assigned here, so SetSelectedObject cannot build wrappers until the
            // template has been applied.
            _wrapperCreator = annotation => new AnnotationWrapper(annotation);
            // Stretching on both axes lets the hosted grid fill the template's Grid cell.
            host.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
            host.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
            host.ApplyTemplate();
            windowGrid.Children.Add(host);
            InvalidateVisual();
        }

        internal void SetSelectedObject(IEnumerable annotations)
        {
            // Both properties are looked up by reflection. PropertyGridHost derives from
            // PropertyGrid, which has SelectedObjects, so the first branch handles it.
            var objectsProperty = _propertyGrid.GetType().GetProperty("SelectedObjects");
            var objectProperty = _propertyGrid.GetType().GetProperty("SelectedObject");
            if (objectsProperty != null)
            {
                // Items that are not Annotation are dropped, and an empty input yields an empty
                // array, which clears the grid.
                _selectedValue = annotations.OfType<Annotation>().Select(annotation => _wrapperCreator(annotation)).ToArray();
                // The wrapper array is wrapped in a one-element argument array, so it is passed as
                // the single value of SelectedObjects.
                objectsProperty.GetSetMethod().Invoke(_propertyGrid, new[] { _selectedValue });
                return;
            }

            if (objectProperty != null)
            {
                // Used only for grid types without SelectedObjects: just the first annotation is
                // shown, or null when there is none.
                _selectedValue = annotations.OfType<Annotation>().Select(annotation => _wrapperCreator(annotation)).FirstOrDefault();
                objectProperty.GetSetMethod().Invoke(_propertyGrid, new[] { _selectedValue });
            }
        }
    }
}
