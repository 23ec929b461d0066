/*
 * These are design-time smart-panel pages for a bullet chart report item, plus a layer of property
 * descriptors that map typed properties onto named entries of a report item's custom property
 * collection. Each panel stacks property editors that are bound by name to the designer's report
 * item. BulletChartWizards builds fresh panels for one designer and puts them into wizard
 * navigators as ordered steps. CustomPropertyDescriptor reads and writes a single named entry as
 * an ExpressionInfo. It removes the entry whenever the value equals the default, and it raises
 * component-change notifications around each write. CustomPropertyGroup gathers several
 * descriptors so they can be shown, reset and saved as one unit, and FieldPropertyDescriptor
 * exposes such a group as one expandable property.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Forms;
    using System.ComponentModel;
    using System.Collections.Specialized;
    using System.ComponentModel.Design;
    using System.Globalization;
    using GrapeCity.ActiveReports.PageReportModel;
    using GrapeCity.Enterprise.Data.Expressions;
    using System.Text;
    using GrapeCity.ActiveReports.Dashboard.Design;
    using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
    using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
    using GrapeCity.ActiveReports.Design.Resources.Dashboard;
    using GrapeCity.ActiveReports.Tools;
    /// <summary>
    /// Page that wraps a LabelEditorsPanel, with "Label_Panel" passed to the base page.
    /// </summary>
    internal class LabelPanel : BulletChartPanelBase
    {
        public LabelPanel(BulletChartDesigner designer)
            : base(designer, "Label_Panel")
        {
            this.InitializeComponent();
        }

        private void InitializeComponent()
        {
            using(new LayoutSuspender(this, true))
            {
                var customProps = new LabelEditorsPanel(this.ServiceProvider, this.Designer);
                this.Controls.Add(this.Stack(customProps));
            }
        }

        /// <summary>
        /// Three editors stacked vertically: a ShowLabels toggle, then a LabelFormat editor and a
        /// LabelStyle editor whose enabled state follows the toggle.
        /// </summary>
        private class LabelEditorsPanel : VerticalStackPanel
        {
            readonly IServiceProvider _serviceProvider;
            readonly BulletChartDesigner _designer;

            PropertyEditor _labelsVisibilityEditor;
            PropertyEditor _labelFormatEditor;
            TextStyleEditor _labelFontEditor;

            public LabelEditorsPanel(IServiceProvider serviceProvider, BulletChartDesigner designer)
            {
                _serviceProvider = serviceProvider ?? throw new ArgumentNullException("serviceProvider");
                _designer = designer ?? throw new ArgumentNullException("designer");
                this.InitializeComponent();
                // Must run after InitializeComponent, because it reads the editor fields that
                // InitializeComponent assigns; calling it first would dereference null fields.
                this.UpdateControlsVisibility();
            }

            private void InitializeComponent()
            {
                using(new LayoutSuspender(this))
                {
                    this._labelsVisibilityEditor = new PropertyEditor(_serviceProvider,
                        Resources.BulletChartSmartPanelDisplayLabelsCaption, _designer.ReportItem, "ShowLabels");
                    this._labelsVisibilityEditor.Margin = Padding.Empty;
                    this._labelsVisibilityEditor.ValueChanged += (a, b) =>
                    {
                        this.UpdateControlsVisibility();
                    };
                    this.Controls.Add(this._labelsVisibilityEditor);

                    _labelFormatEditor = new PropertyEditor(_serviceProvider,
                        Resources.BulletChartSmartPanelLabelsFormatCaption, _designer.ReportItem, "LabelFormat");
                    this._labelFormatEditor.Margin = LayoutHelpers.UpdateMarginByIndent(Padding.Empty, this._labelFormatEditor.ControlInfo, 1);
                    this.Controls.Add(this._labelFormatEditor);

                    CustomPropertyDescriptor property = _designer.DesignerCustomProperties["LabelStyle"];
                    _labelFontEditor = new TextStyleEditor(_serviceProvider, _designer.ReportItem, property);
                    this._labelFontEditor.Margin = LayoutHelpers.UpdateMarginByIndent(Padding.Empty, _serviceProvider, 1);
                    this.Controls.Add(this._labelFontEditor);
                }
            }

            void UpdateControlsVisibility()
            {
                // The cast assumes the ShowLabels editor holds a boxed bool, and any other value
                // throws. In spite of the method's name, only Enabled is changed, never Visible.
                var labelEnabled = (bool)_labelsVisibilityEditor.Value;
                _labelFormatEditor.Enabled = labelEnabled;
                _labelFontEditor.Enabled = labelEnabled;
            }
        }
    }
    /// <summary>
    /// Page that stacks two editors bound to the report item's Label and Bookmark properties, in
    /// that order.
    /// </summary>
    internal class NavigationPanel2 : BulletChartPanelBase
    {
        public NavigationPanel2(BulletChartDesigner designer)
            : base(designer, "Navigation_Panel")
        {
            this.InitializeControls();
        }

        /// <summary>
        /// Both editors are built before the layout suspender is created; only the adding of the
        /// stack happens inside its scope.
        /// </summary>
        private void InitializeControls()
        {
            var labelEditor = new PropertyEditor(
                this.ServiceProvider,
                Resources.SparklineSmartPanelDocumentMapLabel,
                this.Designer.ReportItem, "Label");

            var bookmarkEditor = new PropertyEditor(
                ServiceProvider,
                Resources.SparklineSmartPanelBookmarkIDLabel,
                this.Designer.ReportItem, "Bookmark");

            using(new LayoutSuspender(this, true))
            {
                this.Controls.Add(this.Stack(labelEditor, bookmarkEditor));
            }
        }
    }
    /// <summary>
    /// Page that passes to Stack, in this order, the WorstValue editor, the inner range editors
    /// panel and the BestValue editor.
    /// </summary>
    internal sealed class RangesPanel : BulletChartPanelBase
    {
        public RangesPanel(BulletChartDesigner designer)
            : base(designer, "Range_Panel")
        {
            this.InitializeControls();
        }

        private void InitializeControls()
        {
            var range1Editor = new PropertyEditor(ServiceProvider, Resources.BulletChartSmartPanelMinLabel, Designer.ReportItem, "WorstValue");
            var checkboxEditor = new RangeEditorsPanel(ServiceProvider, Designer);
            var range2Editor = new PropertyEditor(ServiceProvider, Resources.BulletChartSmartPanelMaxLabel, Designer.ReportItem, "BestValue");

            using(new LayoutSuspender(this, true))
            {
                this.Controls.Add(this.Stack(range1Editor, checkboxEditor, range2Editor));
            }
        }

        /// <summary>
        /// Holds the Range1Boundary editor, a checkbox, and the Range2Boundary editor that the
        /// checkbox enables or clears.
        /// </summary>
        private sealed class RangeEditorsPanel : VerticalStackPanel
        {
            private readonly IServiceProvider _serviceProvider;
            private readonly BulletChartDesigner _designer;
            /// <summary>
            /// Set only as the last step of the constructor, so UpdateRange2EditorState ignores any
            /// CheckedChanged raised while the constructor sets the checkbox.
            /// </summary>
            private readonly bool isCreated;

            private CheckBoxEx _range2CheckBox;
            private PropertyEditor _range1Editor;
            private PropertyEditor _range2Editor;

            public RangeEditorsPanel(IServiceProvider serviceProvider, BulletChartDesigner designer)
            {
                _serviceProvider = serviceProvider ?? throw new ArgumentNullException("serviceProvider");
                _designer = designer ?? throw new ArgumentNullException("designer");
                this.InitializeComponent();
                // Initial state comes from the designer's range count. For example, a count of 2
                // gives a checked box and an enabled editor, while a count of 1 or 0 gives an
                // unchecked box and a disabled editor. Checked is assigned first, and Enabled then
                // receives the same bool.
                this._range2Editor.Enabled = this._range2CheckBox.Checked = _designer.Ranges.Count > 1;
                this.isCreated = true;
            }

            private void InitializeComponent()
            {
                using(new LayoutSuspender(this, true))
                {
                    _range1Editor = new PropertyEditor(_serviceProvider, 
                        Resources.BulletChartSmartPanelRange1Label, _designer.ReportItem, "Range1Boundary");
                    this._range1Editor.Margin = Padding.Empty;
                    this.Controls.Add(_range1Editor);

                    _range2CheckBox = new CheckBoxEx(_serviceProvider);
                    _range2CheckBox.Width = ClientSize.Width;
                    _range2CheckBox.Text = Resources.BulletChartSmartPanelRange2Indicator;
                    _range2CheckBox.CheckedChanged += (a, b) => 
                    {
                        this.UpdateRange2EditorState();
                    };
                    this.Controls.Add(_range2CheckBox);

                    _range2Editor = new PropertyEditor(_serviceProvider, 
                        Resources.BulletChartSmartPanelRange2Label, _designer.ReportItem, nameof(_designer.Range2Boundary));
                    this._range2Editor.Margin = LayoutHelpers.UpdateMarginByIndent(Padding.Empty, this._range2Editor.ControlInfo, 1);
                    this.Controls.Add(_range2Editor);
                }
            }

            /// <summary>
            /// Checking the box keeps it checked only while the designer reports at least one
            /// range. Unchecking it clears a non-empty Range2Boundary. In both cases the editor's
            /// Enabled finally mirrors the checkbox.
            /// </summary>
            private void UpdateRange2EditorState()
            {
                if(!this.isCreated)
                {
                    return;
                }

                if(this._range2CheckBox.Checked)
                {
                    // For example, with Ranges.Count equal to 0 the box is forced back to
                    // unchecked, and the editor below becomes disabled.
                    this._range2CheckBox.Checked = this._designer.Ranges.Count > 0;
                }
                else if(this._designer.Range2Boundary != null &&
                    !ReportItemDesignerBase.IsEmptyExpression(this._designer.Range2Boundary))
                {
                    // The chained assignment writes the empty expression to the designer first,
                    // then shows that same expression in the editor.
                    this._range2Editor.Value = this._designer.Range2Boundary = ExpressionInfo.FromString(string.Empty);
                }

                this._range2Editor.Enabled = this._range2CheckBox.Checked;
            }
        }
    }
    /// <summary>
    /// Factory that assembles bullet chart wizard navigators. Each call creates new panel instances
    /// bound to the given designer.
    /// </summary>
    internal static class BulletChartWizards
    {
        static BulletChartWizards()
        {
            // The static constructor runs once before the first use of either factory method, so
            // Resources is prepared before any title or icon is read.
            EmbeddedResourceManager.InjectTo(typeof(Resources));
        }

        /// <summary>
        /// Builds eight steps in this order: General, Data, Appearance, Ranges, Labels, Navigation,
        /// Visibility and Data output. Each step takes a panel, a page title, a header title and a
        /// 16-pixel icon.
        /// </summary>
        public static IWizardNavigator CreateHomePageWizard(BulletChartDesigner designer)
        {
            // The report item's site serves as the service provider for the navigator.
            var serviceProvider = designer.ReportItem.Site;
            var wizard = WizardStep.CreateaWizardNavigator(null, null, serviceProvider);

            wizard.Steps.Add(new WizardStep(wizard,
                new BulletChartGeneralPanel(designer),
                Resources.BulletChartSmartPanelGeneralPageTitle,
                Resources.BulletChartSmartPanelGeneralTitle,
                    Resources.DashboardGeneral_16));

            wizard.Steps.Add(new WizardStep(wizard,
                new BulletChartDataPanel(designer),
                Resources.BulletChartSmartPanelDataPageTitle,
                Resources.BulletChartSmartPanelDataTitle,
                    GrapeCity.ActiveReports.Design.Resources.SmartPanels.Common.Data_16));

            wizard.Steps.Add(new WizardStep(wizard,
                new AppearancePanel(designer),
                Resources.BulletChartSmartPanelAppearancePageTitle,
                Resources.BulletChartSmartPanelAppearanceTitle,
                    GrapeCity.ActiveReports.Design.Resources.SmartPanels.Common.Appearance_16));

            wizard.Steps.Add(new WizardStep(wizard,
                new RangesPanel(designer),
                Resources.BulletChartSmartPanelRangesPageTitle,
                Resources.BulletChartSmartPanelRangesTitle,
                    Resources.Range_16));

            wizard.Steps.Add(new WizardStep(wizard,
                new LabelPanel(designer),
                Resources.BulletChartSmartPanelLabelsPageTitle,
                Resources.BulletChartSmartPanelLabelsTitle,
                    Resources.Labels_16));
                    
            wizard.Steps.Add(new WizardStep(wizard,
                new NavigationPanel2(designer),
                Resources.BulletChartSmartPanelNavigationPageTitle,
                Resources.BulletChartSmartPanelNavigationTitle,
                    Resources.Navigation_16));

            wizard.Steps.Add(new WizardStep(wizard,
                new VisibilityPanel2(designer),
                Resources.BulletChartSmartPanelVisibilityPageTitle,
                Resources.BulletChartSmartPanelVisibilityTitle,
                    Resources.Visibility_16));
                    
            wizard.Steps.Add(new WizardStep(wizard,
                new DataOutputSmartPanel(designer),
                Resources.BulletChartSmartPanelDataOutputPageTitle,
                Resources.BulletChartSmartPanelDataOutputTitle,
                    GrapeCity.ActiveReports.Design.Resources.SmartPanels.Common.Data_Output_16));

            return wizard;
        }

        /// <summary>
        /// Builds a navigator with a single Ranges step, set up exactly like the Ranges step of the
        /// home page wizard.
        /// </summary>
        public static IWizardNavigator CreateEditRangeWizard(BulletChartDesigner designer)
        {
            var serviceProvider = designer.ReportItem.Site;
            var wizard = WizardStep.CreateaWizardNavigator(null, null, serviceProvider);

            wizard.Steps.Add(new WizardStep(wizard,
                new RangesPanel(designer),
                Resources.BulletChartSmartPanelRangesPageTitle,
                Resources.BulletChartSmartPanelRangesTitle,
                    Resources.Range_16));

            return wizard;
        }
    }
    /// <summary>
    /// Page whose only content is a VisibilityEditor2 bound to the report item.
    /// </summary>
    internal class VisibilityPanel2 : BulletChartPanelBase
    {
        public VisibilityPanel2(BulletChartDesigner designer)
            : base(designer, "Visibility_Panel")
        {
            this.InitializeControls();
        }

        private void InitializeControls()
        {
            using(new LayoutSuspender(this, true))
            {
                this.Controls.Add(this.Stack(new VisibilityEditor2(this.ServiceProvider, this.Designer.ReportItem)));
            }
        }
    }
    /// <summary>
    /// Exposes a whole CustomPropertyGroup as one property value. GetValue returns the group
    /// itself, SetValue ignores writes, and ResetValue resets each descriptor inside the group. It
    /// uses the base constructor that takes no custom property name, so that name stays null here.
    /// </summary>
    internal class FieldPropertyDescriptor : CustomPropertyDescriptor
    {
        private readonly CustomPropertyGroup _field;
        private string _defaultValue;

        protected FieldPropertyDescriptor(string name, Attribute[] attrs, CustomPropertyGroup field, Type propertyType)
            : base(name, attrs, propertyType)
        {
            this._field = field;
        }

        /// <summary>
        /// Merges the caller's attributes, a DefaultValueAttribute built from the group's default
        /// string when one exists, and the group class's attributes including inherited ones.
        /// Because of that last part, the TypeConverter declared on CustomPropertyGroup reaches the
        /// base Converter. The property type is the group's runtime type.
        /// </summary>
        public static FieldPropertyDescriptor Create(string name, CustomPropertyGroup field, params Attribute[] attributes)
        {
            if (field == null)
            {
                throw new ArgumentNullException("field");
            }
            // Attributes may be left out (an empty array); a null array would throw in ToList.
            List<Attribute> allAttributes = attributes.ToList();
            if (field.DefaultValue != null)
            {
                allAttributes.Add(new DefaultValueAttribute(field.DefaultValue));
            }
            IEnumerable<Attribute> typeAttributes = field.GetType().GetCustomAttributes(true).Cast<Attribute>();
            allAttributes.AddRange(typeAttributes);
            return new FieldPropertyDescriptor(name, allAttributes.ToArray(), field, field.GetType());
        }

        /// <summary>
        /// Hides the base object-typed DefaultValue with the raw attribute value as a string. The
        /// result is cached once found, and it stays null while no DefaultValueAttribute exists.
        /// </summary>
        private new string DefaultValue
        {
            get
            {
                if (_defaultValue == null)
                {
                    DefaultValueAttribute attr = this.Attributes[typeof(DefaultValueAttribute)] as DefaultValueAttribute;
                    if (attr != null)
                    {
                        _defaultValue = Convert.ToString(attr.Value);
                    }
                }
                return _defaultValue;
            }
        }

        /// <summary>
        /// Passes the same component to every child descriptor. CustomPropertyDescriptor accepts
        /// either a report item or a group and resolves a group to its report item.
        /// </summary>
        public override void ResetValue(object component)
        {
            foreach (PropertyDescriptor descriptor in this._field.CustomProperties.PropertyDescriptors)
            {
                descriptor.ResetValue(component);
            }
        }

        public override object GetValue(object component)
        {
            return this._field;
        }

        public override void SetValue(object component, object value)
        {
        }

        public override bool ShouldSerializeValue(object component)
        {
            // Persist only when a default string exists and the group's current text differs from
            // it. The base Converter, here CustomPropertyGroupConverter, joins the child values
            // with the invariant list separator ",". For example, a default of "0, 10" against a
            // current text of "5, 10" returns true.
            return DefaultValue != null && DefaultValue != Converter.ConvertToString(null, CultureInfo.InvariantCulture, this._field);
        }
    }
    /// <summary>
    /// Abstract set of custom property descriptors bound to one report item. Its comma-separated
    /// default string is split at construction and handed to the subclass.
    /// </summary>
    [TypeConverter(typeof(CustomPropertyGroupConverter))]
    internal abstract class CustomPropertyGroup
    {
        private readonly CustomReportItem _reportItem;
        private readonly string _defaultValue;
        private readonly CustomPropertyCollection2 _properties;

        /// <summary>
        /// This is called from the base constructor, before the derived constructor body runs, so
        /// fields that the derived constructor assigns are still unset when it executes.
        /// </summary>
        protected abstract void InitDefaultValues(string[] defaultValues);

        protected CustomPropertyGroup(CustomReportItem reportItem, string defaultValue)
        {
            if (reportItem == null)
            {
                throw new ArgumentNullException("reportItem");
            }
            this._reportItem = reportItem;
            this._defaultValue = defaultValue;
            this._properties = new CustomPropertyCollection2();
            ParseDefaultValue();
        }

        /// <summary>
        /// Saves the properties of this instance
        /// </summary>
        /// <param name="collection">The collection to save to</param>
        public void Serialize(NameValueCollection collection)
        {
            // Descriptors whose ShouldSerializeValue is false are skipped. ExpressionInfo values
            // are written under the descriptor name with Set, which overwrites an existing key,
            // and nested groups write into the same flat collection. A non-null expression is
            // required; a null one is skipped.
            foreach (PropertyDescriptor customProperty in this.CustomProperties.PropertyDescriptors)
            {
                if (!customProperty.ShouldSerializeValue(this.CustomReportItem))
                    continue;

                object value = customProperty.GetValue(this.CustomReportItem);
                if (customProperty.PropertyType == typeof(ExpressionInfo))
                {
                    ExpressionInfo expressionInfo = (ExpressionInfo)value;
                    if (expressionInfo != null)
                        collection.Set(customProperty.Name, expressionInfo.ToString());
                }
                else if (customProperty.PropertyType.IsSubclassOf(typeof(CustomPropertyGroup)))
                {
                    ((CustomPropertyGroup)value).Serialize(collection);
                }
            }
        }

        /// <summary>
        /// Loads the properties of this instance
        /// </summary>
        /// <param name="collection">The collection to load from</param>
        public void Deserialize(NameValueCollection collection)
        {
            // Keys that are absent leave the current value unchanged. Nested groups read from the
            // same flat collection, mirroring Serialize.
            foreach (PropertyDescriptor customProperty in this.CustomProperties.PropertyDescriptors)
            {
                if (customProperty.PropertyType == typeof(ExpressionInfo))
                {
                    var value = collection[customProperty.Name];
                    if (value == null)
                        continue;

                    customProperty.SetValue(this.CustomReportItem, ExpressionInfo.FromString(value));
                }
                else if (customProperty.PropertyType.IsSubclassOf(typeof(CustomPropertyGroup)))
                {
                    ((CustomPropertyGroup)customProperty.GetValue(this.CustomReportItem)).Deserialize(collection);
                }
            }
        }

        /// <summary>
        /// Resets all properties of this instance.
        /// </summary>
        public void ResetProperties()
        {
            // Each descriptor resets against the report item; for CustomPropertyDescriptor this
            // writes the default, which removes the stored entry.
            foreach (PropertyDescriptor descriptor in this.CustomProperties.PropertyDescriptors)
            {
                descriptor.ResetValue(this.CustomReportItem);
            }
        }

        /// <summary>
        /// A null or empty default string skips InitDefaultValues. Otherwise the string is split on
        /// the invariant list separator ',' and each part is trimmed, so "1 , 2,3" becomes
        /// ["1","2","3"].
        /// </summary>
        private void ParseDefaultValue()
        {
            if (_defaultValue != null)
            {
                if (_defaultValue.Length > 0)
                {
                    var delimiter = CultureInfo.InvariantCulture.TextInfo.ListSeparator[0];
                    var values = _defaultValue.Split(delimiter).Select(a => a.Trim()).ToArray();
                    this.InitDefaultValues(values);
                }
            }
        }

        /// <summary>
        /// Lets a property grid expand a group into its child descriptors and show the group as one
        /// line of text.
        /// </summary>
        internal class CustomPropertyGroupConverter : ExpandableObjectConverter
        {
            public override bool GetPropertiesSupported(ITypeDescriptorContext context)
            {
                return true;
            }

            public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
            {
                // Values that are not groups fall back to the standard expandable-object behavior.
                if (!(value is CustomPropertyGroup))
                {
                    return base.GetProperties(context, value, attributes);
                }

                var fieldUI = (CustomPropertyGroup)value;
                var properties = new List<PropertyDescriptor>();
                foreach (PropertyDescriptor descriptor in fieldUI.CustomProperties.PropertyDescriptors)
                {
                    properties.Add(descriptor);
                }

                return new PropertyDescriptorCollection(properties.ToArray());
            }

            public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
            {
                if (destinationType == typeof(string))
                {
                    if (null == culture)
                    {
                        culture = CultureInfo.CurrentUICulture;
                    }

                    // Non-null child values are joined with the culture's list separator plus a
                    // space, and the current UI culture is used when none is given. For example,
                    // values 5 and 10 with "," give "5, 10". Null values are skipped, and so is
                    // their separator.
                    string str = culture.TextInfo.ListSeparator + " ";
                    StringBuilder builder = new StringBuilder();
                    PropertyDescriptorCollection properties = this.GetProperties(context, value);
                    for (int i = 0; i < properties.Count; i++)
                    {
                        object propertyValue = properties[i].GetValue(value);
                        if (propertyValue != null)
                        {
                            if (builder.Length > 0)
                            {
                                builder.Append(str);
                            }
                            builder.Append(properties[i].Converter.ConvertToString(context, culture, propertyValue));
                        }
                    }
                    return builder.ToString();
                }
                return base.ConvertTo(context, culture, value, destinationType);
            }
        }

        public CustomReportItem CustomReportItem { get { return this._reportItem; } }

        public string DefaultValue { get { return this._defaultValue; } }

        public CustomPropertyCollection2 CustomProperties { get { return this._properties; } }
    }
    /// <summary>
    /// Binds a typed property to the entry named _customPropertyName in a report item's
    /// CustomProperties. A missing entry means the default, and stored values are ExpressionInfo.
    /// </summary>
    internal class CustomPropertyDescriptor : PropertyDescriptor
    {
        private readonly string _customPropertyName;
        private readonly Type _propertyType;
        /// <summary>
        /// Caches the converted default. A null result is not cached, so the attribute lookup
        /// repeats on each read until a value is found.
        /// </summary>
        private object _defaultValue;

        private TypeConverter _customConverter = null;

        protected CustomPropertyDescriptor(string name, Attribute[] attrs, Type propertyType)
            : base(name, attrs)
        {
            if (propertyType == null)
            {
                throw new ArgumentNullException("propertyType");
            }
            this._propertyType = propertyType;
        }

        protected CustomPropertyDescriptor(string name, Attribute[] attrs, string customPropertyName, Type propertyType)
            : this(name, attrs, propertyType)
        {
            if (customPropertyName == null)
            {
                throw new ArgumentNullException("customPropertyName");
            }
            this._customPropertyName = customPropertyName;
        }

        public static CustomPropertyDescriptor Create(string name, string customPropertyName, Type propertyType, params Attribute[] attributes)
        {
            return new CustomPropertyDescriptor(name, attributes, customPropertyName, propertyType);
        }

        // Summary:
        //  Gets the default value of this property.
        public object DefaultValue
        {
            get
            {
                if (_defaultValue == null)
                {
                    DefaultValueAttribute attr = this.Attributes[typeof(DefaultValueAttribute)] as DefaultValueAttribute;
                    if (attr != null)
                    {
                        // The attribute value passes through this descriptor's Converter, so the
                        // default has the same type that GetValue returns for stored entries.
                        _defaultValue = this.Converter.ConvertFrom(attr.Value);
                    }
                }
                return _defaultValue;
            }
        }

        // Summary:
        //  Gets the type converter for this property.
        public override TypeConverter Converter
        {
            // Resolves the type named by TypeConverterAttribute and falls back to the converter
            // for PropertyType when that name is empty, does not resolve, or is not a
            // TypeConverter. The result is cached after the first read.
            get
            {
                AttributeCollection attributes = this.Attributes;
                if (_customConverter == null)
                {
                    // When no TypeConverterAttribute is present, the attribute collection returns
                    // the default attribute, whose type name is empty, so the cast and the empty
                    // check still hold.
                    TypeConverterAttribute tca = (TypeConverterAttribute)attributes[typeof(TypeConverterAttribute)];
                    if (!string.IsNullOrEmpty(tca.ConverterTypeName))
                    {
                        Type converterType = Type.GetType(tca.ConverterTypeName);
                        if (converterType != null &&
                        typeof(TypeConverter).IsAssignableFrom(converterType))
                        {
                            // PropertyDescriptor.CreateInstance passes PropertyType to a
                            // constructor taking a Type when one exists, and otherwise uses the
                            // parameterless constructor.
                            _customConverter = (TypeConverter)CreateInstance(converterType);
                        }
                    }
                    if (_customConverter == null)
                    {
                        _customConverter = TypeDescriptor.GetConverter(this.PropertyType);
                    }
                }
                return _customConverter;
            }
        }

        // Summary:
        //  Gets an editor of the specified type.
        public override object GetEditor(Type editorBaseType)
        {
            object editor = null;
            AttributeCollection attributes = this.Attributes;
            for (int i = 0; i < attributes.Count; i++)
            {
                EditorAttribute attr = attributes[i] as EditorAttribute;
                if (attr != null)
                {
                    Type editorType = Type.GetType(attr.EditorBaseTypeName);
                    if (editorBaseType == editorType)
                    {
                        Type ed = Type.GetType(attr.EditorTypeName);
                        if (ed != null)
                        {
                            editor = CreateInstance(ed);
                            break;
                        }
                    }
                }
            }
            if (editor == null)
            {
                editor = base.GetEditor(editorBaseType);
            }
            return editor;
        }

        // Summary:
        //  Determines a value indicating whether ResetValue() should be called to
        //  reset the value of this property.
        public override bool CanResetValue(object component)
        {
            if (DefaultValue != null)
            {
                return true;
            }
            return false;
        }

        // Summary:
        //  Resets the value for this property of the component to the default value.
        public override void ResetValue(object component)
        {
            // Writing the default through SetValue removes the stored entry, since that value
            // equals DefaultValue.
            this.SetValue(component, DefaultValue);
        }

        // Summary:
        //  Gets the current value of the property on a component.
        public override object GetValue(object component)
        {
            // Accepts a report item or a group, whose report item is used instead; anything else
            // throws ArgumentException. Without an entry it returns DefaultValue. For
            // ExpressionInfo properties it returns the stored expression, and otherwise it
            // converts the expression text, so "12" on an int property gives 12.
            CustomReportItem reportItem = component as CustomReportItem;
            if (reportItem == null)
            {
                if (component is CustomPropertyGroup panel)
                {
                    reportItem = panel.CustomReportItem;
                }
            }

            if (reportItem == null)
            {
                throw new ArgumentException("Invalid component type expected CustomReportItem!");
            }

            CustomPropertyDefinitionCollection customProperties = reportItem.CustomProperties;
            if (customProperties == null)
            {
                throw new ArgumentException("Custom property collection is null!");
            }
            CustomPropertyDefinition customProp = customProperties[_customPropertyName];
            if (customProp == null)
            {
                return DefaultValue;
            }
            else
            {
                if (PropertyType == typeof(ExpressionInfo))
                    return customProp.Value;
                else
                    return Converter.ConvertFromString(customProp.Value.Expression);
            }
        }

        // Summary:
        //  Sets the value of the component to a different value.
        public override void SetValue(object component, object value)
        {
            var reportItem = component as CustomReportItem;
            if (reportItem == null)
            {
                if (component is CustomPropertyGroup panel)
                {
                    reportItem = panel.CustomReportItem;
                }
            }

            if (reportItem == null)
            {
                throw new ArgumentException("Invalid component type expected CustomReportItem!");
            }

            CustomPropertyDefinitionCollection customProperties = reportItem.CustomProperties;
            if (customProperties == null)
            {
                throw new ArgumentException("Custom property collection is null!");
            }

            // The change service comes from the report item's site. When there is no site or no
            // service, the write still happens, but no notifications are raised.
            ISite site = MemberDescriptor.GetSite(reportItem);
            IComponentChangeService service = null;
            if (site != null)
            {
                service = (IComponentChangeService)site.GetService(typeof(IComponentChangeService));
            }

            if (service != null)
            {
                // Changing is raised before the collection is modified and Changed after it, with
                // the old and new values, as the component change service requires.
                service.OnComponentChanging(reportItem, this);
            }

            CustomPropertyDefinition customProp = customProperties[_customPropertyName];
            // The old value is read before any change so the Changed notification can report it.
            object oldValue = this.GetValue(component);

            // Values that are not expressions are turned into ExpressionInfo through the
            // converter's string form. This happens even when the branch below only removes the
            // entry.
            var expr = value as ExpressionInfo;
            if (expr == null)
                expr = ExpressionInfo.FromString(Converter.ConvertToString(value));

            // The original value, not the expression, is compared with the default. For example,
            // with a default of 0, setting 0 removes the entry, while setting 5 adds it or updates
            // it to "5".
            if (object.Equals(value, DefaultValue))
            {
                if (customProp != null)
                {
                    customProperties.Remove(customProp);
                }
            }
            else if (customProp == null)
            {
                customProperties.Add(new CustomPropertyDefinition(this._customPropertyName, expr));
            }
            else
            {
                customProp.Value = expr;
            }

            // Handlers added with AddValueChanged are notified for the report item, even when a
            // group was passed in as the component.
            this.OnValueChanged(reportItem, EventArgs.Empty);

            if (service != null)
            {
                service.OnComponentChanged(reportItem, this, oldValue, value);
            }
        }

        // Summary:
        //  Determines a value indicating whether the value of this property needs to be
        //  persisted.
        public override bool ShouldSerializeValue(object component)
        {
            // For example, a default of 0 with a stored 5 persists, and with no default the value
            // always persists.
            return (DefaultValue == null || !object.Equals(this.DefaultValue, this.GetValue(component)));
        }

        // Summary:
        //  Gets the type of the component this property is bound to.
        public override Type ComponentType
        {
            get { return typeof(CustomReportItem); }
        }

        // Summary:
        //  Gets a value indicating whether this property is read-only.
        public override bool IsReadOnly
        {
            get { return false; }
        }

        // Summary:
        //  Gets the type of the property.
        public override Type PropertyType
        {
            get
            {
                return _propertyType;
            }
        }
    }
    /// <summary>
    /// Descriptors are keyed by Name in a Hashtable. Adding a name again replaces the earlier
    /// descriptor, and the indexer returns null for an unknown name.
    /// </summary>
    internal sealed class CustomPropertyCollection2
    {
        private readonly Hashtable _nameDictionary;

        public CustomPropertyCollection2()
        {
            _nameDictionary = new Hashtable();
        }

        public void Add(CustomPropertyDescriptor propDesc)
        {
            this._nameDictionary[propDesc.Name] = propDesc;
        }

        public CustomPropertyDescriptor this[string propertyName]
        {
            get { return this._nameDictionary[propertyName] as CustomPropertyDescriptor; }
        }

        public ICollection PropertyDescriptors
        {
            get
            {
                // The values are enumerated in Hashtable order, which does not follow insertion
                // order.
                return this._nameDictionary.Values;
            }
        }
    }
}
