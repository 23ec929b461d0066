/*
 * Computes the standard error of the mean over the non-null, non-NaN samples and returns one
 * variability per input sample, with the same error above and below each value.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart {
public class StandardError : IVariabilityCalculator {
    public bool _replaceJoin() { return false; }
    public List<IVariability> _calculate(List<double?> samples) {
        List<double?> filterSample = ArrayExtension.filter<double?>(samples, a => a.HasValue && !Functions.isNaN(a));
        // At least two valid samples are needed because the variance divides by n - 1; with fewer,
        // null is returned.
        if (filterSample == null || filterSample.Count <= 1) return null;
        int n = filterSample.Count;
        double mean = ArrayExtension.reduce<double?>(filterSample, (a, b) => a + b, 0d).Value / n;
        double? sum = ArrayExtension.reduce<double?>(filterSample, (a, b) => a + (b - mean) * (b - mean), 0d);
        // Sample standard deviation over sqrt(n): for 1, 2, 3 the mean is 2, sum is 2, sqrt(2/2) =
        // 1, so den = 1/sqrt(3) ≈ 0.577.
        double den = Math.sqrt(sum.Value / (n - 1)) / Math.sqrt(n);
        List<IVariability> se = new List<IVariability>();
        foreach (double? e in samples) {
            if (!e.HasValue || Functions.isNaN(e)) ArrayExtension.push<IVariability>(se, new IVariability[] { Variability._illegal() });
            else ArrayExtension.push<IVariability>(se, new IVariability[] { Variability._from(den, den, e.Value) });
        }
        return se;
    }
}
}
