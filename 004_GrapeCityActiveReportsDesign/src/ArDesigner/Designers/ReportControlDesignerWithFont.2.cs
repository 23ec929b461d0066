using System;
using System.Collections;
using System.Drawing;
using System.Linq;
using System.Collections.Generic;
using System.Reflection;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Drawing.Design;
using System.Globalization;
using System.Security;
using System.Security.Permissions;
using System.ComponentModel.Design.Serialization;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Document.Drawing.Internal;
using GrapeCity.ActiveReports.AR.TypeConverters;
using GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors;
using GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ColorEditor;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using Font = GrapeCity.ActiveReports.Document.Drawing.Font;
using FontStyle = GrapeCity.ActiveReports.Document.Drawing.FontStyle;
using GraphicsUnit = GrapeCity.ActiveReports.Document.Drawing.GraphicsUnit;
using FontConverter = GrapeCity.ActiveReports.Document.Drawing.Internal.FontConverter;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Designers
{
    /// <summary>
    /// Represents a report control designers with DesignFont.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    [System.CLSCompliant(false)]
    public class ReportControlDesignerWithFont : ReportControlDesigner
    {
        private IDesignerHost _host;
        private IComponentChangeService _changeService;
        private ISelectionService _selectionService;

        /// <summary>
        /// Gets or sets the font of the text displayed by the control.
        /// </summary>
        /// <returns>The font to apply to the text displayed by the control.</returns>
        [ResourceDescription("PropertyFontDescription")]
        [Editor(typeof(FontWrapperTypeEditor), typeof(UITypeEditor))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Category("Appearance")]
        [NotifyParentProperty(true)]
        [DisplayName("Font")]
        public FontWrapper DesignFont
        {
            // Each read builds a new wrapper around the control's current font and passes
            // SetFontToControl as its callback, so a sub-property edit in the grid writes straight
            // back to the control.
            get => new FontWrapper(GetFontFromControl(), SetFontToControl);
            // Only the inner font is taken from the assigned wrapper; its callback is ignored and
            // a null value throws here.
            set => SetFontToControl(value.Font);
        }

        /// <summary>
        /// Only these six control types carry a font; any other control yields null, and the
        /// wrapper's sub-properties would then throw on access.
        /// </summary>
        private Font GetFontFromControl() => Control switch
        {
            SectionReportModel.TextBox tb => tb.Font,
            SectionReportModel.Label lbl => lbl.Font,
            SectionReportModel.ReportInfo i => i.Font,
            SectionReportModel.CheckBox box => box.Font,
            SectionReportModel.InputFieldText inputFieldText => inputFieldText.Font,
            SectionReportModel.Barcode barcode => barcode.Font,
            _ => null
        };

        private void SetFontToControl(Font font)
        {
            // The changing and changed notifications bracket the write so the host can record undo
            // and mark the document dirty; the null check lets the designer work when no change
            // service is sited.
            _changeService?.OnComponentChanging(Control, null);

            // A control of a type not listed here gets no font write, yet the notifications and
            // the refresh still run.
            switch (Control)
            {
                case SectionReportModel.TextBox tb:
                    tb.Font = font;
                    break;
                case SectionReportModel.Label lbl:
                    lbl.Font = font;
                    break;
                case SectionReportModel.ReportInfo i:
                    i.Font = font;
                    break;
                case SectionReportModel.CheckBox box:
                    box.Font = font;
                    break;
                case SectionReportModel.InputFieldText inputFieldText:
                    inputFieldText.Font = font;
                    break;
                case SectionReportModel.Barcode barcode:
                    barcode.Font = font;
                    break;
            }

            _changeService?.OnComponentChanged(Control, null, null, null);

            // Refreshing makes the property grid re-read DesignFont, which shows the new font in a
            // fresh wrapper.
            TypeDescriptor.Refresh(Control);
        }

        /// <summary>
        /// This method is invoked to initialize the designer for the specified component
        /// you specify.
        /// </summary>
        /// <param name="component">The component for which to initialize the designer.</param>
        public override void Initialize(IComponent component)
        {
            base.Initialize(component);
            _host = component.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
            _changeService = component.Site.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
            // The code mode flag is true only when the host offers the CodeDom package service and
            // that service is not also the package service.
            var csservice = _host?.GetService(typeof(ICodeDomPackageService)) as ICodeDomPackageService;
            IsCodeDOM = csservice != null && !(csservice is IPackageService);

            if (IsCodeDOM)
            {
                // Selection tracking is wired only in code mode, so in other modes the font's
                // browsable state is never touched here.
                _selectionService = component.Site.GetService(typeof(ISelectionService)) as ISelectionService;
                if (_selectionService != null)
                {
                    _selectionService.SelectionChanged += OnSelectionChanged;
                }
            }
        }

        internal bool IsCodeDOM { get; private set; }

        /// <summary>
        /// Runs on every selection change for every designer of this type, so several designers may
        /// set the same shared attribute in turn.
        /// </summary>
        private void OnSelectionChanged(object sender, EventArgs e)
        {
            // Hide font property if multiple items selected
            var attr = (BrowsableAttribute)TypeDescriptor.GetProperties(Control.GetType())["Font"].Attributes[typeof(BrowsableAttribute)];
            // The attribute has no public setter, so its private field is written by reflection;
            // if the field is not found, the null-conditional call leaves the attribute unchanged.
            var field = attr.GetType().GetField("browsable",
                    System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            // Font stays browsable for zero or one selected item and is hidden once two or more
            // are selected.
            field?.SetValue(attr, _selectionService.SelectionCount <= 1);

            TypeDescriptor.Refresh(Control);
        }

        /// <summary>
        /// Casuses the designer to release the unmanaged resources that it is using.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Only code mode subscribes, so the null check covers designers that never hooked
                // the event.
                if (_selectionService != null)
                {
                    _selectionService.SelectionChanged -= OnSelectionChanged;
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Swaps the control's own Font for DesignFont, so the grid shows the wrapper editor under
        /// the display name Font.
        /// </summary>
        protected override void PreFilterProperties(IDictionary properties)
        {
            base.PreFilterProperties(properties);

            // Read from the designer itself so DesignFont is described with this class's editor
            // and converter attributes.
            var curValues = System.ComponentModel.TypeDescriptor.GetProperties(this);

            // Wrapping keeps the Font entry present for serialization and the multi-select font
            // mapping but marks it not browsable; it throws if the control has no Font property.
            properties["Font"] = new NonBrowsablePropertyDescriptor((PropertyDescriptor)properties["Font"]);
            // Add throws if a DesignFont key is already present in the dictionary.
            properties.Add("DesignFont", curValues["DesignFont"]);
        }

        /// <summary>
        /// Nested class that allows to hide the Font property of controls that support DesignFont property
        /// without removing the designer mapping from single-font editor to the entire collection of controls.
        /// </summary>
        private class NonBrowsablePropertyDescriptor : PropertyDescriptor
        {
            /// <summary>
            /// Every call except the attribute list is forwarded to this descriptor unchanged.
            /// </summary>
            private readonly PropertyDescriptor _originalProperty;

            /// <summary>
            /// Creates a new instance of the <see cref="NonBrowsablePropertyDescriptor"/>
            /// class for the specified bound property and overridden property.
            /// </summary>
            /// <param name="originalProperty">The property descriptor for the property.</param>
            public NonBrowsablePropertyDescriptor(PropertyDescriptor originalProperty)
                : base(originalProperty)
            {
                _originalProperty = originalProperty;
            }

            /// <summary>
            /// Gets a collection of attributes for this member.
            /// </summary>
            /// <returns>
            /// A <see cref="T:System.ComponentModel.AttributeCollection" /> containing the attributes for this member.
            /// </returns>
            public override AttributeCollection Attributes => new AttributeCollection(_originalProperty.Attributes.OfType<Attribute>().Where(x => x is not BrowsableAttribute).Concat(new Attribute[] { new BrowsableAttribute(false) }).ToArray());

            /// <summary>
            /// Indicates whether resetting the base property will also change the value of the overridden property.
            /// </summary>
            /// <returns>true if resetting the base property will also change the value of the overridden property; otherwise, false.</returns>
            /// <param name="component">The component to test for reset capability.</param>
            public override bool CanResetValue(object component)
            {
                return _originalProperty.CanResetValue(component);
            }

            /// <summary>
            /// Gets the current value of the base property on a component.
            /// </summary>
            /// <returns>The current value of the base property.</returns>
            /// <param name="component">The component with the base property for which to retrieve the value.</param>
            public override object GetValue(object component)
            {
                return _originalProperty.GetValue(component);
            }

            /// <summary>
            /// Resets the value of the base property on a component.
            /// </summary>
            /// <param name="component">The component with the base property for which to reset the value.</param>
            public override void ResetValue(object component)
            {
                _originalProperty.ResetValue(component);
            }

            /// <summary>
            /// Sets the value of the base property on a component.
            /// </summary>
            /// <param name="component">The component with the base property for which to set the value.</param>
            /// <param name="value">The new value.</param>
            public override void SetValue(object component, object value)
            {
                // A wrapper coming from the grid is unwrapped so the control always receives a
                // plain font.
                _originalProperty.SetValue(component, value is FontWrapper wrapper ? wrapper.Font : value);
            }

            /// <summary>
            /// Indicates whether the current value of the base property should be persisted.
            /// </summary>
            /// <returns>true if the base property value should be persisted; otherwise, false.</returns>
            /// <param name="component">The component to test for persistence.</param>
            public override bool ShouldSerializeValue(object component)
            {
                return _originalProperty.ShouldSerializeValue(component);
            }

            /// <summary>
            /// Gets the type of the component this property is bound to.
            /// </summary>
            /// <returns>
            /// A <see cref="T:System.Type" /> that represents the type of component this property is bound to. When the <see cref="M:System.ComponentModel.PropertyDescriptor.GetValue(System.Object)" /> or <see cref="M:System.ComponentModel.PropertyDescriptor.SetValue(System.Object,System.Object)" /> methods are invoked, the object specified might be an instance of this type.
            /// </returns>
            public override Type ComponentType => _originalProperty.ComponentType;

            /// <summary>
            /// Gets a value indicating whether this property is read-only.
            /// </summary>
            /// <returns>true if the property is read-only; otherwise, false.</returns>
            public override bool IsReadOnly => _originalProperty.IsReadOnly;

            /// <summary>
            /// Gets the type of the property.
            /// </summary>
            /// <returns>A <see cref="T:System.Type" /> that represents the type of the property.</returns>
            public override Type PropertyType => _originalProperty.PropertyType;
        }

        /// <summary>
        /// Mutable view of an immutable font: each setter builds a new font from the current one
        /// with a single field changed and then raises the callback.
        /// </summary>
        [TypeConverter(typeof(FontWrapperConverter))]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [CLSCompliant(false)]
        public sealed class FontWrapper : ICustomTypeDescriptor, ICloneable
        {
            /// <summary>
            /// Null when built by the converter or editor; such wrappers only hold a value until
            /// the grid assigns them to DesignFont.
            /// </summary>
            private Action<Font> OnChanged = null;
            private Font _font;

            internal FontWrapper(Font font) : this(font, null)
            {
            }

            internal FontWrapper(Font font, Action<Font> setFont)
            {
                _font = font;
                OnChanged = setFont;
            }

            /// <summary>
            /// A null wrapper throws a NullReferenceException here.
            /// </summary>
            public static implicit operator Font(FontWrapper wrapper) => wrapper._font;

            internal Font Font
            {
                get { return _font; }
                set
                {
                    _font = value;
                    OnChanged?.Invoke(_font);
                }
            }

            internal FontStyle Style
            {
                get { return _font.Style; }
                set { Font = new Font(_font.Name, _font.Size, value, _font.Unit, _font.GdiCharSet, _font.GdiVerticalFont); }
            }

            public bool Bold
            {
                set
                {
                    // Only the bold bit is cleared and then set again, so the other style flags
                    // are kept; for example, Bold|Italic set to false leaves Italic.
                    Font = new Font(_font.Name, _font.Size,
                        (FontStyle)((_font.Style & ~FontStyle.Bold) | (value ? FontStyle.Bold : 0)),
                        _font.Unit, _font.GdiCharSet, _font.GdiVerticalFont);
                }

                get { return _font.Bold; }
            }

            public byte GdiCharSet
            {
                set { Font = new Font(_font.Name, _font.Size, _font.Style, _font.Unit, value, _font.GdiVerticalFont); }

                get { return _font.GdiCharSet; }
            }

            public bool GdiVerticalFont
            {
                set { Font = new Font(_font.Name, _font.Size, _font.Style, _font.Unit, _font.GdiCharSet, value); }

                get { return _font.GdiVerticalFont; }
            }

            public bool Italic
            {
                set
                {
                    Font = new Font(_font.Name, _font.Size,
                        (FontStyle)((_font.Style & ~FontStyle.Italic) | (value ? FontStyle.Italic : 0)),
                        _font.Unit, _font.GdiCharSet, _font.GdiVerticalFont);
                }

                get { return _font.Italic; }
            }

            [Editor(
                        "System.Drawing.Design.FontNameEditor, System.Drawing.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a",
                        "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
            [TypeConverterAttribute(typeof(FontNameConverter))]
            public string Name
            {
                get { return _font.Name; }
                set
                {
                    Font = new Font(value, _font.Size, _font.Style, _font.Unit, _font.GdiCharSet, _font.GdiVerticalFont);
                }
            }

            public bool Strikeout
            {
                set
                {
                    Font = new Font(_font.Name, _font.Size,
                        (FontStyle)((_font.Style & ~FontStyle.Strikeout) |
                                    (value ? FontStyle.Strikeout : 0)), _font.Unit,
                        _font.GdiCharSet, _font.GdiVerticalFont);
                }

                get { return _font.Strikeout; }
            }

            public bool Underline
            {
                set
                {
                    Font = new Font(_font.Name, _font.Size,
                        (FontStyle)((_font.Style & ~FontStyle.Underline) |
                                    (value ? FontStyle.Underline : 0)), _font.Unit,
                        _font.GdiCharSet, _font.GdiVerticalFont);
                }

                get { return _font.Underline; }
            }

            public float Size
            {
                set { Font = new Font(_font.Name, value, _font.Style, _font.Unit, _font.GdiCharSet, _font.GdiVerticalFont); }

                get { return _font.Size; }
            }

            public GraphicsUnit Unit
            {
                // Unlike the other setters, a unit the control rejects with NotSupportedException
                // is rolled back before the exception is rethrown.
                set { TrySetFont(new Font(_font.Name, _font.Size, _font.Style, value, _font.GdiCharSet, _font.GdiVerticalFont)); }

                get { return _font.Unit; }
            }

            private void TrySetFont(Font font)
            {
                // A separate copy is kept so the font can be restored if the callback rejects the
                // new one.
                var previousFont = new Font(_font.Name, _font.Size, _font.Style, _font.Unit, _font.GdiCharSet, _font.GdiVerticalFont);
                _font = font;
                // Without a callback there is nothing to reject, so the new font is kept.
                if (OnChanged == null)
                    return;

                try
                {
                    OnChanged(font);
                }
                catch (NotSupportedException)
                {
                    // Other exception types leave the new font in place.
                    _font = previousFont;
                    throw;
                }
            }

            /// <summary>
            ///     Returns whether the parameter is a <see cref="FontWrapper" /> object with the same font settings as this object.
            /// </summary>
            public override bool Equals(object obj)
            {
                if (obj == this)
                    return true;

                var font = obj as FontWrapper;

                // Sizes are compared exactly, so 12 and 12.0001 count as different fonts.
                return (font != null)
                       && (font.Name == Name)
                       && (font.GdiVerticalFont == GdiVerticalFont)
                       && (font.Style == Style)
                       && (font.GdiCharSet == GdiCharSet)
                       && (font.Size == Size)
                       && (font.Unit == Unit);
            }

            /// <summary>
            ///     Returns the hash code for this <see cref="FontWrapper" />. For information about the
            ///     use of hash codes, see Hashtable and Hash Tables.
            /// </summary>
            public override int GetHashCode()
            {
                // The name is left out of the hash, so fonts that differ only by name collide,
                // while equal fonts still hash alike. Size is converted to uint by numeric value,
                // so 12.5 and 12 give the same bits.
                return ((int)Style << 13) ^
                       ((int)Style >> 19) ^
                       ((int)Unit << 26) ^
                       ((int)Unit >> 6) ^
                       ((int)(uint)Size << 7) ^
                       ((int)(uint)Size >> 25);
            }

            public override string ToString()
            {
                return string.Format(CultureInfo.InvariantCulture,
                    "[Font: Name={0}, Size={1}, Units={2}, GdiCharSet={3}, GdiVerticalFont={4}]", Name, Size,
                    (int)Unit, GdiCharSet, GdiVerticalFont);
            }

            /// <summary>
            ///     Returns a collection of custom attributes for this instance of a component.
            /// </summary>
            public AttributeCollection GetAttributes()
            {
                return TypeDescriptor.GetAttributes(this, true);
            }

            /// <summary>
            ///     Returns the class name of this instance of a component.
            /// </summary>
            public string GetClassName()
            {
                return TypeDescriptor.GetClassName(this, true);
            }

            /// <summary>
            ///     Returns the name of this instance of a component.
            /// </summary>
            public string GetComponentName()
            {
                return TypeDescriptor.GetComponentName(this, true);
            }

            /// <summary>
            ///     Returns a type converter for this instance of a component.
            /// </summary>
            public TypeConverter GetConverter()
            {
                return TypeDescriptor.GetConverter(this, true);
            }

            /// <summary>
            ///     Returns the default event for this instance of a component.
            /// </summary>
            public EventDescriptor GetDefaultEvent()
            {
                return TypeDescriptor.GetDefaultEvent(this, true);
            }

            /// <summary>
            ///     Returns the default property for this instance of a component.
            /// </summary>
            public PropertyDescriptor GetDefaultProperty()
            {
                return TypeDescriptor.GetDefaultProperty(this, true);
            }

            /// <summary>
            ///     Returns an editor of the specified type for this instance of a component.
            /// </summary>
            public object GetEditor(Type editorBaseType)
            {
                return TypeDescriptor.GetEditor(this, editorBaseType, true);
            }

            public EventDescriptorCollection GetEvents()
            {
                return TypeDescriptor.GetEvents(this, true);
            }

            /// <summary>Returns the events for this instance of a component using the specified attribute array as a filter.</summary>
            /// <param name="attributes">
            ///     An array of type System.Attribute that is used as a filter.
            /// </param>
            /// <returns>
            ///     An System.ComponentModel.EventDescriptorCollection that represents the filtered events for this component
            ///     instance.
            /// </returns>
            public EventDescriptorCollection GetEvents(Attribute[] attributes)
            {
                return TypeDescriptor.GetEvents(this, attributes, true);
            }

            /// <summary>
            ///     Returns the properties for this instance of a component.
            /// </summary>
            public PropertyDescriptorCollection GetProperties()
            {
                return GetProperties(new Attribute[] { });
            }

            /// <summary>Returns the properties for this instance of a component using the attribute array as a filter.</summary>
            /// <param name="attributes">
            ///     An array of type System.Attribute that is used as a filter.
            /// </param>
            /// <returns>
            ///     A System.ComponentModel.PropertyDescriptorCollection that represents the filtered properties for this component
            ///     instance.
            /// </returns>
            public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
            {
                return TypeDescriptor.GetProperties(this, attributes, true);
            }

            /// <summary>
            ///     Returns an object that contains the property described by the specified property descriptor.
            /// </summary>
            public object GetPropertyOwner(PropertyDescriptor pd)
            {
                // Sub-property edits target this wrapper, whose setters forward each change to the
                // control.
                return this;
            }

            #region ICloneable Members

            public object Clone()
            {
                // The clone shares the font and callback, so edits to the clone also reach the
                // control.
                return new FontWrapper(_font, OnChanged);
            }

            #endregion
        }

        internal sealed class FontWrapperConverter : ExpandableObjectConverter
        {
            private static readonly FontConverter BaseConverter = new FontConverter();

            public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
            {
                if (sourceType == typeof(string))
                {
                    return true;
                }
                return base.CanConvertFrom(context, sourceType);
            }

            public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
            {
                if (destinationType == typeof(InstanceDescriptor))
                {
                    return true;
                }
                return base.CanConvertTo(context, destinationType);
            }

            public override object ConvertFrom(ITypeDescriptorContext context,
                CultureInfo culture, object value)
            {
                // Builds a wrapper without a callback; if the base converter returns something
                // other than a font, the wrapper holds null.
                return new FontWrapper(BaseConverter.ConvertFrom(context, culture, value) as Font);
            }

            public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture,
                object value, Type destinationType)
            {
                FontWrapper wrapper = value as FontWrapper;
                // A value that is not a wrapper throws a NullReferenceException here.
                return BaseConverter.ConvertTo(context, culture, wrapper.Font, destinationType);
            }

            public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value,
                Attribute[] attributes)
            {
                // Name, Size and Unit are listed first; the remaining sub-properties follow in
                // default order.
                return TypeDescriptor.GetProperties(typeof(FontWrapper), attributes).Sort(new[] { "Name", "Size", "Unit" });
            }

            public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
            {
                // Returning false makes the grid edit the existing wrapper's properties instead of
                // rebuilding it from the sub-values.
                return false;
            }

            public override bool GetPropertiesSupported(ITypeDescriptorContext context)
            {
                return true;
            }
        }
        [SecurityCritical]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        internal sealed class FontWrapperTypeEditor : UITypeEditor
        {
            public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider,
                object val)
            {
                var fd = new FontDialog();

                var wrapper = val as FontWrapper;
                if (wrapper != null)
                {
                    // The editor's font is converted to a System.Drawing font so the standard
                    // dialog can show it as the starting choice.
                    fd.Font = ToSystemFont(wrapper.Font);
                }

                if (fd.ShowDialog() == DialogResult.OK)
                {
                    var fnt = fd.Font;
                    // 12.25f shall be converted to 12 (rounding occurs only if we have .5f or bigger)
                    var newSize = (float)Math.Round(fnt.SizeInPoints);
                    // This path does not dispose the dialog or its font.
                    return new FontWrapper(FromSystemFont(fnt, newSize));
                }
                else
                {
                    //Clear font reference and dispose if resource not reference by dialog control
                    var sysfont = fd.Font;
                    if (sysfont != null)
                    {
                        // The font is detached first so the dialog does not hold a disposed font
                        // when it is disposed.
                        fd.Font = null;
                        sysfont.Dispose();
                    }
                    fd.Dispose();
                }

                // On cancel the original value comes back unchanged, and the grid makes no write.
                return val;
            }

            private static Font FromSystemFont(System.Drawing.Font result, float selectedSize)
            {
                return new Font(result.Name,
                    selectedSize,
                    result.Style,
                    result.Unit,
                    result.GdiCharSet,
                    result.GdiVerticalFont);
            }

            private static System.Drawing.Font ToSystemFont(Font font)
            {
                return new System.Drawing.Font(font.Name,
                    font.Size,
                    font.Style,
                    font.Unit,
                    font.GdiCharSet,
                    font.GdiVerticalFont);
            }

            public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
            {
                return UITypeEditorEditStyle.Modal;
            }
        }
    }
}
