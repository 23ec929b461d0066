namespace GrapeCity.ActiveReports.Chart
{
	/// <summary>
	/// The chart as its items see it: the engine (<see cref="SharpGraphCore"/>) and the Windows
	/// control that wraps it both implement it. Written from the members its callers use.
	/// </summary>
	public interface ISharpGraph
	{
		/// <summary>Redraws the chart.</summary>
		void Invalidate();

		/// <summary>Gets the ids the chart gave its named items, so an item keeps its id from one serialization to the next.</summary>
		System.Collections.Generic.IDictionary<object, string> RegisteredComponents { get; }

		ChartAreasCollection ChartAreas { get; }

		LegendsCollection Legends { get; }

		SeriesCollection Series { get; }

		GridLayout GridLayout { get; }

		UIOptions UIOptions { get; }

		object DataSource { get; }

		bool IsDesignMode { get; }

		System.Globalization.CultureInfo GetCultureInfo();

		void FixReferences();

		void SetDirty(bool f);

		void SetTooltipText(string tooltipText);

		void TransferToCore(object engine);
	}
}
