/*
 * Draws a loading spinner made of nine fading dots on a ring, and rotates it while Moving is true.
 * The dots are drawn once per render in fixed positions. Turning happens only through the
 * RotateTransform angle, which is animated in 36° steps.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace SyneNor.UI
{
    public class Spinner : FrameworkElement
    {
        private RotateTransform _transform;
        private bool _moving;

        public Spinner()
        {
            // Rotation happens around the element's centre, so the dots turn in place.
            RenderTransformOrigin = new Point(0.5, 0.5);
            _transform = new RotateTransform(0);
            RenderTransform = _transform;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            var width = ActualWidth;
            var height = ActualHeight;
            var center = new Point(width / 2, height / 2);
            // For a 110×110 element, dotRadius is 10 and the ring radius is 55 − 10 = 45, so the
            // outermost dot edges touch the bounds.
            var dotRadius = Math.Min(width, height) / 11;
            var radius = (Math.Min(width, height) / 2) - dotRadius;
            
            // Ten 36° slots are laid out and only nine are drawn, which leaves a gap. Dot 0 sits
            // at the top with alpha 255, and alpha drops by 25 per dot to 55 at dot 8.
            for (int i = 0; i < 9; i++)
            {
                var p = new Point(center.X + Math.Sin(Math.PI + i * 2 * Math.PI / 10) * radius, center.Y + Math.Cos(Math.PI + i * 2 * Math.PI / 10) * radius);
                drawingContext.DrawEllipse(new SolidColorBrush(Color.FromArgb((byte)(255 - 25 * i), 46, 97, 135)), null, p, dotRadius, dotRadius);
            }
        }

        public bool Moving
        {
            get
            {
                return _moving;
            }

            set
            {
                _moving = value;

                if (_moving)
                {
                    // Every 75 ms the angle jumps by 36°, one dot slot. IsCumulative adds each
                    // step to the last, so a full turn takes 10 steps, or 750 ms.
                    _transform.BeginAnimation(RotateTransform.AngleProperty,
                            new DoubleAnimationUsingKeyFrames()
                            {
                                Duration = TimeSpan.FromMilliseconds(75),
                                KeyFrames = new DoubleKeyFrameCollection() { new DiscreteDoubleKeyFrame(36) },
                                IsCumulative = true,
                                RepeatBehavior = RepeatBehavior.Forever
                            });
                }
                else
                {
                    // Removing the animation returns the angle to its base value of 0.
                    _transform.BeginAnimation(RotateTransform.AngleProperty, null);
                }
            }
        }
    }
}
