/*
 * Shared design-time behavior for report controls: it caches the designed ARControl, makes new
 * controls private, and adjusts property grid entries by control type. Lines keep plain
 * PointF/SizeF converters and skip the corner rules. Other controls keep Location and Size
 * browsable but excluded from serialization, with custom converters, and then get a corner or
 * rounding radius entry chosen by type. Verbs are suppressed for input fields.
 */
using System;
using System.CodeDom;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using GrapeCity.ActiveReports.AR.TypeConverters;
using GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.SectionReportModel;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Designers
{
    /// <summary>
    /// Defines a base class for implementing design-time behavior of ActiveReports controls.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class ReportControlDesigner : SectionReportComponentDesigner
    {
        #region Fields

        protected static readonly Size AdornmentDimensions = new Size(6, 6);

        /// <summary>
        /// Set in Initialize. The Control property also fills it lazily by casting Component, so it
        /// is null when the component is not an ARControl.
        /// </summary>
        private ARControl _control;

        #endregion

        /// <summary>
        /// Gets the <see cref="ARControl" /> instance to which the <see cref="ReportControlDesigner" /> is attached.
        /// </summary>
        /// <value>
        /// The <see cref="ARControl" /> instance to which the <see cref="ReportControlDesigner" /> is attached.
        /// </value>
        internal ARControl Control => _control ?? (_control = Component as ARControl);

        /// <summary>
        /// Initializes the new component.
        /// </summary>
        /// <param name="defaultValues">The default values.</param>
        public override void InitializeNewComponent(IDictionary defaultValues)
        {
            base.InitializeNewComponent(defaultValues);

            const string propertyName = "Modifiers";
            var props = TypeDescriptor.GetProperties(Component);
            // The property is looked up ignoring case. If no Modifiers property is present,
            // nothing is changed.
            var property = props.Find(propertyName, true);
            if (property != null)
            {
                // New controls start with private member access.
                property.SetValue(Component, MemberAttributes.Private);
            }
        }

        /// <summary>Performs component designer specific intialization upon start.</summary>
        /// <param name="component">The component that wants to be designed.</param>
        public override void Initialize(IComponent component)
        {
            base.Initialize(component);
            _control = component as ARControl;
        }

        /// <summary>Alows the designer to filter the properties of the component being designed.</summary>
        /// <param name="properties">The <see cref="T:System.Collections.IDictionary" /> object containing the properties. </param>
        protected override void PreFilterProperties(IDictionary properties)
        {
            base.PreFilterProperties(properties);

            SetTypeConverter(properties, "Bounds", new RectangleFTypeConverter());
            SetTypeConverter(properties, "DataField", new ReportFieldNameConverter());
            SetTypeConverter(properties, "Tag", new StringConverter());

            // Lines return early, so none of the radius rewrites below apply to them.
            if (Component is Line)
            {
                SetTypeConverter(properties, nameof(ARControl.Location), new PointFConverter());
                SetTypeConverter(properties, nameof(ARControl.Size), new SizeFConverter());
                return;
            }
            else
            {
                // Location and Size stay visible in the grid but are hidden from serialization;
                // the converters set below control how they appear and are edited.
                ControlDesignersImpl.ReplacePropertyAttributes(properties, nameof(ARControl.Location),
                    new Attribute[]
                    {
                        BrowsableAttribute.Yes,
                        new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)
                    });
                ControlDesignersImpl.ReplacePropertyAttributes(properties, nameof(ARControl.Size),
                    new Attribute[]
                    {
                        BrowsableAttribute.Yes,
                        new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)
                    });

                SetTypeConverter(properties, nameof(ARControl.Location), new TypeEditors.LocationTypeConverter());
                SetTypeConverter(properties, nameof(ARControl.Size), new TypeEditors.SizeTypeConverter());
            }

            // Shape and CrossSectionBox both rewrite a property named CornersRadius, with percent
            // and point converters respectively. nameof supplies only the name, so the
            // CrossSectionBox branch targets that type's own property of that name. Every other
            // control gets RoundingRadius instead.
            if (Component is Shape)
            {
                ControlDesignersImpl.ReplacePropertyAttributes(properties, nameof(Shape.CornersRadius),
                    new Attribute[]
                    {
                        BrowsableAttribute.Yes,
                        new TypeConverterAttribute(typeof(CornersRadiusConverterPercent)),
                        new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Visible)
                    });
            }
            else
            if (Component is CrossSectionBox)
            {
                ControlDesignersImpl.ReplacePropertyAttributes(properties, nameof(Shape.CornersRadius),
                    new Attribute[]
                    {
                        BrowsableAttribute.Yes,
                        new TypeConverterAttribute(typeof(CornersRadiusConverterPoint)),
                        new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Visible)
                    });
            }
            else
            {
                ControlDesignersImpl.ReplacePropertyAttributes(properties, "RoundingRadius",
                    new Attribute[]
                    {
                        BrowsableAttribute.Yes,
                        new TypeConverterAttribute(typeof(TypeEditors.RoundingRadiusConverter)),
                        new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Visible)
                    });
            }
        }

        public override DesignerVerbCollection Verbs
        {
            get
            {
                // An InputField exposes no verbs at all, not even an empty collection; every other
                // control gets the base verbs.
                if (Control is InputField)
                    return null;

                return base.Verbs;
            }
        }
    }
}
