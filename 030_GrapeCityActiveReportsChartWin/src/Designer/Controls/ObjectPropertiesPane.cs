/*
 * Shows a stack of style editor panes for the properties of a selected chart object, under a title
 * naming that object. Assigning SelectedObject rebuilds the panes in one of three ways. A simple
 * styling Item is replaced by a complex parent or by the graph. A Series gets panes from its chart
 * type's property list. Any other object gets panes from reflection over its public properties.
 * Static tables map each property type to a supported base type and to a template object copied
 * for each pane, and Marker and LabelInfo panes offer drill-down, which selects the property value
 * and rebuilds the view.
 */
using System;
using System.Collections;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Chart;
using GrapeCity.ActiveReports.Chart.Graphics;
using GrapeCity.ActiveReports.Chart.Win.Designer.Toolbars;
using GrapeCity.ActiveReports.Chart.Win.GridSelection;

namespace GrapeCity.ActiveReports.Chart.Win.Designer.Controls
{
    #region ObjectPropertiesPane

    /// <summary>
    /// A specialized properties window for chart objects.
    /// </summary>
    internal class ObjectPropertiesPane : System.Windows.Forms.UserControl
    {
        #region GUI Controls

        private YaPanel panelPropertiesBox;
        private System.Windows.Forms.Panel panelProperties;

        #endregion

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;


        #region Construction & disposal

        public ObjectPropertiesPane()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
        }

        /// <summary>
        /// The graph is the fallback selection for a simple item with exactly one parent; until it
        /// is set, such items show that parent instead.
        /// </summary>
        public void SetGraphControl(SharpGraph graphControl)
        {
            this.graphControl = graphControl;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if(disposing)
            {
                if (components!=null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #endregion

        /// <summary>
        /// The object actually displayed, which can differ from the value given to SelectedObject
        /// when a simple item is replaced.
        /// </summary>
        private object selectedObject;

        /// <summary>
        /// Activate or deactivate the title bar.
        /// </summary>
        [DefaultValue(true)]
        public bool DisplayTitle
        {
            get { return isDisplayTitle; }
            set {
                // The title is refreshed only on a real change; turning titles off leaves an empty
                // title.
                if (isDisplayTitle != value)
                {
                    isDisplayTitle = value;
                    setTitleByObject(SelectedObject);
                }
            }
        }

        /// <summary>
        /// Specifies the object whose properties shall be displayed in the properties pane. 
        /// </summary>
        public object SelectedObject
        {
            get    { return selectedObject; }

            set    {
                // Any exception while building panes is reported in the title through its message
                // instead of propagating to the caller.
                try
                {
                    internalSetSelectedObject(value);
                    setTitleByObject(selectedObject);
                }
                catch (Exception ex)
                {
                    setTitleByObject(ex);
                }
            }
        }


        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ObjectPropertiesPane));
            this.panelPropertiesBox = new YaPanel();
            this.panelProperties = new System.Windows.Forms.Panel();
            this.panelPropertiesBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelPropertiesBox
            // 
            this.panelPropertiesBox.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(45)))), ((int)(((byte)(150)))));
            this.panelPropertiesBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panelPropertiesBox.BorderWidth = 1;
            this.panelPropertiesBox.Controls.Add(this.panelProperties);
            resources.ApplyResources(this.panelPropertiesBox, "panelPropertiesBox");
            this.panelPropertiesBox.EndColor = System.Drawing.Color.FromArgb(((int)(((byte)(3)))), ((int)(((byte)(56)))), ((int)(((byte)(147)))));
            this.panelPropertiesBox.Expandable = false;
            this.panelPropertiesBox.GradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
            this.panelPropertiesBox.Name = "panelPropertiesBox";
            this.panelPropertiesBox.PanelState = GrapeCity.ActiveReports.Chart.Win.Designer.Controls.PanelState.Expanded;
            this.panelPropertiesBox.StartColor = System.Drawing.Color.FromArgb(((int)(((byte)(89)))), ((int)(((byte)(135)))), ((int)(((byte)(214)))));
            this.panelPropertiesBox.TabStop = false;
            this.panelPropertiesBox.TitleColor = System.Drawing.Color.White;
            // 
            // panelProperties
            // 
            resources.ApplyResources(this.panelProperties, "panelProperties");
            this.panelProperties.Name = "panelProperties";
            // 
            // ObjectPropertiesPane
            // 
            this.Controls.Add(this.panelPropertiesBox);
            this.Name = "ObjectPropertiesPane";
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.panelPropertiesBox.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion


        #region Helpers
        /// <summary>
        /// Yields an empty title when titles are off. Otherwise it gives a default title for null
        /// and an error text for an exception. Other objects get a title from their type name
        /// followed by ToString(), except the listed styling types and SharpGraph, which show the
        /// type title alone.
        /// </summary>
        private void setTitleByObject( object obj )
        {
            string title = string.Empty;
            if (isDisplayTitle)
            {
                if (obj == null)
                {
                    title = string.Format(GrapeCity.ActiveReports.Chart.Win.Globalization.strings.ControlPropertiesPaneDefTitle);
                }
                else if (obj is Exception)
                {
                    title = string.Format(GrapeCity.ActiveReports.Chart.Win.Globalization.strings.ControlPropertiesPaneErrText, (obj as Exception).Message);
                }
                else
                {
                    string format = "{0}: {1}";
                    if (obj is  Backdrop || obj is Line || obj is PlaneItem || obj is SharpGraph || obj is Marker || obj is LabelInfo)
                        format = "{0}";

                    title = string.Format(format, ChartCollectionHelper.GetTitleFromName(obj.GetType().Name), obj.ToString());
                }
            }
            this.panelPropertiesBox.Text = title;
        }

        private void internalSetSelectedObject(object selectedObject)
        { 
            // Layout of the pane and both panels is suspended while panes are removed and added,
            // and resumed at the end.
            SuspendLayout();
            panelProperties.SuspendLayout();

            panelPropertiesBox.SuspendLayout();


            // Only simple styling items (Backdrop, Line, Border, FontInfo and types derived from
            // them) are replaced; Marker and LabelInfo items are shown themselves.
            if (selectedObject != null && selectedObject is Item && isSimpleProperty(selectedObject.GetType()))
            {
                // find a complex parent
                ArrayList parents = (selectedObject as Item).InternalGetParents();
                if (parents.Count == 1 && graphControl != null)
                    selectedObject = graphControl;    // if no complex parents, show the last resort object in SharpGraph
                else
                    selectedObject = parents[0];   // otherwise show the closest complex parent
            }

            this.selectedObject = selectedObject;

            // Clean up the Panel
            for( int i  = panelProperties.Controls.Count - 1 ; i>=0 ; --i )
                panelProperties.Controls.RemoveAt(i);


            // ...for each Series, allow the user to change the Marker...
            if (selectedObject is Series)
            {
                Series curSeries = selectedObject as Series;
                // The chart type's configuration lists which custom properties get panes; a null
                // config shows no panes.
                ChartTypeConfig config = curSeries.ChartConfig;

                for (int i = 0; config != null && i < config.PropertiesTypes.Length; i++)
                {
                    KeyValuePair pair = config.PropertiesTypes[i];

                    // Each listed key is looked up by name, case-sensitively, among the series'
                    // custom properties to get the type that picks the editor.
                    PropertyDescriptor p = curSeries.Properties.GetProperties().Find( pair.Key, false );
                    Type propertyType = p != null ? p.PropertyType : null;


                    // Doughnut series pass false, which only affects the marker editor's distance
                    // factor option.
                    Control editor = createPropertyEditor(propertyType, (curSeries.Type == ChartType.Doughnut || curSeries.Type == ChartType.Doughnut3D));
                    if (editor != null)
                    {
                        CustomPropertyPane pane = new CustomPropertyPane();
                        pane.Dock = System.Windows.Forms.DockStyle.Top;

                        if (isComplexProperty(propertyType))
                        {
                            pane.DrillDownAvailable = true;
                            pane.DrillDown += new PropertyPaneEventHandler(property_DrillDown);
                        }

                        // The pane gets a fresh template copy and the editor, and is bound to the
                        // series' Properties collection under the listed key rather than to the
                        // series itself.
                        pane.Init(getNewObjectTemplate(propertyType), editor, curSeries.Properties, pair);

                        panelProperties.Controls.Add(pane);
                        // With Dock Top the control at the back docks first. Bringing each new
                        // pane to the front therefore places it below the earlier ones, so panes
                        // appear in list order from the top.
                        pane.BringToFront();

                    }
                }
            }
            else if (selectedObject != null)
            {
                // Every public property of the object's type is tried, and a pane is added only
                // when its type maps to a supported editor.
                System.Reflection.PropertyInfo[] propInfos = selectedObject.GetType().GetProperties();
                for (int i = 0; i < propInfos.Length; i++)
                {
                    // A failure for one property is swallowed, so that property is skipped without
                    // stopping the remaining panes.
                    try
                    {
                        System.Reflection.PropertyInfo info = propInfos[i];
                        Control editor = createPropertyEditor(info.PropertyType);
                        if (editor != null)
                        {
                            CustomPropertyPane pane = new CustomPropertyPane();
                            pane.Dock = System.Windows.Forms.DockStyle.Top;

                            if (isComplexProperty(info.PropertyType))
                            {
                                pane.DrillDownAvailable = true;
                                pane.DrillDown += new PropertyPaneEventHandler(property_DrillDown);
                            }

                            pane.Init(getNewObjectTemplate(info.PropertyType), editor, selectedObject, info);

                            panelProperties.Controls.Add(pane);
                            pane.BringToFront();

                        }
                    }
                    catch
                    {
                    }
                }

            }

            // check if last item going to be shown
            panelProperties.Visible = false;
            // The panel stays hidden across this layout pass, so the stacked panes are laid out
            // before it is shown again.
            panelProperties.ResumeLayout(true);
            panelProperties.Visible = true;

            panelPropertiesBox.ResumeLayout(false);
            ResumeLayout(false);
            // Each new pane went to index 0, so the last control is the first pane added, the
            // topmost one, and this scrolls the list back to its start.
            if (panelProperties.Controls.Count > 0)
                panelProperties.ScrollControlIntoView(panelProperties.Controls[panelProperties.Controls.Count - 1]);
        }

        /// <summary>
        /// Drill-down makes the pane's current value the selection, rebuilding the panes for it; a
        /// null value leaves the view unchanged.
        /// </summary>
        private void property_DrillDown( CustomPropertyPane sender )
        {
            object obj = sender.DisplayedObjectValue;
            if (obj != null)
                this.SelectedObject = obj;
        }

        #region Statics
       
        /// <summary>
        /// Returns a new editor for a type matched through getInternalType, so derived types get
        /// their base type's editor. It returns null for unsupported types, and the caller then
        /// adds no pane.
        /// </summary>
        private Control createPropertyEditor(Type propertyType, bool showMarkerDistanceFactor = true)
        {
            
            propertyType = getInternalType(propertyType);

            if ( typeof (Backdrop)   == propertyType )  return new ToolBarFillStyle(true);
            if ( typeof (Line)       == propertyType )  return new ToolBarLineStyle(true);
            if ( typeof (Border)     == propertyType )  return new ToolBarBorderStyle(true);
            if ( typeof (FontInfo)   == propertyType )  return new ToolBarFont(true);
            if (typeof (Marker) == propertyType) return new GrapeCity.ActiveReports.Chart.Win.Designer.PropertyEditors.MarkerEditor(showMarkerDistanceFactor);
            if ( typeof (LabelInfo)  == propertyType )  return new ToolBarLabelInfo();
                
            // unkown property!
            return null;
        }

        private enum TypeKind
        {
            Simple, Complex
        }

        /// <summary>
        /// Field initializers create both tables before this body runs. The Marker template is
        /// preset to size 10, a triangle and a top-right label with a two-decimal format, and
        /// getNewObjectTemplate hands copies of it to new Marker panes.
        /// </summary>
        static ObjectPropertiesPane()
        {
            Marker m = new Marker();
            m.Size = 10;
            m.Label.Alignment = Alignment.TopRight;
            m.Style = MarkerStyle.Triangle;
            m.Label.Format = "{Value:#.00}";

            typeToTemplateMap[typeof(Marker)] = m;
            typeToTemplateMap[typeof(Backdrop)] = new Backdrop();
            typeToTemplateMap[typeof(Line)] = new Line();
            typeToTemplateMap[typeof(Border)] = new Border();
            typeToTemplateMap[typeof(FontInfo)] = new FontInfo();
            typeToTemplateMap[typeof(LabelInfo)] = new LabelInfo();


            // Identity entries let exact type matches succeed on the first lookup in
            // getInternalType.
            Type[] types = new Type[]      // Fill out with supported types
                   { typeof(Marker), typeof(Backdrop), typeof(Line), typeof(Border), typeof(FontInfo), typeof(LabelInfo)};

            foreach (Type t in types)
            {
                typeToTypeMap[t] = t;
            }
        }

        /// <summary>
        /// Resolves a type to a supported key. An exact or cached entry is used first; otherwise
        /// the first key it derives from, in Hashtable enumeration order, is chosen and cached. A
        /// type derived from Line, for example, maps to Line and later hits the cache, while an
        /// unmatched type returns null, is not cached and is scanned again on each call.
        /// </summary>
        private static Type getInternalType(Type propertyType)
        {

            if (typeToTypeMap.ContainsKey(propertyType))
                return (Type)typeToTypeMap[propertyType];

            Type typeMatch = null;

            foreach (Type t in typeToTypeMap.Keys)
            {
                if (t.IsAssignableFrom(propertyType))
                {
                    typeMatch = t;
                    break;
                }
            }

            if (typeMatch != null)
                typeToTypeMap[propertyType] = typeMatch;   // cache type for quick matching next time (assuming that property types are not overloaded)

            return typeMatch;
        }

        /// <summary>
        /// Templates that implement ICloneable are copied so panes don't share one instance;
        /// unsupported types give null.
        /// </summary>
        private static object getNewObjectTemplate(Type propertyType)
        {
            propertyType = getInternalType(propertyType);

            object template = propertyType != null ? typeToTemplateMap[propertyType] : null;

            if (template is System.ICloneable)
                return ((System.ICloneable)template).Clone();
            else
                return template;
        }

        /// <summary>
        /// Complex types are those derived from Marker or LabelInfo. They get drill-down and are
        /// never replaced by a parent.
        /// </summary>
        private static bool isComplexProperty(Type type)
        {
            return typeof(Marker).IsAssignableFrom(type) || typeof(LabelInfo).IsAssignableFrom(type);
        }

        /// <summary>
        /// True only for supported types other than Marker and LabelInfo; a type that resolves to
        /// null is neither simple nor complex.
        /// </summary>
        private static bool isSimpleProperty(Type type)
        {
            type = getInternalType(type);
            return type != null && !isComplexProperty(type);
        }

        #endregion

        #endregion

        #region Members

        /// <summary>
        /// Maps each supported type to its template object; it is filled in the static constructor
        /// and shared by all instances.
        /// </summary>
        private static Hashtable typeToTemplateMap = new Hashtable();
        /// <summary>
        /// Maps property types to their supported base type. It grows as getInternalType caches
        /// matches and is shared by all instances.
        /// </summary>
        private static Hashtable typeToTypeMap = new Hashtable();
        private bool isDisplayTitle = true;
        private SharpGraph graphControl;

        #endregion
    }

    #endregion
}
