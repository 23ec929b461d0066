/*
 * Supplies the design-time Name property as an extender. GetName reads the component's site name.
 * SetName trims the new name, has the host check it, moves the site to the new key in the host's
 * Sites table, and then renames the site. The base provider covers components that are not the
 * root and not inherited. InheritedNameExtenderProvider covers the other non-root components and
 * marks the name read-only, so between them every non-root component is extended once.
 */
using System;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.VisualStudio.Converter
{
    [ProvideProperty("Name", typeof(IComponent))]
    internal class NameExtenderProvider : IExtenderProvider
    {
        private readonly DesignerHost _host;

        internal NameExtenderProvider(DesignerHost host)
        {
            _host = host;
        }

        public virtual bool CanExtend(object o)
        {
            // The root component never gets the extender property.
            if (o == Host.RootComponent)
            {
                return false;
            }
            else if (!TypeDescriptor.GetAttributes(o)[typeof(InheritanceAttribute)].Equals(InheritanceAttribute.NotInherited))
            {
                // Components whose InheritanceAttribute is anything other than NotInherited are
                // left to InheritedNameExtenderProvider.
                return false;
            }

            return true;
        }

        public DesignerHost Host => _host;
        
        /// <summary>
        /// These attributes make this the designer's name property: it is hidden from
        /// serialization, shown in parentheses, not merged across a multi-selection, and listed
        /// under Design.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DesignerName(true)]
        [ParenthesizePropertyName(true)]
        [MergableProperty(false)]
        [Description("The name property for the component")]
        [Category("Design")]
        public virtual string GetName(IComponent comp)
        {
            System.ComponentModel.ISite site = comp.Site;
            if (site != null)
            {
                return site.Name;
            }

            // A component without a site has no name to report.
            return null;
        }

        public virtual void SetName(IComponent comp, string newName)
        {
            // Surrounding whitespace is dropped before any comparison, so " label1 " is treated as
            // "label1".
            newName = newName.Trim();
            DesignSite site = comp.Site as DesignSite;
            if (newName.Equals(site.Name))
            {
                return;
            }
            // CheckName runs only when the names differ ignoring case. A case-only change such as
            // label1 to Label1 skips the check, because the only name it would match is the
            // component's own.
            if (string.Compare(newName, site.Name, true) != 0)
            {
                Host.CheckName(newName);
            }

            // The old key is removed and the new key added before the site itself is renamed, so
            // the table stays keyed by current names.
            Host.Sites.Remove(site.Name);
            Host.Sites[newName] = site;
            site.SetName(newName);
        }
    }

    internal class InheritedNameExtenderProvider : NameExtenderProvider
    {
        internal InheritedNameExtenderProvider(DesignerHost host) : base(host) { }

        public override bool CanExtend(object o)
        {
            if (o == Host.RootComponent)
            {
                return false;
            }
            else if (!TypeDescriptor.GetAttributes(o)[typeof(InheritanceAttribute)].Equals(InheritanceAttribute.NotInherited))
            {
                // This is the inverse of the base rule: only inherited, non-root components are
                // extended here.
                return true;
            }

            return false;
        }

        /// <summary>
        /// ReadOnly(true) makes the inherited name read-only in the grid; both overrides just
        /// delegate to the base.
        /// </summary>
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
