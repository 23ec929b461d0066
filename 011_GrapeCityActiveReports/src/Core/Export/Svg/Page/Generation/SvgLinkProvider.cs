/*
 * Builds plain links for SVG output. Bookmark names map to stable numbered anchors in first-seen
 * order, URLs and toggle keys pass through unchanged, and drillthrough links point at a report's
 * HTML file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Export.Svg.Page;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports.Core.Export.Svg.Page.Generation
{
	sealed class SvgLinkProvider : ILinkProvider
	{
		public string BookmarkLink(string id, int pageNumber)
		{
			// The page number is not used. The link is an in-document fragment such as
			// "#bookmark_0".
			if (string.IsNullOrEmpty(id))
				return string.Empty;
			return "#bookmark_" + GetIndex(id);
		}

		public string BookmarkLinkTarget(string targetName)
		{
			// This shares the index table with BookmarkLink, so a link and its target match. For
			// example, BookmarkLinkTarget("A") gives "bookmark_0", and BookmarkLink("A", n) later
			// gives "#bookmark_0".
			return "bookmark_" + GetIndex(targetName);
		}

		public string Hyperlink(string link)
		{
			return link;
		}

		public string DrillthroughLink(string reportName, DrillthroughParameter[] parameters)
		{
			if (string.IsNullOrEmpty(reportName))
				return string.Empty;
			// Parameters are ignored, so "Sales" with any arguments gives "Sales.html".
			return reportName + ".html";
		}

		public string VisibilityToggleLink(string toggleUrl)
		{
			return toggleUrl;
		}

		public string SortingToggleLink(string sortUrl)
		{
			return sortUrl;
		}

		/// <summary>
		/// Returns the position of the name's first registration, adding unseen names at the end.
		/// Registering "A", "B" and then "A" again yields 0, 1 and 0.
		/// </summary>
		private int GetIndex(string target)
		{
			int index;
			if (this.targets.Contains(target))
				index = this.targets.IndexOf(target);
			else
			{
				index = this.targets.Count;
				this.targets.Add(target);
			}
			return index;
		}

		private readonly IList<string> targets = new List<string>();
	}
}
