/*
 * Adds a design-time Name property to the components of a designer host. The name is read from and
 * written to each component's site. The base provider extends non-root components whose
 * InheritanceAttribute equals NotInherited. The derived provider extends only the non-root
 * components that are inherited, and it marks its accessors read-only. A rename first re-keys the
 * site in the host's Sites collection and then updates the site's own name.
 */
using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.DesignerHost;

namespace GrapeCity.ActiveReports.VisualStudio.Converter
{
    [ProvideProperty("Name", typeof(IComponent))]
    class NameExtenderProvider : IExtenderProvider
    {
        private readonly DesignerHost _host;

        internal NameExtenderProvider(DesignerHost host)
        {
            _host = host;
        }

        #region IExtenderProvider Members

        public virtual bool CanExtend(object o)
        {
            if (o == Host.RootComponent)
            {
                return false;
            }
            // Components with any other inheritance value are refused here; the derived provider's
            // CanExtend accepts exactly those components.
            if (!TypeDescriptor.GetAttributes(o)[typeof(InheritanceAttribute)].Equals(InheritanceAttribute.NotInherited))
            {
                return false;
            }
            return true;
        }

        #endregion

        public DesignerHost Host => _host;

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DesignerName(true)]
        [ParenthesizePropertyName(true)]
        [MergableProperty(false)]
        [Description("The name property for the component")]
        [Category("Design")]
        public virtual string GetName(IComponent comp)
        {
            ISite site = comp.Site;
            if (site != null)
            {
                return site.Name;
            }
            // A component with no site has no name, so null is returned.
            return null;
        }

        public virtual void SetName(IComponent comp, string newName)
        {
            // Surrounding spaces are dropped before any comparison, so "  Text1 " is handled as
            // "Text1".
            newName = newName.Trim();
            DesignSite site = comp.Site as DesignSite;

            // If the name is exactly the same, Sites is left as it is.
            if (newName.Equals(site.Name)) {
                return;
            }
            // A change that differs only in letter case, such as "label1" to "Label1", skips
            // Host.CheckName, so validation runs only for a name that really changes.
            if (string.Compare(newName, site.Name, true) != 0) {
                Host.CheckName(newName);
            }
            // The old key is removed before the indexer stores the site under its new key, so the
            // site ends up listed under one name only.
            Host.Sites.Remove(site.Name);
            Host.Sites[newName] = site;
            site.Name = newName;
        }
    }

    class InheritedNameExtenderProvider : NameExtenderProvider
    {
        internal InheritedNameExtenderProvider(DesignerHost host)
          : base(host)
        {
        }

        public override bool CanExtend(object o)
        {
            if (o == Host.RootComponent)
            {
                return false;
            }
            if (!TypeDescriptor.GetAttributes(o)[typeof(InheritanceAttribute)].Equals(InheritanceAttribute.NotInherited))
            {
                return true;
            }
            return false;
        }


        [ReadOnly(true)]
        public override string GetName(IComponent comp)
        {
            return base.GetName(comp);
        }

        [ReadOnly(true)]
        public override void SetName(IComponent comp, string newName)
        {
            base.SetName(comp, newName);
        }
    }
}
