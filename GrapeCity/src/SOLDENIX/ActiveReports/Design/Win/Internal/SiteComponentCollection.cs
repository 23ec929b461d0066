/*
 * A component collection filled from the host's sites at construction and then kept in step
 * through Add, Remove and Clear on the inner list.
 */
using System;
using System.ComponentModel;
using System.Linq;


namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class SiteComponentCollection : ComponentCollection
	{
		private readonly DesignerHost2 _host;

		#region Constructor

		internal SiteComponentCollection(DesignerHost2 host)
			: base(new IComponent[0])
		{
			if (host == null) throw new ArgumentNullException("host");
			_host = host;

			// With no sites dictionary, the collection starts empty.
			if (_host.Sites != null)
			{
				var components = _host.Sites.Values.Cast<ISite>().Select(site => site.Component);
				InnerList.AddRange(components.ToList());
			}
		}

		#endregion
		#region Overrides

		/// <summary>
		/// A null or empty name returns the root component. Other names are looked up in the host's
		/// sites, and anything that is not an ISite yields null.
		/// </summary>
		public override IComponent this[string name]
		{
			get
			{
				if (string.IsNullOrEmpty(name))
					return _host.RootComponent;

				if (_host.Sites[name] is ISite site)
					return site.Component;

				return null;
			}
		}

		#endregion
		#region Internal methods

		internal void Add(ISite site)
		{
			InnerList.Add(site.Component);
		}

		internal void Clear()
		{
			InnerList.Clear();
		}

		internal void Remove(ISite site)
		{
			InnerList.Remove(site.Component);
		}
		#endregion
	}
}
