/*
 * Describes a data visualizer as its type plus an argument array, both fixed at construction and
 * marked as data members, and turns them into a string key.
 */
using System.Runtime.Serialization;
using System.Text;

namespace GrapeCity.ActiveReports.Rendering.GraphicalRenderers
{
    /// <summary>
    /// DataVisualizerInfo
    /// </summary>
    public sealed class DataVisualizerInfo
    {
        /// <summary>
        /// DataVisualizerType
        /// </summary>
        [DataMember]
        public DataVisualizerType DataVisualizerType { get; }

        /// <summary>
        /// DataVisualizerArgs
        /// </summary>
        [DataMember]
        public object[] DataVisualizerArgs { get; }

        /// <summary>
        /// DataVisualizerInfo
        /// </summary>
        public DataVisualizerInfo(DataVisualizerType dataVisualizerType, object[] dataVisualizerArgs)
        {
            DataVisualizerType = dataVisualizerType;
            DataVisualizerArgs = dataVisualizerArgs;
        }

        /// <summary>
        /// ComputeHash
        /// </summary>
        public string ComputeHash()
        {
            // The key is the type name followed by each argument's text after an underscore, e.g.
            // DataBar with arguments 5 and "Red" gives "DataBar_5_Red"; a null array gives just
            // the type name.
            var stringBuilder = new StringBuilder(DataVisualizerType.ToString());
            if (DataVisualizerArgs != null)
                foreach (var arg in DataVisualizerArgs)
                {
                    stringBuilder.Append("_");
                    stringBuilder.Append(arg);
                }
            return stringBuilder.ToString();
        }
    }
}
