/*
 * Builds the chart designer pane that lists editors for the properties of one selected chart
 * object. Setting SelectedObject clears the inner panel and adds one CustomPropertyPane for each
 * property whose type resolves to Backdrop, Line, Border, FontInfo, Marker or LabelInfo, each pane
 * wrapping an editor and a fresh template value. For a Series, the property list comes from its
 * chart type configuration; for any other object it comes from reflection. Marker and LabelInfo
 * panes offer drill-down, which sets SelectedObject to that property's value. Two static tables,
 * shared by every instance, supply the templates and cache how property types resolve.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

using GrapeCity.ActiveReports.Chart.Graphics;

using GrapeCity.ActiveReports.Chart.Win.Designer.PropertyEditors;
using GrapeCity.ActiveReports.Chart.Win.Designer.Toolbars;
using GrapeCity.ActiveReports.Chart.Win.Globalization;
using GrapeCity.ActiveReports.Chart.Win.Dpi;
using DefaultFontFactory = GrapeCity.ActiveReports.Chart.Win.DefaultFontFactory;

namespace GrapeCity.ActiveReports.Chart.Win.Designer.Controls
{
    /// <summary>
    /// Represents properties of chart objects.
    /// </summary>
    internal class ObjectPropertiesPane : UserControl
    {
        #region Constructor
        /// <summary>
        /// Initializes a new instance of the ObjectPropertiesPane class.
        /// </summary>
        public ObjectPropertiesPane()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Stores the chart control that the pane shows in place of a simple style item whose owner
        /// is only the chart's property holder, or which has no owner at all.
        /// </summary>
        public void SetGraphControl(SharpGraph graphControl)
        {
            this.graphControl = graphControl;
        }
        #endregion

        #region Fields
        private IContainer components;
        /// <summary>
        /// Holds what the pane actually shows, which can differ from the value assigned to
        /// SelectedObject because simple items are replaced by their owner.
        /// </summary>
        private object selectedObject;
        private bool isDisplayTitle = true;
        private SharpGraph graphControl;
        /// <summary>
        /// Maps each of the six editable base types to a prototype value, which
        /// getNewObjectTemplate clones for each pane.
        /// </summary>
        private static Hashtable typeToTemplateMap;
        /// <summary>
        /// Caches property type to editable base type; it is seeded with identity entries, and
        /// getInternalType adds derived types as they are met.
        /// </summary>
        private static Hashtable typeToTypeMap;
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets the flag specifying options of displaying title.
        /// </summary>
        [DefaultValue(true)]
        public bool DisplayTitle
        {
            get
            {
                return isDisplayTitle;
            }

            set
            {
                // The title is rebuilt only on a real change; turning the flag off sets the box
                // text to an empty string.
                if (isDisplayTitle != value)
                {
                    isDisplayTitle = value;
                    setTitleByObject(SelectedObject);
                }
            }
        }

        /// <summary>
        /// Gets or sets selected object.
        /// </summary>
        public object SelectedObject
        {
            get
            {
                return selectedObject;
            }

            set
            {
                try
                {
                    // If building the panes throws, the title shows the exception message instead
                    // of the object description.
                    internalSetSelectedObject(value);
                    setTitleByObject(selectedObject);
                }
                catch (Exception ex)
                {
                    setTitleByObject(ex);
                }
            }
        }
        #endregion

        #region Overriden
        /// <summary>
        /// Clears up resources allocated for the control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private System.Windows.Forms.Panel panelProperties;
        private Chart.Win.Designer.Controls.YaPanel panelPropertiesBox;
        #endregion
        #endregion

        #region Private Methods
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources =
                new System.ComponentModel.ComponentResourceManager
                    (typeof(Chart.Win.Designer.Controls.ObjectPropertiesPane));
            panelPropertiesBox = new Chart.Win.Designer.Controls.YaPanel();
            panelProperties = new System.Windows.Forms.Panel();
            panelPropertiesBox.SuspendLayout();
            this.SuspendLayout();
            panelPropertiesBox.BorderColor =
                System.Drawing.Color.FromArgb(((int)(((byte)(0))))
                    , ((int)(((byte)(45))))
                    , ((int)(((byte)(150)))));
            panelPropertiesBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            panelPropertiesBox.BorderWidth = 1;
            panelPropertiesBox.Controls.Add((System.Windows.Forms.Control)this.panelProperties);
            resources.ApplyResources(panelPropertiesBox, ("panelPropertiesBox"));
            panelPropertiesBox.EndColor = System.Drawing.Color.FromArgb(((int)(((byte)(3))))
                , ((int)(((byte)(56))))
                , ((int)(((byte)(147)))));
            panelPropertiesBox.Expandable = false;
            panelPropertiesBox.GradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
            panelPropertiesBox.Name = ("panelPropertiesBox");
            panelPropertiesBox.PanelState = Chart.Win.Designer.Controls.PanelState.Expanded;
            panelPropertiesBox.StartColor =
                System.Drawing.Color.FromArgb(((int)(((byte)(89))))
                    , ((int)(((byte)(135))))
                    , ((int)(((byte)(214)))));
            panelPropertiesBox.TabStop = false;
            panelPropertiesBox.TitleColor = System.Drawing.Color.White;
            panelPropertiesBox.TitleFont = DefaultFontFactory.GetDefaultWinFormsFont(9F, FontStyle.Regular);
            resources.ApplyResources(panelProperties, ("panelProperties"));
            panelProperties.Name = ("panelProperties");
            this.Controls.Add(this.panelPropertiesBox);
            this.Name = (("ObjectPropertiesPane"));
            resources.ApplyResources(this, ("$this"));
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            panelPropertiesBox.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private void setTitleByObject(object obj)
        {
            // Stays empty when titles are off, so the box title is cleared rather than left stale.
            string value = string.Empty;
            if (isDisplayTitle)
            {
                if (obj == null)
                {
                    value = string.Format(strings.ProperitesNoObjectLabel);
                }
                else if (obj is Exception)
                {
                    value = string.Format(strings.ProperitesObjectLabelEx, (obj as Exception).Message);
                }
                else
                {
                    // Most objects use this format; the six types tested below use the other one.
                    // Both receive the type name split at capitals and the object's ToString
                    // result.
                    string format = ResourceLoader.LookupData(49519);
                    if (obj is Backdrop || obj is Line || obj is PlaneItem || obj is SharpGraph || obj is Marker || obj is LabelInfo)
                    {
                        format = ResourceLoader.LookupData(49488);
                    }
                    value = string.Format(format, UiHelpers.SplitCamelCase(obj.GetType().Name), obj.ToString());
                }
            }
            panelPropertiesBox.Text = value;
        }

        private void internalSetSelectedObject(object selectedObject)
        {
            this.SuspendLayout();
            panelProperties.SuspendLayout();
            panelPropertiesBox.SuspendLayout();

            // A simple-style item (fill, line, border, font) is not shown on its own; the pane
            // shows its owner instead so the item appears as one editor among its siblings. With
            // no parent, or with only the chart's own property holder as parent and a known chart
            // control, the chart control is shown; otherwise the first parent is used.
            if (selectedObject != null &&
                selectedObject is Item &&
                isSimpleProperty(selectedObject.GetType()))
            {
                ArrayList pars = (selectedObject as Item).InternalGetParents();
                if (pars.Count == 0 || (pars.Count == 1 && graphControl != null))
                {
                    selectedObject = graphControl;
                }
                else
                {
                    selectedObject = pars[0];
                }
            }

            this.selectedObject = selectedObject;
            // Removing from the last index down keeps the remaining indices valid while the
            // collection shrinks.
            int i = panelProperties.Controls.Count;
            while (--i >= 0)
            {
                panelProperties.Controls.RemoveAt(i);
            }
            if (selectedObject is Series)
            {
                Series series = selectedObject as Series;
                ChartTypeConfig cc = series.ChartConfig;
                // A series without a configuration gets no panes. Each configured pair names a
                // property that is looked up on series.Properties; a name that isn't found gives a
                // null type and is skipped.
                for (int k = 0; cc != null && k < cc.PropertiesTypes.Length; k++)
                {
                    KeyValuePair pt = cc.PropertiesTypes[k];
                    PropertyDescriptor p = series.Properties.GetProperties().Find((pt.Key), false);
                    Type t = p != null ? p.PropertyType : null;
                    // In this branch the second argument is true only for Doughnut and Doughnut3D
                    // series; the reflection branch always passes true.
                    Control propertyEditor = t == null ? null : createPropertyEditor(t,
                        series.Type == ChartType.Doughnut || series.Type == ChartType.Doughnut3D);
                    if (propertyEditor != null)
                    {
                        CustomPropertyPane propertyPane = new CustomPropertyPane();
                        propertyPane.Dock = DockStyle.Top;
                        // Only Marker and LabelInfo, or types derived from them, can be drilled
                        // into.
                        if (isComplexProperty(t))
                        {
                            propertyPane.DrillDownAvailable = true;
                            propertyPane.DrillDown += new PropertyPaneHandler(property_DrillDown);
                        }

                        propertyPane.Init(getNewObjectTemplate(t),
                            propertyEditor,
                            series.Properties,
                            pt);
                        panelProperties.Controls.Add(propertyPane);
                        // Docking is applied from the back of the z-order, so bringing each new
                        // pane to the front places it below the panes added before it, and the
                        // panes read top to bottom in property order.
                        propertyPane.BringToFront();
                    }
                }
            }
            else if (selectedObject != null)
            {
                PropertyInfo[] pis = selectedObject.GetType().GetProperties();
                for (int k = 0; k < pis.Length; k++)
                {
                    try
                    {
                        PropertyInfo pi = pis[k];
                        Control propertyEditor = createPropertyEditor(pi.PropertyType, true);
                        if (propertyEditor != null)
                        {
                            CustomPropertyPane propertyPane = new CustomPropertyPane();
                            propertyPane.Dock = DockStyle.Top;
                            if (isComplexProperty(pi.PropertyType))
                            {
                                propertyPane.DrillDownAvailable = true;
                                propertyPane.DrillDown += new PropertyPaneHandler(property_DrillDown);
                            }
                            propertyPane.Init(getNewObjectTemplate(pi.PropertyType),
                                propertyEditor,
                                selectedObject,
                                pi);
                            panelProperties.Controls.Add(propertyPane);
                            propertyPane.BringToFront();
                        }
                    }
                    catch { }
                }
            }
            // Hiding the panel while its layout resumes lets the rebuilt panes be arranged before
            // they are shown again.
            panelProperties.Visible = false;
            panelProperties.ResumeLayout(true);
            panelProperties.Visible = true;
            panelPropertiesBox.ResumeLayout(false);
            this.ResumeLayout(false);
            if (panelProperties.Controls.Count > 0)
            {
                // The last control in the collection is the first pane added, which docks at the
                // top, so this scrolls the list back to its start.
                panelProperties.ScrollControlIntoView(
                    panelProperties.Controls[panelProperties.Controls.Count - 1]);
            }
        }

        #region Property Drilldown
        private void property_DrillDown(CustomPropertyPane sender)
        {
            // A null property value is ignored and the current selection stays; otherwise the pane
            // is rebuilt for the nested object, and its title is updated too.
            object prop = sender.DisplayedObjectValue;
            if (prop != null)
            {
                SelectedObject = prop;
            }
        }
        #endregion

        #region Property editors helpers
        private Control createPropertyEditor(Type propertyType, bool showMarkerDistanceFactor = true)
        {
            // Derived types are first mapped to their editable base type, so the checks below
            // compare exact types. Unmapped types return null, and such properties get no pane.
            // Each call builds a new editor control.
            Type newtype = getInternalType(propertyType);
            propertyType = newtype;
            bool isBackdrop = typeof(Backdrop) == propertyType;
            if (isBackdrop)
            {
                return new ToolBarFillStyle(true);
            }
            else if (typeof(Line) == propertyType)
            {
                return new ToolBarLineStyle(true);
            }
            else if (typeof(Border) == propertyType)
            {
                return new ToolBarBorderStyle(true);
            }
            else if (typeof(FontInfo) == propertyType)
            {
                return new ToolBarFont(true);
            }
            else if (typeof(Marker) == propertyType)
            {
                return new MarkerEditor(showMarkerDistanceFactor);
            }
            else if (typeof(LabelInfo) == propertyType)
            {
                return new ToolBarLabelInfo();
            }
            return null;
        }

        static ObjectPropertiesPane()
        {
            typeToTemplateMap = new Hashtable();
            typeToTypeMap = new Hashtable();
            // The Marker prototype is preset (size 10, donut style, top-centred label), so new
            // markers start from these values rather than from the defaults.
            Marker marker = new Marker();
            marker.Size = 10;
            marker.Label.Alignment = Alignment.TopCenter;
            marker.Style = MarkerStyle.Donut;
            marker.Label.Format = "{#_SMART}";
            typeToTemplateMap[typeof(Marker)] = marker;
            typeToTemplateMap[typeof(Backdrop)] = new Backdrop();
            typeToTemplateMap[typeof(Line)] = new Line();
            typeToTemplateMap[typeof(Border)] = new Border();
            typeToTemplateMap[typeof(FontInfo)] = new FontInfo();
            typeToTemplateMap[typeof(LabelInfo)] = new LabelInfo();
            foreach (Type type in
                new Type[]
                { typeof(Marker), typeof(Backdrop),
                    typeof(Line), typeof(Border), typeof(FontInfo) , typeof(LabelInfo)})
            {
                // Identity entries let getInternalType answer the six base types straight from the
                // cache.
                typeToTypeMap[type] = type;
            }
        }
        private enum TypeKind
        {
            Simple,
            Complex
        }
        private static Type getInternalType(Type propertyType)
        {
            // Resolution example: a type derived from Line is not in the cache, so the keys are
            // scanned. Line.IsAssignableFrom succeeds, and the derived type is then cached as
            // mapping to Line. Only types with a match are cached, so an unmapped type is scanned
            // again on every call.
            if (typeToTypeMap.ContainsKey(propertyType))
            {
                return (Type)(typeToTypeMap[propertyType]);
            }
            Type type = null;
            foreach (Type internalType in typeToTypeMap.Keys)
            {
                // The first key in the table's enumeration order that accepts the type wins.
                if (internalType.IsAssignableFrom(propertyType))
                {
                    type = internalType;
                    break;
                }
            }
            if (type != null)
            {
                typeToTypeMap[propertyType] = type;
            }
            return type;
        }

        private static object getNewObjectTemplate(Type propertyType)
        {
            Type newType = getInternalType(propertyType);
            propertyType = newType;
            object val = (propertyType == null) ? null : typeToTemplateMap[propertyType];
            // Cloneable prototypes yield an independent copy for each pane; others return the
            // shared instance, and an unmapped type yields null.
            return (val is ICloneable) ? (val as ICloneable).Clone() : val;
        }

        private static bool isComplexProperty(Type type)
        {
            return typeof(Marker).IsAssignableFrom(type) ||
                   typeof(LabelInfo).IsAssignableFrom(type);
        }

        private static bool isSimpleProperty(Type type)
        {
            Type propertyType = getInternalType(type);
            type = propertyType;
            // Simple means mapped to Backdrop, Line, Border or FontInfo. Marker and LabelInfo
            // count as complex, and unmapped types are neither.
            return type != null ? !isComplexProperty(type) : false;
        }
        #endregion
        #endregion
    }
}
