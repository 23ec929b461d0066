/*
 * Hides the position and size properties of cross-section controls from the property grid and sets
 * whether they serialize. Base filtering runs first. Then each named property's descriptor is
 * rebuilt through ControlDesignersImpl.ReplacePropertyAttributes. That keeps only the property's
 * category, description and default value and adds the attributes given here. A name absent from
 * the dictionary is skipped.
 */
using System.Collections;
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Designers
{
	/// <summary>
	/// Provides the base designer class for cross-section controls.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public abstract class CrossSectionControlDesigner : ReportControlDesigner
	{
		protected override void PreFilterProperties(IDictionary properties)
		{
			// The replacements below read the descriptors the base filter leaves in the
			// dictionary, so this call has to come first.
			base.PreFilterProperties(properties);
			ControlDesignersImpl.ReplacePropertyAttributes(properties, "DataField", new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden), BrowsableAttribute.No);
			ControlDesignersImpl.ReplacePropertyAttributes(properties, "Location", new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden), BrowsableAttribute.No);
			ControlDesignersImpl.ReplacePropertyAttributes(properties, "Size", new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden), BrowsableAttribute.No);
			ControlDesignersImpl.ReplacePropertyAttributes(properties, "Width", new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden), BrowsableAttribute.No);
			ControlDesignersImpl.ReplacePropertyAttributes(properties, "Height", new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden), BrowsableAttribute.No);
			// Top, Bottom, Left and Right keep Visible serialization while marked not browsable.
			// DataField, Location, Size, Width and Height are marked both hidden from
			// serialization and not browsable.
			ControlDesignersImpl.ReplacePropertyAttributes(properties, "Top", new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Visible), BrowsableAttribute.No);
			ControlDesignersImpl.ReplacePropertyAttributes(properties, "Bottom", new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Visible), BrowsableAttribute.No);
			// Start and End get no BrowsableAttribute here. Any earlier one is dropped by the
			// replacement. They are given LocationTypeConverter and marked hidden from
			// serialization.
			ControlDesignersImpl.ReplacePropertyAttributes(properties, "Start", new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden),
				new TypeConverterAttribute(typeof(LocationTypeConverter)));
			ControlDesignersImpl.ReplacePropertyAttributes(properties, "End", new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden),
				new TypeConverterAttribute(typeof(LocationTypeConverter)));
			ControlDesignersImpl.ReplacePropertyAttributes(properties, "Left", new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Visible), BrowsableAttribute.No);
			ControlDesignersImpl.ReplacePropertyAttributes(properties, "Right", new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Visible), BrowsableAttribute.No);
		}
	}
}
