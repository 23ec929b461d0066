/*
 * Describes the marker drawn for a map point: a style expression naming one of the MarkerStyle
 * values, plus an optional image. Clone makes a copy that holds its own image object.
 * GetExpressions passes the style and image expressions up to the template or rule that contains
 * the marker.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.PageReportModel
{
    public sealed class MapMarker : ICloneable
    {
        /// <summary>
        /// Holds the same value the constructor gives MapMarkerStyle, MarkerStyle.None.
        /// </summary>
        public const MarkerStyle DefaultMarkerStyle = MarkerStyle.None;

        public enum MarkerStyle
        {
            /// <summary>
            /// Not specified.
            /// </summary>
            None,

            /// <summary>
            /// Rectangle.
            /// </summary>
            Rectangle,

            /// <summary>
            /// Circle.
            /// </summary>
            Circle,

            /// <summary>
            /// Diamond.
            /// </summary>
            Diamond,

            /// <summary>
            /// Triangle.
            /// </summary>
            Triangle,

            /// <summary>
            /// Trapezoid.
            /// </summary>
            Trapezoid,

            /// <summary>
            /// Star.
            /// </summary>
            Star,

            /// <summary>
            /// Wedge.
            /// </summary>
            Wedge,

            /// <summary>
            /// Pentagon.
            /// </summary>
            Pentagon,

            /// <summary>
            /// Push pin.
            /// </summary>
            PushPin,

            /// <summary>
            /// Image.
            /// </summary>
            Image
        }

        ///<summary>Initializes MapMarker with set default values.</summary>
        public MapMarker()
        {
            // The style is stored as the enum member's name, the text None, which matches the
            // DefaultValue attribute on the property.
            MapMarkerStyle = MarkerStyle.None.ToString();
        }

        [ExpressionBaseType(typeof(MarkerStyle))]
        [DefaultValue(MarkerStyle.None)]
        public ExpressionInfo MapMarkerStyle { get; set; }

        public MapMarkerImage MapMarkerImage { get; set; }

        public object Clone()
        {
            var others = this;
            // The image is cloned through its own Clone, so changes to the copy's image leave this
            // one alone; MapMarkerStyle is assigned as it stands.
            return new MapMarker()
            {
                MapMarkerStyle = others.MapMarkerStyle,
                MapMarkerImage = others.MapMarkerImage == null ? null : (MapMarkerImage) others.MapMarkerImage.Clone()
            };
        }

        internal IEnumerable<ExpressionInfo> GetExpressions()
        {
            // The style always comes first; when an image is set, its five expressions follow, so
            // a marker yields either one entry or six.
            IEnumerable<ExpressionInfo> expressions = new[] {MapMarkerStyle};
            if (MapMarkerImage != null)
                expressions = expressions.Concat(MapMarkerImage.GetExpressions());

            return expressions;
        }
    }
}
