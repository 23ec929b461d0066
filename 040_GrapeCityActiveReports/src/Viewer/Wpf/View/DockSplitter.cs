/*
 * A splitter placed in a DockPanel that resizes the element just before it in its parent panel as
 * the user drags. Dock defaults to Left, and changes to Dock or Thickness refresh the cursor and
 * call Relayout. Relayout shows the vertical or horizontal template line and sizes the splitter
 * itself. On mouse down it finds the target element, records its actual size and captures the
 * mouse. Each mouse move adds the signed drag distance to that size and applies it with clamping.
 * Mouse up releases the capture.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace GrapeCity.ActiveReports.Viewer.Wpf.View
{
    [TemplatePart(Name = VLine, Type = typeof(Line))]
    [TemplatePart(Name = HLine, Type = typeof(Line))]
    [DesignTimeVisible(false)]
    public class DockSplitter : UserControl
    {
        #region control parts

        private const string VLine = "VLine";
        private const string HLine = "HLine";
        private Line _vline = null!;
        private Line _hline = null!;

        #endregion

        public static readonly DependencyProperty ThicknessProperty =
            DependencyProperty.Register("Thickness",
                typeof(double),
                typeof(DockSplitter),
                new PropertyMetadata(4d, ThicknessChanged));

        /// <summary>
        /// The sibling just before the splitter in its parent's Children; it stays null until it is
        /// found.
        /// </summary>
        private FrameworkElement _element = null!;
        /// <summary>
        /// Running size during a drag, seeded from the target's actual size on mouse down.
        /// </summary>
        private double _height;
        private double _width;
        private bool _isMouseCaptured;
        /// <summary>
        /// Drag reference point, in the parent's coordinates.
        /// </summary>
        private Point _startDragPoint;

        static DockSplitter()
        {
            // Overriding Dock's metadata makes Left the default and routes Dock changes to
            // DockChanged.
            DockPanel.DockProperty.OverrideMetadata(typeof(DockSplitter),
                new FrameworkPropertyMetadata(Dock.Left, DockChanged));
        }

        private static void DockChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var splitter = (DockSplitter) d;
            splitter.UpdateMouseCursor();
            splitter.Relayout();
        }

        public DockSplitter()
        {
            DefaultStyleKey = typeof(DockSplitter);
            // In the designer, no Loaded handler is attached, so no target lookup or layout runs
            // there.
            if (DesignerProperties.GetIsInDesignMode(this))
                return;

            Loaded += (sender, args) =>
            {
                DockPanelSplitterLoaded(sender, args);
                UpdateMouseCursor();
                Relayout();
            };
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _vline = GetTemplateChild(VLine) as Line;
            _hline = GetTemplateChild(HLine) as Line;
            Relayout();
        }

        public double Thickness
        {
            get => (double) GetValue(ThicknessProperty);
            set => SetValue(ThicknessProperty, value);
        }

        public bool IsHorizontal
        {
            get
            {
                var dock = DockPanel.GetDock(this);
                return dock == Dock.Top || dock == Dock.Bottom;
            }
        }

        private void DockPanelSplitterLoaded(object sender, RoutedEventArgs e)
        {
            if (!(Parent is Panel)) return;
            UpdateTargetElement();
        }

        private static void ThicknessChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var splitter = (DockSplitter) d;
            splitter.Relayout();
        }

        private void Relayout()
        {
            // The template lines are null until OnApplyTemplate runs, and OnApplyTemplate calls
            // Relayout again.
            if (_vline == null || _hline == null)
                return;

            _vline.Visibility = !IsHorizontal ? Visibility.Visible : Visibility.Collapsed;
            _hline.Visibility = IsHorizontal ? Visibility.Visible : Visibility.Collapsed;

            // A Top or Bottom splitter takes Thickness as its height (4 by default), and its NaN
            // width lets it size automatically across the panel. Left and Right splitters do the
            // same on the other axis.
            if (IsHorizontal)
            {
                Height = Thickness;
                Width = double.NaN;
            }
            else
            {
                Width = Thickness;
                Height = double.NaN;
            }
        }

        private void UpdateTargetElement()
        {
            if (!(Parent is Panel parent)) return;
            var idx = parent.Children.IndexOf(this);
            // The target is updated only when the splitter is not the first child. At index 0, or
            // when it is absent (-1), the previous target is kept.
            if (idx > 0 && parent.Children.Count > 0)
                _element = parent.Children[idx - 1] as FrameworkElement;
        }

        private void UpdateMouseCursor()
        {
            Cursor = IsHorizontal ? Cursors.SizeNS : Cursors.SizeWE;
        }

        private void SetTargetWidth(double newWidth)
        {
            // The width is clamped to the target's MinWidth and MaxWidth first. For Dock.Left it
            // is also capped so the target plus the splitter fit the parent: with a parent width
            // of 800, an OffsetX of 100 and a Thickness of 4, the cap is 696.
            newWidth = Math.Min(Math.Max(newWidth, _element.MinWidth), _element.MaxWidth);
            var parent = (Panel) Parent;
            var dock = DockPanel.GetDock(this);
            var transform = (MatrixTransform) _element.TransformToVisual(parent);
            if (dock == Dock.Left && newWidth > parent.ActualWidth - transform.Matrix.OffsetX - Thickness)
                newWidth = parent.ActualWidth - transform.Matrix.OffsetX - Thickness;
            _element.Width = newWidth;
        }

        private void SetTargetHeight(double newHeight)
        {
            // Same rule as SetTargetWidth on the vertical axis, with the extra cap applied only
            // for Dock.Top.
            newHeight = Math.Min(Math.Max(newHeight, _element.MinHeight), _element.MaxHeight);
            var parent = (Panel) Parent;
            var dock = DockPanel.GetDock(this);
            var transform = (MatrixTransform) _element.TransformToVisual(parent);
            if (dock == Dock.Top && newHeight > parent.ActualHeight - transform.Matrix.OffsetY - Thickness)
                newHeight = parent.ActualHeight - transform.Matrix.OffsetY - Thickness;
            _element.Height = newHeight;
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            if (!IsEnabled)
                return;

            if (!_isMouseCaptured)
            {
                // The start point is taken relative to the parent, and the target is looked up
                // again in case the children changed.
                _startDragPoint = e.GetPosition(Parent as UIElement);
                UpdateTargetElement();
                // Without a target the mouse is not captured, so the drag does nothing.
                if (_element != null)
                {
                    _width = _element.ActualWidth;
                    _height = _element.ActualHeight;
                    CaptureMouse();
                    _isMouseCaptured = true;
                }
            }

            base.OnMouseLeftButtonDown(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (_isMouseCaptured)
            {
                var currentPoint = e.GetPosition(Parent as UIElement);
                var delta = new Point(currentPoint.X - _startDragPoint.X, currentPoint.Y - _startDragPoint.Y);
                var dock = DockPanel.GetDock(this);
                if (IsHorizontal)
                {
                    // With Bottom or Right docking, the target lies on the far side, so moving
                    // toward it must shrink the target. The delta's sign is flipped for those
                    // cases.
                    if (dock == Dock.Bottom)
                        delta.Y = -delta.Y;

                    // _height keeps the unclamped running total, and SetTargetHeight clamps only
                    // the value it applies.
                    _height += delta.Y;
                    SetTargetHeight(_height);
                }
                else
                {
                    if (dock == Dock.Right)
                        delta.X = -delta.X;

                    _width += delta.X;
                    SetTargetWidth(_width);
                }

                // For Left or Top, start plus the unflipped delta equals the current point. For
                // Right or Bottom the delta was flipped, so the current position is read again
                // instead.
                var resetPoint = dock == Dock.Right || dock == Dock.Bottom;
                _startDragPoint = resetPoint
                    ? e.GetPosition(Parent as UIElement)
                    : new Point(_startDragPoint.X + delta.X, _startDragPoint.Y + delta.Y);
            }

            base.OnMouseMove(e);
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            if (_isMouseCaptured)
            {
                // Capture is released only if this control took it on mouse down.
                ReleaseMouseCapture();
                _isMouseCaptured = false;
            }

            base.OnMouseLeftButtonUp(e);
        }
    }
}
