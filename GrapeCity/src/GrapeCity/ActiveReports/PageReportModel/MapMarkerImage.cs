using System;
using System.ComponentModel;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.PageReportModel
{
    /// <summary>
    /// Image source settings for a marker; all values are formulas.
    /// </summary>
    public sealed class MapMarkerImage : ICloneable
    {
        public static class Defaults
        {
            /// <summary>
            /// The constructor repeats these values as literals, so keep both in step.
            /// </summary>
            public const ImageSource Source = ImageSource.Embedded;

            public const ResizeModes ResizeMode = ResizeModes.AutoFit;

            public const string TransparentColor = "White";
        }

        /// <summary>
        /// Names the allowed resize modes for the formula's base type.
        /// </summary>
        public enum ImageResizeMode
        {
            /// <summary>
            /// Keeps the aspect ratio of the image and sizes the image as large as possible.
            /// </summary>
            AutoFit,

            /// <summary>
            /// Image is not resized.
            /// </summary>
            None,
        }

        ///<summary>Initializes MapMarkerImage with set default values.</summary>
        public MapMarkerImage()
        {
            Source = ImageSource.Embedded.ToString();
            ResizeMode = ResizeModes.AutoFit.ToString();
            // Matches Defaults.TransparentColor and the DefaultValue attribute.
            TransparentColor = "White";
        }

        /// <summary>
        /// Location of the image.
        /// </summary>
        [ExpressionBaseType(typeof(ImageSource))]
        [DefaultValue(ImageSource.Embedded)]
        public ExpressionInfo Source { get; set; }

        /// <summary>
        /// Image data or URL
        /// </summary>
        public ExpressionInfo Value { get; set; }

        /// <summary>
        /// MIME type of the image.
        /// </summary>
        public ExpressionInfo MIMEType { get; set; }

        /// <summary>
        /// A color that will be treated as transparent.
        /// </summary>
        [ExpressionBaseType(typeof(System.Drawing.Color))]
        [DefaultValue("White")]
        public ExpressionInfo TransparentColor { get; set; }

        /// <summary>
        /// Image resize mode for marker images.
        /// </summary>
        [ExpressionBaseType(typeof(ImageResizeMode))]
        [DefaultValue(ResizeModes.AutoFit)]
        public ExpressionInfo ResizeMode { get; set; }

        /// <summary>
        /// Copies all five formulas by reference onto a new image.
        /// </summary>
        public object Clone()
        {
            var others = this;
            return new MapMarkerImage
            {
                Source = others.Source,
                Value = others.Value,
                MIMEType = others.MIMEType,
                TransparentColor = others.TransparentColor,
                ResizeMode = others.ResizeMode
            };
        }
        /// <summary>
        /// Yields all five values in fixed order, including Value and MIMEType even when they are
        /// null.
        /// </summary>
        internal IEnumerable<ExpressionInfo> GetExpressions()
        {
            yield return Source;
            yield return Value;
            yield return MIMEType;
            yield return TransparentColor;
            yield return ResizeMode;
        }
    }
}
