using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Collections.Specialized;
using System.Drawing;
using System.Text.Json.Serialization;

namespace GrapeCity.ActiveReports.Rendering.Components.ToC
{
	/// <summary>
	/// The base tree node.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class TocTreeNode : INotifyCollectionChanged
	{
		private readonly Bookmark _bookmark;

		/// <summary>
		/// Initializes a new instance of the <see cref="TocTreeNode"/> class.
		/// </summary>
		internal TocTreeNode()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="TocTreeNode"/> class.
		/// </summary>
		/// <param name="name">The name.</param>
		public TocTreeNode(string name)
		{
			// A node built from just a name has page 0 and an empty area.
			_bookmark = new Bookmark(name, 0, RectangleF.Empty);
			Id = string.Empty;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="TocTreeNode"/> class.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <param name="page">The page.</param>
		/// <param name="area">The area.</param>
		public TocTreeNode(string name, int page, RectangleF area)
		{
			_bookmark = new Bookmark(name, page, area);
			Id = string.Empty;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="TocTreeNode" /> class.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <param name="page">The page.</param>
		/// <param name="area">The area.</param>
		/// <param name="nodes">The nodes.</param>
		public TocTreeNode(string name, int page, RectangleF area, IEnumerable<TocTreeNode> nodes)
			: this(name, page, area)
		{
			if (nodes == null)
			{
				throw new System.ArgumentNullException(nameof(nodes));
			}

			foreach (var node in nodes)
			{
				// Later nodes with the same name replace earlier ones in the name index, unlike
				// Add, which keeps the first node for a name.
				this._childNodes[new Bookmark(node.Name, node.Page, node.Area)] = node;
				this._childNodeNames[node.Name] = node;
			}
		}

		public RectangleF Area => _bookmark.Area;

		/// <summary>
		/// Gets the node id.
		/// </summary>
		/// <value>
		/// The identifier.
		/// </value>
		[JsonPropertyName("anchor")]
		public string Id { get; set; }

		/// <summary>
		/// Gets the node name.
		/// </summary>
		/// <value>
		/// The name.
		/// </value>
		[JsonPropertyName("name")]
		public string Name => this._bookmark.Name;

		/// <summary>
		/// Gets the page number.
		/// </summary>
		/// <value>
		/// The page.
		/// </value>
		[JsonPropertyName("page")]
		public int Page => this._bookmark.Page;

		/// <summary>
		/// Gets a value indicating whether this instance has children.
		/// </summary>
		/// <value>
		///	 <c>true</c> if this instance is leaf; otherwise, <c>false</c>.
		/// </value>
		[JsonPropertyName("isLeaf")]
		public bool IsLeaf => this._childNodes.Count == 0;

		/// <summary>
		/// Gets the child nodes.
		/// </summary>
		/// <value>
		/// The kids.
		/// </value>
		[JsonPropertyName("kids")]
		public List<TocTreeNode> Kids => this._childNodes.Values.Cast<TocTreeNode>().ToList();

		/// <summary>
		/// Gets the <see cref="TocTreeNode" /> by name.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <returns></returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public TocTreeNode Get(string name)
		{
			// Finds only direct children, returning the first one added under that name.
			return !this._childNodeNames.TryGetValue(name, out TocTreeNode node) ? null : node;
		}

		/// <summary>
		/// Gets the <see cref="TocTreeNode"/> by specified name, page number and coordinates.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <param name="page">The page.</param>
		/// <param name="area">The area.</param>
		/// <returns></returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public TocTreeNode Get(string name, int page, RectangleF area)
		{
			// Children are keyed by name, page and area together, so all three must match exactly;
			// otherwise the result is null.
			return (TocTreeNode)this._childNodes[new Bookmark(name, page, area)];
		}

		/// <summary>
		/// Adds the specified name page number and coordinates.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <param name="page">The page.</param>
		/// <param name="area">The area.</param>
		/// <returns></returns>
		public TocTreeNode Add(string name, int page, RectangleF area)
		{
			var bookmark = new Bookmark(name, page, area);
			// Adding the same name, page and area again returns the existing node and raises no
			// notification.
			if (this._childNodes[bookmark] is TocTreeNode node)
			{
				return node;
			}

			node = new TocTreeNode(name, page, area);

			this._childNodes[bookmark] = node;
			if (!this._childNodeNames.ContainsKey(bookmark.Name))
			{
				this._childNodeNames[bookmark.Name] = node;
			}

			// Handle other notifications
			var count = this._childNodes.Count - 1;
			this.RaiseCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, new[] { node }, count));
			// Child changes are re-raised from the parent so a handler on the root sees additions
			// anywhere in the tree; the original arguments pass through unchanged, so their index
			// is relative to the child.
			node.CollectionChanged += (sender, args) =>
			{
				this.RaiseCollectionChanged(args);
			};

			return node;
		}

		/// <summary>
		/// Insertion order is kept so that Kids, and therefore the serialized output, lists
		/// children in the order they were added.
		/// </summary>
		private readonly IOrderedDictionary _childNodes = new OrderedDictionary();
		private readonly IDictionary<string, TocTreeNode> _childNodeNames = new Dictionary<string, TocTreeNode>();

		/// <summary>
		/// Occurs when the collection has changed.
		/// </summary>
		public event NotifyCollectionChangedEventHandler CollectionChanged;

		private void RaiseCollectionChanged(NotifyCollectionChangedEventArgs args)
		{
			this.CollectionChanged?.Invoke(this, args);
		}

		/// <summary>
		/// The bookmark structure. Encapsulates all the information about the bookmark.
		/// </summary>
		private struct Bookmark
		{
			public readonly string Name;
			public readonly int Page;
			public readonly RectangleF Area;

			public Bookmark(string name, int page, RectangleF area)
			{
				Name = name;
				Page = page;
				Area = area;
			}

			public override int GetHashCode()
			{
				// A null name hashes the same as an empty string, keeping the hash defined for
				// nameless bookmarks.
				return (Name ?? string.Empty).GetHashCode() ^ Page ^ Area.GetHashCode();
			}

			public override bool Equals(object obj)
			{
				// The cast throws when the other object is not a Bookmark.
				var other = (Bookmark)obj;
				return Name == other.Name && Page == other.Page && Area == other.Area;
			}

			public static bool operator ==(Bookmark a, Bookmark b)
			{
				return a.Equals(b);
			}

			public static bool operator !=(Bookmark a, Bookmark b)
			{
				return !(a == b);
			}
		}
	}
}
