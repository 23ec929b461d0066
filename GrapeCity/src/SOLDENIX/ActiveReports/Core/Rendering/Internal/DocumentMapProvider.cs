/*
 * Builds a report's document map tree on first use and keeps a lookup from report items to map
 * nodes. The builder receives this provider along with the report, RegisterNode fills the lookup,
 * and FindNode checks the lookup while advancing one tree walk that is kept between calls. Reset
 * discards the tree, the walk and the lookup together.
 */
using System;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;
using GrapeCity.Enterprise.Data.Expressions.Tools;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal sealed class DocumentMapProvider : IDocumentMapProvider
	{
		private readonly Func<DocumentMapNode> _rootFactory;
		private readonly IDictionary<IReportItem, DocumentMapNode> nodeMap = new Dictionary<IReportItem, DocumentMapNode>();
		private Lazy<DocumentMapNode> _documentMap;
		private IEnumerator<DocumentMapNode> _flattenEnumerator;
		private EventHandler _documentMapChanged;
		private BookmarkRegistrar _anchors;

		public DocumentMapProvider(Func<IReport> getReport, BookmarkRegistrar anchors = null)
		{
			if (getReport == null)
				throw new ArgumentNullException(nameof(getReport));
			Anchors = anchors ?? new BookmarkRegistrar();

			// getReport is called inside the factory, so each rebuild after Reset fetches the
			// report again instead of reusing the one seen at construction.
			_rootFactory = () => DocumentMapBuilder2.Build(this, getReport());
			_documentMap = new Lazy<DocumentMapNode>(_rootFactory);
		}

		#region IDocumentMapProvider implementation

		public DocumentMapNode DocumentMap => _documentMap.Value;

		public event EventHandler DocumentMapChanged
		{
			add { _documentMapChanged += value; }
			remove { _documentMapChanged -= value; }
		}

		public BookmarkRegistrar Anchors
		{
			get
			{
				return _anchors;
			}

			private set
			{
				_anchors = value;
			}
		}

		#endregion

		#region IDocumentMapProvider additional methods
		/// <summary>
		/// Discards the built tree, the shared walk and the registered nodes, then raises
		/// DocumentMapChanged.
		/// </summary>
		public void Reset()
		{
			_documentMap = new Lazy<DocumentMapNode>(_rootFactory);
			// The walk belongs to the discarded tree, so FindNode must start a new one over the
			// rebuilt map.
			_flattenEnumerator = null;
			nodeMap.Clear();
			_documentMapChanged?.Invoke(this, EventArgs.Empty);
		}

		public DocumentMapNode ResolveNode(IReportItem item)
		{
			return nodeMap.TryGetValue(item, out var node) ? node : null;
		}

		#endregion

		internal void RegisterNode(IReportItem item, DocumentMapNode node)
		{
			if (item == null)
				throw new ArgumentNullException(nameof(item));
			if (node == null)
				throw new ArgumentNullException(nameof(node));
			// A second registration for the same item replaces the first.
			nodeMap[item] = node;
		}

		public DocumentMapNode FindNode(IReportItem item)
		{
			var node = ResolveNode(item);
			if (node != null)
				return node;
			// The walk is created once and resumed on later calls, so items it has already passed
			// are not revisited; once it is exhausted, every miss returns Empty until Reset.
			if (_flattenEnumerator == null)
				_flattenEnumerator = DocumentMap.Flatten(n => n.Children).GetEnumerator();
			while (_flattenEnumerator.MoveNext())
			{
				node = ResolveNode(item);
				if (node != null)
					return node;
			}
			return DocumentMapNode.Empty;
		}
	}
}
