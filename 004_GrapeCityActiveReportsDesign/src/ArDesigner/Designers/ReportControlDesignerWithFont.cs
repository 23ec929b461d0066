using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Reflection;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Designers
{
    using DesignerDescriptionAttribute = GrapeCity.ActiveReports.Design.Win.Internal.ResourceDescriptionAttribute;
    /// <summary>
    /// Provides type descriptor info for the serialization.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    [CLSCompliant(false)]
    public partial class ReportControlDesignerWithFont : ReportControlDesigner
    {
        /// <summary>
        /// Gets a font wrapper for the generic font property.
        /// </summary>
        /// <remarks>
        /// This implementation of the generic font property never changes its
        /// appearance if the user clicks the Reset button. This is because
        /// we implement a type converter which has GetCreateInstanceSupported
        /// set to true.
        /// </remarks>
        [Editor(typeof(FontWrapperTypeEditor), typeof(UITypeEditor))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DesignerDescription("PropertyFontDescription")]
        [Category("Appearance")]
        [NotifyParentProperty(true)]
        [DisplayName("Font")]
        public FontWrapper DesignFont
        {
            get
            {
                // Each read builds a fresh wrapper around the control's current font, so grid
                // edits always start from the live value. The wrapper's callback routes every
                // sub-property change back through SetFontToControl.
                return new FontWrapper (GetFontFromControl (), setFont: this.SetFontToControl, excludedProperties: GetExcludedFontPropertyNames());
            }
            set
            {
                // Only the wrapped font is taken from the incoming wrapper; its callback and
                // exclusions are ignored, so value must not be null.
                this.SetFontToControl (value.Font);
            }
        }

        /// <summary>
        /// Null means nothing is excluded, because the wrapper constructor turns null into an empty
        /// list. Only InputFieldText hides Strikeout and Underline.
        /// </summary>
        private string [] GetExcludedFontPropertyNames ()
        {
            if (!(this.Control is SectionReportModel.InputFieldText)) return null;
            return new string [] { nameof(Font.Strikeout), nameof(Font.Underline) };
        }

        /// <summary>
        /// Only the listed control types carry a font; any other control yields null.
        /// </summary>
        private GrapeCity.ActiveReports.Document.Drawing.Font GetFontFromControl ()
        {
            switch ( this.Control)
            {
                case TextBox textBox:
                    return textBox.Font;
                case Label label:
                    return label.Font;
                case ReportInfo reportInfo:
                    return reportInfo.Font;
                case CheckBox checkBox:
                    return checkBox.Font;
                case InputFieldText inputFieldText:
                    return inputFieldText.Font;
                case Barcode barcode:
                    return barcode.Font;
                default:
                    return null;
            }
        }

        private void SetFontToControl (GrapeCity.ActiveReports.Document.Drawing.Font font)
        {
            // The changing and changed notifications bracket the assignment so the host's undo and
            // serialization see the edit. A null member reports the whole component as changed
            // rather than a single property.
            this._changeService?.OnComponentChanging (this.Control, null);

            // Unlisted control types are left untouched, but both notifications and the refresh
            // still run.
            switch (this.Control)
            {
                case TextBox textBox:
                    textBox.Font = font;
                    break;
                case Label label:
                    label.Font = font;
                    break;
                case ReportInfo reportInfo:
                    reportInfo.Font = font;
                    break;
                case CheckBox checkBox:
                    checkBox.Font = font;
                    break;
                case InputFieldText inputFieldText:
                    inputFieldText.Font = font;
                    break;
                case Barcode barcode:
                    barcode.Font = font;
                    break;
            }

            if (this._changeService != null)
                this._changeService.OnComponentChanged (this.Control, null, null, null);

            // The refresh makes the grid query the descriptors again, so DesignFont is rebuilt
            // from the new font and its sub-properties show current values.
            TypeDescriptor.Refresh(Control);
        }

        private IDesignerHost _host = null;
        private IComponentChangeService _changeService = null;
        private ISelectionService _selectionService;

        /// <summary>
        /// Occurs when the component is first initialized. This method is called
        /// after the component is created but before the component is sited.
        /// </summary>
        /// <param name="component">The component that is being designed.</param>
        public override void Initialize (IComponent component)
        {
            base.Initialize(component);
            // The lookups go through component.Site, so the component must be sited here. Either
            // service may be missing, which is why later uses are null-checked.
            this._host = component.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
            this._changeService = component.Site.GetService (typeof (IComponentChangeService)) as IComponentChangeService;
            // This is true only when the host offers an ICodeDomPackageService that is not also an
            // IPackageService. Derived designers read the flag in PreFilterProperties.
            IsCodeDOM = this._host?.GetService(typeof(ICodeDomPackageService)) is ICodeDomPackageService && !(this._host.GetService(typeof(ICodeDomPackageService)) is IPackageService);
            // The selection handler is attached only in this mode. Dispose detaches it only when
            // the service was captured here.
            if (IsCodeDOM)
            {
                this._selectionService = component.Site.GetService(typeof(ISelectionService)) as ISelectionService;
                if (this._selectionService != null)
                {
                    this._selectionService.SelectionChanged += OnSelectionChanged;
                }
            }
        }

        internal bool IsCodeDOM { get; private set; }

        private void OnSelectionChanged(object sender, EventArgs e)
        {
            // The Browsable attribute comes from the type-level descriptor of the control's Font.
            // Its private flag is overwritten by reflection so Font is browsable only when at most
            // one component is selected. If the field is not found, the flag is left as it was.
            BrowsableAttribute fontBrowsable = (BrowsableAttribute)TypeDescriptor.GetProperties(Control.GetType())[nameof(Font)].Attributes[typeof(BrowsableAttribute)];
            fontBrowsable.GetType().GetField("browsable", BindingFlags.NonPublic | BindingFlags.Instance)?.SetValue(fontBrowsable, _selectionService.SelectionCount <= 1);
            // The refresh makes the grid pick up the changed Browsable flag.
            TypeDescriptor.Refresh(Control);
        }

        /// <summary>
        /// Releases all resources used by the <see cref="T:System.ComponentModel.Design.ComponentDesigner"/>.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if(disposing)
            {
                // Detaching keeps the selection service from holding the designer and calling it
                // after disposal.
                if(_selectionService != null)
                {
                    _selectionService.SelectionChanged -= OnSelectionChanged;
                }
            }
            base.Dispose(disposing);
        }

        private partial class NonBrowsablePropertyDescriptor : PropertyDescriptor
        {
            /// <summary>
            /// This wraps the control's original Font descriptor and delegates everything to it
            /// except Browsable. The raw Font therefore still reads, writes, resets and serializes,
            /// but is hidden from the grid in favour of DesignFont.
            /// </summary>
            public override AttributeCollection Attributes
            {
                get
                {
                    // Any existing Browsable attribute is dropped before Browsable(false) is
                    // added, so the collection never holds two conflicting ones.
                    return new AttributeCollection(_fontProperty.Attributes.OfType<Attribute>().Where(x => !(x is BrowsableAttribute)).Concat(new Attribute[] { new BrowsableAttribute(false) }).ToArray());
                }
            }

            public override bool CanResetValue(object component)
            {
                return _fontProperty.CanResetValue(component);
            }

            public override object GetValue(object component)
            {
                return _fontProperty.GetValue(component);
            }

            public override void ResetValue(object component)
            {
                _fontProperty.ResetValue(component);
            }

            public override void SetValue(object component, object value)
            {
                // A FontWrapper coming from the grid is unwrapped, so the underlying property
                // receives the report font rather than the wrapper.
                _fontProperty.SetValue(component, value is FontWrapper fontWrapper ? fontWrapper.Font : value);
            }

            public override bool ShouldSerializeValue(object component)
            {
                return _fontProperty.ShouldSerializeValue(component);
            }

            public override Type ComponentType
            {
                get { return _fontProperty.ComponentType; }
            }

            public override bool IsReadOnly
            {
                get { return _fontProperty.IsReadOnly; }
            }

            public override Type PropertyType
            {
                get { return _fontProperty.PropertyType; }
            }

            private PropertyDescriptor _fontProperty;
        }

        /// <summary>
        /// Adjusts the set of properties the component will expose through a TypeDescriptor.
        /// </summary>
        /// <param name="properties">An IDictionary containing the properties for the class of the component.</param>
        protected override void PreFilterProperties(IDictionary properties)
        {
            base.PreFilterProperties (properties);
            // These descriptors come from the designer's own type, so DesignFont is read and
            // written on the designer, not on the control.
            var codedomProperties = TypeDescriptor.GetProperties(this);
            // hide the property "Font"
            properties["Font"] = new NonBrowsablePropertyDescriptor ((PropertyDescriptor)properties["Font"]);
            // IDictionary.Add throws when the key is already present, so DesignFont must not be in
            // the dictionary before this runs.
            properties.Add(nameof(DesignFont), codedomProperties[nameof(DesignFont)]);
        }

        /// <summary>
        /// Provides a conversion method that Windows Forms Designer calls when the
        /// client has chosen a new value for the Font property.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [CLSCompliant(false)]
        [TypeConverter(typeof(FontWrapperConverter))]
        public sealed class FontWrapper : ICustomTypeDescriptor, ICloneable
        {
            /// <summary>
            /// The callback is null for wrappers made by the converter or the font dialog. Edits on
            /// those change only the wrapper's own font.
            /// </summary>
            private readonly System.Action<GrapeCity.ActiveReports.Document.Drawing.Font> OnChanged;
            private GrapeCity.ActiveReports.Document.Drawing.Font _font;

            /// <summary>
            /// Initializes a new instance of the <see cref="ReportControlDesignerWithFont.FontWrapper"/> class.
            /// </summary>
            /// <param name="font">The font.</param>
            internal FontWrapper(GrapeCity.ActiveReports.Document.Drawing.Font font) : this(font, setFont: null, excludedProperties: null) { }
            /// <summary>
            /// Initializes a new instance of the <see cref="ReportControlDesignerWithFont.FontWrapper"/> class.
            /// </summary>
            /// <param name="font">The font.</param>
            /// <param name="setFont">A delegate called when font is changed.</param>
            internal FontWrapper(GrapeCity.ActiveReports.Document.Drawing.Font font, System.Action<GrapeCity.ActiveReports.Document.Drawing.Font> setFont) : this(font, setFont, excludedProperties: null)
            {
            }
            /// <summary>
            /// Initializes a new instance of the <see cref="ReportControlDesignerWithFont.FontWrapper"/> class.
            /// </summary>
            /// <param name="font">The font.</param>
            /// <param name="setFont">A delegate called when font is changed.</param>
            /// <param name="excludedProperties">A list of excluded properties from the result.</param>
            internal FontWrapper(GrapeCity.ActiveReports.Document.Drawing.Font font, System.Action<GrapeCity.ActiveReports.Document.Drawing.Font> setFont, IReadOnlyCollection<string> excludedProperties)
            {
                this._font = font;
                this.OnChanged = setFont;
                // Null becomes an empty array, so ExcludedPropertyNames is never null.
                ExcludedPropertyNames = excludedProperties ?? Array.Empty<string>();
            }

            internal IReadOnlyCollection<string> ExcludedPropertyNames { get; }

            /// <summary>
            /// Performs an implicit conversion from <see cref="ReportControlDesignerWithFont.FontWrapper"/> to <see cref="GrapeCity.ActiveReports.Document.Drawing.Font"/>.
            /// </summary>
            /// <param name="wrapper">The wrapper.</param>
            /// <returns>The resulting <see cref="GrapeCity.ActiveReports.Document.Drawing.Font"/>.</returns>
            public static implicit operator Document.Drawing.Font(FontWrapper wrapper)
            {
                return wrapper._font;
            }

            internal GrapeCity.ActiveReports.Document.Drawing.Font Font
            {
                get { return _font; }
                set
                {
                    // Every sub-property setter builds a new font and assigns it here, so the
                    // callback runs once per edit and the old font object is never mutated.
                    _font = value;
                    if (OnChanged != null)
                        OnChanged(_font);
                }
            }

            internal GrapeCity.ActiveReports.Document.Drawing.FontStyle Style
            {
                get { return _font.Style; }
                // This property is internal, so the grid does not list it as a sub-property;
                // Equals uses it to compare all style flags at once.
                set { Font = new GrapeCity.ActiveReports.Document.Drawing.Font(_font.Name, _font.Size, value, _font.Unit, _font.GdiCharSet, _font.GdiVerticalFont); }
            }

            /// <summary>
            /// Gets or sets a value indicating whether this <see cref="ReportControlDesignerWithFont.FontWrapper"/> is bold.
            /// </summary>
            /// <value><c>true</c> if bold; otherwise, <c>false</c>.</value>
            public bool Bold
            {
                get { return _font.Bold; }
                // Only the Bold flag is toggled and the other flags are kept. For example,
                // Bold|Italic set to false gives Italic.
                set { Font = new GrapeCity.ActiveReports.Document.Drawing.Font(_font.Name, _font.Size, value ? _font.Style | GrapeCity.ActiveReports.Document.Drawing.FontStyle.Bold : _font.Style & ~GrapeCity.ActiveReports.Document.Drawing.FontStyle.Bold, _font.Unit, _font.GdiCharSet, _font.GdiVerticalFont); }
            }

            /// <summary>
            /// Gets or sets the GDI character set.
            /// </summary>
            /// <value>
            /// The GDI character set.
            /// </value>
            public byte GdiCharSet
            {
                get { return _font.GdiCharSet; }
                set { Font = new GrapeCity.ActiveReports.Document.Drawing.Font(_font.Name, _font.Size, _font.Style, Font.Unit, value, _font.GdiVerticalFont); }
            }

            /// <summary>
            /// Gets or sets a value indicating whether this <see cref="ReportControlDesignerWithFont.FontWrapper"/> is vertical.
            /// </summary>
            /// <value>
            /// 	<c>true</c> if vertical; otherwise, <c>false</c>.
            /// </value>
            public bool GdiVerticalFont
            {
                get { return _font.GdiVerticalFont; }
                set { Font = new GrapeCity.ActiveReports.Document.Drawing.Font(_font.Name, _font.Size, _font.Style, _font.Unit, _font.GdiCharSet, value); }
            }

            /// <summary>
            /// Gets or sets a value indicating whether this <see cref="ReportControlDesignerWithFont.FontWrapper"/> is italic.
            /// </summary>
            /// <value><c>true</c> if italic; otherwise, <c>false</c>.</value>
            public bool Italic
            {
                get { return _font.Italic; }
                set { Font = new GrapeCity.ActiveReports.Document.Drawing.Font(_font.Name, _font.Size, value ? _font.Style | GrapeCity.ActiveReports.Document.Drawing.FontStyle.Italic : _font.Style & ~GrapeCity.ActiveReports.Document.Drawing.FontStyle.Italic, _font.Unit, _font.GdiCharSet, _font.GdiVerticalFont); }
            }

            /// <summary>
            /// Gets or sets the name.
            /// </summary>
            /// <value>
            /// The name.
            /// </value>
            [Editor("System.Drawing.Design.FontNameEditor, System.Drawing.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
            [TypeConverter(typeof(Document.Drawing.Internal.FontNameConverter))]
            public string Name
            {
                get { return _font.Name; }
                set { Font = new GrapeCity.ActiveReports.Document.Drawing.Font(value, _font.Size, _font.Style, _font.Unit, _font.GdiCharSet, _font.GdiVerticalFont); }
            }

            /// <summary>
            /// Gets or sets a value indicating whether this <see cref="ReportControlDesignerWithFont.FontWrapper"/> is strikeout.
            /// </summary>
            /// <value><c>true</c> if strikeout; otherwise, <c>false</c>.</value>
            public bool Strikeout
            {
                get { return _font.Strikeout; }
                set { Font = new GrapeCity.ActiveReports.Document.Drawing.Font(_font.Name, _font.Size, value ? _font.Style | GrapeCity.ActiveReports.Document.Drawing.FontStyle.Strikeout : _font.Style & ~GrapeCity.ActiveReports.Document.Drawing.FontStyle.Strikeout, _font.Unit, _font.GdiCharSet, _font.GdiVerticalFont); }
            }

            /// <summary>
            /// Gets or sets a value indicating whether this <see cref="ReportControlDesignerWithFont.FontWrapper"/> is underline.
            /// </summary>
            /// <value><c>true</c> if underline; otherwise, <c>false</c>.</value>
            public bool Underline
            {
                get { return _font.Underline; }
                set { Font = new GrapeCity.ActiveReports.Document.Drawing.Font(_font.Name, _font.Size, value ? _font.Style | GrapeCity.ActiveReports.Document.Drawing.FontStyle.Underline : _font.Style & ~GrapeCity.ActiveReports.Document.Drawing.FontStyle.Underline, _font.Unit, _font.GdiCharSet, _font.GdiVerticalFont); }
            }

            /// <summary>
            /// Gets or sets the size.
            /// </summary>
            /// <value>
            /// The size.
            /// </value>
            public float Size
            {
                get { return _font.Size; }
                set { Font = new GrapeCity.ActiveReports.Document.Drawing.Font(_font.Name, value, _font.Style, _font.Unit, _font.GdiCharSet, _font.GdiVerticalFont); }
            }

            /// <summary>
            /// Gets or sets the unit.
            /// </summary>
            /// <value>
            /// The unit.
            /// </value>
            public GrapeCity.ActiveReports.Document.Drawing.GraphicsUnit Unit
            {
                get { return _font.Unit; }
                // Unit alone goes through TrySetFont. If the callback rejects the new unit with
                // NotSupportedException, the previous font is restored and the exception is
                // rethrown to the grid.
                set { TrySetFont(new GrapeCity.ActiveReports.Document.Drawing.Font(_font.Name, _font.Size, _font.Style, value, _font.GdiCharSet, _font.GdiVerticalFont)); }
            }

            private void TrySetFont(GrapeCity.ActiveReports.Document.Drawing.Font font)
            {
                // The copy is taken before _font is overwritten so the rollback still has the old
                // values.
                var oldFont = new GrapeCity.ActiveReports.Document.Drawing.Font(_font.Name, _font.Size, _font.Style, _font.Unit, _font.GdiCharSet, _font.GdiVerticalFont);
                _font = font;
                // Without a callback, the new font is kept with no check.
                if (OnChanged == null)
                    return;
                try
                {
                    OnChanged(font);
                }
                catch (NotSupportedException)
                {
                    _font = oldFont;
                    throw;
                }
            }

            /// <summary>
            /// Determines whether the specified object is equal to the current object.
            /// </summary>
            /// <param name="obj">The object to compare with the current object.</param>
            /// <returns>
            /// 	<c>true</c> if the specified object is equal to the current object; otherwise, <c>false</c>.
            /// </returns>
            public override bool Equals(object obj)
            {
                if(obj == this)
                    return true;
                FontWrapper w = obj as FontWrapper;
                // Only the font fields are compared; the callback and exclusions are not. Two
                // wrappers of the same font are therefore equal even when bound to different
                // controls. Bold, Italic, Strikeout and Underline are all covered by Style.
                return w != null &&
                       w.Name == Name &&
                       w.GdiVerticalFont == GdiVerticalFont &&
                       w.Style == Style &&
                       w.GdiCharSet == GdiCharSet &&
                       w.Size == Size &&
                       w.Unit == Unit;
            }

            /// <summary>
            /// Serves as a hash function for a particular type.
            /// </summary>
            /// <returns>
            /// A hash code for the current <see cref="T:System.Object"/>.
            /// </returns>
            public override int GetHashCode ()
            {
                // Style, Unit and the truncated Size are each rotated and XORed. For example,
                // Style 1, Unit 3 and Size 12 give 8192 ^ 201326592 ^ 1536 = 201336320. Size 12.7
                // hashes like 12.
                return ((int)this.Style << 13 | (int)this.Style >> 19) ^ ((int)this.Unit << 26 | (int)this.Unit >> 6) ^ ((int)this.Size << 7 | (int)this.Size >> 25);
            }

            /// <summary>
            /// Returns a <see cref="T:System.String"/> that represents the current <see cref="T:System.GrapeCity.ActiveReports.Document.Drawing.Font"/>.
            /// </summary>
            /// <returns>
            /// A <see cref="T:System.String"/> that represents the current <see cref="T:System.GrapeCity.ActiveReports.Document.Drawing.Font"/>.
            /// </returns>
            public override string ToString()
            {
                // Invariant culture keeps the decimal separator fixed whatever the locale. Unit is
                // written as its integer value.
                return string.Format(System.Globalization.CultureInfo.InvariantCulture, "[Font: Name={0}, Size={1}, Units={2}, GdiCharSet={3}, GdiVerticalFont={4}]",
                                     Name, Size, (int)Unit, GdiCharSet, GdiVerticalFont);
            }

            /// <summary>
            /// Gets the attributes for this object.
            /// </summary>
            /// <returns>
            /// An <see cref="T:System.ComponentModel.AttributeCollection"/> with the attributes for this object.
            /// </returns>
            public AttributeCollection GetAttributes()
            {
                // The true flag skips custom type descriptors, so these calls do not recurse back
                // into this ICustomTypeDescriptor implementation.
                return TypeDescriptor.GetAttributes(this, true);
            }

            /// <summary>
            /// Gets the class name for this object.
            /// </summary>
            /// <returns>
            /// A <see cref="T:System.String"/> containing the class name of the object, or null if the class does not have a name.
            /// </returns>
            public string GetClassName()
            {
                return TypeDescriptor.GetClassName(this, true);
            }

            /// <summary>
            /// Gets the name for this object.
            /// </summary>
            /// <returns>
            /// A <see cref="T:System.String"/> containing the name of the object, or null if the object does not have a name.
            /// </returns>
            public string GetComponentName()
            {
                return TypeDescriptor.GetComponentName(this, true);
            }

            /// <summary>
            /// Gets the type converter for this object.
            /// </summary>
            /// <returns>
            /// A <see cref="T:System.ComponentModel.TypeConverter"/> that is the converter for this object, or null if there is no <see cref="T:System.ComponentModel.TypeConverter"/> for this object.
            /// </returns>
            public TypeConverter GetConverter()
            {
                return TypeDescriptor.GetConverter(this, true);
            }

            /// <summary>
            /// Gets the default event for this object.
            /// </summary>
            /// <returns>
            /// An <see cref="T:System.ComponentModel.EventDescriptor"/> containing the name of the default event, or null if the object does not have events.
            /// </returns>
            public EventDescriptor GetDefaultEvent()
            {
                return TypeDescriptor.GetDefaultEvent(this, true);
            }

            /// <summary>
            /// Gets the default property for this object.
            /// </summary>
            /// <returns>
            /// A <see cref="T:System.ComponentModel.PropertyDescriptor"/> containing the name of the default property, or null if the object has no properties.
            /// </returns>
            public PropertyDescriptor GetDefaultProperty()
            {
                return TypeDescriptor.GetDefaultProperty(this, true);
            }

            /// <summary>
            /// Gets the editor object associated with the specified type.
            /// </summary>
            /// <param name="editorBaseType">The base type of editor, which is used to differentiate between multiple editors that a property supports.</param>
            /// <returns>
            /// An instance of the requested editor type, or null if an editor cannot be found.
            /// </returns>
            public object GetEditor(Type editorBaseType)
            {
                return TypeDescriptor.GetEditor(this, editorBaseType, true);
            }

            /// <summary>
            /// Gets the events for this component instance.
            /// </summary>
            /// <returns>
            /// An <see cref="T:System.ComponentModel.EventDescriptorCollection"/> containing the events for this object, or null if this object has no events.
            /// </returns>
            public EventDescriptorCollection GetEvents()
            {
                return TypeDescriptor.GetEvents(this, true);
            }

            /// <summary>
            /// Gets the events for this component instance.
            /// </summary>
            /// <param name="attributes">An array of <see cref="T:System.Attribute"/> objects that is used as a filter. This array must not be null.</param>
            /// <returns>
            /// An <see cref="T:System.ComponentModel.EventDescriptorCollection"/> containing the events for this object, or null if this object has no events.
            /// </returns>
            public EventDescriptorCollection GetEvents(Attribute[] attributes)
            {
                return TypeDescriptor.GetEvents(this, attributes, true);
            }

            /// <summary>
            /// Gets the collection of properties for this object.
            /// </summary>
            /// <returns>
            /// A <see cref="T:System.ComponentModel.PropertyDescriptorCollection"/> containing the property descriptions for this object.
            /// </returns>
            public PropertyDescriptorCollection GetProperties()
            {
                return GetProperties(new Attribute[0]);
            }

            /// <summary>
            /// Gets the collection of properties for this object using a specified array of <see cref="T:System.Attribute"/> objects as a filter.
            /// </summary>
            /// <param name="attributes">An array to filter the properties.</param>
            /// <returns>
            /// A <see cref="T:System.ComponentModel.PropertyDescriptorCollection"/> containing the property descriptions for this object.
            /// </returns>
            public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
            {
                return TypeDescriptor.GetProperties(this, attributes, true);
            }

            /// <summary>
            /// Gets an object that contains the property described by the specified property descriptor.
            /// </summary>
            /// <returns>
            /// An <see cref="T:System.Object"/> that represents the owner of the specified property.
            /// </returns>
            /// <param name="pd">The accessible properties of this object.</param>
            public object GetPropertyOwner(PropertyDescriptor pd)
            {
                // The wrapper owns all its sub-properties, so grid edits land on this instance and
                // go through its setters and callback.
                return this;
            }

            /// <summary>
            /// Creates a new object that is a copy of the current instance.
            /// </summary>
            /// <returns>
            /// A new object that is a copy of this instance.
            /// </returns>
            public object Clone()
            {
                // The clone shares the same font reference, callback and exclusions, so edits on a
                // clone still reach the same control.
                return new FontWrapper(this._font, this.OnChanged, this.ExcludedPropertyNames);
            }
        }

        /// <summary>
        /// The converter is expandable so the grid shows the font's sub-properties. Text and
        /// instance conversions are delegated to the report font converter.
        /// </summary>
        internal sealed class FontWrapperConverter : ExpandableObjectConverter
        {
            private static readonly Document.Drawing.Internal.FontConverter BaseConverter = new Document.Drawing.Internal.FontConverter();

            public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
            {
                // Strings are accepted so a font can be typed into the grid's text field.
                if (sourceType == typeof(string))
                    return true;
                return base.CanConvertFrom(context, sourceType);
            }

            public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
            {
                // InstanceDescriptor is claimed for code serialization; ConvertTo hands it to the
                // base converter along with the unwrapped font.
                if (destinationType == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor))
                {
                    return true;
                }

                return base.CanConvertTo(context, destinationType);
            }

            public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
            {
                // The resulting wrapper has no callback and no exclusions. If the base converter
                // does not return a font, the wrapper holds null.
                return new FontWrapper(BaseConverter.ConvertFrom(context, culture, value) as GrapeCity.ActiveReports.Document.Drawing.Font);
            }

            public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
            {
                FontWrapper wrapper = value as FontWrapper;
                // Only the wrapped font is converted; value is expected to be a FontWrapper.
                return BaseConverter.ConvertTo(context, culture, wrapper.Font, destinationType);
            }

            public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
            {
                // The descriptors are taken from the type, not the instance, so per-control
                // exclusions have to be filtered here.
                PropertyDescriptorCollection pdc = TypeDescriptor.GetProperties(typeof(FontWrapper), attributes);
                FontWrapper wrapper = value as FontWrapper;
                if (wrapper != null && wrapper.ExcludedPropertyNames.Count > 0)
                {
                    pdc = new PropertyDescriptorCollection(
                        pdc.Cast<PropertyDescriptor>()
                        .Where(pd => !wrapper.ExcludedPropertyNames.Contains(pd.Name))
                        .ToArray());
                }
                // Name, Size and Unit come first in that order; the remaining sub-properties
                // follow alphabetically.
                return pdc.Sort(new[] { nameof(Document.Drawing.Font.Name), nameof(Document.Drawing.Font.Size), nameof(Document.Drawing.Font.Unit) });
            }

            public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
            {
                // The grid does not rebuild the font from sub-property values through
                // CreateInstance. Edits instead go through the wrapper's setters.
                return false;
            }

            public override bool GetPropertiesSupported(ITypeDescriptorContext context)
            {
                return true;
            }
        }

        /// <summary>
        /// Provides an editor for visually picking a <see cref="Font"/>.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [System.Security.SecurityCritical]
        internal sealed class FontWrapperTypeEditor : UITypeEditor
        {
            /// <summary>
            /// Edits the value of the specified object using the editor style indicated by <see cref="GetEditStyle(ITypeDescriptorContext)"/>
            /// </summary>
            /// <param name="context">An <see cref="ITypeDescriptorContext"/> that can be used to gain additional context information.</param>
            /// <param name="provider">A service provider object through which editing services may be obtained.</param>
            /// <param name="val">The object to edit.</param>
            /// <returns>The new value of the object. If the value of the object has not changed, this should return the same object it was passed.</returns>
            public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object val)
            {
                System.Windows.Forms.FontDialog fd = new System.Windows.Forms.FontDialog();
                if (val is FontWrapper fw)
                {
                    fd.Font = ToSystemFont(fw.Font);
                    // Effects are hidden when either Strikeout or Underline is excluded, so the
                    // dialog offers neither for that control.
                    if (fw.ExcludedPropertyNames.Contains(nameof(Document.Drawing.Font.Strikeout))
                        || fw.ExcludedPropertyNames.Contains(nameof(Document.Drawing.Font.Underline)))
                    {
                        fd.ShowEffects = false;
                    }
                }
                if (fd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    var result = fd.Font;
                    // The size is rounded to whole points with banker's rounding, so 10.5 becomes
                    // 10 and 11.5 becomes 12.
                    float selectedSize = (float)Math.Round(result.SizeInPoints);
                    // The returned wrapper has no callback; the grid applies it through
                    // DesignFont's setter, which uses only its font.
                    FontWrapper value = new FontWrapper(FromSystemFont(result, selectedSize));
                    return value;
                }
                // On cancel, the dialog's font is detached and disposed before the dialog itself,
                // and the original value is returned unchanged.
                var dialogFont = fd.Font;
                if (dialogFont != null)
                {
                    fd.Font = null;
                    dialogFont.Dispose();
                }
                fd.Dispose();
                return val;
            }

            private static GrapeCity.ActiveReports.Document.Drawing.Font FromSystemFont(Font result, float selectedSize)
            {
                // Name, style, unit, character set and the vertical flag come from the dialog
                // font; only the size is replaced by the rounded value.
                return new GrapeCity.ActiveReports.Document.Drawing.Font(result.Name, selectedSize, result.Style, result.Unit, result.GdiCharSet, result.GdiVerticalFont);
            }

            /// <summary>
            /// Get System.Drawing.Font type Font
            /// </summary>
            /// <param name="font">ActiveReports font</param>
            private static Font ToSystemFont(GrapeCity.ActiveReports.Document.Drawing.Font font)
            {
                return new Font(font.Name, font.Size, font.Style, font.Unit, font.GdiCharSet, font.GdiVerticalFont);
            }

            /// <summary>
            /// Gets the editing style of the <see cref="EditValue"/> method.
            /// </summary>
            /// <param name="context">An <see cref="ITypeDescriptorContext"/> that can be used to gain additional context information.</param>
            /// <returns>A <see cref="UITypeEditorEditStyle"/> enum value that indicates the style of editor used.</returns>
            public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
            {
                return UITypeEditorEditStyle.Modal;
            }
        }
    }
}
