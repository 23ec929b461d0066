using System;
using System.Runtime.Serialization;
using System.Text;

namespace GrapeCity.ActiveReports.Rendering.GraphicalRenderers
{
    /// <summary>
    /// Represents the information about the data visualizers applied to the report such as data bar, icon set.
    /// </summary>
    public sealed class DataVisualizerInfo
    {
        /// <summary>
        /// Gets the data visualizer type.
        /// </summary>
        /// <value>
        /// The type of the data visualizer.
        /// </value>
        [DataMember]
        public DataVisualizerType DataVisualizerType { get; }

        /// <summary>
        /// Gets the data visualizer-specific parameters.
        /// </summary>
        /// <value>
        /// The data visualizer args.
        /// </value>
        [DataMember]
        public object[] DataVisualizerArgs { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="DataVisualizerInfo"/> class.
        /// </summary>
        /// <param name="dataVisualizerType">Type of the data visualizer.</param>
        /// <param name="dataVisualizerArgs">The data visualizer args.</param>
        public DataVisualizerInfo(DataVisualizerType dataVisualizerType, object[] dataVisualizerArgs)
        {
            DataVisualizerType = dataVisualizerType;
            DataVisualizerArgs = dataVisualizerArgs;
        }

        /// <summary>
        /// Creates a string that identifies this <see cref="DataVisualizerInfo"/> instance.
        /// </summary>
        /// <returns>The visualizer type followed by its arguments, each prefixed with an underscore.</returns>
        public string ComputeHash()
        {
            // The key starts with the type name, so visualizers of different types never share a
            // key even when their arguments match.
            StringBuilder sb = new StringBuilder(DataVisualizerType.ToString());
            // Null arguments give only the type name, which is the same key as an empty array.
            if (DataVisualizerArgs != null)
            {
                foreach (var arg in DataVisualizerArgs)
                {
                    sb.Append("_");
                    // Each argument is appended through its ToString form, so two arguments with
                    // the same text form produce the same key.
                    sb.Append(arg);
                }
            }

            return sb.ToString();
        }
    }
}
