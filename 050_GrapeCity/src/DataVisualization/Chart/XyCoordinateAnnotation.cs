namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Defines the annotation with x and y coordinates.
    /// </summary>
    internal interface _IXyCoordinateAnnotation : IAnnotation
    {
        double? x { get; set; }
        double? y { get; set; }
    }

    /// <summary>
    /// Adds an image size to the coordinate annotation; a null width or height means the size is
    /// automatic.
    /// </summary>
    internal interface _IXyImageAnnotation : _IXyCoordinateAnnotation
    {
        double? imageWidth { get; set; }
        double? imageHeight { get; set; }
    }

    ///<summary>
    ///Defines the position haigth and width an image annotation.
    ///</summary>
    public class _PositionImageAnnotation : _XyCoordinateAnnotation, _IXyImageAnnotation
    {
        ///<summary>
        /// Defines the height of the <see cref="_PositionImageAnnotation"/> in image units. The default value is auto.
        ///</summary>
        public double? imageHeight
        {
            get;
            set;
        }

        ///<summary>
        /// Defines the width of the <see cref="_PositionImageAnnotation"/> in image units. The default value is auto.
        ///</summary>
        public double? imageWidth
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Represents the annotation with x and y coordinates.
    /// </summary>
    /// <remarks>ONLY FOR INTERNAL USAGE</remarks>
    public class _XyCoordinateAnnotation : _Annotation, _IXyCoordinateAnnotation
    {
        /// <summary>
        /// Null when the annotation has no coordinate on that axis.
        /// </summary>
        public double? x { get; set; }
        public double? y { get; set; }
    }
}
