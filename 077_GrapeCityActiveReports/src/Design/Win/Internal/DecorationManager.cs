/*
 * Keeps an ordered list of decoration items and paints them over a designer control through one
 * glyph placed on an adorner of the behavior service. The list order is the paint order, so later
 * items draw on top. Every add and remove asks the item to report its screen area, and each
 * reported rectangle becomes a behavior service invalidation so that area repaints.
 * ClearWithTimeout removes a snapshot of the current items after a delay, marshalled onto the
 * control's thread.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.ArDesigner.DecorationLayer;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal sealed class DecorationManager : IDisposable
	{
		private sealed class DecorationGlyph : Glyph
		{
			private readonly DecorationManager _owner;

			public DecorationGlyph(DecorationManager owner) : base(new TransparentBehavior())
			{
				_owner = owner;
			}

			/// <summary>
			/// Returning no cursor means this glyph never reports a hit, and its
			/// TransparentBehavior refuses drops.
			/// </summary>
			public override Cursor GetHitTest(Point p) { return null; }

			public override void Paint(PaintEventArgs pe)
			{
				if (pe == null || pe.Graphics == null)
					return;

				_owner.Render(pe.Graphics);
			}

			public override Control ComponentDesigner => _owner._componentDesigner;
			/// <summary>
			/// The glyph covers the whole designer control's bounds.
			/// </summary>
			public override Rectangle Bounds => _owner._componentDesigner.Bounds;
		}

		/// <summary>
		/// Adapter that turns each rectangle an item reports into an Invalidate call on the
		/// behavior service.
		/// </summary>
		private sealed class InvalidAreaContainer2 : IInvalidAreaContainer
		{
			private readonly BehaviorService _behaviorService;

			public InvalidAreaContainer2(BehaviorService behaviorService)
			{
				_behaviorService = behaviorService;
			}

			public void AddRectangle(Rectangle rectangle)
			{
				_behaviorService.Invalidate(rectangle);
			}
		}

		private readonly Control _componentDesigner;
		private readonly BehaviorService _behaviorService;

		private readonly IList<IDecorationItem> _items;
		private readonly InvalidAreaContainer2 _invalidAreaContainer;

		private bool _isDisposed;

		internal DecorationManager(Control owner, BehaviorService behaviorService)
		{
			if (behaviorService == null)
				throw new ArgumentNullException("behaviorService");

			_invalidAreaContainer = new InvalidAreaContainer2(behaviorService);

			_componentDesigner = owner;
			_behaviorService = behaviorService;
			_items = new List<IDecorationItem>();

			Adorner = new Adorner(_behaviorService);
			Adorner.Glyphs.Add(new DecorationGlyph(this));
		}

		internal Adorner Adorner { get; private set; }

		public void Add(IDecorationItem item)
		{
			if (item == null)
				throw new ArgumentNullException("item");

			if (_items.Contains(item))
				throw new ArgumentException("Item is already in the list");

			_items.Add(item);
			item.UpdateScreenArea(_invalidAreaContainer);
		}

		public void AddBehind(IDecorationItem item)
		{
			if (item == null)
				throw new ArgumentNullException("item");

			if (_items.Contains(item))
				throw new ArgumentException("Item is already in the list");

			// Render paints index 0 first, so this item appears beneath all the others.
			_items.Insert(0, item);
			item.UpdateScreenArea(_invalidAreaContainer);
		}

		public void Remove(IDecorationItem item)
		{
			if (!_items.Contains(item))
				return;

			_items.Remove(item);
			// Invalidating after removal makes the area repaint without the item; an item not in
			// the list is ignored.
			item.UpdateScreenArea(_invalidAreaContainer);
		}

		public void Render(Graphics graphics)
		{
			foreach (IDecorationItem deco in _items)
			{
				deco.PaintImpl(graphics);
			}
		}

		public void Clear()
		{
			foreach (IDecorationItem item in _items)
			{
				// Each item's area is invalidated before the list is emptied, while the items can
				// still be reached.
				item.UpdateScreenArea(_invalidAreaContainer);
			}
			_items.Clear();
		}

		public void ClearWithTimeout(int milliseconds)
		{
			// The snapshot fixes which items go; items added during the delay are kept.
			var timeoutItems = _items.ToList();
			var clearItemsAction = new Action(() => ClearItems(timeoutItems));

			// The timer tick calls BeginInvoke so the removal runs on the designer control's
			// thread.
			SetTimeout(() => _componentDesigner.BeginInvoke(clearItemsAction), milliseconds);
		}

		private void ClearItems(IEnumerable<IDecorationItem> items)
		{
			// Enumerates the snapshot, not _items, so removing from _items inside the loop is
			// allowed; items already removed in the meantime are skipped.
			foreach (var item in items.Where(_items.Contains))
			{
				item.UpdateScreenArea(_invalidAreaContainer);
				_items.Remove(item);
			}
		}

		private static void SetTimeout(Action action, int milliseconds)
		{
			// One-shot Windows Forms timer: the handler stops, unhooks and disposes the timer
			// before running the action. The interval must be greater than zero.
			Timer t = new Timer { Interval = milliseconds };
			EventHandler tick = null;
			tick = (sender, e) =>
			{
				t.Stop();
				t.Tick -= tick;
				tick = null;
				t.Dispose();
				t = null;
				action.Invoke();
			};
			t.Tick += tick;
			t.Start();
		}

		public void Dispose()
		{
			Dispose(true);
		}

		private void Dispose(bool disposing)
		{
			if (_isDisposed)
				return;

			_isDisposed = true;
		}

		internal IList<IDecorationItem> Items => _items;
	}
}
