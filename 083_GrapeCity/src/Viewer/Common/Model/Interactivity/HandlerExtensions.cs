/*
 * Combines action handlers. Chain tries h1 first and asks h2 only when h1 returns false, because
 * || stops early. Null handles nothing and returns false for every call, so chaining with it
 * changes no result. For example, h1.Chain(Null) behaves like h1.
 */
using System;
using System.ComponentModel;

namespace GrapeCity.Viewer.Common.Model.Interactivity
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public static class HandlerExtensions
	{
		public static IActionHandler Chain(this IActionHandler h1, IActionHandler h2)
		{
			return new HandlerExtensions.ChainHandler(h1, h2);
		}
		public static IActionHandler Null = new HandlerExtensions.NullHandler();
		private class ChainHandler : IActionHandler
		{
			internal ChainHandler(IActionHandler h1, IActionHandler h2)
			{
				// Both handlers are required. Use HandlerExtensions.Null for an empty link.
				if (h1 == null)
				{
					throw new ArgumentNullException("h1");
				}
				if (h2 == null)
				{
					throw new ArgumentNullException("h2");
				}
				this._h1 = h1;
				this._h2 = h2;
			}
			public bool ProcessAction(IAction action)
			{
				return this._h1.ProcessAction(action) || this._h2.ProcessAction(action);
			}
			public bool Drillthrough(DrillthroughAction action)
			{
				return this._h1.Drillthrough(action) || this._h2.Drillthrough(action);
			}
			private readonly IActionHandler _h1;
			private readonly IActionHandler _h2;
		}
		private class NullHandler : IActionHandler
		{
			public bool ProcessAction(IAction action)
			{
				return false;
			}
			public bool Drillthrough(DrillthroughAction action)
			{
				return false;
			}
		}
	}
}
