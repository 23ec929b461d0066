/*
 * Builds a report's document map on first access and maps report items to the map nodes registered
 * for them. The map comes from DocumentMapBuilder.Build, which receives this collector. Nodes
 * registered through AddResolvableNode are read back by ResolveNode and FindNode. Reset drops the
 * map, the pending walk and all registrations together, then raises DocumentMapChanged so
 * listeners can rebuild.
 */
using System;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;
using GrapeCity.Enterprise.Data.Expressions.Tools;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal sealed class AnchorCollector : IDocumentMapProvider
	{
		private readonly Func<DocumentMapNode> _factoryMethod;
		private readonly IDictionary<IReportItem, DocumentMapNode> _resolvableNodes = new Dictionary<IReportItem, DocumentMapNode>();
		private Lazy<DocumentMapNode> _documentMap;
		/// <summary>
		/// Walk over the flattened map, kept between FindNode calls so a later search resumes where
		/// an earlier one stopped; null until the first miss and again after Reset.
		/// </summary>
		private IEnumerator<DocumentMapNode> _nodes;

		public AnchorCollector(Func<IReport> getReport, BookmarkManager anchorTrackingService)
		{
			if (getReport == null)
			{
				throw new ArgumentNullException(nameof(getReport));
			}

			Anchors = anchorTrackingService ?? throw new ArgumentNullException(nameof(anchorTrackingService));

			// getReport is called only when the map is first built or rebuilt after Reset, not at
			// construction.
			_factoryMethod = ()=> DocumentMapBuilder.Build(this, getReport());
			_documentMap = new Lazy<DocumentMapNode>(_factoryMethod);
		}

		public DocumentMapNode DocumentMap => _documentMap.Value;

		public event EventHandler DocumentMapChanged;

		public BookmarkManager Anchors { get; private set; }

		public void Reset()
		{
			_documentMap = new Lazy<DocumentMapNode>(_factoryMethod);
			_nodes = null;
			_resolvableNodes.Clear();
			DocumentMapChanged?.Invoke(this, EventArgs.Empty);
		}

		public DocumentMapNode ResolveNode(IReportItem item)
		{
			return !_resolvableNodes.TryGetValue(item, out DocumentMapNode node) ? null : node;
		}

		internal void AddResolvableNode(IReportItem item, DocumentMapNode node)
		{
			if (item == null)
			{
				throw new ArgumentNullException(nameof(item));
			}

			if (node == null)
			{
				throw new ArgumentNullException(nameof(node));
			}

			_resolvableNodes[item] = node;
		}

		public DocumentMapNode FindNode(IReportItem item)
		{
			var unextended = ResolveNode(item);
			if (unextended != null)
			{
				return unextended;
			}

			// The dictionary is checked again after each step, so a miss can only turn into a hit
			// if entries are added while the walk advances. Once the walk is exhausted, later
			// misses return DocumentMapNode.Empty without rescanning until Reset.
			_nodes = _nodes ?? DocumentMap.Flatten(x => x.Children).GetEnumerator();
			while (_nodes.MoveNext())
			{
				unextended = ResolveNode(item);
				if (unextended != null)
				{
					return unextended;
				}
			}

			return DocumentMapNode.Empty;
		}
	}
}
