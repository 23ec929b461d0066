/*
 * Supplies design-time behaviour for report sections. Initialize must run first: it makes the
 * component's Modifiers private and caches the component as a Section, which the Height and
 * ColumnSpacing properties then read. PreFilterProperties swaps the Height descriptor, and for a
 * Detail the ColumnSpacing descriptor, for ones bound to this designer's private properties. They
 * keep the original category, description and default value, so property-grid edits pass through
 * the designer before reaching the section. CreateWizardCore chooses a wizard that matches the
 * section's type and defers to the base class for any other kind.
 */
using System;
using System.Collections;
using System.CodeDom;
using System.ComponentModel;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.ActiveReports.Design.ArDesigner.Designers;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Designers
{
	/// <summary>
	/// DalsaLix for Section and Detail.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class ReportSectionDesigner : SectionReportComponentDesigner
	{
		/// <summary>
		/// Null when the designed component is not a Section; Height then reads as 0 and ignores
		/// writes.
		/// </summary>
		private Section section;

		/// <summary>
		/// Gets called after the designer has been loaded with the IComponent that
		/// the designer will express design time behavior data for.
		/// </summary>
		/// <param name="component"></param>
		public override void Initialize(IComponent component)
		{
			base.Initialize (component);

			//set the component's Modifiers property to private
			PropertyDescriptor pd = TypeDescriptor.GetProperties(Component).Find("Modifiers", true);
			// The step is skipped when no Modifiers property is exposed for the component.
			if(pd != null)
			{
				pd.SetValue(Component, MemberAttributes.Private);
			}

			section = Component as Section;
		}


		/// <summary>
		/// This method is called in the event that inherited properties of the item being designed need to
		/// be modified.
		/// </summary>
		/// <param name="properties"></param>
		protected override void PreFilterProperties(IDictionary properties)
		{
			base.PreFilterProperties(properties);
			Attribute catAttr = null;
			Attribute descAttr = null;
			Attribute defAttr = null;

			if (properties.Contains("Height"))
			{
				foreach (Attribute attr in ((PropertyDescriptor)properties["Height"]).Attributes)
				{
					if (attr is CategoryAttribute)
						catAttr = attr;
					if (attr is DescriptionAttribute)
						descAttr = attr;
					if (attr is DefaultValueAttribute)
						defAttr = attr;
				}
				properties.Remove("Height");
				// The new descriptor is declared on ReportSectionDesigner's type, so the grid
				// reads and writes the private Height below, which forwards to the section.
				properties["Height"] = TypeDescriptor.CreateProperty(typeof (ReportSectionDesigner),
					"Height", typeof (float), new Attribute[]
					{
						BrowsableAttribute.Yes,
						new TypeConverterAttribute(typeof(SectionHeightTypeConverter)),
						new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Visible),
						descAttr, catAttr, defAttr
					});
			}
			// Only Detail sections have their ColumnSpacing rerouted; any attribute ColumnSpacing
			// carries replaces the one found on Height.
			if (Component is Detail && properties.Contains("ColumnSpacing"))
			{
				foreach (Attribute attr in ((PropertyDescriptor)properties["ColumnSpacing"]).Attributes)
				{
					if (attr is CategoryAttribute)
						catAttr = attr;
					if (attr is DescriptionAttribute)
						descAttr = attr;
					if (attr is DefaultValueAttribute)
						defAttr = attr;
				}
				properties.Remove("ColumnSpacing");
				properties["ColumnSpacing"] = TypeDescriptor.CreateProperty(typeof(ReportSectionDesigner),
					"ColumnSpacing", typeof(float), new Attribute[]
					{
						BrowsableAttribute.Yes,
						new TypeConverterAttribute(typeof(SectionHeightTypeConverter)),
						new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Visible),
						descAttr, catAttr, defAttr
					});
			}
		}
		internal override IWizardNavigator CreateWizardCore()
		{
			// Checks run in order and the first matching section type decides the wizard.
			if (Component is PageHeader || Component is PageFooter)
			{
				return PageHeaderFooterWizard.CreateWizard(this);
			}
			
			if(Component is ReportHeader || Component is ReportFooter)
			{
				return ReportHeaderFooterWizard.CreateWizard(this);
			}

			if (Component is Detail)
			{
				return DetailWizard.CreateWizard(this);
			}

			if (Component is GroupHeader)
			{
				return GroupHeaderWizard.CreateWizard(this);
			}

			if (Component is GroupFooter)
			{
				return GroupFooterWizard.CreateWizard(this);
			}
			
			return base.CreateWizardCore();
		}

		/// <summary>
		/// Height
		/// </summary>
		private float Height
		{
			get
			{
				if (section == null)
					return 0f;
                return section.Height;
			}
			set
			{
                if (section == null)
                    return;
                section.Height = value;
			}
		}

		/// <summary>
		/// Column spacing, available only for Detail sections.
		/// </summary>
		private float ColumnSpacing
		{
			get
			{
				if (!(Component is Detail))
					return 0f;
				// The type test uses Component but the cast uses the cached section, which
				// Initialize took from that same component.
				return ((Detail)section).ColumnSpacing;
			}
			set
			{
				if (!(Component is Detail))
					return;
				((Detail)section).ColumnSpacing = value;
			}
		}
	}
}
