using System;
using System.Globalization;
using GrapeCity.ActiveReports.Imports.Access.Internal;

namespace GrapeCity.ActiveReports.Imports.Access.Internal
{
    #region Text

    /// <summary>
    /// Represents the CheckBox object.
    /// </summary>
    internal class CheckBoxControl : VisualControlBase, ICheckBoxControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CheckBoxControl" /> class.
        /// </summary>
        /// <param name="unmanagedControlObject">Unmanaged CheckBox object.</param>
        public CheckBoxControl(object unmanagedControlObject) : base(unmanagedControlObject)
        {
        }

        /// <summary>
        /// Gets the control source of the bounded control.
        /// </summary>
        public string ControlSource
        {
            // Casts the COM value straight to string, so a value that comes back as another type
            // makes the getter throw InvalidCastException.
            get { return (string) AccessReflection.GetProperty(UnmanagedObject, "ControlSource"); }
        }
    }

    ///<summary>
    /// Represents an abstract class that defines properties of the  Access object.
    ///</summary>
    internal abstract class VisualControlBase : AccessControlBase, IControl
    {
        ///<summary>
        /// Creates an instance of the VisualControlBase class.
        ///</summary>
        ///<param name="unmanagedControl">The COM-object of the Access object.</param>
        protected VisualControlBase(object unmanagedControl) : base(unmanagedControl)
        {  
        }

        /// <summary>
        /// Gets the section where the control is placed.
        /// </summary>
        public Section3 Section => new Section3(Convert.ToInt32(
            AccessReflection.GetProperty(UnmanagedObject, "Section"), CultureInfo.InvariantCulture));

        /// <summary>
        /// Gets the value of the Tag property.
        /// </summary>
        public virtual string Tag => (string) AccessReflection.GetProperty(UnmanagedObject, "Tag");

        /// <summary>
        /// Gets the distance between the object's left edge and the left edge of the section.
        /// </summary>
        public short Left => (short) AccessReflection.GetProperty(UnmanagedObject, "Left");

        /// <summary>
        /// Gets the distance between the object's upper edge and the top of the section.
        /// </summary>
        public short Top => (short) AccessReflection.GetProperty(UnmanagedObject, "Top");

        /// <summary>
        /// Gets the width of the object.
        /// </summary>
        public virtual short Width => (short) AccessReflection.GetProperty(UnmanagedObject, "Width");

        /// <summary>
        /// Gets the height of the object.
        /// </summary>
        public virtual short Height => (short) AccessReflection.GetProperty(UnmanagedObject, "Height");

        /// <summary>
        /// Gets BorderStyle of the control.
        /// </summary>
        public virtual byte BorderStyle => (byte) AccessReflection.GetProperty(UnmanagedObject, "BorderStyle");

        /// <summary>
        /// Gets BorderWidth of the control.
        /// </summary>
        public virtual byte BorderWidth => (byte) AccessReflection.GetProperty(UnmanagedObject, "BorderWidth");

        /// <summary>
        /// Gets a value that determines the color of object borders if BorderStyle is set.
        /// </summary>
        public virtual int BorderColor => Convert.ToInt32(
            AccessReflection.GetProperty(UnmanagedObject, "borderColor"), CultureInfo.InvariantCulture);
    }

    // ReSharper disable InconsistentNaming
    /// <summary>
    /// Represents a factory that creates instances of the control objects.
    /// </summary>
    internal sealed class ControlFactory
    {
        /// <summary>
        /// The private constructor keeps the factory static-only; controls are built through
        /// CreateControl.
        /// </summary>
        private ControlFactory()
        {
        }

        /// <summary>
        /// Creates a control of the specified type.
        /// </summary>
        /// <param name="unmanagedControl">COM-object of the control.</param>
        /// <returns>Control instance.</returns>
        public static VisualControlBase CreateControl(object unmanagedControl)
        {
            // The ControlType value picks the wrapper type, so one COM object always gets exactly
            // one wrapper kind.
            var controlId = GetControlId(unmanagedControl);
            switch (controlId)
            {
                // Only the listed control kinds get specialised wrappers; buttons, list boxes,
                // option groups, tabs and all other ids fall through to GenericControl.
                case ControlId.Label:
                    return new LabelControl(unmanagedControl);
                case ControlId.Rectangle:
                    return new RectangleControl(unmanagedControl);
                case ControlId.Line:
                    return new LineControl(unmanagedControl);
                case ControlId.Image:
                    return new ImageControl(unmanagedControl);
                case ControlId.CheckBox:
                    return new CheckBoxControl(unmanagedControl);
                case ControlId.TextBox:
                    return new TextBoxControl(unmanagedControl);
                // A page break is wrapped as UnknownControl, which reports fixed size and border
                // values instead of reading them from the COM object.
                case ControlId.PageBreak:
                    return new UnknownControl(unmanagedControl);
                case ControlId.Subform:
                    return new SubformControl(unmanagedControl);
                default:
                    return new GenericControl(unmanagedControl);
            }
        }

        /// <summary>
        /// Reads the type code through late binding; an id that has no enum member still converts
        /// and ends up in the default branch.
        /// </summary>
        private static ControlId GetControlId(object unmanagedControl)
        {
            // Unboxing demands the property come back as a boxed byte; a boxed int or short would
            // throw InvalidCastException here instead of converting.
            return (ControlId)(byte)AccessReflection.GetProperty(unmanagedControl, "ControlType");
        }
    }
    // ReSharper restore InconsistentNaming
    #endregion
}
