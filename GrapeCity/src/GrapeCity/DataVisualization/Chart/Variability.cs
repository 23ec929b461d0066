/*
 * Holds an error amount above and below a central join value, storing a missing or NaN plus or
 * minus as NaN so invalid entries stay numeric.
 */
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart {
public class Variability : IVariability {
    /// <summary>
    /// Writes join_ directly rather than through the setter, so a null join can be stored, which
    /// _illegal relies on.
    /// </summary>
    protected Variability(double? plus, double? minus, double? join) {
        this.setPlus(plus);
        this.setMinus(minus);
        this.join_ = join;
    }

    private double plus_;
    public double plus {
        get { return this.plus_; }
    }
    public void setPlus(double? value) {
        if (value == null) this.plus_ = double.NaN;
        else if (Functions.isNaN(value)) this.plus_ = double.NaN;
        else this.plus_ = value.Value;
    }

    private double minus_;
    public double minus {
        get { return this.minus_; }
    }
    public void setMinus(double? value) {
        if (value == null) this.minus_ = double.NaN;
        else if (Functions.isNaN(value)) this.minus_ = double.NaN;
        else this.minus_ = value.Value;
    }

    private double? join_;
    public double? join {
        get { return this.join_; }
        set {
            // Null or NaN assignments are ignored, leaving the previous join unchanged.
            if (value == null) return;
            if (Functions.isNaN(value)) return;
            this.join_ = value;
        }
    }

    public static IVariability _from(double? plus, double? minus, double join) {
        // A NaN center yields null instead of a Variability.
        if (Functions.isNaN(join)) return null;
        return new Variability(plus, minus, join);
    }
    public static IVariability _illegal() {
        return new Variability(double.NaN, double.NaN, null);
    }
}
}
