/*
 * Mirrors a DesignerHost's sites as a component list: the constructor copies each site's
 * component, and Add, Remove and Clear keep the list in step with the host. The name indexer
 * ignores the list and looks names up in the host's Sites dictionary, so both must stay in
 * agreement.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;

namespace GrapeCity.ActiveReports.VisualStudio.Converter
{
    internal class DesignerComponentCollection : ComponentCollection
    {
        private readonly DesignerHost _host;

        internal DesignerComponentCollection(DesignerHost host)
            : base(new IComponent[0])
        {
            _host = host;
            // With no site map the collection starts empty.
            if (_host.Sites != null)
            {
                foreach (ISite site in _host.Sites.Values)
                {
                    InnerList.Add(site.Component);
                }
            }
        }

        public override IComponent this[string name]
        {
            get
            {
                if (name == null)
                {
                    return null;
                }

                // The empty name is taken to mean the root component rather than a named site.
                if (name.Length == 0)
                {
                    return _host.RootComponent;
                }

                if (_host.Sites.Count == 0)
                {
                    return null;
                }

                // An unknown name leaves site null, so null is returned.
                _host.Sites.TryGetValue(name, out ISite site);
                return site?.Component;
            }
        }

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
    }
}
