/*
 * Label shape: a content string plus number lists for the label centre and the shape scale.
 */
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Options {
    public interface IGCESShapeOption : IOption {
        string content { get; set; }
        List<double> labelCenter { get; set; }
        List<double> shapeScale { get; set; }
    }

}
