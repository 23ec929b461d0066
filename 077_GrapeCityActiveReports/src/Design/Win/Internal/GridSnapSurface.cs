using System;
using System.ComponentModel.Design;
using System.Drawing;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.ArDesigner;
using System.Collections.Generic;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.SnapLines;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FixedPage;
using ConversionService = GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ConversionService;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    /// <summary>
    /// This surface snaps control to grid while move is active.
    /// </summary>
    internal sealed class GridSnapSurface : IControlMover
    {
        /// <summary>
        /// Snaps the moving point to the report grid, with the step taken from the owning report
        /// designer's grid spacing in twips.
        /// </summary>
        internal const int GridConstraintStep = 1000;

        /// <summary>
        /// a control that is moving.
        /// </summary>
        private ISnapPointsProvider _movingControl;
        private HitTestPoints _hitTestPoints;
        private readonly float _stepX;
        private readonly float _stepY;

        const int PointsPerInch = 72;

        /// <summary>
        /// Creates new instance of the GridSnapSurface class.
        /// </summary>
        /// <param name="serviceProvider">
        /// Service provider.
        /// </param>
        public GridSnapSurface(IServiceProvider serviceProvider)
        {
            ServiceProvider = serviceProvider;
            ConversionService = ServiceProvider.GetService<ConversionService>("ConversionService");
            DesignerHost = ServiceProvider.GetService<IDesignerHost>("IDesignerHost");
            // The step is read once here, so a later change to the grid spacing is not seen by
            // this instance.
            _stepX = ReportDesigner.GridSpacing.ToTwips();
            _stepY = ReportDesigner.GridSpacing.ToTwips();
        }

        /// <summary>
        /// Provides access to the current application context.
        /// </summary>
        private IServiceProvider ServiceProvider
        {
            get;
            set;
        }

        /// <summary>
        /// Converts a Display point to a Design point, and a Design point to a Display point
        /// regardless of zoom.
        /// </summary>
        private ConversionService ConversionService
        {
            get;
            set;
        }


        /// <summary>
        /// Returns a report designer corresponding to the OWNING report.
        /// The owning report designer does not change even if a user switches
        /// a designer.
        /// </summary>
        private ReportDesigner ReportDesigner
        {
            get
            {
                // Null when the root component is not a PageReport; the constructor then fails
                // reading GridSpacing.
                return DesignerHost.RootComponent is PageReport ? DesignerHost.GetDesigner((DesignerHost.RootComponent as PageReport)?.Report) as ReportDesigner : null;
            }
        }

        private IDesignerHost DesignerHost
        {
            get;
            set;
        }

        /// <summary>
        /// Calculates and returns a new point for the specified point
        /// that is suitable for the surface.
        /// </summary>
        /// <param name="point">
        /// A point.
        /// </param>
        /// <returns>
        /// A new point.
        /// </returns>
        private PointF RecalcCoordinates(PointF point)
        {
            // Converts a point into report coordinates by subtracting the container's offset, so
            // snapping is relative to the report origin.
            var movingControl = _movingControl as ControlViews.ControlView;

            ReportComponentDesigner designer =
                movingControl != null ? movingControl.ContainerDesigner : null;
            SizeF offset = designer != null ? designer.GetReportOffsetForChild(null) : SizeF.Empty;

            // Glyph-based movers have no container view, so the offset comes from the glyph's own
            // designer.
            if (designer == null)
            {
                var glyph = _movingControl as ControlBodyGlyph;
                designer = glyph != null ? glyph.ComponentDesigner as ReportComponentDesigner : null;
                offset = designer != null ? designer.GetReportOffset() : SizeF.Empty;
            }

            return point - offset;
        }

        #region IControlMover Members

        /// <summary>
        /// Gets called when a designer begins moving
        /// one or more selected controls with a mouse or arrow keys.
        /// </summary>
        /// <param name="controlViews">
        /// Controls that are to be moved.
        /// </param>
        /// <param name="hitTestPoints">
        /// A hit test value.
        /// </param>
        /// <exception cref="ArgumentNullException">if the controlViews parameter is null.</exception>
        /// <exception cref="ArgumentException">if the controlViews parameter is empty.</exception>
        void IControlMover.BeginMove(IList<ISnapPointsProvider> controlViews, HitTestPoints hitTestPoints)
        {
            if(controlViews == null)
            {
                throw new ArgumentNullException("controlViews");
            }

            if(controlViews.Count == 0)
            {
                throw new ArgumentException("Expected at least one control", "controlViews");
            }

            // Only the first control drives snapping; the rest follow the same delta.
            if(controlViews.Count > 0)
            {
                _movingControl = controlViews[0];
                _hitTestPoints = hitTestPoints;
            }
        }

        /// <summary>
        /// Gets called when a designer ends moving selected control(s)
        /// with a mouse or arrow keys.
        /// </summary>
        /// <exception cref="InvalidOperationException">
        /// if the method is called before the beginMove method was call.
        /// </exception>
        void IControlMover.EndMove()
        {
            if(_movingControl == null)
            {
                throw new InvalidOperationException("EndMove call without prior BeginMove");
            }

            _movingControl = null;
            _hitTestPoints = HitTestPoints.HitNull;
        }

        void IControlMover.PaintDecoration(SizeF delta, MoveControlsOptions options)
        {
        }

        /// <summary>
        /// Moves selected controls with a mouse or arrow keys.
        /// </summary>
        /// <param name="delta">
        /// A size to be moved.
        /// </param>
        /// <param name="options">
        /// A snapping option.
        /// </param>
        /// <returns>
        /// A changed size.
        /// </returns>
        /// <exception cref="InvalidOperationException">
        /// if the method is called before the BeginMove method was call.
        /// </exception>
        SizeF IControlMover.MoveControls(SizeF delta, MoveControlsOptions options)
        {
            if(_movingControl == null)
            {
                throw new InvalidOperationException("No beginMove call was made");
            }

            // NoSnap passes the delta through unchanged.
            if((options & MoveControlsOptions.NoSnap) != 0)
            {
                return delta;
            }

            // Without a hit point there is nothing to snap, so no movement is returned.
            if(_hitTestPoints == HitTestPoints.HitNull)
            {
                return SizeF.Empty;
            }

            var ptBeforeSnap =
                RecalcCoordinates(_movingControl.GetMovingPoint(_hitTestPoints));
            var ptAfterSnap = ptBeforeSnap + delta;

            var ptTo = ptAfterSnap;

            var snapX = true;
            var snapY = true;
            // Top or bottom edge drags snap only Y, left or right only X; moves and corners snap
            // both.
            if(_hitTestPoints == HitTestPoints.HitTop || _hitTestPoints == HitTestPoints.HitBottom)
            {
                snapX = false;
            }
            else if(_hitTestPoints == HitTestPoints.HitRight || _hitTestPoints == HitTestPoints.HitLeft)
            {
                snapY = false;
            }

            if(snapX)
            {
                // Rounds to the nearest grid line; for example, a step of 100 and X = 260 gives
                // 300.
                ptTo.X = (float)Math.Round(ptAfterSnap.X / _stepX) * _stepX;
            }

            if(snapY)
            {
                ptTo.Y = (float)Math.Round(ptAfterSnap.Y / _stepY) * _stepY;
            }

            // Returns the adjusted delta measured from the original point, not the snapped
            // position.
            return new SizeF(ptTo) - new SizeF(ptBeforeSnap);
        }

        SizeF IControlMover.MoveByStep(SizeF delta, MoveControlsOptions options, SnapLineType snapLineType)
        {
            // Only the direction is kept; each step moves one pixel or one grid cell whatever the
            // size of the input.
            delta = new SizeF(Math.Sign(delta.Width), Math.Sign(delta.Height));

            SizeF step = PixelStep;
            step.Width *= delta.Width;
            step.Height *= delta.Height;

            if((options & MoveControlsOptions.NoSnap) == 0)
            {
                // Snaps toward a full grid step in the requested direction.
                step = ((IControlMover)this).MoveControls(new SizeF(_stepX * delta.Width, _stepY * delta.Height), MoveControlsOptions.None);
                // If snapping pulled back or stayed put, one more grid step is added so a key
                // press always moves the control.
                if(Math.Sign(step.Width) != delta.Width)
                {
                    step.Width += (delta.Width * _stepX);
                }
                else if(Math.Abs(step.Width) > _stepX + 0.001f)
                {
                    step.Width -= (_stepX * delta.Width);
                }

                if(Math.Sign(step.Height) != delta.Height)
                {
                    step.Height += (delta.Height * _stepY);
                }
                else if(Math.Abs(step.Height) > _stepY + 0.001f)
                {
                    step.Height -= (_stepY * delta.Height);
                }

                // Axes with no requested movement are cleared, since the snap may still have
                // nudged them onto the grid.
                if(delta.Width == 0)
                {
                    step.Width = 0;
                }

                if(delta.Height == 0)
                {
                    step.Height = 0;
                }
            }

            return step;
        }

        #endregion

        private static readonly float TwipsPerPoint = new Length("1pt").ToTwips();

        public static SizeF PixelStep
        {
            // One screen pixel in twips: 72 times twips per point divided by dpi; at 96 dpi with
            // 20 twips per point this is 15.
            get { return new SizeF(PointsPerInch * TwipsPerPoint / DesignSettings.dpiX, PointsPerInch * TwipsPerPoint / DesignSettings.dpiY); }
        }
    }
}
