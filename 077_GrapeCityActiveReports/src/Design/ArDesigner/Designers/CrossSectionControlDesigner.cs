/*
 * Abstract designer base for cross-section controls that, after the base filtering, rewrites
 * eleven layout properties through ReplacePropertyAttributes. DataField, Location, Size, Width and
 * Height get Browsable(false) and Hidden serialization. Top, Bottom, Left and Right get
 * Browsable(false) but Visible serialization, so they are still written out. Start and End get
 * Hidden serialization and LocationTypeConverter, with no Browsable attribute passed.
 */
using GrapeCity.ActiveReports.Design.ArDesigner.Designers;
using System.Collections;
using System.ComponentModel;
using System.Drawing.Design;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Designers
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public abstract class CrossSectionControlDesigner : ReportControlDesigner
	{
		#region Methods

		/// <exclude/>
		/// <summary>
		/// This member overrides <see cref="System.ComponentModel.Design.ComponentDesigner.PreFilterProperties" />.
		/// </summary>
		/// <param name="properties">The new properties.</param>
		protected override void PreFilterProperties(IDictionary properties)
		{
			// Runs first so these replacements act on the descriptors the base produced; a derived
			// override that calls this sees the results.
			base.PreFilterProperties(properties);
			// Each call keeps only the category, description and default-value attributes of the
			// old descriptor, so any other attribute, such as an editor, converter or Browsable,
			// is dropped before the new ones are added; names not in the dictionary are skipped.
			ControlDesignersImpl.ReplacePropertyAttributes(properties, "DataField", new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden), BrowsableAttribute.No);
			ControlDesignersImpl.ReplacePropertyAttributes(properties, "Location", new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden), BrowsableAttribute.No);
			ControlDesignersImpl.ReplacePropertyAttributes(properties, "Size", new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden), BrowsableAttribute.No);
			ControlDesignersImpl.ReplacePropertyAttributes(properties, "Width", new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden), BrowsableAttribute.No);
			ControlDesignersImpl.ReplacePropertyAttributes(properties, "Height", new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden), BrowsableAttribute.No);
			ControlDesignersImpl.ReplacePropertyAttributes(properties, "Top", new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Visible), BrowsableAttribute.No);
			ControlDesignersImpl.ReplacePropertyAttributes(properties, "Bottom", new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Visible), BrowsableAttribute.No);
			ControlDesignersImpl.ReplacePropertyAttributes(properties, "Start", new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden), new TypeConverterAttribute(typeof(ActiveReports.Design.ArDesigner.TypeEditors.LocationTypeConverter)));
			ControlDesignersImpl.ReplacePropertyAttributes(properties, "End", new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden), new TypeConverterAttribute(typeof(ActiveReports.Design.ArDesigner.TypeEditors.LocationTypeConverter)));
			ControlDesignersImpl.ReplacePropertyAttributes(properties, "Left", new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Visible), BrowsableAttribute.No);
			ControlDesignersImpl.ReplacePropertyAttributes(properties, "Right", new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Visible), BrowsableAttribute.No);
		}

		#endregion
	}
}
