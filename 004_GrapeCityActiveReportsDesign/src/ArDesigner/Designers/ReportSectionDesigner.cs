/*
 * Shapes how report sections look and behave in the designer. Initialize sets the component's
 * Modifiers property to private and stores the component as a Section. PreFilterProperties runs
 * after base filtering. It swaps in editors and converters, then replaces Height, and
 * ColumnSpacing on Detail sections, with properties declared on this designer. Those replacement
 * properties read and write through the designer's private accessors, which forward to the stored
 * section. CreateWizardCore picks a smart-dialog wizard from the kind of section.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.ComponentModel.Design;

using GrapeCity.ActiveReports.Design.DdrDesigner;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Designers
{
	[EditorBrowsable( EditorBrowsableState.Never )]
	public sealed class ReportSectionDesigner : SectionReportComponentDesigner
	{
		/// <summary>
		/// Set once in Initialize; null when the component is not a Section, which the Height
		/// accessors check for.
		/// </summary>
		private Section section;

		public override void Initialize(IComponent component)
		{
			base.Initialize(component);
			// The name lookup ignores case and may find nothing, so the value is set only when the
			// property exists; Private makes generated code declare the section's member with
			// private access.
			var modifiers = TypeDescriptor.GetProperties(this.Component).Find("Modifiers", true);
			if (modifiers != null)
				modifiers.SetValue(this.Component, System.CodeDom.MemberAttributes.Private);
			// The as-cast gives null rather than throwing for other component types.
			this.section = this.Component as Section;
		}

		protected override void PreFilterProperties(IDictionary properties)
		{
			base.PreFilterProperties(properties);
			// BackColor gets the editor and converter that allow a transparent color, while
			// DataField offers report field names and Tag is edited as plain text.
			SetUiEditorAndTypeConverter( properties, "BackColor", new DdrDesigner.Editors.ColorEditor.ColorTypeEditorWithTransparent(), new GrapeCity.ActiveReports.AR.TypeConverters.ColorWithTransparentTypeConverter() );
			SetTypeConverter( properties, "DataField", new GrapeCity.ActiveReports.AR.TypeConverters.ReportFieldNameConverter() );
			SetTypeConverter( properties, "Tag", new StringConverter() );

			// modifying single property
			Attribute attrCat = null;
			// These hold attributes copied from the original descriptor, so the replacement keeps
			// its description, category and default value.
			Attribute attrDesc = null;
			Attribute attrDefVal = null;
			//For 'Height' property
			if ( properties.Contains( "Height" ) )
			{
				// Only the last attribute of each kind found in the list is kept.
				foreach ( System.Attribute attr in ( (PropertyDescriptor)properties["Height"] ).Attributes )
				{
					if ( attr is CategoryAttribute )
						attrCat = attr;
					if ( attr is DescriptionAttribute )
						attrDesc = attr;
					if ( attr is DefaultValueAttribute )
						attrDefVal = attr;
				}
				properties.Remove( "Height" );//remove properties
				// The new descriptor is declared on this designer type as a float, so values go
				// through the private Height accessor below; SectionHeightTypeConverter handles
				// display and parsing, and serialization stays visible.
				properties["Height"] = TypeDescriptor.CreateProperty( typeof( ReportSectionDesigner ), "Height", typeof( float ),
						new System.Attribute[] { 
							new BrowsableAttribute( true ),
							new TypeConverterAttribute( typeof( SectionHeightTypeConverter ) ),
							new DesignerSerializationVisibilityAttribute( DesignerSerializationVisibility.Visible ),
							attrDesc,
							attrCat,
							attrDefVal} );
			}
			// modifying single property
			if ( this.Component is GrapeCity.ActiveReports.SectionReportModel.Detail && properties.Contains( "ColumnSpacing" ) )
			{
				// Only Detail sections expose ColumnSpacing; it is rebuilt the same way as Height
				// and uses the same converter.
				foreach ( System.Attribute attr in ( (PropertyDescriptor)properties["ColumnSpacing"] ).Attributes )
				{
					if ( attr is CategoryAttribute )
						attrCat = attr;
					if ( attr is DescriptionAttribute )
						attrDesc = attr;
					if ( attr is DefaultValueAttribute )
						attrDefVal = attr;
				}
				properties.Remove( "ColumnSpacing" );
				properties["ColumnSpacing"] = TypeDescriptor.CreateProperty( typeof( ReportSectionDesigner ), "ColumnSpacing", typeof( float ),
						new System.Attribute[] { 
					new BrowsableAttribute(true),
					new TypeConverterAttribute(typeof( SectionHeightTypeConverter)),
					new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Visible),
							attrDesc,
							attrCat,
							attrDefVal } );
			}
		}

		internal override GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.IWizardNavigator CreateWizardCore()
		{
			// PageHeader and PageFooter share one wizard, as do ReportHeader and ReportFooter; any
			// other section type falls back to the base wizard.
			if ( this.Component is PageHeader || this.Component is PageFooter )
				return SmartDialog.PageHeaderFooterWizard.CreateWizard( this );
			else if ( this.Component is ReportHeader || this.Component is ReportFooter )
				return SmartDialog.ReportHeaderFooterWizard.CreateWizard( this );
			else if ( this.Component is Detail )
				return SmartDialog.DetailWizard.CreateWizard( this );
			else if ( this.Component is GroupHeader )
				return SmartDialog.GroupHeaderWizard.CreateWizard( this );
			else if ( this.Component is GroupFooter )
				return SmartDialog.GroupFooterWizard.CreateWizard( this );
			else
				return base.CreateWizardCore();
		}

		/// <summary>
		/// Target of the shadowed Height descriptor; returns 0 and ignores writes when no section
		/// was stored.
		/// </summary>
		private float Height
		{
			get
			{
				if ( this.section == null )
					return 0F;
				return this.section.Height;
			}
			set
			{
				if ( this.section == null )
					return;
				this.section.Height = value;
			}
		}

		/// <summary>
		/// Target of the shadowed ColumnSpacing descriptor; returns 0 and ignores writes unless the
		/// component is a Detail, otherwise it goes through the stored section.
		/// </summary>
		private float ColumnSpacing
		{
			get
			{
				if ( !( this.Component is GrapeCity.ActiveReports.SectionReportModel.Detail ) )
					return 0F;
				return ( (GrapeCity.ActiveReports.SectionReportModel.Detail)this.section ).ColumnSpacing;
			}
			set
			{
				if ( !( this.Component is GrapeCity.ActiveReports.SectionReportModel.Detail ) )
					return;
				( (GrapeCity.ActiveReports.SectionReportModel.Detail)this.section ).ColumnSpacing = value;
			}
		}

	}
}
