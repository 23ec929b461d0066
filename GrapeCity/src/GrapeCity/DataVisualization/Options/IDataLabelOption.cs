/*
 * Base data label settings, extended by the smart, donut and swapped-bar label options: scope,
 * template, format, overlap handling and styles.
 */
namespace GrapeCity.DataVisualization.Options {
    public interface IDataLabelOption : IOption {
        string scope { get; set; }
        string template { get; set; }
        IFormatOption format { get; set; }
        OverlappingLabels overlappingLabels { get; set; }
        IStyleOption style { get; set; }
        ITextStyleOption textStyle { get; set; }
    }

}
