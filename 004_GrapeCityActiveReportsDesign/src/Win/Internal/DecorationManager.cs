/*
 * Keeps an ordered list of decoration items and paints them over a designer control through one
 * glyph on its own adorner, whose Paint calls Render. Each add, remove or clear passes the item's
 * screen area to a small invalidator that forwards every rectangle to the behavior service, so
 * that area is repainted. ClearWithTimeout snapshots the current items and, when a one-shot
 * Windows Forms timer ticks, removes the ones still present on the control's thread through
 * BeginInvoke.
 */
using GrapeCity.ActiveReports.Design.Win.Internal;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.Win;
using GrapeCity.ActiveReports.Design.ArDesigner.DecorationLayer;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	sealed class DecorationManager : IDisposable
	{
		readonly Control _componentDesigner;

		readonly BehaviorService _behaviorService;

		/// <summary>
		/// Painting order: index 0 is drawn first, so later items are drawn over earlier ones.
		/// </summary>
		readonly IList<IDecorationItem> _items;

		readonly ScreenInvalidator _invalidAreaContainer;

		bool _isDisposed;

		internal Adorner Adorner { get; private set; }

		internal DecorationManager(Control componentDesigner, BehaviorService behaviorService)
		{
			if (behaviorService == null)
			{
				throw new ArgumentNullException("behaviorService");
			}
			_invalidAreaContainer = new ScreenInvalidator(behaviorService);
			_componentDesigner = componentDesigner;
			_behaviorService = behaviorService;
			_items = new List<IDecorationItem>();
			Adorner = new Adorner(_behaviorService);
			// The glyph holds this manager and calls back into Render whenever the adorner paints
			// it.
			Adorner.Glyphs.Add(new DecorationGlyph(this));
		}

		public void Add(IDecorationItem item)
		{
			if (item == null)
			{
				throw new ArgumentNullException("item");
			}
			if (_items.Contains(item))
			{
				throw new ArgumentException("Item is already in the list");
			}
			_items.Add(item);
			// Invalidation comes after the item is in the list, so the repaint of its area
			// includes it.
			item.UpdateScreenArea(_invalidAreaContainer);
		}

		public void AddBehind(IDecorationItem item)
		{
			if (item == null)
			{
				throw new ArgumentNullException("item");
			}
			if (_items.Contains(item))
			{
				throw new ArgumentException("Item is already in the list");
			}
			// Inserting at index 0 makes Render paint this item before all others, placing it
			// underneath them.
			_items.Insert(0, item);
			item.UpdateScreenArea(_invalidAreaContainer);
		}

		public void Remove(IDecorationItem item)
		{
			if (_items.Contains(item))
			{
				_items.Remove(item);
				// The area is invalidated after removal so the repaint no longer shows the item;
				// an item not in the list is ignored.
				item.UpdateScreenArea(_invalidAreaContainer);
			}
		}

		public void Render(Graphics graphics)
		{
			foreach (IDecorationItem item in _items)
			{
				item.PaintImpl(graphics);
			}
		}

		public void Clear()
		{
			foreach (IDecorationItem item in _items)
			{
				item.UpdateScreenArea(_invalidAreaContainer);
			}
			_items.Clear();
		}

		public void ClearWithTimeout(int timeout)
		{
			// The copy fixes which items the delayed clear may remove; items added after this call
			// survive it.
			IEnumerable<IDecorationItem> timeoutItems = System.Linq.Enumerable.ToList(_items);
			Action action = delegate
			{
				ClearItems(timeoutItems);
			};
			SetTimeout(delegate
			{
				_componentDesigner.BeginInvoke(action);
			}, timeout);
		}

		private void ClearItems(IEnumerable<IDecorationItem> decorationItems)
		{
			// Items removed in the meantime are skipped, and removing from _items inside the loop
			// is allowed because the loop enumerates the snapshot.
			foreach (IDecorationItem item in decorationItems.Where((IDecorationItem item) => _items.Contains(item)))
			{
				item.UpdateScreenArea(_invalidAreaContainer);
				_items.Remove(item);
			}
		}

		private static void SetTimeout(Action action, int timeout)
		{
			// A timeout below 1 makes the Interval setter throw.
			var timer = new System.Windows.Forms.Timer();
			timer.Interval = timeout;
			EventHandler tick = null;
			// The handler stops, unhooks and disposes the timer on its first tick, so the action
			// runs once.
			tick = delegate
			{
				timer.Stop();
				timer.Tick -= tick;
				tick = null;
				timer.Dispose();
				timer = null;
				action.Invoke();
			};
			timer.Tick += tick;
			timer.Start();
		}

		public void Dispose()
		{
			Dispose(disposing: true);
		}

		/// <summary>
		/// Only sets the flag; nothing else is released here.
		/// </summary>
		private void Dispose(bool disposing)
		{
			if (!_isDisposed)
			{
				_isDisposed = true;
			}
		}

		internal IList<IDecorationItem> Items => _items;
		private sealed class DecorationGlyph : Glyph
		{
			private readonly DecorationManager _owner;

			public DecorationGlyph(DecorationManager owner) : base(new TransparentBehavior())
			{
				_owner = owner;
			}

			public override Cursor GetHitTest(System.Drawing.Point point)
			{
				// No cursor is reported for any point; the glyph's work is painting the
				// decorations.
				return null;
			}

			public override void Paint(PaintEventArgs pe)
			{
				if (pe != null && pe.Graphics != null)
				{
					_owner.Render(pe.Graphics);
				}
			}

			public override Control ComponentDesigner => _owner._componentDesigner;

			public override System.Drawing.Rectangle Bounds => _owner._componentDesigner.Bounds;
		}

		private sealed class ScreenInvalidator : IInvalidAreaContainer
		{
			private readonly BehaviorService _behaviorService;

			public ScreenInvalidator(BehaviorService behaviorService)
			{
				_behaviorService = behaviorService;
			}

			public void AddRectangle(System.Drawing.Rectangle rectangle)
			{
				_behaviorService.Invalidate(rectangle);
			}
		}
	}
}
