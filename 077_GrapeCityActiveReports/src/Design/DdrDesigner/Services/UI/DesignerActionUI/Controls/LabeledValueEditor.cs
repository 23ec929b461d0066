/*
 * Shows one property of a component as a label plus an edit control in a designer action panel,
 * and converts values between the property's type and the type the control displays.
 * PropertyDescriptorEx wraps a descriptor so that a TypeConverterAttribute from a separate
 * attribute list can replace its converter. TypeEditorTypeDescriptorContext is the context handed
 * to converters and UI type editors, and it works out the edited instance lazily. TypedValueEditor
 * pushes property values into the control through its Value setter and takes user input back
 * through SetValueFromUI, which converts, compares, writes, and then converts back for display. It
 * reports errors through an optional user message provider and, for observable properties,
 * refreshes itself on component change notifications.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Globalization;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;

using GrapeCity.ActiveReports.Design.Controls;
using MsLabel = GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls.LabelEx;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls
{
    /// <summary>
    /// Wraps a property descriptor combining it with Converter from
    /// another attribute list(can be used to override a converter specified by the property).
    /// </summary>
    internal sealed class PropertyDescriptorEx : PropertyDescriptor
    {
        /// <summary>
        /// Wrapped descriptor; every value and metadata call except Converter is forwarded to it.
        /// </summary>
        private readonly PropertyDescriptor _propertyDescriptor;
        /// <summary>
        /// Either the wrapped descriptor's own converter or one created from the
        /// TypeConverterAttribute in the extra attribute list.
        /// </summary>
        private readonly TypeConverter _converter;

        public PropertyDescriptorEx(PropertyDescriptor desc, Attribute[] attrs) : base(desc.Name, attrs)
        {
            // Starts from the wrapped property's converter and keeps it unless the attribute names
            // a different one that can be created.
            TypeConverter converter = desc.Converter;

            // Only the first TypeConverterAttribute in attrs is considered; with none, the wrapped
            // converter is kept.
            TypeConverterAttribute attrConverter = attrs.OfType<TypeConverterAttribute>().FirstOrDefault();
            if (attrConverter != null)
            {
                // Compares the current converter's simple type name with the attribute's type name
                // string; a new converter is built when they differ or when there is no converter.
                var converterName = converter != null ? converter.GetType().Name : null;
                if (converter == null || converterName != attrConverter.ConverterTypeName)
                {
                    try
                    {
                        // If the name does not resolve or construction throws, the empty catch
                        // keeps the original converter.
                        var converterType = Type.GetType(attrConverter.ConverterTypeName);
                        // A parameterless constructor is preferred; otherwise the converter is
                        // built with the property type as its single argument, the form enum-style
                        // converters take.
                        if (converterType.GetConstructor(new Type[] { }) != null)
                            converter = (TypeConverter)Activator.CreateInstance(converterType);
                        else
                            converter = (TypeConverter)Activator.CreateInstance(converterType, desc.PropertyType);
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            _propertyDescriptor = desc;
            _converter = converter;
        }

        public override bool CanResetValue(object component) { return _propertyDescriptor.CanResetValue(component); }
        public override object GetValue(object component) { return _propertyDescriptor.GetValue(component); }
        public override void ResetValue(object component) { _propertyDescriptor.ResetValue(component); }
        public override void SetValue(object component, object value) { _propertyDescriptor.SetValue(component, value); }
        public override bool ShouldSerializeValue(object component) { return _propertyDescriptor.ShouldSerializeValue(component); }
        public override Type ComponentType { get { return _propertyDescriptor.ComponentType; } }
        public override bool IsReadOnly { get { return _propertyDescriptor.IsReadOnly; } }
        public override Type PropertyType { get { return _propertyDescriptor.PropertyType; } }
        /// <summary>
        /// Returns the possibly overridden converter rather than the wrapped descriptor's.
        /// </summary>
        public override TypeConverter Converter { get { return _converter; } }

        /// <summary>
        /// TypedValueEditor checks this to decide whether to subscribe to component change
        /// notifications.
        /// </summary>
        public bool IsObservable { get { return _propertyDescriptor is ObservableShadowProperty; } }
        /// <summary>
        /// Exposes the wrapped descriptor so change events, whose Member is the underlying
        /// descriptor, can be matched against this wrapper.
        /// </summary>
        public MemberDescriptor Member { get { return _propertyDescriptor; } }
    }

    /// <summary>
    /// Private class to implement publicly visible type descriptor context for editor to use.  Not supposed to be
    /// part of the public API.
    /// </summary>
    internal class TypeEditorTypeDescriptorContext
        : ITypeDescriptorContext
    {
        #region Member Variables

        /// <summary>
        /// Taken from the IDesignerHost service when there is one; stays null otherwise.
        /// </summary>
        private readonly IContainer _container;
        private readonly IServiceProvider _serviceProvider;
        private ComponentProperty _componentProperty;

        /// <summary>
        /// Optional callback that resolves the edited instance; when null, GetReportItem is used.
        /// </summary>
        private readonly Func<ComponentProperty, Object> _getComponent;
        /// <summary>
        /// Cache for Instance; filled on first access.
        /// </summary>
        private object _instance;

        #endregion

        #region Constructors

        public TypeEditorTypeDescriptorContext(IServiceProvider serviceProvider, ComponentProperty componentProperty)
            : this(serviceProvider, componentProperty, null)
        {
        }

        public TypeEditorTypeDescriptorContext(IServiceProvider serviceProvider, ComponentProperty componentProperty,
            Func<ComponentProperty, Object> getComponent)
        {
            // A provider is required because GetService forwards every request to it.
            if (serviceProvider == null)
            {
                throw new ArgumentNullException("serviceProvider");
            }

            _serviceProvider = serviceProvider;

            IDesignerHost host =
                _serviceProvider.GetService(typeof(IDesignerHost)) as IDesignerHost;
            if (host != null)
            {
                _container = host.Container;
            }
            _componentProperty = componentProperty;
            _getComponent = getComponent;
        }

        #endregion

        #region Properties

        public IContainer Container
        {
            get { return _container; }
        }

        /// <summary>
        /// Very important property.  Describes the instance where the editor is being invoked from.
        /// </summary>
        public object Instance
        {
            get
            {
                // The instance is resolved on first read and cached; a null result is recomputed
                // on the next read.
                if (_instance == null)
                {
                    _instance = (_getComponent == null) ? GetReportItem() : _getComponent(_componentProperty);
                }

                return _instance;
            }
        }

        /// <summary>
        /// Resolution order: the component itself if it is a ReportItem or IReportItemChild, then
        /// the property owner reported by an ICustomTypeDescriptor, then the selection service's
        /// primary selection if it is an ARControl, Section or ReportItem, and finally the
        /// component.
        /// </summary>
        private object GetReportItem()
        {
            if (_componentProperty.Component is ReportItem ||
                _componentProperty.Component is IReportItemChild)
            {
                return _componentProperty.Component;
            }
            var ctd = _componentProperty.Component as ICustomTypeDescriptor;
            if (ctd != null)
            {
                // Lets a custom type descriptor report the real object that owns the edited
                // property.
                return ctd.GetPropertyOwner(PropertyDescriptor);
            }
            var selectionService = _serviceProvider.GetService(typeof(ISelectionService)) as ISelectionService;
            if (selectionService == null)
                return _componentProperty.Component;

            if (selectionService.PrimarySelection is ARControl control)
                return control;
            if (selectionService.PrimarySelection is Section section)
                return section;
            // The cast to object lets ?? combine a ReportItem with the component's type.
            return selectionService.PrimarySelection as ReportItem ?? (object) _componentProperty.Component;
        }

        /// <summary>
        /// Very important property.  Describes the property being edited, if applicable.
        /// </summary>
        public PropertyDescriptor PropertyDescriptor
        {
            // The descriptor is the one held in ComponentProperty, so it changes when that
            // property object does.
            get { return _componentProperty.Property; }
        }

        #endregion

        #region Methods

        public bool OnComponentChanging()
        {
            throw new System.NotImplementedException();
        }

        public void OnComponentChanged()
        {
            throw new System.NotImplementedException();
        }

        /// <summary>
        /// Plain forwarding; services missing from the provider come back as whatever it returns,
        /// normally null.
        /// </summary>
        public object GetService(Type serviceType)
        {
            return _serviceProvider.GetService(serviceType);
        }

        #endregion
    }

    /// <summary>
    /// A low-level control that labels an edit control inside a container with specialized layout options.
    /// </summary>
    internal class TypedValueEditor : DesignerActionContainer, IPresenter
    {
        #region Member Variables

        /// <summary>
        /// Fixed at construction; it decides which child controls exist and how DoLayout sizes
        /// them.
        /// </summary>
        private readonly LayoutStyle _layoutStyle;

        private readonly MsLabel _label;

        /// <summary>
        /// Created by TypedValueEditControlFactory to suit the edited property; all value display
        /// goes through it.
        /// </summary>
        private readonly IEditControlView _editControl;

        /// <summary>
        /// Holds the edit control in the NoLabel and side-by-side layouts; it is not added in
        /// LabelAbove.
        /// </summary>
        private readonly Panel _editContainer;

        /// <summary>
        /// Only created for LabelAbove; null in the other layouts.
        /// </summary>
        private readonly AssociatedControlGroup _associatedControlContainer;
        /// <summary>
        /// Optional; when absent, error messages are silently dropped.
        /// </summary>
        private readonly IUserMessageProvider _userMessageProvider;

        [Description("Fires when the value gets changed either programatically or by the user.")]
        public event EventHandler ValueChanged;

        private readonly System.ComponentModel.Container _components;

        private IServiceProvider _serviceProvider;

        private ComponentProperty _componentProperty;

        /// <summary>
        /// Emptied for checkbox-style controls, which show the text as their own caption.
        /// </summary>
        private readonly string _labelText;
        /// <summary>
        /// When set, writes go into a clone of this parent property's value instead of directly to
        /// the component.
        /// </summary>
        private readonly string _parentPropertyName;
        /// <summary>
        /// Turns exceptions into user-facing text, falling back to the exception's Message.
        /// </summary>
        private readonly Func<Exception, String> _errorMessageObtainer;
        /// <summary>
        /// Created lazily by TypeDescriptorContext and cleared when ComponentProperty is replaced.
        /// </summary>
        private ITypeDescriptorContext _typeDescriptorContext;
        #endregion


        #region Constructors

        public TypedValueEditor(IServiceProvider serviceProvider, LayoutStyle layoutStyle,
            string labelText, object component, string propertyName)
            : this(serviceProvider, layoutStyle, labelText, component, propertyName, null)
        {
        }

        /// <summary>
        /// Builds a ComponentProperty whose last argument is a second ComponentProperty for
        /// prComponent and prPropertyName.
        /// </summary>
        public TypedValueEditor(IServiceProvider serviceProvider, LayoutStyle layoutStyle,
                string labelText, object component, string propertyName, object prComponent, string prPropertyName)
            : this(serviceProvider, layoutStyle, labelText, ComponentProperty.Create(component, propertyName, null,
                ComponentProperty.Create(prComponent, prPropertyName)))
        {
        }

        public TypedValueEditor(IServiceProvider serviceProvider, LayoutStyle layoutStyle,
            string labelText, object component, string propertyName, string parentPropertyName)
            : this(serviceProvider, layoutStyle, labelText, ComponentProperty.Create(component, propertyName),
                parentPropertyName)
        {
        }

        public TypedValueEditor(IServiceProvider serviceProvider, LayoutStyle layoutStyle,
            string labelText, ComponentProperty c)
            : this(serviceProvider, layoutStyle, labelText, c, null)
        {
        }

        public TypedValueEditor(IServiceProvider serviceProvider, LayoutStyle layoutStyle,
            string labelText, ComponentProperty c, string parentName)
            : this(serviceProvider, layoutStyle, labelText, c, parentName, null)
        {
        }

        /// <summary>
        /// Main constructor; the other overloads chain here. _serviceProvider and
        /// _componentProperty must be set before the factory call, because TypeDescriptorContext
        /// reads them.
        /// </summary>
        public TypedValueEditor(IServiceProvider serviceProvider, LayoutStyle layoutStyle,
            string labelText, ComponentProperty c, string parentName, string accessibleName)
            : base(serviceProvider, false)
        {
            // With no accessible name given, the label text minus leading ampersands is used, so
            // "&Width" gives "Width".
            var generatedAccessibleName = string.IsNullOrEmpty(accessibleName) ? labelText.TrimStart('&') : accessibleName;
            _parentPropertyName = parentName;

            // An empty ServiceContainer stands in for a null provider, so the GetService calls
            // below return null instead of throwing.
            _serviceProvider = serviceProvider ?? new ServiceContainer();
            _componentProperty = c;

            _userMessageProvider = _serviceProvider.GetService(typeof(IUserMessageProvider)) as IUserMessageProvider;

            _labelText = labelText;
            _components = new System.ComponentModel.Container();
            _layoutStyle = layoutStyle;

            _label = new MsLabel(_serviceProvider, null);

            _editControl = TypedValueEditControlFactory.CreateControl(this,
                    TypeDescriptorContext,
                    _componentProperty, generatedAccessibleName);

            // IsSubclassOf matches only strict subclasses of CheckBoxEx; such controls take the
            // label text as their caption and the separate label becomes empty.
            if (_editControl.GetType().IsSubclassOf(typeof(GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls.CheckBoxEx)))
            {
                _editControl.Control.Text = _labelText;
                _labelText = string.Empty;
            }

            // LabelAbove pairs the label and control in one group; the other layouts place them
            // separately in InitializeComponent.
            if (LayoutStyle == LayoutStyle.LabelAbove)
            {
                _associatedControlContainer = new AssociatedControlGroup(_label, _editControl.Control, _serviceProvider);
                _associatedControlContainer.AccessibleName = "Container_" + generatedAccessibleName;
            }

            _editContainer = new PanelEx();

            // Receives _labelText after the checkbox case may have emptied it.
            InitializeComponent(_labelText, generatedAccessibleName);

            // The initial sync goes through the Value setter; since the value equals the stored
            // one, nothing is written back and only the display is filled.
            if (_componentProperty.Property != null && _componentProperty.Component != null)
            {
                Value = _componentProperty.GetValue();
            }

            // Subscribed only for observable properties so that outside edits refresh the control;
            // Dispose removes the handler.
            if (c.Property.IsObservable)
            {
                var service = ServiceProvider.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
                if (service != null)
                    service.ComponentChanged += OnComponentChanged;
            }

            var provider = _serviceProvider.GetService(typeof(IErrorMessageProvider)) as IErrorMessageProvider;
            // Chosen after the initial value push, so that push relies on no exception being
            // raised.
            _errorMessageObtainer = provider != null ? provider.GetErrorMessage : (Exception exc) => exc.Message;
        }

        public static TypedValueEditor TypedValueEditorWithCustomName(IServiceProvider serviceProvider, LayoutStyle layoutStyle, string labelText, object component, string propertyName, string accessibleName)
        {
            var result = new TypedValueEditor(serviceProvider, layoutStyle, labelText,
                ComponentProperty.Create(component, propertyName), null, accessibleName);

            return result;
        }

        /// <summary>
        /// A disabled control takes the container's background so it looks inactive; an enabled one
        /// goes back to white.
        /// </summary>
        public void SetEnabled(bool state)
        {
            _label.Enabled = state;
            _editControl.Control.Enabled = state;
            _editControl.Control.BackColor = state ? Color.White : BackColor;
        }
        #endregion

        /// <summary>
        /// Re-reads the stored value and sends it through the Value setter, which refreshes the
        /// display without a redundant write.
        /// </summary>
        public void UpdateValue()
        {
            Value = ComponentProperty.GetValue();
        }

        /// <summary>
        /// Each call creates a new ToolTip attached to the label.
        /// </summary>
        public void AddCaptionToLabel(string caption)
        {
            if (_label == null)
                return;
            var tooltip = new ToolTip();
            tooltip.SetToolTip(_label, caption);
        }
        #region IPresenter

        /// <summary>
        /// Refreshes only when the change concerns the same component and its member is either the
        /// wrapped descriptor or the wrapper itself.
        /// </summary>
        private void OnComponentChanged(object sender, ComponentChangedEventArgs e)
        {
            if (e.Component == ComponentProperty.Component &&
                (Equals(ComponentProperty.Property.Member, e.Member) ||
                 Equals(ComponentProperty.Property, e.Member)))
                UpdateValue();
        }

        /// <summary>
        /// Rebuilds the child controls from scratch; the positions set here are starting values
        /// that DoLayout later resizes by width.
        /// </summary>
        private void InitializeComponent(string labelText, string name)
        {
            using (SuspendLayoutTransaction.Create(this))
            {
                using (SuspendLayoutTransaction.Create(_editContainer))
                {

                    Controls.Clear();
                    _editContainer.Controls.Clear();

                    _label.Text = labelText;
                    _label.TextAlign = ContentAlignment.BottomLeft;
                    _label.TabIndex = 2;

                    if (LayoutStyle == LayoutStyle.LabelAbove)
                    {
                        Controls.Add(_associatedControlContainer);
                    }
                    else
                    {
                        _label.Location = new Point(8, 0);
                        _label.Size = new Size(28, 18);

                        _editControl.Control.Location = new Point(2, 1);
                        _editControl.Control.TabIndex = 0;

                        _editContainer.Controls.Add(_editControl.Control);
                        _editContainer.Location = new Point(64, 0);
                        _editContainer.Size = new Size(280, 24);
                        _editContainer.TabIndex = 3;

                        if (LayoutStyle != LayoutStyle.NoLabel)
                        {
                            Controls.Add(_label);
                        }

                        Controls.Add(_editContainer);
                    }
                    AccessibleName = "Panel_" + name;
                }
            }
        }

        /// <summary>
        /// The change-service handler is removed even when called from a finalizer, and the
        /// message-closed handler and component container only on explicit disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            var service = ServiceProvider.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
            if (service != null)
                service.ComponentChanged -= OnComponentChanged;
            if (disposing)
            {
                if (_userMessageProvider != null)
                {
                    _userMessageProvider.MessageClosed -= OnMessageClosed;
                }
                if ((_components != null))
                {
                    _components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        #endregion
        /// <summary>
        /// Replacing the property drops the cached context so the next use builds one for the new
        /// property, then pushes the new value into the control once it exists.
        /// </summary>
        public ComponentProperty ComponentProperty
        {
            get { return _componentProperty; }
            set
            {
                _componentProperty = value;
                _typeDescriptorContext = null;

                if (_editControl != null)
                {
                    var val = _componentProperty.GetValue();
                    Value = val;
                }
            }
        }

        #region IPresenter

        internal TypeConverter TypeConverter
        {
            get { return ComponentProperty.TypeConverter; }
        }

        internal IEditControlView EditControl
        {
            get
            {
                return _editControl;
            }
        }

        /// <summary>
        /// Converts UI input to the property type. With no converter, or when the value already has
        /// the property's type and ForceConvert is off, it is returned as is. Otherwise ConvertFrom
        /// runs with the current culture, so "12" for an int property gives 12. A failure such as
        /// "abc" sets err and returns the input unchanged.
        /// </summary>
        public object ConvertFromSafely(object value, out String err)
        {
            if (TypeConverter == null)
            {
                err = "";
                return value;
            }
            if (value != null)
            {
                if (value.GetType() == ComponentProperty.PropertyType && _componentProperty.ForceConvert == false)
                {
                    err = "";
                    return value;
                }
            }
            try
            {
                err = "";
                return TypeConverter.ConvertFrom(TypeDescriptorContext, CultureInfo.CurrentCulture, value);
            }
            catch (Exception exc)
            {
                err = _errorMessageObtainer.Invoke(exc);
                return value;
            }

        }

        /// <summary>
        /// Mirror of ConvertFromSafely toward a display type, except that conversion failures
        /// return the input without reporting an error.
        /// </summary>
        public object ConvertToSafely(object value, Type destinationType)
        {
            if (TypeConverter == null)
            {
                return value;
            }
            if (value != null)
            {
                if (value.GetType() == destinationType)
                {
                    if (_componentProperty.ForceConvert == false) return value;
                }
            }
            try
            {
                return TypeConverter.ConvertTo(TypeDescriptorContext, CultureInfo.CurrentCulture, value, destinationType);
            }
            catch (Exception)
            {
                return value;
            }
        }

        string IPresenter.GetUILabel()
        {
            return LabelText;
        }

        /// <summary>
        /// Handles a value typed into the control. value is ref: on a conversion error it becomes
        /// the stored value, and on success it becomes the stored value converted back to the
        /// display type, so the control shows normalized text. revertDisplay is true whenever any
        /// error occurred, and the return is true only when a write happened.
        /// </summary>
        bool IPresenter.SetValueFromUI(IEditControlView view, ref object value, out bool revertDisplay)
        {
            var prop = ComponentProperty;
            var valueChanged = false;
            String error;

            object result = ConvertFromSafely(value, out error);
            // A conversion error restores the stored value and skips writing.
            if (!String.IsNullOrEmpty(error))
            {
                value = prop.GetValue();
            }
            else if (result != null)
            {
                // Parent path: the nested property is read from and written to the object held by
                // the parent property.
                if (!String.IsNullOrEmpty(_parentPropertyName))
                {
                    object oldVal = null;
                    try
                    {
                        oldVal = GetValueFromParent(prop.Property.Name, _parentPropertyName);
                    }
                    catch (Exception exc)
                    {
                        error = _errorMessageObtainer.Invoke(exc);
                    }
                    // Writing only on a real difference avoids change events for unchanged input.
                    if (!ObjectEqual(oldVal, result))
                    {
                        try
                        {
                            SetParentToValue(prop.Property.Name, result, _parentPropertyName);
                            OnValueChanged();
                            valueChanged = true;
                        }
                        catch (Exception exc)
                        {
                            error = _errorMessageObtainer.Invoke(exc);
                        }
                    }
                }
                else
                {
                    // Direct path: same compare-then-write as the parent path, but on the
                    // ComponentProperty itself.
                    object oldVal = null;
                    try
                    {
                        oldVal = prop.GetValue();
                    }
                    catch (Exception exc)
                    {
                        error = _errorMessageObtainer.Invoke(exc);
                    }
                    if (!ObjectEqual(oldVal, result))
                    {
                        try
                        {
                            prop.SetValue(result);
                            OnValueChanged();
                            valueChanged = true;
                        }
                        catch (Exception exc)
                        {
                            error = _errorMessageObtainer.Invoke(exc);
                        }
                    }
                }
            }

            if (String.IsNullOrEmpty(error))
            {
                revertDisplay = false;
                if (prop.TypeConverter != null)
                {
                    // For "Inherit" markers the display shows the value read back from the
                    // property after the write, not the marker.
                    if (HasInheritedValue(result))
                        result = prop.GetValue();
                    value = ConvertToSafely(result, view.DisplayedUIValueType);
                }
            }
            else
            {
                revertDisplay = true;
            }

            ((IPresenter)this).SetErrorMessage(error);

            return valueChanged;
        }

        void IPresenter.SetErrorMessage(Exception exc)
        {
            ((IPresenter)this).SetErrorMessage(_errorMessageObtainer.Invoke(exc));
        }

        /// <summary>
        /// Sets an error message using the UserMessageProvider, if one has been provided.
        /// </summary>
        void IPresenter.SetErrorMessage(string message)
        {
            // An empty message is sent with MessageKind.None and a non-empty one as Error.
            if (_userMessageProvider == null)
                return;
            var kind = MessageKind.None;
            if (message.Length > 0)
                kind = MessageKind.Error;

            var userMessage = new UserMessage(kind, message, _editControl.Control);

            _userMessageProvider.SetMessage(userMessage);
            // Removing before adding keeps the handler subscribed only once across repeated calls.
            _userMessageProvider.MessageClosed -= OnMessageClosed;
            _userMessageProvider.MessageClosed += OnMessageClosed;
        }

        /// <summary>
        /// Clears the control's error state when the user closes the message.
        /// </summary>
        private void OnMessageClosed(object sender, EventArgs e)
        {
            _editControl.SetErrorState(false);
        }

        IServiceProvider IPresenter.GetServiceProvider()
        {
            return ServiceProvider;
        }

        /// <summary>
        /// Runs the property's UI type editor with this editor's context; with no editor the value
        /// comes back unchanged.
        /// </summary>
        object IPresenter.UITypeEditorEditValue(IServiceProvider sp, object value)
        {
            if (ComponentProperty.UITypeEditor != null)
            {
                return ComponentProperty.UITypeEditor.EditValue(TypeDescriptorContext, sp, value);
            }
            return value;
        }

        /// <summary>
        /// An empty collection is returned when there is no converter, so callers never receive
        /// null from this path.
        /// </summary>
        TypeConverter.StandardValuesCollection IPresenter.GetStandardValues()
        {
            if (TypeConverter != null)
            {
                return TypeConverter.GetStandardValues(TypeDescriptorContext);
            }
            return new TypeConverter.StandardValuesCollection(new object[0]);
        }

        bool IPresenter.GetStandardValuesExclusive()
        {
            return TypeConverter != null && TypeConverter.GetStandardValuesExclusive(TypeDescriptorContext);
        }

        bool IPresenter.GetStandardValuesSupported()
        {
            return TypeConverter != null && TypeConverter.GetStandardValuesSupported(TypeDescriptorContext);
        }
        #endregion

        /// <summary>
        /// Keeps the label and edit control in step with the container's Enabled state.
        /// </summary>
        protected override void OnEnabledChanged(EventArgs e)
        {
            base.OnEnabledChanged(e);
            _label.Enabled = Enabled;
            _editControl.Control.Enabled = Enabled;
        }

        /// <summary>
        /// Reading gives the displayed value converted to the property type, with conversion errors
        /// ignored. Writing stores non-null values that differ from the stored one, shows the
        /// result in the control and raises ValueChanged only after a successful write.
        /// </summary>
        public object Value
        {
            get
            {
                object value = _editControl.DisplayedUIValue;
                String err;
                return ConvertFromSafely(value, out err);
            }
            set
            {
                String err = string.Empty;

                bool propertyChanged = false;
                var oldValue = _componentProperty.GetValue();

                // A null value is never written, but it still goes through the display steps
                // below.
                if (value != null && !ObjectEqual(value, oldValue))
                {
                    // try to set it
                    try
                    {
                        _componentProperty.SetValue(value);
                        propertyChanged = true;
                    }
                    catch (Exception exc)
                    {
                        // On a failed write the display falls back to the stored value and the
                        // error message is kept.
                        value = oldValue;
                        err = _errorMessageObtainer.Invoke(exc);
                    }
                }

                // update the error state of the ui
                ((IPresenter)this).SetErrorMessage(err);

                // For example, with an int property and a string display type, 12 does not match
                // the type and is turned into "12" by ConvertTo.
                var displayType = _editControl.DisplayedUIValueType;
                object displayValue;

                //if value is not null and its type matches the display type prepare the value for presentation
                if (value != null && value.GetType() == displayType &&
                   _componentProperty.ForceConvert == false)
                {
                    displayValue = value;
                }
                // convert the property value to a display value
                else if (TypeConverter != null && TypeConverter.CanConvertTo(TypeDescriptorContext, displayType))
                {
                    displayValue = (TypeConverter.ConvertTo(TypeDescriptorContext, CultureInfo.CurrentCulture, value, displayType));
                }
                // there is no converter, hopefully it is already a correct type
                else
                {
                    // With no usable converter the control keeps what it already shows.
                    displayValue = _editControl.DisplayedUIValue;
                }

                // flow the display value to the ui
                _editControl.DisplayedUIValue = (displayValue);

                if (propertyChanged)
                {
                    OnValueChanged();
                }
            }
        }

        /// <summary>
        /// A value that is not an ExpressionInfo reads as an empty Variant expression.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public ExpressionInfo ValueAsExpression
        {
            get
            {
                return Value as ExpressionInfo ?? ExpressionInfo.Parse("", ExpressionResultType.Variant);
            }
            set { Value = value; }
        }

        public IServiceProvider ServiceProvider
        {
            get { return _serviceProvider; }
            set
            {
                _serviceProvider = value;
            }
        }

        public virtual LayoutStyle LayoutStyle
        {
            get { return _layoutStyle; }
        }

        public string LabelText
        {
            get { return _label.Text; }
        }

        public string ControlText
        {
            get { return _editControl.Control.Text; }
            set { _editControl.Control.Text = value; }
        }

        /// <summary>
        /// Raised only after a value was actually written, whether through the Value setter or
        /// SetValueFromUI.
        /// </summary>
        protected virtual void OnValueChanged()
        {
            if (ValueChanged != null) ValueChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Reads the nested property of the object held by the parent property on the context's
        /// instance; returns null when the instance is not an IComponent or the parent value is
        /// null.
        /// </summary>
        private object GetValueFromParent(String propName, String parentName)
        {
            var component = _typeDescriptorContext.Instance as IComponent;
            if (component != null)
            {
                var parentPropDesc = TypeDescriptor.GetProperties(component)[parentName];
                var parent = parentPropDesc.GetValue(component);
                if (parent == null)
                    return null;
                var propDesc = TypeDescriptor.GetProperties(parent)[propName];
                return propDesc.GetValue(parent);
            }
            return null;
        }

        /// <summary>
        /// The parent value must implement ICloneable. The clone is changed and then assigned back,
        /// so the parent property gets a new object through its own setter instead of having the
        /// existing object changed in place.
        /// </summary>
        private void SetParentToValue(String propName, object value, String parName)
        {
            var component = _typeDescriptorContext.Instance as IComponent;
            if (component != null)
            {
                var parentPropDesc = TypeDescriptor.GetProperties(component)[parName];
                var parent = parentPropDesc.GetValue(component);
                if (parent == null)
                    return;
                var newParentValue = ((ICloneable)parent).Clone();
                var propDesc = TypeDescriptor.GetProperties(newParentValue)[propName];
                propDesc.SetValue(newParentValue, value);
                parentPropDesc.SetValue(component, newParentValue);
            }
        }

        /// <summary>
        /// Lays out the children for the current width whenever layout is requested.
        /// </summary>
        protected override void OnLayout(LayoutEventArgs e)
        {
            DoLayout(Width);
        }

        /// <summary>
        /// When the width changes, the height is replaced by the one DoLayout computes, so callers
        /// cannot choose the height; a different width with the same layout gives the same height.
        /// </summary>
        protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
        {
            if (width != Width)
            {
                var preferredSize = DoLayout(width);
                if (preferredSize.Height != height)
                {
                    height = preferredSize.Height;
                    specified |= BoundsSpecified.Height;
                }
            }
            base.SetBoundsCore(x, y, width, height, specified);
        }

        /// <summary>
        /// IComparable values compare through Comparer.Default, so boxed 5 and 5 are equal;
        /// anything else compares by reference, so two equal but distinct non-comparable objects
        /// count as different.
        /// </summary>
        static private bool ObjectEqual(object x, object y)
        {
            if (x is IComparable)
            {
                return Comparer.Default.Compare(x, y) == 0;
            }
            return x == y;
        }

        /// <summary>
        /// Built lazily from the current provider and property, and rebuilt after ComponentProperty
        /// is replaced.
        /// </summary>
        public ITypeDescriptorContext TypeDescriptorContext
        {
            get
            {
                if (_typeDescriptorContext == null)
                    _typeDescriptorContext = new TypeEditorTypeDescriptorContext(_serviceProvider, _componentProperty);
                return _typeDescriptorContext;
            }
        }

        /// <summary>
        /// maxSize is ignored; the size comes from DoLayout at the current width.
        /// </summary>
        public override Size GetDesiredSize(Size maxSize)
        {
            return DoLayout(Width);
        }

        /// <summary>
        /// Returns the width given and a height that depends on the style. NoLabel uses the edit
        /// control's resulting height; LabelAbove asks the group for its desired height; other
        /// styles keep the current Height. Bottom padding is added, so NoLabel with width 300, a
        /// 21-pixel control and bottom padding 3 gives (300, 24).
        /// </summary>
        private Size DoLayout(int width)
        {
            var clientHeight = Height;
            using (new SuspendLayoutTransaction(this, true))
            {
                switch (LayoutStyle)
                {
                    case LayoutStyle.NoLabel:
                        _editControl.Control.Location = new Point(0, 0);
                        // Height is left out of the specified flags, so the control keeps its own
                        // height and DesiredHeight is not applied here.
                        _editControl.Control.SetBounds(0, 0, width,
                            _editControl.DesiredHeight, BoundsSpecified.Width | BoundsSpecified.Y | BoundsSpecified.X);
                        _editContainer.Width = width;
                        clientHeight = _editControl.Control.Height;
                        _editContainer.Height = clientHeight;
                        _editContainer.Left = 0;
                        _editContainer.Top = 0;
                        break;
                    case LayoutStyle.LabelAbove:
                        clientHeight = _associatedControlContainer.GetDesiredSize(new Size(width, clientHeight)).Height;

                        break;
                }

                if (LayoutStyle != LayoutStyle.LabelAbove)
                {
                    // Without the group, the edit control is sized to fill the container's client
                    // area.
                    _editControl.Control.Width = _editContainer.ClientSize.Width;
                    _editControl.Control.Height = clientHeight;
                }
                else
                {
                    _associatedControlContainer.Size = new Size(width, clientHeight);
                }

                return new Size(width, clientHeight + Padding.Bottom);
            }
        }

        /// <summary>
        /// True for the string "Inherit" in any case, for inherited expressions, and for border
        /// designers whose default or any side is inherited; null and all other types give false.
        /// </summary>
        private bool HasInheritedValue(object value)
        {
            if (value == null)
                return false;
            if (value is string)
            {
                return String.Equals(value.ToString(), "Inherit", StringComparison.InvariantCultureIgnoreCase);
            }
            if (value is ExpressionInfo)
            {
                return ((ExpressionInfo)value).IsInheritedValue();
            }
            if (value is BorderColorDesigner)
            {
                var markIs = value as BorderColorDesigner;
                return markIs.Default.IsInheritedValue() ||
                    markIs.Left.IsInheritedValue() || markIs.Top.IsInheritedValue() ||
                    markIs.Bottom.IsInheritedValue() || markIs.Right.IsInheritedValue();
            }

            if (value is BorderStyleDesigner)
            {
                var markIs = value as BorderStyleDesigner;
                return markIs.Default.IsInheritedValue() ||
                    markIs.Left.IsInheritedValue() || markIs.Top.IsInheritedValue() ||
                    markIs.Bottom.IsInheritedValue() || markIs.Right.IsInheritedValue();
            }

            if (value is BorderWidthDesigner)
            {
                var markIs = value as BorderWidthDesigner;
                return markIs.Default.IsInheritedValue() ||
                    markIs.Left.IsInheritedValue() || markIs.Top.IsInheritedValue() ||
                    markIs.Bottom.IsInheritedValue() || markIs.Right.IsInheritedValue();
            }
            return false;

        }

        /// <summary>
        /// When the first child is an IPanelEx with children, its first child is returned instead
        /// of the panel; otherwise the base result.
        /// </summary>
        public override Control TopControl
        {
            get
            {
                if (Controls.Count > 0)
                {
                    Control topControl = Controls[0];
                    if (topControl is IPanelEx)
                    {
                        if (topControl.Controls.Count > 0)
                            return topControl.Controls[0];
                    }

                }
                return base.TopControl;
            }
        }

        /// <summary>
        /// Mirror of TopControl: the last child of a trailing IPanelEx, otherwise the base result.
        /// </summary>
        public override Control BottomControl
        {
            get
            {
                var count = Controls.Count;
                if (count > 0)
                {
                    Control botControl = Controls[count - 1];
                    var ccount = botControl.Controls.Count;
                    if (botControl is IPanelEx && ccount > 0)
                        return botControl.Controls[ccount - 1];
                }
                return base.BottomControl;
            }
        }
    }
}
