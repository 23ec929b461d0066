namespace GrapeCity.DataVisualization.Chart.Components
{
	/// <summary>
    /// @exclude .
    /// 定义scroll的回调函数.
    /// </summary>
    public delegate void ScrollCallback(double newValue, double oldValue);
}
