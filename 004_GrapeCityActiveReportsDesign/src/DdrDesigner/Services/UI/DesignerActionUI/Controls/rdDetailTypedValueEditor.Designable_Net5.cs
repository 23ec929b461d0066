/*
 * Edits one property of a component through a typed edit control, with an optional label placed
 * beside, above or not at all, depending on the layout style. Values go from the component through
 * the property's TypeConverter into the control's displayed type in the Value setter. They come
 * back through SetValueFromUI, which converts, compares and writes either to the component or to a
 * cloned parent object, reporting errors to the user message provider. TypeDescriptorContext is
 * built lazily and dropped when ComponentProperty is replaced. Observable properties subscribe to
 * component change events so outside edits refresh the control, and Dispose removes that
 * subscription.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls
{
    internal partial class TypedValueEditor : DesignerActionContainer, IPresenter
    {
        /// <summary>
        /// Goes through the captionName overload with a null caption, which in turn passes a null
        /// parent property name, so the caption falls back to the label text.
        /// </summary>
        public TypedValueEditor(IServiceProvider serviceProvider, LayoutStyle layoutStyle, string labelText,
            object component, string propertyName)
            : this(serviceProvider, layoutStyle, labelText, component, propertyName, null)
        {
        }

        /// <summary>
        /// The parent link lives only inside the ComponentProperty built here; _parentPropertyName
        /// stays null on this route, so SetValueFromUI writes through the ComponentProperty rather
        /// than through GetValueFromParent/SetParentToValue.
        /// </summary>
        public TypedValueEditor(IServiceProvider serviceProvider, LayoutStyle layoutStyle, string labelText,
            object component, string propertyName, object parent, string parentPropertyName)
            : this(serviceProvider, layoutStyle, labelText, ComponentProperty.Create(component, propertyName, null, ComponentProperty.Create(parent, parentPropertyName)))
        {
        }

        /// <summary>
        /// The string passed on here binds to the five-argument overload's parentPropertyName
        /// parameter.
        /// </summary>
        public TypedValueEditor(IServiceProvider serviceProvider, LayoutStyle layoutStyle, string labelText,
            object component, string propertyName, string captionName)
            : this(serviceProvider, layoutStyle, labelText, ComponentProperty.Create(component, propertyName), captionName)
        {
        }

        public TypedValueEditor(IServiceProvider serviceProvider, LayoutStyle layoutStyle, string labelText,
            ComponentProperty compProp)
            : this(serviceProvider, layoutStyle, labelText, compProp, null)
        {
        }

        public TypedValueEditor(IServiceProvider serviceProvider, LayoutStyle layoutStyle, string labelText,
           ComponentProperty compProp, string parentPropertyName)
            : this(serviceProvider, layoutStyle, labelText, compProp, parentPropertyName, null)
        {
        }

        /// <summary>
        /// Every other constructor funnels into this one; the field assignments must come before
        /// the factory call, because TypeDescriptorContext is built from _serviceProvider and
        /// _componentProperty.
        /// </summary>
        public TypedValueEditor(IServiceProvider serviceProvider, LayoutStyle layoutStyle, string labelText,
            ComponentProperty compProp, string parentPropertyName, string captionName) :
            base(serviceProvider, isLastContainer: false)
        {
            // A caption wins over the label text; for example, labelText "&Width" with no caption
            // gives "Width", which names the edit control and the accessible panel. TrimStart
            // removes every leading ampersand, so "&&Width" also gives "Width".
            var propertyName = string.IsNullOrEmpty(captionName) ? labelText.TrimStart('&') : captionName;

            _parentPropertyName = parentPropertyName;
            // An empty ServiceContainer stands in when no provider is given, so the GetService
            // calls below still run; they then return null.
            _serviceProvider = serviceProvider ?? new ServiceContainer();
            _componentProperty = compProp;
            // May be null, in which case SetErrorMessage does nothing and errors are not shown.
            _userMessageProvider = _serviceProvider.GetService(typeof(IUserMessageProvider)) as IUserMessageProvider;
            _labelText = labelText;
            _components = new Container();
            _layoutStyle = layoutStyle;
            _label = new LabelEx(_serviceProvider, null);
            // The factory gets this instance as its IPresenter and reads TypeDescriptorContext,
            // which is created here on first access.
            _editControl = TypedValueEditControlFactory.CreateControl(this, TypeDescriptorContext, _componentProperty, propertyName);
            // For edit controls derived from CheckBoxEx, the label text is moved onto the check
            // box itself and the separate label is left empty. IsSubclassOf is false for an exact
            // CheckBoxEx, so that type keeps its label.
            if (_editControl.GetType().IsSubclassOf(typeof(CheckBoxEx)))
            {
                _editControl.Control.Text = _labelText;
                _labelText = string.Empty;
            }

            // Only LabelAbove uses an AssociatedControlGroup; the other styles place the label and
            // the edit container directly in InitializeComponent.
            if (LayoutStyle == LayoutStyle.LabelAbove)
            {
                _associatedControlContainer = new AssociatedControlGroup(_label, _editControl.Control, this._serviceProvider);
                _associatedControlContainer.AccessibleName = $"Container_{propertyName}";
            }
            _editContainer = new PanelEx();
            InitializeComponent(_labelText, propertyName);

            // The initial load goes through the Value setter, which writes back only a non-null
            // value that compares unequal to the current one, then fills the control's displayed
            // value.
            if (_componentProperty.Property != null && _componentProperty.Component != null)
            {
                Value = _componentProperty.GetValue();
            }

            // Only observable properties listen for component changes; the others are refreshed
            // only by UpdateValue or by setting Value or ComponentProperty.
            if (compProp.Property.IsObservable)
            {
                IComponentChangeService svc = ServiceProvider.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
                if (svc != null)
                {
                    svc.ComponentChanged += OnComponentChanged;
                }
            }

            IErrorMessageProvider mp = _serviceProvider.GetService(typeof(IErrorMessageProvider)) as IErrorMessageProvider;
            // Without an IErrorMessageProvider, error texts are the exception's own Message.
            _errorMessageObtainer = mp != null ? new Func<Exception, string>(mp.GetErrorMessage) : exception => exception.Message;
        }

        /// <summary>
        /// Passes captionName in the caption position and a null parent property name, so the
        /// caption names the control while the label shows labelText.
        /// </summary>
        public static TypedValueEditor TypedValueEditorWithCustomName(IServiceProvider serviceProvider, LayoutStyle layoutStyle, string labelText,
          object component, string propertyName, string captionName)
        {
            return new TypedValueEditor(serviceProvider, layoutStyle, labelText, ComponentProperty.Create(component, propertyName), null, captionName);
        }

        /// <summary>
        /// Unlike OnEnabledChanged, this also recolours the control: white when enabled, the
        /// panel's BackColor when disabled.
        /// </summary>
        public void SetEnabled(bool isEnabled)
        {
            _label.Enabled = isEnabled;
            _editControl.Control.Enabled = isEnabled;
            _editControl.Control.BackColor = isEnabled ? Color.White : BackColor;
        }

        /// <summary>
        /// Rereads the property and pushes it through the Value setter; when the read value
        /// compares equal to the current one, only the displayed value is refreshed.
        /// </summary>
        public void UpdateValue()
        {
            Value = ComponentProperty.GetValue();
        }


        /// <summary>
        /// Each call creates another ToolTip for the label.
        /// </summary>
        public void AddCaptionToLabel(string captionText)
        {
            if (_label == null)
                return;
            new ToolTip().SetToolTip(_label, captionText);
        }


        /// <summary>
        /// Refreshes only for this component, and accepts e.Member equal either to the descriptor's
        /// Member or to the descriptor itself.
        /// </summary>
        private void OnComponentChanged(object sender, ComponentChangedEventArgs e)
        {
            if (e.Component == this.ComponentProperty.Component)
            {
                if (object.Equals(this.ComponentProperty.Property.Member, e.Member) ||
                    object.Equals(this.ComponentProperty.Property, e.Member))
                {
                    UpdateValue();
                }
            }
        }


        /// <summary>
        /// Layout is suspended on both the panel and the edit container while child controls are
        /// cleared and re-added, so calling this again rebuilds from scratch. In the non-LabelAbove
        /// styles, the label sits at x 8 and the edit container at x 64 with width 280; DoLayout
        /// later resizes the control to the container. NoLabel still adds the edit container, only
        /// without the label. The tab order is edit control 0 inside the container, label 2,
        /// container 3.
        /// </summary>
        private void InitializeComponent(string label, string propertyName)
        {
            using (SuspendLayoutTransaction.Create(this))
            {
                using (SuspendLayoutTransaction.Create(_editContainer))
                {
                    this.Controls.Clear();
                    _editContainer.Controls.Clear();
                    _label.Text = label;
                    _label.TextAlign = ContentAlignment.BottomLeft;
                    _label.TabIndex = 2;
                    if (LayoutStyle == LayoutStyle.LabelAbove)
                    {
                        Controls.Add(_associatedControlContainer);
                    }
                    else
                    {
                        //Prepare Label
                        _label.Location = new Point(8, 0);
                        _label.Size = new Size(28, 18);
                        //Prepare Edit Control
                        _editControl.Control.Location = new Point(2, 1);
                        _editControl.Control.TabIndex = 0;
                        _editContainer.Controls.Add(_editControl.Control);
                        //Prepare Edit Container
                        _editContainer.Location = new Point(64, 0);
                        _editContainer.Size = new Size(280, 24);
                        _editContainer.TabIndex = 3;
                        if (this.LayoutStyle != LayoutStyle.NoLabel)
                        {
                            this.Controls.Add(_label);
                        }
                        this.Controls.Add(_editContainer);
                    }
                    this.AccessibleName = "Panel_" + propertyName;
                }
            }
        }

        /// <summary>
        /// The ComponentChanged handler is removed even when disposing is false; it uses the
        /// current ServiceProvider, which may have been reassigned after construction.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            IComponentChangeService svc = ServiceProvider.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
            if (svc != null)
            {
                svc.ComponentChanged -= OnComponentChanged;
            }
            if (disposing)
            {
                if (_userMessageProvider != null)
                {
                    _userMessageProvider.MessageClosed -= this.OnMessageClosed;
                }
                if (this._components != null)
                {
                    _components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Setting the property clears the cached context so the next TypeDescriptorContext read
        /// builds one for the new property, then reloads the displayed value from it.
        /// </summary>
        public ComponentProperty ComponentProperty
        {
            get
            {
                return _componentProperty;
            }
            set
            {
                PropertyDescriptorEx oldDescriptor = _componentProperty.Property;
                PropertyDescriptorEx newDescriptor = value.Property;
                _componentProperty = value;
                _typeDescriptorContext = null;
                if (_editControl != null)
                {
                    Value = _componentProperty.GetValue();
                }
            }
        }

        internal TypeConverter TypeConverter => ComponentProperty.TypeConverter;

        internal IEditControlView EditControl => _editControl;

        /// <summary>
        /// There are three paths: with no converter, or with a value already of the property type
        /// (unless ForceConvert), the input is returned as is. Otherwise ConvertFrom runs in the
        /// current culture. For example, for an int property, "12" becomes 12, while "abc" throws,
        /// so "abc" comes back unchanged with a non-empty errorMessage. A null input reaches the
        /// converter.
        /// </summary>
        public object ConvertFromSafely(object obj, out string errorMessage)
        {
            if (TypeConverter == null)
            {
                errorMessage = "";
                return obj;
            }
            if (obj != null && obj.GetType() == this.ComponentProperty.PropertyType && !_componentProperty.ForceConvert)
            {
                errorMessage = "";
                return obj;
            }
            else
            {
                try
                {
                    errorMessage = "";
                    return TypeConverter.ConvertFrom(TypeDescriptorContext, CultureInfo.CurrentCulture, obj);
                }
                catch (Exception e)
                {
                    errorMessage = _errorMessageObtainer(e);
                    return obj;
                }
            }
        }

        /// <summary>
        /// Mirrors ConvertFromSafely toward toType, but conversion exceptions are swallowed and the
        /// input is returned, with no message.
        /// </summary>
        public object ConvertToSafely(object obj, Type toType)
        {
            if (TypeConverter == null)
            {
                return obj;
            }
            if (obj != null && obj.GetType() == toType)
            {
                if (!_componentProperty.ForceConvert)
                {
                    return obj;
                }
            }
            try
            {
                return TypeConverter.ConvertTo(TypeDescriptorContext, CultureInfo.CurrentCulture, obj, toType);
            }
            catch (Exception)
            {
                return obj;
            }
        }

        #region IPresenter Members


        string IPresenter.GetUILabel() => LabelText;

        /// <summary>
        /// Returns true only when a write actually happened. A conversion error restores
        /// displayedValue to the property's current value. A null converted value writes nothing.
        /// Otherwise the current value (or the parent's sub-property when _parentPropertyName is
        /// set) is compared through ObjectEqual, and a write happens only on a difference. Read and
        /// write exceptions become error messages rather than propagating.
        /// </summary>
        bool IPresenter.SetValueFromUI(IEditControlView editControl, ref object displayedValue, out bool error)
        {
            var cd = this.ComponentProperty;
            bool valueHasChanged = false;
            string errorMessage;
            var newValue = ConvertFromSafely(displayedValue, out errorMessage);
            if (!string.IsNullOrEmpty(errorMessage))
            {
                displayedValue = cd.GetValue();
            }
            else if (newValue != null)
            {
                if (!string.IsNullOrEmpty(_parentPropertyName))
                {
                    object parentValue = null;
                    try
                    {
                        parentValue = GetValueFromParent(cd.Property.Name, _parentPropertyName);
                    }
                    catch (Exception e)
                    {
                        errorMessage = _errorMessageObtainer(e);
                    }
                    // The parent path compares against the sub-property read from the parent
                    // object and writes through a clone of that parent.
                    if (!ObjectEqual(parentValue, newValue))
                    {
                        try
                        {
                            SetParentToValue(cd.Property.Name, newValue, _parentPropertyName);
                            OnValueChanged();
                            valueHasChanged = true;
                        }
                        catch (Exception e)
                        {
                            errorMessage = _errorMessageObtainer(e);
                        }
                    }
                }
                else
                {
                    object curValue = null;
                    try
                    {
                        curValue = cd.GetValue();
                    }
                    catch (Exception e)
                    {
                        errorMessage = _errorMessageObtainer(e);
                    }
                    if (!ObjectEqual(curValue, newValue))
                    {
                        try
                        {
                            cd.SetValue(newValue);
                            OnValueChanged();
                            valueHasChanged = true;
                        }
                        catch (Exception e)
                        {
                            errorMessage = _errorMessageObtainer(e);
                        }
                    }
                }
            }

            // On success the control gets newValue back in its display type; an "inherit" marker
            // is replaced by the value read back from the property before that conversion.
            if (string.IsNullOrEmpty(errorMessage))
            {
                error = false;
                if (cd.TypeConverter != null)
                {
                    if (HasInheritedValue(newValue))
                        newValue = cd.GetValue();
                    displayedValue = ConvertToSafely(newValue, editControl.DisplayedUIValueType);
                }
            }
            else
                error = true;
            ((IPresenter)this).SetErrorMessage(errorMessage);
            return valueHasChanged;
        }

        void IPresenter.SetErrorMessage(Exception ex)
        {
            ((IPresenter)this).SetErrorMessage(_errorMessageObtainer(ex));
        }

        /// <summary>
        /// An empty string produces a MessageKind.None message and a non-empty one produces Error,
        /// attached to the edit control. Removing before adding keeps exactly one MessageClosed
        /// subscription however often this runs.
        /// </summary>
        void IPresenter.SetErrorMessage(string errorMessage)
        {
            if (_userMessageProvider == null)
                return;
            MessageKind kind = MessageKind.None;
            if (errorMessage.Length > 0)
                kind = MessageKind.Error;
            UserMessage msg = new UserMessage(kind, errorMessage, _editControl.Control);
            _userMessageProvider.SetMessage(msg);
            _userMessageProvider.MessageClosed -= this.OnMessageClosed;
            _userMessageProvider.MessageClosed += this.OnMessageClosed;
        }

        /// <summary>
        /// Closing the message takes the edit control out of its error state.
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
        /// Without a UITypeEditor the displayed value is returned unchanged.
        /// </summary>
        object IPresenter.UITypeEditorEditValue(IServiceProvider serviceProvider, object displayedValue)
        {
            return (this.ComponentProperty.UITypeEditor != null) ? this.ComponentProperty.UITypeEditor.EditValue(TypeDescriptorContext, serviceProvider, displayedValue) : displayedValue;
        }

        /// <summary>
        /// With no converter an empty collection is returned, so callers need not test for null.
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
            return (TypeConverter != null) && TypeConverter.GetStandardValuesExclusive(TypeDescriptorContext);
        }

        bool IPresenter.GetStandardValuesSupported()
        {
            return (TypeConverter != null) && TypeConverter.GetStandardValuesSupported(TypeDescriptorContext);
        }
        #endregion
        /// <summary>
        /// Keeps the label and control in step with the panel's Enabled, without the colour change
        /// SetEnabled applies.
        /// </summary>
        protected override void OnEnabledChanged(EventArgs e)
        {
            base.OnEnabledChanged(e);
            _label.Enabled = Enabled;
            _editControl.Control.Enabled = Enabled;
        }

        /// <summary>
        /// The getter converts the control's displayed value back to the property type; a
        /// conversion error is dropped, and the raw displayed value is returned instead.
        /// </summary>
        public object Value
        {
            get
            {
                object result = _editControl.DisplayedUIValue;
                string errorMessage;
                return ConvertFromSafely(result, out errorMessage);
            }
            // Writes only non-null values that differ from the current one. A failed write reverts
            // value to the current value and shows the error, while success clears any shown
            // error. The display then gets the value unchanged if it already has the control's
            // type (and ForceConvert is off), otherwise the converter's output, otherwise its own
            // previous value. For example, for an int property shown as a string, Value = 5 with
            // current 3 calls SetValue(5), displays "5" and raises ValueChanged.
            set
            {
                var errorMessage = string.Empty;

                bool valueChanged = false;
                object current = _componentProperty.GetValue();
                if (value != null && !ObjectEqual(value, current))
                {
                    try
                    {
                        _componentProperty.SetValue(value);
                        valueChanged = true;
                    }
                    catch (Exception e)
                    {
                        value = current;
                        errorMessage = _errorMessageObtainer(e);
                    }
                }
                ((IPresenter)this).SetErrorMessage(errorMessage);
                Type convertType = _editControl.DisplayedUIValueType;
                object displayedValue;
                if (value != null && value.GetType() == convertType && !_componentProperty.ForceConvert)
                {
                    displayedValue = value;
                }
                else if (TypeConverter != null && TypeConverter.CanConvertTo(TypeDescriptorContext, convertType))
                {
                    displayedValue = TypeConverter.ConvertTo(TypeDescriptorContext, CultureInfo.CurrentCulture, value, convertType);
                }
                else
                {
                    displayedValue = _editControl.DisplayedUIValue;
                }
                _editControl.DisplayedUIValue = displayedValue;
                if (valueChanged)
                    OnValueChanged();
            }
        }

        /// <summary>
        /// When Value is not an ExpressionInfo, including null, an expression parsed from an empty
        /// string with String result type is returned; the setter goes through Value.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public GrapeCity.Enterprise.Data.Expressions.ExpressionInfo ValueAsExpression
        {
            get
            {
                return (Value as GrapeCity.Enterprise.Data.Expressions.ExpressionInfo) ?? GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.Parse(string.Empty, GrapeCity.Enterprise.Data.Expressions.ExpressionResultType.String);
            }
            set
            {
                this.Value = value;
            }
        }

        public IServiceProvider ServiceProvider
        {
            get
            {
                return _serviceProvider;
            }
            set
            {
                _serviceProvider = value;
            }
        }

        /// <summary>
        /// Virtual and read from the constructor and InitializeComponent, so an override is
        /// consulted while the base constructor is still running.
        /// </summary>
        public virtual LayoutStyle LayoutStyle => this._layoutStyle;

        /// <summary>
        /// Reads the label, which is empty for CheckBoxEx-derived editors since their text moves
        /// onto the check box.
        /// </summary>
        public string LabelText => _label.Text;

        public string ControlText
        {
            get
            {
                return _editControl.Control.Text;
            }
            set
            {
                _editControl.Control.Text = value;
            }
        }


        public event EventHandler ValueChanged;

        protected virtual void OnValueChanged()
        {
            if (ValueChanged != null)
            {
                ValueChanged(this, EventArgs.Empty);
            }
        }

        #region IEditorValueDataProvider Members

        /// <summary>
        /// Uses the cached _typeDescriptorContext field directly, not the lazy property. When its
        /// Instance is an IComponent, reads the object held in parentPropertyName, then that
        /// object's property called name; otherwise returns null. Exceptions reach the caller's try
        /// block.
        /// </summary>
        private object GetValueFromParent(string name, string parentPropertyName)
        {
            var comp = _typeDescriptorContext.Instance as IComponent;
            if (comp != null)
            { // it's our parent component
                var parent = TypeDescriptor.GetProperties(comp)[parentPropertyName].GetValue(comp);
                var pd = TypeDescriptor.GetProperties(parent)[name];
                if (parent == null) return null;
                return pd.GetValue(parent);
            }
            return null;
        }

        /// <summary>
        /// The parent must be ICloneable. The sub-property is set on a clone, and the clone is
        /// assigned back through the parent's descriptor, so the parent property's setter runs with
        /// a new instance instead of the old one being changed in place. A null parent means
        /// nothing is written.
        /// </summary>
        private void SetParentToValue(string name, object value, string parentPropertyName)
        {
            var comp = _typeDescriptorContext.Instance as IComponent;
            if (comp != null)
            {
                var parentPd = TypeDescriptor.GetProperties(comp)[parentPropertyName];
                var parent = parentPd.GetValue(comp);
                if (parent == null) return;
                var obj = ((ICloneable)parent).Clone();
                TypeDescriptor.GetProperties(obj)[name].SetValue(obj, value);
                parentPd.SetValue(comp, obj);
            }
        }

        protected override void OnLayout(LayoutEventArgs e)
        {
            DoLayout(this.Width);
        }

        /// <summary>
        /// Only a width change triggers layout; the height DoLayout returns replaces the requested
        /// one, and Height is added to the specified flags so the base applies it. For example, a
        /// resize to width 200 that asks for height 24 while DoLayout returns 26 ends at 26.
        /// </summary>
        protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
        {
            if (width != Width)
            {
                var size = DoLayout(width);
                if (size.Height != height)
                {
                    height = size.Height;
                    specified |= BoundsSpecified.Height;
                }
            }
            base.SetBoundsCore(x, y, width, height, specified);
        }
        #endregion

        /// <summary>
        /// IComparable values compare by value through Comparer.Default, anything else by
        /// reference; two boxed 5s are equal, while two separate non-comparable objects with the
        /// same contents are not. A null first argument is equal only to null; a comparable value
        /// against null gives a non-zero result, so unequal.
        /// </summary>
        private static bool ObjectEqual(object a, object b)
        {
            if (a is IComparable)
            {
                return Comparer.Default.Compare(a, b) == 0;
            }
            else
            {
                return a == b;
            }
        }

        /// <summary>
        /// Created on first use from the current provider and ComponentProperty, then cached until
        /// ComponentProperty is replaced.
        /// </summary>
        public ITypeDescriptorContext TypeDescriptorContext
        {
            get
            {
                if (_typeDescriptorContext == null)
                {
                    _typeDescriptorContext = new TypeEditorTypeDescriptorContext(this._serviceProvider, this._componentProperty);
                }
                return _typeDescriptorContext;
            }
        }

        #region IDesignerActionControlView Members

        /// <summary>
        /// Ignores proposedSize and lays out at the current Width.
        /// </summary>
        public override Size GetDesiredSize(Size proposedSize)
        {
            return DoLayout(this.Width);
        }

        /// <summary>
        /// NoLabel stretches the control and container to the full width; the height argument to
        /// SetBounds is not applied because Height is missing from the flags, so the control keeps
        /// its own height. LabelAbove takes the group's desired height. Other styles have no case
        /// and keep the panel's current Height. The result adds Padding.Bottom; for example,
        /// NoLabel at width 200 with a control 22 high and a bottom padding of 4 returns 200 by 26.
        /// </summary>
        private Size DoLayout(int width)
        {
            int height = Height;
            using (new SuspendLayoutTransaction(this, true))
            {
                switch (this.LayoutStyle)
                {
                    case LayoutStyle.NoLabel:
                        //_editControl is from context, so we should set client coordinates
                        _editControl.Control.Location = new Point(0, 0);
                        _editControl.Control.SetBounds(0, 0, width, _editControl.DesiredHeight, BoundsSpecified.Width | BoundsSpecified.X | BoundsSpecified.Y);
                        _editContainer.Width = width;
                        height = _editControl.Control.Height;
                        _editContainer.Height = height;
                        _editContainer.Left = 0;
                        _editContainer.Top = 0;
                        break;
                    case LayoutStyle.LabelAbove:
                        height = _associatedControlContainer.GetDesiredSize(new Size(width, height)).Height;
                        break;

                }
                if (this.LayoutStyle != LayoutStyle.LabelAbove)
                {
                    _editControl.Control.Width = _editContainer.ClientSize.Width;
                    _editControl.Control.Height = height;
                }
                else
                    _associatedControlContainer.Size = new Size(width, height);
                return new Size(width, height + Padding.Bottom);
            }
        }

        /// <summary>
        /// A string matches "Inherit" in any case ("INHERIT" too). An ExpressionInfo asks
        /// IsInheritedValue. Each of the three border designers counts as inherited when its
        /// Default or any of its four sides is.
        /// </summary>
        bool HasInheritedValue(object obj)
        {
            if (obj == null)
                return false;

            if (obj is string)
            {
                return string.Equals(obj.ToString(), "Inherit", StringComparison.InvariantCultureIgnoreCase);
            }
            else if (obj as GrapeCity.Enterprise.Data.Expressions.ExpressionInfo != null)
            {
                return ((GrapeCity.Enterprise.Data.Expressions.ExpressionInfo)obj).IsInheritedValue();
            }
            else if (obj is BorderColorDesigner)
            {
                var boderColorDesigner = obj as BorderColorDesigner;
                return boderColorDesigner.Default.IsInheritedValue() || boderColorDesigner.Left.IsInheritedValue() || boderColorDesigner.Top.IsInheritedValue() || boderColorDesigner.Bottom.IsInheritedValue() || boderColorDesigner.Right.IsInheritedValue();
            }
            else if (obj is BorderStyleDesigner)
            {
                var boderColorDesigner = obj as BorderStyleDesigner;
                return boderColorDesigner.Default.IsInheritedValue() || boderColorDesigner.Left.IsInheritedValue() || boderColorDesigner.Top.IsInheritedValue() || boderColorDesigner.Bottom.IsInheritedValue() || boderColorDesigner.Right.IsInheritedValue();
            }
            else if (obj is BorderWidthDesigner)
            {
                var boderColorDesigner = obj as BorderWidthDesigner;
                return boderColorDesigner.Default.IsInheritedValue() || boderColorDesigner.Left.IsInheritedValue() || boderColorDesigner.Top.IsInheritedValue() || boderColorDesigner.Bottom.IsInheritedValue() || boderColorDesigner.Right.IsInheritedValue();
            }

            return false;
        }

        /// <summary>
        /// Descends one level when the first child is an IPanelEx that has children, returning that
        /// panel's first child; otherwise falls back to the base.
        /// </summary>
        public override Control TopControl
        {
            get
            {
                if (Controls.Count > 0)
                {
                    Control child = Controls[0];
                    if (child is IPanelEx && child.Controls.Count > 0)
                    {
                        return child.Controls[0];
                    }
                }
                return base.TopControl;
            }
        }

        /// <summary>
        /// The mirror of TopControl: descends into the last child when it is an IPanelEx with
        /// children and returns that panel's last child.
        /// </summary>
        public override Control BottomControl
        {
            get
            {
                int count = Controls.Count;
                if (count > 0)
                {
                    Control child = Controls[count - 1];
                    int childControlsCount = child.Controls.Count;
                    if (child is IPanelEx && childControlsCount > 0)
                    {
                        return child.Controls[childControlsCount - 1];
                    }
                }
                return base.BottomControl;
            }
        }

        #endregion IDesignerActionControlView Members
    }
}
