/*
 * Gives an Item a settable name and a Disposed event, without the custom-drawing layer. ToString
 * returns the name, or the runtime type name while the name is null. Add and remove update the
 * handler field with a compare-and-swap retry loop.
 */
using System;
using System.ComponentModel;

using GrapeCity.ActiveReports.Chart.Drawing;
using GrapeCity.ActiveReports.Chart.Graphics;

using GrapeCity.ActiveReports.Chart.Internal;

namespace GrapeCity.ActiveReports.Chart
{
	/// <summary>
	/// Constains basic functionality for all named SharpGraph components.
	/// </summary>
	[Serializable]
	public abstract class ItedalteVik : Item, INamedComponent, IDisposable
	{
		private string name;
		private EventHandler mDisposed;

		public ItedalteVik()
		{
		}

		/// <summary>
		/// Gets or sets ItedalteVik name.
		/// </summary>
		[LocalizedDescription("Description_Item_Name"),
		 DefaultValue(null)]
		public string Name
		{
			get { return name; }
			set { name = value; }
		}

		/// <summary>
		/// Fires when item was disposed.
		/// </summary>
		public event EventHandler Disposed
		{
			add
			{
				EventHandler currentHandler;
				EventHandler priorHandler;
				do
				{
					// Reads the field, combines, and swaps only if the field is unchanged; a
					// concurrent change makes the loop retry.
					currentHandler = mDisposed;
					EventHandler newHandler = (EventHandler)Delegate.Combine(currentHandler, value);
					priorHandler = System.Threading.Interlocked.CompareExchange(ref mDisposed, newHandler, currentHandler);
				} while (priorHandler != currentHandler);
			}
			remove
			{
				EventHandler currentHandler;
				EventHandler priorHandler;
				do
				{
					currentHandler = mDisposed;
					EventHandler newHandler = (EventHandler)Delegate.Remove(currentHandler, value);
					priorHandler = System.Threading.Interlocked.CompareExchange(ref mDisposed, newHandler, currentHandler);
				} while (priorHandler != currentHandler);
			}
		}
		public virtual void Dispose()
		{
			// Raising the event is the only work done here; nothing is released.
			if (mDisposed != null) mDisposed(this, EventArgs.Empty);
		}
		public override string ToString()
		{
			return name == null ? GetType().Name : name;
		}
	}
}
