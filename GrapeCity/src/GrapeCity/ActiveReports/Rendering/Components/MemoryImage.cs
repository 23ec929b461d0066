using System;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;

namespace GrapeCity.ActiveReports.Rendering.Components
{
    /// <summary>
    /// Represents an image in memory.
    /// </summary>
    public sealed class MemoryImage : MemoryReportItem, IImage
    {
        /// <summary>
        /// Holds whatever image object the caller supplies; the class neither converts nor checks
        /// it.
        /// </summary>
        private object _value;

        /// <summary>Initializes a new instance of the <see cref="MemoryImage" /> class.</summary>
        public MemoryImage()
        {
            // The image starts anchored at the top-left corner until the caller assigns other
            // alignments.
            HorizontalAlignment = "Left";
            VerticalAlignment = "Top";
        }

        /// <summary>
        /// Returns a service object.
        /// </summary>
        public override object GetService(Type serviceType)
        {
            // This item offers no services, so every lookup yields null.
            return null;
        }

        /// <summary>
        /// Image object.
        /// </summary>
        public object Value
        {
            // The getter and setter pass the object through unchanged.
            get
            {
                return _value;
            }

            set
            {
                _value = value;
            }
        }

        /// <summary>
        /// Source of the image.
        /// </summary>
        public ImageSource Source { get; set; }

        /// <summary>
        /// Mime type of the image.
        /// </summary>
        public string MimeType { get; set; }

        /// <summary>
        /// The sizing of the image.
        /// </summary>
        public ImageSizing Sizing { get; set; }

        /// <summary>
        /// Horizontal alignment of the image within the report item rectangle.
        /// Value will be "Left", "Center" or "Right".
        /// </summary>
        public String HorizontalAlignment { get; set; }

        /// <summary>
        /// Vertical alignment of the image within the report item rectangle.
        /// Value will be "Top", "Middle" or "Bottom".
        /// </summary>
        public String VerticalAlignment { get; set; }

        /// <summary>
        /// Gets a Boolean value that indicates whether or not the control can increase its height based on the height of its contents.
        /// </summary>
        public bool CanGrow => Sizing == ImageSizing.AutoSize;

        /// <summary>
        /// Gets a Boolean value that indicates whether or not the control can decrease its height based on the height of its contents.
        /// </summary>
        public bool CanShrink => Sizing == ImageSizing.AutoSize;
    }
}
