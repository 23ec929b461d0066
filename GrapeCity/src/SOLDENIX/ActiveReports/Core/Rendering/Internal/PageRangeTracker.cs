/*
 * Records, for each section region, the first page it was reported on and the highest page
 * reported since, keyed by the region's default equality.
 */
using System;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal;

internal sealed class PageRangeTracker
{
	private readonly IDictionary<ISectionRegion, PageRange> ranges = new Dictionary<ISectionRegion, PageRange>();

	public void Clear()
	{
		ranges.Clear();
	}

	public void UpdatePageRange(ISectionRegion region, int pageNumber)
	{
		if (region == null)
		{
			throw new ArgumentNullException("region");
		}
		// The first call fixes Start and later calls only raise End. Example: pages 4, 6, 5 give 4
		// to 6.
		PageRange value = ((!ranges.TryGetValue(region, out var existing)) ? new PageRange(pageNumber, pageNumber) : new PageRange(existing.Start, Math.Max(existing.End, pageNumber)));
		ranges[region] = value;
	}

	public bool GetPageRange(ISectionRegion region, out PageRange pageRange)
	{
		if (region == null)
		{
			throw new ArgumentNullException("region");
		}
		return ranges.TryGetValue(region, out pageRange);
	}
}
