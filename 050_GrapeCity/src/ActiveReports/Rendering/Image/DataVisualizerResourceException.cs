/*
 * Reports a failure to load an image resource for a data visualizer, wrapping the underlying
 * exception. The internal constructor stores the visualizer type, image source and resource text
 * as strings in the exception's Data dictionary. The Type, Source and Resource properties read
 * those entries back, parsing the enum names on every access. Message formats these three values
 * into a resource string.
 */
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers;
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace GrapeCity.ActiveReports.Rendering.Image
{
    [Serializable]
    public class DataVisualizerResourceException : ArgumentException
    {
        /// <summary>
        /// Gets a value indicating the type of data visualization.
        /// </summary>
        public DataVisualizerType Type
        {
            get
            {
                // The stored enum name is parsed back on each read, so the value is what was
                // passed to the internal constructor.
                return (DataVisualizerType)Enum.Parse(typeof(DataVisualizerType), Data["Type"].ToString());
            }
        }
        /// <summary>
        /// Gets a value indicating the image source.
        /// </summary>
        public ImageSource Source
        {
            get
            {
                return (ImageSource)Enum.Parse(typeof(ImageSource), Data["Source"].ToString());
            }
        }
        /// <summary>
        /// Gets the resource passed as a parameter to the image constructor.
        /// </summary>
        public string Resource
        {
            get
            {
                return Data["Resource"].ToString();
            }
        }

        /// <inheritdoc cref="ArgumentException()" />
        [EditorBrowsable(EditorBrowsableState.Never)]
        public DataVisualizerResourceException() { }

        /// <summary>
        /// The inner exception's Message becomes the base message, so innerException must be
        /// non-null.
        /// </summary>
        internal DataVisualizerResourceException(DataVisualizerType type, ImageSource source, string resource, Exception innerException)
            : base(innerException.Message, innerException)
        {
            Data["Type"] = type.ToString();
            Data["Source"] = source.ToString();
            Data["Resource"] = resource;
        }

        /// <summary>
        /// This override replaces the base message with a resource format filled with Type, Source
        /// and Resource, so reading it also parses the stored entries.
        /// </summary>
        public override string Message => string.Format(Properties.Resources.sag, Type, Source, Resource);

        protected DataVisualizerResourceException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
