using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Core.Rendering.Internal;

namespace GrapeCity.ActiveReports.Rendering.Components
{
	/// <summary>
	/// Generic dictionary for the entries with multiple values per one entry.
	/// </summary>
	internal sealed class MetadataDictionary : LayoutAreaMetadataEntry, IMetadataDictionary
	{
		/// <summary>
		/// Each key maps to a list, so several entries may share one ID; entries under a key keep
		/// the order they were added.
		/// </summary>
		private readonly IDictionary<string, IList<IMetadataDictionaryEntry>> _dictionary = new Dictionary<string, IList<IMetadataDictionaryEntry>>();

		/// <summary>
		/// Initializes the metadata dictionary component.
		/// </summary>
		internal MetadataDictionary(string id, string name, ILayoutArea area)
			: base(id, name, area)
		{
		}

		/// <summary>
		/// Initializes the metadata dictionary component.
		/// </summary>
		internal MetadataDictionary(string id, ILayoutArea area)
			: base(id, id, area)
		{
		}

		/// <summary>
		/// Predefined key for the Table Of Content entry in the dictionary.
		/// </summary>
		public const string TOC = ".TOC";

		/// <summary>
		/// Predefined key for bookmarks maps entry in the dictionary.
		/// </summary>
		public const string BookmarksMap = ".Bookmarks";

		/// <summary>
		/// Predefined key for tooltips maps entry in the dictionary.
		/// </summary>
		public const string TooltipMap = ".Tooltips";

		/// <summary>
		/// Predefined key for document map interactive entry in the dictionary.
		/// </summary>
		public const string InteractivityMap = ".Interactivity";

		/// <summary>
		/// Predefined key for the root entry in the dictionary.
		/// </summary>
		public const string Root = ".Root";

		/// <summary>
		/// Predefined key for the first section entry in the dictionary
		/// </summary>
		public const string BeginSection = ".BeginSection";

		/// <summary>
		/// Predefined key for the last section entry in the dictionary
		/// </summary>
		public const string EndSection = ".EndSection";

		/// <inheritdoc />
		/// <exception cref="ArgumentNullException">The <paramref name="entry"/> is <see langword="null"/>.</exception>
		public void Add(IMetadataDictionaryEntry entry)
		{
			if (entry == null)
			{
				throw new ArgumentNullException(nameof(entry));
			}

			AddEntry(entry);
		}

		/// <inheritdoc />
		/// <exception cref="ArgumentNullException">The <paramref name="id"/> is <see langword="null"/>.</exception>
		/// <exception cref="InvalidOperationException">The new entry for set indexer does not have ID equals to index key.</exception>
		public IMetadataDictionaryEntry this[string id]
		{
			get
			{
				if (id == null)
				{
					throw new ArgumentNullException(nameof(id));
				}

				// An unknown key yields null rather than throwing.
				if (!_dictionary.TryGetValue(id, out var entries))
				{
					return null;
				}

				// The getter exposes only the first entry added under the key; later entries stay
				// reachable only through enumeration.
				return entries.FirstOrDefault();
			}
			set
			{
				// Assigning null removes every entry under the key, not just the first.
				if (value == null)
				{
					_dictionary.Remove(id);
					return;
				}
				// The key must match the entry's own ID, since AddEntry files the entry under
				// value.ID and a mismatch would store it under a different key.
				if (id != value.ID)
				{
					throw new InvalidOperationException();
				}

				// Setting appends rather than replaces, so assigning twice under one key leaves
				// two entries.
				AddEntry(value);
			}
		}

		/// <inheritdoc />
		public int Count => _dictionary.Count;

		/// <inheritdoc />
		public IEnumerator<IMetadataDictionaryEntry> GetEnumerator()
		{
			return GetEntries().GetEnumerator();
		}


		/// <inheritdoc />
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		/// <summary>
		/// Get all dictionary entries.
		/// </summary>
		private IEnumerable<IMetadataDictionaryEntry> GetEntries()
		{
			return _dictionary.Values.SelectMany(entries => entries);
		}

		/// <inheritdoc />
		public override ILayoutArea LayoutArea
		{
			get { return base.LayoutArea; }
			set
			{
				base.LayoutArea = value;
				// Every stored entry is moved to the new area so the dictionary and its entries
				// never point at different layout areas.
				foreach (var entry in GetEntries())
				{
					entry.LayoutArea = value;
				}
			}
		}

		/// <summary>
		/// Add new entry to the internal dictionary.
		/// </summary>
		private void AddEntry(IMetadataDictionaryEntry entry)
		{
			// Appends to the existing list for a repeated ID instead of throwing on a duplicate
			// key.
			if (_dictionary.TryGetValue(entry.ID, out var list))
			{
				list.Add(entry);
				return;
			}

			_dictionary.Add(entry.ID, new List<IMetadataDictionaryEntry>() { entry });
		}
	}
}
