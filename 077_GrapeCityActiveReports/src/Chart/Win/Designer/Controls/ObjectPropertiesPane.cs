/*
 * Builds a pane of property editors for the chart object given to SelectedObject, and shows a
 * title for that object in the outer panel. A simple Item is replaced by its parent or the graph
 * control. A Series lists the properties named by its ChartTypeConfig, and any other object lists
 * its public properties found by reflection. Each property whose type resolves to one of six known
 * types gets a CustomPropertyPane with a matching editor and a cloned template. Marker and
 * LabelInfo panes allow drill-down, which sets SelectedObject again to the nested value.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using System.Collections;
using GrapeCity.ActiveReports.Chart.Win.Designer.PropertyEditors;
using GrapeCity.ActiveReports.Chart.Win.Designer.Toolbars;
using GrapeCity.ActiveReports.Chart.Win.Internal2;
using GrapeCity.ActiveReports.Chart.Graphics;

namespace GrapeCity.ActiveReports.Chart.Win.Designer.Controls
{
	internal class ObjectPropertiesPane : UserControl
	{
		private YaPanel panelPropertiesBox;
		private Panel panelProperties;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private object selectedObject;
		private SharpGraph graphControl = null;
	    /// <summary>
	    /// Prototype value for each known type. getNewObjectTemplate clones it to seed a pane.
	    /// </summary>
	    private static readonly Hashtable typeToTemplateMap;
	    /// <summary>
	    /// Maps any property type to the known type it resolves to. It starts with the six
	    /// identities and grows as getInternalType finds matches.
	    /// </summary>
	    private static readonly Hashtable typeToTypeMap;

	    static ObjectPropertiesPane()
	    {
	        typeToTemplateMap = new Hashtable();
	        typeToTypeMap = new Hashtable();
	        // The Marker prototype differs from a default Marker: size 10, triangle style, and a
	        // label above the point formatted to two decimals.
	        Marker markerTemplate = new Marker();
	        markerTemplate.Size = 10;
	        markerTemplate.Label.Alignment = Alignment.Top;
	        markerTemplate.Style = MarkerStyle.Triangle;
	        markerTemplate.Label.Format = "{Value:#.00}";
	        typeToTemplateMap[typeof (Marker)] = markerTemplate;
	        typeToTemplateMap[typeof (Backdrop)] = new Backdrop();
	        typeToTemplateMap[typeof (Line)] = new Line();
	        typeToTemplateMap[typeof (Border)] = new Border();
	        typeToTemplateMap[typeof (FontInfo)] = new FontInfo();
	        typeToTemplateMap[typeof (LabelInfo)] = new LabelInfo();

	        foreach (Type t in new Type[] {typeof (Marker), typeof (Backdrop), typeof (Line), typeof (Border), typeof (FontInfo), typeof(LabelInfo)})
	        {
	            typeToTypeMap[t] = t;
	        }
	    }

		public ObjectPropertiesPane()
		{
			InitializeComponent();
		}

		public void SetGraphControl(SharpGraph graphControl)
		{
			this.graphControl = graphControl;
		}

        bool isDisplayTitle = true;
		[DefaultValue(true)]
		public bool DisplayTitle
		{
			get
			{
				return isDisplayTitle;
			}
			set
			{
				if (isDisplayTitle != value)
				{
					isDisplayTitle = value;
					// Refreshing the title here makes the new setting show at once.
					setTitleByObject(SelectedObject);
				}
			}
		}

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
					// If building the editors throws, the exception message becomes the title.
					internalSetSelectedObject(value);
					setTitleByObject(selectedObject);
				}
				catch(Exception e)
				{
					setTitleByObject(e);
				}
			}
		}

		#region Object visualization
		private enum TypeKind
		{
			Simple,
			Complex
		}

		/// <summary>
		/// Tries an exact lookup first, then uses the first key that the type is assignable to.
		/// Only successful matches are cached; an unmatched type returns null.
		/// </summary>
		private static Type getInternalType(Type propertyType)
		{
		    if (typeToTypeMap.ContainsKey(propertyType))
		        return (Type) typeToTypeMap[propertyType];
		    Type found = null;
            foreach (Type type in typeToTypeMap.Keys)
            {
                if (type.IsAssignableFrom(propertyType))
                {
                    found = type;
                    break;
                }
            }
		    if (found != null)
		        typeToTypeMap[propertyType] = found;
		    return found;
		}

        static private object getNewObjectTemplate(Type propertyType)
		{
			propertyType = getInternalType(propertyType);
			object template = propertyType != null ? typeToTemplateMap[propertyType] : null;
			// A clone is returned where possible, so a pane does not share the static prototype.
			return template is ICloneable ? (template as ICloneable).Clone() : template;
		}

		private static bool isComplexProperty(Type type)
		{
			// Marker and LabelInfo count as complex; only these panes offer drill-down.
			return typeof(Marker).IsAssignableFrom(type) || typeof(LabelInfo).IsAssignableFrom(type);
		}

		static private bool isSimpleProperty(Type type)
		{
			type = getInternalType(type);
			// Simple means the type resolves to Backdrop, Line, Border or FontInfo.
			return type != null && !isComplexProperty(type);
		}

		/// <summary>
		/// Returns null for any type that does not resolve, and callers then skip that property.
		/// The flag only reaches MarkerEditor.
		/// </summary>
		private Control createPropertyEditor(Type propertyType, bool showMarkerDistanceFactor = true)
		{
			propertyType = getInternalType(propertyType);
			//======== Standard controls refinement ====================
			//Fill
			if (typeof(Backdrop) == propertyType)
			{
				return new ToolBarFillStyle(true);
			}
			//Line
			if (typeof(GrapeCity.ActiveReports.Chart.Graphics.Line) == propertyType)
			{
				return new ToolBarLineStyle(true);
			}
			//Border
			if (typeof(Border) == propertyType)
			{
				return new ToolBarBorderStyle(true);
			}
			//Font
			if (typeof(FontInfo) == propertyType)
			{
				return new ToolBarFont(true);
			}
			// marker
			if (typeof(Marker) == propertyType)
			{
				return new MarkerEditor(showMarkerDistanceFactor);
			}
			// LabelInfo
			if (typeof(LabelInfo) == propertyType)
			{
				return new ToolBarLabelInfo();
			}
			return null;
		}

		private void property_DrillDown(CustomPropertyPane sender)
		{
			object displayedObjectValue = sender.DisplayedObjectValue;
			if (displayedObjectValue != null)
			{
				// Assigning through the property rebuilds the whole pane and title for the nested
				// value.
				SelectedObject = displayedObjectValue;
			}
		}
		#endregion

		private void setTitleByObject(object obj)
		{
			string title = string.Empty;
			if (isDisplayTitle)
			{
				if (obj == null)
				{
					title = string.Format(Globalization.strings.ControlPropertiesPaneDefTitle, new object[0]);
				}
				else if (obj is Exception) // error creating data
				{ 
					title = string.Format(Globalization.strings.ControlPropertiesPaneErrText, new object[] {(obj as Exception).Message});
				}
				else
				{
					string format = "{0}: {1}";
					// These types get a title from the type name alone; all others append
					// ToString().
					if (obj is Backdrop || obj is GrapeCity.ActiveReports.Chart.Graphics.Line || obj is PlaneItem || obj is SharpGraph || obj is Marker || obj is LabelInfo)
					{
						format = "{0}";
					}
					title = string.Format(format, new object[] { GridSelection.ChartCollectionHelper.GetTitleFromName(obj.GetType().Name), obj.ToString() });
				}
			}
			panelPropertiesBox.Text = title;
		}

		private void internalSetSelectedObject(object selectedObject)
		{
			SuspendLayout();
			panelProperties.SuspendLayout();
			panelPropertiesBox.SuspendLayout();
			// change object if item
			if (selectedObject != null && selectedObject is Item && isSimpleProperty(selectedObject.GetType()))
			{
				ArrayList parents = (selectedObject as Item).InternalGetParents();
				// default chart style
				if (parents.Count == 1 && graphControl != null)
				{
					selectedObject = graphControl;
				}
				else
				{
					selectedObject = parents[0];
				}
			}
			this.selectedObject = selectedObject;

			// remove pane controls
		    int i = panelProperties.Controls.Count;
		    // Controls are removed from the end so the remaining indices stay valid.
		    while (--i >= 0)
		    {
		        panelProperties.Controls.RemoveAt(i);
		    }
			if (selectedObject is Series) // series
			{
				Series serie = selectedObject as Series;

				ChartTypeConfig config = serie.ChartConfig;
				// A series without a config produces no panes.
				for (int j=0; config != null && j<config.PropertiesTypes.Length; j++)
				{
					KeyValuePair data = config.PropertiesTypes[j];
					// The property named by the config key is looked up on the series Properties;
					// if it is not found, the type is null.
					PropertyDescriptor descriptor = serie.Properties.GetProperties().Find(data.Key, false);
					Type propertyType = descriptor != null ? descriptor.PropertyType : null;
					// The marker distance factor is offered only for Doughnut and Doughnut3D
					// series.
					Control editor = createPropertyEditor(propertyType, serie.Type == ChartType.Doughnut || serie.Type == ChartType.Doughnut3D);
					if (editor != null)
					{
						CustomPropertyPane pane = new CustomPropertyPane();
						pane.Dock = DockStyle.Top;
						if (isComplexProperty(propertyType))
						{
							pane.DrillDownAvailable = true;
							pane.DrillDown += new CustomPropertyPaneHandler(property_DrillDown);
						}
						pane.Init(getNewObjectTemplate(propertyType), editor, serie.Properties, data);
						panelProperties.Controls.Add(pane);
						// With Dock Top, bringing each new pane to the front stacks the panes top
						// to bottom in the order they were added.
						pane.BringToFront();
					}
				}
			}
			else if(selectedObject != null) // other objects
            {
                PropertyInfo[] infos = selectedObject.GetType().GetProperties();
                for(int i2=0; i2<infos.Length; i2++)
                {
                    PropertyInfo info=infos[i2];
					// A property whose editor or pane fails to set up is skipped, and the loop
					// goes on.
					try
					{
						Control editor = createPropertyEditor(info.PropertyType, true);
						if (editor != null)
						{
							CustomPropertyPane pane = new CustomPropertyPane();
							pane.Dock = DockStyle.Top;
							if (isComplexProperty(info.PropertyType))
							{
								pane.DrillDownAvailable = true;
								pane.DrillDown += new CustomPropertyPaneHandler(property_DrillDown);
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
			// Layout is resumed while the panel is hidden, then the panel is shown again.
			panelProperties.Visible = false;
			panelProperties.ResumeLayout(true);
			panelProperties.Visible = true;

			panelPropertiesBox.ResumeLayout(false);
			ResumeLayout(false);
			if (panelProperties.Controls.Count > 0)
			{
				// After the BringToFront calls, the last control in the collection is the first
				// pane added, so the view scrolls to the top pane.
				panelProperties.ScrollControlIntoView(panelProperties.Controls[panelProperties.Controls.Count - 1]);
			}
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(ObjectPropertiesPane));
			this.panelPropertiesBox = new YaPanel();
			this.panelProperties = new System.Windows.Forms.Panel();
			this.panelPropertiesBox.SuspendLayout();
			this.SuspendLayout();
			// 
			// panelPropertiesBox
			// 
			this.panelPropertiesBox.BorderColor = Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(45)))), ((int)(((byte)(150)))));
			this.panelPropertiesBox.BorderStyle = BorderStyle.FixedSingle;
			this.panelPropertiesBox.BorderWidth = 1;
			this.panelPropertiesBox.Controls.Add(this.panelProperties);
			resources.ApplyResources(this.panelPropertiesBox, "panelPropertiesBox");
			this.panelPropertiesBox.EndColor = Color.FromArgb(((int)(((byte)(3)))), ((int)(((byte)(56)))), ((int)(((byte)(147)))));
			this.panelPropertiesBox.Expandable = false;
			this.panelPropertiesBox.GradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
			this.panelPropertiesBox.Name = "panelPropertiesBox";
			this.panelPropertiesBox.PanelState = PanelState.Expanded;
			this.panelPropertiesBox.StartColor = Color.FromArgb(((int)(((byte)(89)))), ((int)(((byte)(135)))), ((int)(((byte)(214)))));
			this.panelPropertiesBox.TabStop = false;
			this.panelPropertiesBox.TitleColor = Color.White;
			this.panelPropertiesBox.TitleFont = DefaultFontFactory.GetDefaultWinFormsFont(9, FontStyle.Regular);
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
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.panelPropertiesBox.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

        /// <summary>
        /// Frees the designer components container, if one exists, before the base disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
	}
}
