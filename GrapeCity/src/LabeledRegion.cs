/*
 * Pairs a text label with a rectangle through getter/setter pairs, and both stay null until set.
 */
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.TypeScript;


class LabeledRegion {
    string label;
    IRectangle bounds;

    public string Label() {
        return this.label;
    }

    public void Label(string value) {
        this.label = value;
    }

    public IRectangle Bounds() {
        return this.bounds;
    }

    public void Bounds(IRectangle value) {
        this.bounds = value;
    }
}
