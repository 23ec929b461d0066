using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner
{
	using DesignerNameAttribute = GrapeCity.ActiveReports.VisualStudio.Converter.DesignerNameAttribute;

	/// <summary>
	/// Provides the design-time Name property for components.
	/// </summary>
	[ProvideProperty("Name", typeof(System.ComponentModel.IComponent))]
	internal class DesignerNameExtenderProvider: IExtenderProvider
	{
		private IDesignerHost host;
		static Attribute[] designerNameAttribute = new Attribute[] {new DesignerNameAttribute(true)};
	
		internal DesignerNameExtenderProvider(IDesignerHost host)
		{
			this.host = host;
		}

		/// <summary>
		/// Only components that are not inherited get the Name property, so names that come from a
		/// base designer cannot be changed here.
		/// </summary>
		public virtual bool CanExtend(object extendee) 
		{
			AttributeCollection attributes = TypeDescriptor.GetAttributes(extendee);
			// Assumes TypeDescriptor always reports an InheritanceAttribute for the extendee; the
			// Equals call would throw if it were missing.
			InheritanceAttribute inheritanceAttribute = (InheritanceAttribute) attributes[typeof(InheritanceAttribute)];
			if (inheritanceAttribute.Equals(InheritanceAttribute.NotInherited)) 
			{
				return true;
			}
			else 
			{
				return false;
			}
		}

		/// <summary>
		/// Gets Name property of object.
		/// </summary>
		/// <param name="extendee"></param>
		/// <returns></returns>
		[Category("Design")]
		[LocalizedDescriptionAttribute2("Desc_NameExtenderProvider_GetName")]
		[MergableProperty(false)]
		[ParenthesizePropertyName(true)]
        [DesignerName(true)]
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		public virtual string GetName(IComponent extendee)
		{
			// An unsited component has no name, so null is returned.
			if (extendee.Site != null) 
			{
				return extendee.Site.Name;
			}
			return null;
		}

		/// <summary>
		/// Sets the Name.
		/// </summary>
		/// <param name="extendee"></param>
		/// <param name="value"></param>
		public virtual void SetName (IComponent extendee, String value) 
		{
			// Surrounding spaces are dropped before the comparison, so " label1 " counts as the
			// same name as "label1". A null value throws here.
			value = value.Trim();
			ISite site = extendee.Site;
			// Ignore if the name has not changed...
			if (value.Equals(site.Name)) 
			{
				return;
			}
			// A change that only alters case, such as label1 to Label1, skips ValidateName, so a
			// name that differs only by case from the current one is not rejected as a duplicate.
			INameCreationService ncs = host.GetService(typeof(INameCreationService)) as INameCreationService;
			// We should allow the case modification of names.
			if (String.Compare(value, site.Name, true) != 0)
			{
				ncs.ValidateName(value);
			}
			site.Name = value;
		}

		/// <summary>
		/// Gets Host.
		/// </summary>
		public IDesignerHost Host
		{
			get
			{
				return host;
			}
		}
	}
}
