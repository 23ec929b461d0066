/*
 * Adds a design-time "Name" property to components of the designer host. CanExtend offers it only
 * to components marked NotInherited. GetName reads the site name. SetName trims the new name,
 * validates it through the host's INameCreationService, then assigns it to the site. The
 * attributes on GetName hide the property from serialization and show it parenthesized in the
 * Design category.
 */
using System;
using GrapeCity.ActiveReports.Design.Win.Internal;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;

namespace GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner
{
	using DesignerNameAttribute = GrapeCity.ActiveReports.VisualStudio.Converter.DesignerNameAttribute;

	[ProvideProperty("Name", typeof(IComponent))]
	internal class DesignerNameExtenderProvider : IExtenderProvider
	{
		private IDesignerHost host;

		internal DesignerNameExtenderProvider(IDesignerHost host)
		{
			this.host = host;
		}

		public virtual bool CanExtend(object o)
		{
			// Check to see if this component is inherited...
			if (!(TypeDescriptor.GetAttributes(o)[typeof(InheritanceAttribute)].Equals(InheritanceAttribute.NotInherited)))
			{
				// Any inheritance level other than NotInherited gets no extended Name property.
				return false;
			}
			return true;
		}

		public IDesignerHost Host
		{
			get
			{
				return host;
			}
		}

		/// <summary>
		/// Retrieves the name for the specified component
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DesignerName(true)]
		[ParenthesizePropertyName(true)]
		[MergableProperty(false)]
		[ResourceDescription("Desc_NameExtenderProvider_GetName")]
		[Category("Design")]
		public virtual string GetName(IComponent comp)
		{
			ISite site = comp.Site;
			if (site != null)
			{
				return site.Name;
			}

			return null;
		}

		/// <summary>
		/// Sets the name for the specified component.
		/// </summary>
		public virtual void SetName(IComponent comp, string newName)
		{
			newName = newName.Trim();
			ISite site = comp.Site;
			// An exact match after trimming returns without touching the site, e.g. " label1 " for
			// a site named label1.
			if (newName.Equals(site.Name))
			{
				return;
			}

			INameCreationService ncs = host.GetService(typeof(INameCreationService)) as INameCreationService;

			// Verify new name is valid
			if (string.Compare(newName, site.Name, true) != 0)
			{
				// Validation runs only when the name differs beyond letter case: renaming textBox1
				// to TextBox1 skips it and is assigned directly.
				ncs.ValidateName(newName);
			}			
			site.Name = newName;
		}

		private static Attribute[] designerNameAttribute = new Attribute[]{ new DesignerNameAttribute(true) };
	}
}
