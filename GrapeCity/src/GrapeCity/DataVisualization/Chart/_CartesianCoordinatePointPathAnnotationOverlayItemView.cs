/*
 * Builds a path-shaped annotation for a cartesian overlay item from the overlay's path option. Its
 * width, height and angle are copied from the option and stored in fields. Each entry of the
 * option's path list becomes an IPath, either from a named preset or parsed as a path expression.
 * A join point is also chosen, and both are copied onto the _PathsAnnotation. Later,
 * _customizeAnnotation applies the stored size and angle as the annotation's width, height and
 * rotate.
 */
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.Options;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    public abstract class _CartesianCoordinatePointPathAnnotationOverlayItemView : _XyCoordinateValueCartesianAnnotationOverlayItemView, IRectangleOverlayItemModel
    {
        private readonly List<IPath> _paths = new List<IPath>();
        private double _width;
        private double _height;
        private double? _angle;

        /// <summary>
        /// Field initializers run before the base constructor, so _pathDefs is filled before this
        /// body runs. _updatePath must come before _updateAnnotationPath, because the latter copies
        /// _paths and _joinPoint as _updatePath leaves them.
        /// </summary>
        public _CartesianCoordinatePointPathAnnotationOverlayItemView(ICartesianAnnotationOverlayView overlayView, ICartesianOverlayGroupView overlayGroupView) : base(overlayView, overlayGroupView)
        {
            var option = (IPathAnnotationOption)(this._ownerView._getAnnotationOverlayDefinition()._getAnnotationOverlayOption());
            this.angle = option.angle;
            this.width = option.width;
            this.height = option.height;
            this._updatePath();
            this._updateAnnotationPath();
        }

        /// <summary>
        /// Preset shapes keyed by the names that may appear in the option's path list. Each preset
        /// has a path expression and a default join point, such as (50,100) for "Triangle".
        /// </summary>
        private readonly Dictionary<string, PathPreset> _pathDefs = new Dictionary<string, PathPreset> 
        {
        { "Balloon", new PathPreset(
         "Balloon",
         "m50,0c-14.9112,0 -27.000001,12.6793 -27.000001,28.318866c0,15.643342 27.000001,68.422157 27.000001,68.422157s27.000001,-52.778815 27.000001,-68.422157c0,-15.639566 -12.0852,-28.318866 -27.000001,-28.318866z",
           new Point(50, 100))
        },
        { "Triangle", new PathPreset(
        "Triangle",
        "m0,100l50,-100l50,100l-100,0z",
            new Point(50, 100))
        },
        { "Needle", new PathPreset(
            "Needle",
            "M 50,0 L 60, 100 Q 60 ,110 50, 110, T 40, 100 Z",
            new Point(50, 0))
        },};

       

        private IPoint _joinPoint;

        /// <summary>
        /// The setters only store the value. The annotation only gets the new size or angle when
        /// _customizeAnnotation reads these properties.
        /// </summary>
        public double height
        {
            get
            {
                return this._height;
            }
            set
            {
                if (this._height != value)
                {
                    this._height = value;
                }
            }
        }

        public double width
        {
            get
            {
                return this._width;
            }
            set
            {
                if (this._width != value)
                {
                    this._width = value;
                }
            }
        }

        public double? angle
        {
            get
            {
                return this._angle;
            }
            set
            {
                if (this._angle != value)
                {
                    this._angle = value;
                }
            }
        }

        /// <summary>
        /// Returns the live list rather than a copy, so the annotation's paths and this view share
        /// one list.
        /// </summary>
        public List<IPath> _path()
        {
            return this._paths;
        }

        public IPoint _join()
        {
            return this._joinPoint;
        }

        public _PathsAnnotation _pathsAnnotation()
        {
            return this._annotation as _PathsAnnotation;
        }

        protected override IAnnotation _createAnnotation()
        {
            return new _PathsAnnotation
            {
                position = this._ownerView._getAnnotationOverlayDefinition()._getAnnotationOverlayOption().position,
                placement = this._ownerView._getAnnotationOverlayDefinition()._getAnnotationOverlayOption().placement
            };
        }

        /// <summary>
        /// Expects _annotation to be the _PathsAnnotation built by _createAnnotation. Copies the
        /// join point and the path list, and takes fill and line styling straight from the option.
        /// </summary>
        private void _updateAnnotationPath()
        {
            var option = this._ownerView._getAnnotationOverlayDefinition()._getAnnotationOverlayOption() as IPathAnnotationOption;
            var pathAnnotation = this._pathsAnnotation();
            pathAnnotation.join = this._join();
            pathAnnotation.paths = this._path();
            pathAnnotation.fillType = option.fillType;
            pathAnnotation.lineCap = option.lineCap;
            pathAnnotation.lineJoin = option.lineJoin;
        }

        /// <summary>
        /// When the option has no path list, this returns before the join is parsed. _paths stays
        /// empty and _joinPoint stays null.
        /// </summary>
        private void _updatePath()
        {
            var option = (IPathAnnotationOption)(this._ownerView._getAnnotationOverlayDefinition()._getAnnotationOverlayOption());

            var path = option.path;
            if (path == null)
            {
                return;
            }

            var join = option.join;
            // An explicit join wins over any preset join, but only if it parses. An unparsable
            // join leaves _joinPoint null, so a preset can still supply one.
            if (join != null && join != "")
            {
                var coordinate = AnnotationLib._parseCoordinateValue(join);
                if (coordinate != null)
                {
                    this._joinPoint = new Point(coordinate.x, coordinate.y);
                }
            }

            // For example, ["Triangle", "m0,0l10,10"] with no join gives two paths. The join
            // becomes (50,100), taken from Triangle. A later preset never replaces a join that is
            // already set.
            foreach (var p in path)
            {
                if (_Util.hasKey(this._pathDefs, p))
                {
                    var pathDef = this._pathDefs[p];
                    this._paths.Add(_PathBuilder._defaultPathBuilder._buildPathFromExpression(pathDef.Path));
                    if (this._joinPoint == null)
                    {
                        // Cloned so the preset's Point is not shared with the annotation.
                        this._joinPoint = pathDef.Join.clone();
                    }
                }
                else
                {
                    // A name that is not a preset key is treated as a path expression itself.
                    this._paths.Add(_PathBuilder._defaultPathBuilder._buildPathFromExpression(p));
                }
            }
        }

        protected override void _customizeAnnotation(IAnnotation annotation)
        {
            (annotation as _PathsAnnotation).rotate = this.angle;
            (annotation as _PathsAnnotation).width = this.width;
            (annotation as _PathsAnnotation).height = this.height;
        }
    }
}
