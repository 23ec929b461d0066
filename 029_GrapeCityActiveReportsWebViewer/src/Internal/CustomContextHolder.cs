/*
 * Pairs a dictionary of named callbacks, each taking CustomContextArgs and returning an object,
 * with an optional cleanup action. ReportRenderContext exposes the dictionary and calls
 * DisposeDomain from its own Dispose. A null action makes that call do nothing.
 */
using GrapeCity.ActiveReports.Rendering;
using System;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Web.Viewer.Internal
{
	internal class CustomContextHolder
	{
		private readonly Action disposeDomain;

		private Dictionary<string, Func<CustomContextArgs, object>> context;

		public Dictionary<string, Func<CustomContextArgs, object>> Context
		{
			get
			{
				return context;
			}
			private set
			{
				context = value;
			}
		}

		public CustomContextHolder(Dictionary<string, Func<CustomContextArgs, object>> customContext, Action disposeDomain)
		{
			this.Context = customContext;
			this.disposeDomain = disposeDomain;
		}

		public void DisposeDomain()
		{
			this.disposeDomain?.Invoke();
		}
	}
}
