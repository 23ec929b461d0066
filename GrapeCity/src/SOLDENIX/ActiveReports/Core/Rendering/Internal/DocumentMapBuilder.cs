/*
 * Turns the report's document map, taken from its IDocumentMapProvider service, into a nested
 * metadata dictionary and adds it to the target. CreateDictionary builds a dictionary for a node,
 * and CreateEntry turns each child into a leaf entry or, recursively, another dictionary. Each
 * child is placed by looking up its bookmark in the target's ".Bookmarks" dictionary, so bookmarks
 * must be registered there first; a child whose bookmark is missing or unresolved is dropped with
 * its whole subtree.
 */
using System;
using System.Linq;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal;

internal static class DocumentMapBuilder
{
	public static void Build(IReport report, IMetadataDictionary target)
	{
		if (report == null || target == null)
		{
			return;
		}
		if (!(report.GetService(typeof(IDocumentMapProvider)) is IDocumentMapProvider documentMapProvider))
		{
			return;
		}
		// The root gets no layout area. It is added only if it ended up with at least one entry,
		// so an empty or fully unresolved map leaves target unchanged.
		IMetadataDictionary metadataDictionary = CreateDictionary(target, documentMapProvider.DocumentMap, null);
		if (metadataDictionary != null && metadataDictionary.Any())
		{
			target.Add(metadataDictionary);
		}
	}

	private static IMetadataDictionary CreateDictionary(IMetadataDictionary metadata, DocumentMapNode node, GrapeCity.ActiveReports.Extensibility.Layout.ILayoutArea area)
	{
		// Tabs become spaces, and a null or empty label falls back to ".TOC", as a null bookmark
		// does for the key.
		string label = node.Label?.Replace('\t', ' ');
		if (string.IsNullOrEmpty(label))
		{
			label = ".TOC";
		}
		MetadataDictionary metadataDictionary = new MetadataDictionary(node.Bookmark ?? ".TOC", label, area);
		foreach (GrapeCity.ActiveReports.Extensibility.Rendering.Components.IMetadataDictionaryEntry item in from child in node.Children
			let entry = CreateEntry(metadata, child)
			where entry != null
			select entry)
		{
			metadataDictionary.Add(item);
		}
		return metadataDictionary;
	}

	private static GrapeCity.ActiveReports.Extensibility.Rendering.Components.IMetadataDictionaryEntry CreateEntry(IMetadataDictionary metadata, DocumentMapNode node)
	{
		GrapeCity.ActiveReports.Extensibility.Layout.ILayoutArea layoutArea = FindBookmarkArea(metadata, node.Bookmark);
		if (layoutArea == null)
		{
			return null;
		}
		// A resolved child with no children becomes a plain entry; otherwise its subtree recurses
		// through CreateDictionary with this child's area.
		if (node.Children.Count == 0)
		{
			string label = (node.Label ?? string.Empty).Replace('\t', ' ');
			return new LayoutAreaMetadataEntry(node.Bookmark ?? ".TOC", label, layoutArea);
		}
		return CreateDictionary(metadata, node, layoutArea);
	}

	private static GrapeCity.ActiveReports.Extensibility.Layout.ILayoutArea FindBookmarkArea(IMetadataDictionary metadata, string bookmark)
	{
		if (string.IsNullOrEmpty(bookmark))
		{
			return null;
		}
		// If the metadata has no ".Bookmarks" dictionary, every bookmark counts as unresolved.
		if (!(metadata[".Bookmarks"] is IMetadataDictionary metadataDictionary))
		{
			return null;
		}
		GrapeCity.ActiveReports.Extensibility.Rendering.Components.IMetadataDictionaryEntry metadataDictionaryEntry = metadataDictionary[bookmark];
		if (metadataDictionaryEntry == null)
		{
			return null;
		}
		return metadataDictionaryEntry.LayoutArea;
	}
}
