/*
 * Changes how cross-section report controls appear in the designer's property grid by rewriting
 * entries in the property-descriptor dictionary during PreFilterProperties. The static helpers
 * swap a named descriptor for a new one, built from a filtered copy of its attributes plus the
 * supplied ones, and skip names that are absent. CrossSectionControlDesigner hides the position
 * and size properties. The box and line designers call it first, then add their own editors,
 * converters and attribute changes, and each returns its own wizard.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.AR.TypeConverters;
using GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ColorEditor;
using GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Designers
{
    internal static class ControlDesignersImpl
    {
        /// <summary>
        /// The filter accepts every attribute, so all existing attributes survive except a
        /// TypeConverterAttribute. The type match drops that one and the new converter replaces it.
        /// </summary>
        internal static void UpdatePropertyTypeConverter(System.Collections.IDictionary properties, string propertyName, Type typeConverterType)
        {
            UpdatePropertyAttributes(properties, propertyName, a => true, new TypeConverterAttribute(typeConverterType));
        }

        /// <summary>
        /// Example: a property with Category, Description, Browsable and Editor attributes keeps
        /// only Category and Description, plus DefaultValue if present, and then gains the supplied
        /// attributes. Every other existing attribute is dropped, including editors and converters.
        /// </summary>
        internal static void ReplacePropertyAttributes(System.Collections.IDictionary properties, string propertyName, params Attribute[] attributes)
        {
            UpdatePropertyAttributes(properties, propertyName, att =>
                att is CategoryAttribute || att is DescriptionAttribute || att is DefaultValueAttribute, attributes);
        }

        internal static void UpdatePropertyAttributes(System.Collections.IDictionary properties, string propertyName, Predicate<Attribute> attributesFilterIn, params Attribute[] attributes)
        {
            // A missing property name leaves the dictionary unchanged.
            if (!properties.Contains(propertyName)) return;
            // The new descriptor is bound to the same component type as the descriptor already
            // stored.
            var componentType = ((PropertyDescriptor)properties[propertyName]).ComponentType;
            UpdatePropertyAttributes(properties, propertyName, componentType, attributesFilterIn, attributes);
        }

        internal static void UpdatePropertyAttributes(System.Collections.IDictionary properties, string propertyName, Type componentType, Predicate<Attribute> attributesFilterIn, params Attribute[] attributes)
        {
            if (!properties.Contains(propertyName)) return;
            // A null filter means every existing attribute is kept.
            attributesFilterIn = attributesFilterIn ?? (attribute => true);
            var attributeTypes = Array.ConvertAll(attributes, att => att.GetType());
            var prop = (PropertyDescriptor)properties[propertyName];
            // An old attribute survives only if the filter accepts it and no supplied attribute
            // has exactly the same type. Each supplied attribute therefore replaces its same-typed
            // predecessor instead of sitting beside it.
            var _attributes = prop.Attributes.Cast<Attribute>().Where(att => !attributeTypes.Contains(att.GetType()) && attributesFilterIn(att)).ToList();
            if (attributes != null) _attributes.AddRange(attributes);
            // The original descriptor object is not modified. A new one built from the merged list
            // is stored under the same key.
            properties.Remove(propertyName);
            properties[propertyName] = TypeDescriptor.CreateProperty(componentType, propertyName, prop.PropertyType, _attributes.ToArray());
        }
    }

    /// <summary>
    /// Defines the CrossSectionBoxDesigner class.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public sealed class CrossSectionBoxDesigner : CrossSectionControlDesigner
    {
        /// <summary>
        /// Called from Initialize method and allows you to react before properties collection 
        /// has been modified due to assigned member attributes.
        /// </summary>
        /// <param name="properties">Properties collection of the object begin initialized</param>
        protected override void PreFilterProperties(System.Collections.IDictionary properties)
        {
            // The base filtering runs first, so the BackColor and Radius settings are applied on
            // top of the hidden position and size properties set by CrossSectionControlDesigner.
            base.PreFilterProperties(properties);
            base.SetUiEditorAndTypeConverter(properties, "BackColor", new ColorTypeEditorWithTransparent(), new ColorWithTransparentTypeConverter());
            base.SetTypeConverter(properties, "Radius", new CornersRadiusConverterPoint());
        }

        /// <summary>
        /// Supplies the box wizard, built for this designer instance.
        /// </summary>
        internal override IWizardNavigator CreateWizardCore()
        {
            return CrossSectionBoxWizard.CreateWizard(this);
        }
    }

    /// <summary>
    /// Defines the CrossSectionControlDesigner class.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public abstract class CrossSectionControlDesigner : ReportControlDesigner
    {
        /// <summary>
        /// Called from Initialize method and allows you to react before properties collection 
        /// has been modified due to assigned member attributes.
        /// </summary>
        /// <param name="properties">Properties collection of the object begin initialized</param>
        protected override void PreFilterProperties(System.Collections.IDictionary properties)
        {
            base.PreFilterProperties(properties);
            SetUiEditorAndTypeConverter(properties, "LineColor", new ColorTypeEditor(), new ColorTypeConverter());
            // DataField, Location, Size, Width and Height each get a hidden serialization
            // attribute and Browsable(false), so they leave both the grid and the serialized
            // output.
            ControlDesignersImpl.ReplacePropertyAttributes(properties, "DataField",
                new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden),
                BrowsableAttribute.No);
            ControlDesignersImpl.ReplacePropertyAttributes(properties, "Location",
                new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden),
                BrowsableAttribute.No);
            ControlDesignersImpl.ReplacePropertyAttributes(properties, "Size",
                new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden),
                BrowsableAttribute.No);
            ControlDesignersImpl.ReplacePropertyAttributes(properties, "Width",
                new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden),
                BrowsableAttribute.No);
            ControlDesignersImpl.ReplacePropertyAttributes(properties, "Height",
                new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden),
                BrowsableAttribute.No);
            // Top, Bottom, Left and Right are hidden from the grid but keep a visible
            // serialization attribute, so they are still serialized.
            ControlDesignersImpl.ReplacePropertyAttributes(properties, "Top",
                new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Visible),
                BrowsableAttribute.No);
            ControlDesignersImpl.ReplacePropertyAttributes(properties, "Bottom",
                new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Visible),
                BrowsableAttribute.No);
            // Start and End are hidden from serialization. Because the replacement filter drops
            // any existing Browsable attribute and none is supplied, they end up with no Browsable
            // attribute.
            ControlDesignersImpl.ReplacePropertyAttributes(properties, "Start",
                new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden));
            ControlDesignersImpl.ReplacePropertyAttributes(properties, "End",
                new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden));
            ControlDesignersImpl.ReplacePropertyAttributes(properties, "Left",
                new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Visible),
                BrowsableAttribute.No);
            ControlDesignersImpl.ReplacePropertyAttributes(properties, "Right",
                new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Visible),
                BrowsableAttribute.No);

            // These converters must be set after the Start and End replacements above.
            // ReplacePropertyAttributes keeps only category, description and default-value
            // attributes, so it would discard any converter attribute added earlier.
            SetTypeConverter(properties, "Start", new LocationTypeConverter());
            SetTypeConverter(properties, "End", new LocationTypeConverter());
        }
    }

    /// <summary>
    /// Defines the CrossSectionLineDesigner class.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public class CrossSectionLineDesigner : CrossSectionControlDesigner
    {
        /// <summary>
        /// Called from Initialize method and allows you to react before properties collection 
        /// has been modified due to assigned member attributes.
        /// </summary>
        /// <param name="attributes">Properties collection of the object begin initialized</param>
        protected override void PreFilterProperties(System.Collections.IDictionary attributes)
        {
            // The base filtering runs first. Because ReplacePropertyAttributes keeps only
            // category, description and default-value attributes, the later Right replacement also
            // drops the Browsable(false) the base gave Right, leaving only the hidden
            // serialization attribute in its list.
            base.PreFilterProperties(attributes);
            
            // Only the TypeConverter attribute of X changes; every other attribute it already has
            // is kept.
            ControlDesignersImpl.UpdatePropertyTypeConverter(attributes, "X", typeof(FloatTypeConverter));
            ControlDesignersImpl.ReplacePropertyAttributes(attributes, "Right",
                new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden));
        }

        /// <summary>
        /// Supplies the line wizard, built for this designer instance.
        /// </summary>
        internal override IWizardNavigator CreateWizardCore()
        {
            return LineWizard.CreateWizard(this);
        }
    }
}
