/*
 * Gives every non-inherited designer component an extra design-time "Name" property through the
 * extender-provider pattern. The ProvideProperty attribute pairs that property with GetName and
 * SetName, and the attributes on GetName make it design-only, unserialized and parenthesized in
 * the property grid. Both accessors work directly on the component's ISite.Name. SetName asks the
 * host's INameCreationService to validate a genuinely new name before assigning it.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner
{
	[ProvideProperty("Name", typeof(IComponent))]
	internal class DesignerNameExtenderProvider : IExtenderProvider
	{
		private IDesignerHost host;

		private static  System.Attribute[] designerNameAttribute = new System.Attribute[]
						{  new GrapeCity.ActiveReports.Design.Win.Internal.DesignOnlyAttribute(true)};
		
		internal DesignerNameExtenderProvider(IDesignerHost host)
		{
			this.host = host;
		}

		public virtual bool CanExtend(object extendee)
		{
			// When a component carries no InheritanceAttribute, the AttributeCollection indexer
			// returns the attribute's default, which is NotInherited. So components without the
			// attribute are extended too.
			bool flag = TypeDescriptor.GetAttributes(extendee)[typeof(InheritanceAttribute)].Equals(InheritanceAttribute.NotInherited);

			if (!flag)
			{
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

		[GrapeCity.ActiveReports.Design.Win.Internal.DescriptionResource("Desc_NameExtenderProvider_GetName")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)] 
		[GrapeCity.ActiveReports.Design.Win.Internal.DesignOnlyAttribute(true)]
		[MergableProperty(false)]
		[Category("Design")]
		[ParenthesizePropertyName(true)]
		public virtual string GetName(IComponent comp)
		{
			ISite site = comp.Site;

			if (site != null)
			{
				return site.Name;
			}

			return null;
		}


		public virtual void SetName(IComponent comp, string value)
		{
			value = value.Trim();
			ISite site = comp.Site;
			// The value is trimmed first, so " label1 " counts as equal to "label1" and returns
			// early. A case-only change such as "label1" to "Label1" skips the validation below
			// but still renames the site.
			if (value.Equals(site.Name))
			{
				return;
			}
			INameCreationService nameService = host.GetService(typeof(INameCreationService)) as INameCreationService;

			if (String.Compare(value, site.Name, true /*ignoreCase*/) != 0 )
			{
				nameService.ValidateName(value);
			}

			site.Name = value;
		}

	}
}
