/*
 * Keeps an ordered list of decoration items and paints them all through one adorner glyph that
 * neither sets a cursor nor accepts drops. Items are painted in list order, so items inserted at
 * the front are drawn first and sit behind the rest. Each add, remove or clear asks the item to
 * report its screen area to a container. The container invalidates those rectangles in the
 * behavior service so the surface repaints there. ClearWithTimeout removes a snapshot of the
 * current items after a WinForms timer fires, marshalled through BeginInvoke on the designer
 * control.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.ArDesigner.DecorationLayer;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal sealed class DecorationManager : System.IDisposable
	{
		private readonly Control _componentDesigner;

		private readonly GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.BehaviorService _behaviorService;
		private readonly IList<IDecorationItem> _items;
		private readonly InvalidAreaContainer2 _invalidAreaContainer;
		private bool _isDisposed;

		private sealed class DecorationGlyph : Glyph
		{
			private readonly DecorationManager _owner;


			public DecorationGlyph(DecorationManager owner) : base(new TransparentBehavior())
			{
				_owner = owner;
			}

			/// <summary>
			/// Returns no cursor for any point.
			/// </summary>
			public override Cursor GetHitTest(System.Drawing.Point p)
			{
				return null;
			}

			public override void Paint(System.Windows.Forms.PaintEventArgs pe)
			{
				if (pe == null || pe.Graphics == null)
				{
					return;
				}

				_owner.Render(pe.Graphics);
			}

			public override Control ComponentDesigner =>
				_owner._componentDesigner;

			public override Rectangle Bounds =>
				_owner._componentDesigner.Bounds;
		}

		internal DecorationManager(Control componentDesigner, BehaviorService behaviorService)
		{
			if (behaviorService == null)
			{
				throw new System.ArgumentNullException(nameof(behaviorService));
			}

			// The container only forwards rectangles to the behavior service, so it can be built
			// before the other fields are set.
			_invalidAreaContainer = new InvalidAreaContainer2(behaviorService);
			_componentDesigner = componentDesigner;
			_behaviorService = behaviorService;
			_items = new List<IDecorationItem>();
			Adorner = new GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.Adorner(_behaviorService);
			// This single glyph paints every item through Render.
			Adorner.Glyphs.Add(new DecorationGlyph(this));
		}

		internal Adorner Adorner { get; private set; }

		public void Add(IDecorationItem item)
		{
			if (item == null)
			{
				throw new System.ArgumentNullException(nameof(item));
			}

			// A duplicate, judged by Equals, throws instead of being added twice.
			if (_items.Contains(item))
			{
				throw new System.ArgumentException("Item is already in the list");
			}

			_items.Add(item);
			item.UpdateScreenArea(_invalidAreaContainer);
		}

		public void AddBehind(IDecorationItem item)
		{
			if (item == null)
			{
				throw new System.ArgumentNullException(nameof(item));
			}

			if (_items.Contains(item))
			{
				throw new System.ArgumentException("Item is already in the list");
			}

			// Index 0 is painted first, so this item is drawn behind all the others.
			_items.Insert(0, item);
			item.UpdateScreenArea(_invalidAreaContainer);
		}

		public void Remove(IDecorationItem item)
		{
			// An item that is not in the list, null included, is ignored silently.
			if (!_items.Contains(item))
			{
				return;
			}

			_items.Remove(item);
			// The old area is invalidated after removal, so the repaint no longer draws the item
			// there.
			item.UpdateScreenArea(_invalidAreaContainer);
		}

		public void Render(Graphics graphics)
		{
			foreach (IDecorationItem i in _items)
			{
				i.PaintImpl(graphics);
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

		public void ClearWithTimeout(int interval)
		{
			// The snapshot means only items present now are removed later; items added during the
			// wait stay.
			var timeoutItems = _items.ToList();

			var clearItems = new System.Action(() => ClearItems(timeoutItems));

			// timeout doesn't work properly, it is logically bound to main thread processes.
			// If you use Thread.Sleep method you will block main thread during sleeping time
			// that is why I used this approach
			SetTimeout(() => _componentDesigner.BeginInvoke(clearItems), interval);
		}

		private void ClearItems(IEnumerable<IDecorationItem> items)
		{
			// The filter skips items already removed in the meantime. Iteration runs over the
			// snapshot, so removing from _items during the loop is allowed.
			foreach (IDecorationItem item in items.Where(i => _items.Contains(i)))
			{
				item.UpdateScreenArea(_invalidAreaContainer);
				_items.Remove(item);
			}
		}

		/// <summary>
		/// Runs the action once. On the first tick the timer is stopped, unhooked and disposed
		/// before the action runs. The Windows Forms Timer rejects an interval below 1 with
		/// ArgumentOutOfRangeException.
		/// </summary>
		private static void SetTimeout(System.Action action, int interval)
		{
			var timer = new Timer
			{
				Interval = interval
			};

			EventHandler tick = null;
			tick = (s, e) =>
			{
				timer.Stop();
				timer.Tick -= tick;
				tick = null;
				timer.Dispose();
				timer = null;
				action();
			};

			timer.Tick += tick;
			timer.Start();
		}

		public void Dispose()
		{
			Dispose(true);
		}

		private void Dispose(bool disposing)
		{
			// Repeated calls return at once after the first one sets the flag.
			if (_isDisposed)
			{
				return;
			}

			_isDisposed = true;
		}

		internal IList<IDecorationItem> Items => _items;

		/// <summary>
		/// Adapts item invalidation by passing each reported rectangle straight to the behavior
		/// service's Invalidate.
		/// </summary>
		private sealed class InvalidAreaContainer2 : IInvalidAreaContainer
		{
			private readonly GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.BehaviorService _behaviorService;

			public InvalidAreaContainer2(GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.BehaviorService service)
			{
				_behaviorService = service;
			}

			public void AddRectangle(System.Drawing.Rectangle invalidRectangle)
			{
				_behaviorService.Invalidate(invalidRectangle);
			}
		}
	}
}
