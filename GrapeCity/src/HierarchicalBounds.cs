/*
 * Holds a rectangular region with edges, weight, gutter and extent, plus the visible points placed
 * in it. The constructor stores the inputs, then derives a padding from the points' values. Width
 * and Height are derived from the edges. Each other member is a plain getter/setter pair over one
 * field.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.TypeScript;


class HierarchicalBounds {
    public HierarchicalBounds(List<IHierarchicalPointView> points, double gutter, double extent, double left, double right, double bottom, double top, double weight, double? minimumPadding) {
        // Only visible points are kept, so the padding sum and any later reader of Points see the
        // filtered list.
        this.Points(ArrayExtension.filter(points, (point) => point._isVisible()));
        this.Left(left);
        this.right = right;
        this.Bottom(bottom);
        this.Top(top);
        this.Weight(weight);
        this.Gutter(gutter);
        this.Extent(extent);
        // Must run after Points is set, because it sums the stored list.
        this.UpdatePadding(minimumPadding);
    }

    double left;
    /// <summary>
    /// Right has no setter and is fixed at construction, so Width changes only when Left is moved.
    /// </summary>
    readonly double right;
    double top;
    double bottom;
    List<IHierarchicalPointView> points;
    double padding;
    double gutter;
    double extent;
    double weight;

    public double Left() {
        return this.left;
    }

    public void Left(double value) {
        this.left = value;
    }

    public double Top() {
        return this.top;
    }

    public void Top(double value) {
        this.top = value;
    }

    public double Bottom() {
        return this.bottom;
    }

    public void Bottom(double value) {
        this.bottom = value;
    }

    public List<IHierarchicalPointView> Points() {
        return this.points;
    }

    public void Points(List<IHierarchicalPointView> value) {
        this.points = value;
    }

    public double Padding() {
        return this.padding;
    }

    public void Padding(double value) {
        this.padding = value;
    }

    public double Gutter() {
        return this.gutter;
    }

    public void Gutter(double value) {
        this.gutter = value;
    }

    public double Extent() {
        return this.extent;
    }

    public void Extent(double value) {
        this.extent = value;
    }

    public double Weight() {
        return this.weight;
    }

    public void Weight(double value) {
        this.weight = value;
    }

    /// <summary>
    /// Adds up the non-null values of the visible points and stores the larger of that total and
    /// the minimum as the padding.
    /// </summary>
    void UpdatePadding(double? minimum) {
        var total = 0d;
        var index = 0;
        while (index < this.Points().Count) {
            var value = this.Points()[index]._value();
            // Null values are skipped, e.g. values 3, null and 5 total 8, and with a minimum of 10
            // the padding becomes 10.
            if (!(value == null)) {
                total += (double)value;
            }

            index++;
        }

        this.Padding(GrapeCity.DataVisualization.TypeScript.Math.max(new[] { total, minimum }));
    }

    public double Width() {
        return this.right - this.Left();
    }

    public double Height() {
        // Top minus Bottom, so the height is positive only when Top is above Bottom, e.g. top 10
        // and bottom 2 give 8.
        return this.Top() - this.Bottom();
    }
}
