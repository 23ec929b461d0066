using System;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	/// <summary>
	/// Simplifies data array iteration.
	/// </summary>
	internal interface IChartDataSeries
	{
		/// <summary>
		/// Dataset generation identifier.
		/// </summary>
		int DataGeneration { get; }
		/// <summary>
		/// Array capacity.
		/// </summary>
		int Count { get; }
		/// <summary>
		/// Gets item by index.
		/// </summary>
		/// <param name="index">Item index.</param>
		/// <returns>Item.</returns>
		double this[int index] { get; }
		/// <summary>
		/// The double indexer cannot represent an empty slot, so test this before reading a value.
		/// </summary>
		bool IsEmpty(int index);
		/// <summary>
		/// When true, the double values stand for date-time values.
		/// </summary>
		bool IsDateTime { get; }
	}
}
