using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Reflection;
using GrapeCity.ActiveReports.Chart.Win.Internal2;
using GrapeCity.ActiveReports.Chart.Win.Globalization;

namespace GrapeCity.ActiveReports.Chart.Win.Designer.Controls
{
	/// <summary>
	///  Pane that contains label with captionName and
	/// replaceable control for editing some property of object 
	/// (or subitem from custom properties).
	/// </summary>
	internal class CustomPropertyPane : UserControl
	{
		/// <summary>
		/// Header panel that hosts the use-default check box, the drill-down label and, once an
		/// Init overload runs, the attached editor control.
		/// </summary>
		private YaPanel panelControl;
		private System.Windows.Forms.CheckBox checkBoxUseDefault;
		private System.Windows.Forms.Label labelDrillDown;
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Template of new object.
		/// </summary>
		private object newObjectTemplate = null;
		/// <summary>
		/// Object which value will be edited.
		/// </summary>
		private object propertyHolderObject = null;
		/// <summary>
		/// Information about property in propertyHolderObject.
		/// </summary>
		PropertyInfo propertyInfo = null;
		/// <summary>
		/// Holder of subproperties, if pane is opened for such
		/// property editing.
		/// </summary>
		private CustomProperties customProperties = null;
		/// <summary>
		/// Victim of clearing, if shown is edited.
		/// </summary>
		private KeyValuePair propertyKey = null;
		/// <summary>
		/// Object, directly managed by property sheet.
		/// </summary>
		private object objectValue = null;
		/// <summary>
		/// Attached control
		/// </summary>
		private Control attachedControl = null;
		// flags that index modification is in progress
		private bool isSelectionChanging = false;
		/// <summary>
		/// Availablity of drill down.
		/// </summary>
		private bool isDrillDownAvailable = false;

		public CustomPropertyPane()
		{
			InitializeComponent();
			LocalizeComponent();
		}

		private void LocalizeComponent()
		{
			this.checkBoxUseDefault.Text = strings.CustomPropertyPaneCheckBoxUseDefaultText;
			this.labelDrillDown.Text = strings.CustomPropertyPaneLabelDrillDownText;
			this.panelControl.Text = strings.CustomPropertyPanePanelControlText;
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CustomPropertyPane));
			this.panelControl = new GrapeCity.ActiveReports.Chart.Win.Designer.Controls.YaPanel();
			this.checkBoxUseDefault = new System.Windows.Forms.CheckBox();
			this.labelDrillDown = new System.Windows.Forms.Label();
			this.panelControl.SuspendLayout();
			this.SuspendLayout();
			// 
			// panelControl
			// 
			this.panelControl.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(89)))), ((int)(((byte)(135)))), ((int)(((byte)(214)))));
			this.panelControl.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panelControl.BorderWidth = 1;
			this.panelControl.Controls.Add(this.checkBoxUseDefault);
			this.panelControl.Controls.Add(this.labelDrillDown);
			resources.ApplyResources(this.panelControl, "panelControl");
			this.panelControl.EndColor = System.Drawing.Color.FromArgb(((int)(((byte)(3)))), ((int)(((byte)(56)))), ((int)(((byte)(147)))));
			this.panelControl.Expandable = false;
			this.panelControl.GradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
			this.panelControl.Name = "panelControl";
			this.panelControl.PanelState = GrapeCity.ActiveReports.Chart.Win.Designer.Controls.PanelState.Expanded;
			this.panelControl.StartColor = System.Drawing.Color.FromArgb(((int)(((byte)(89)))), ((int)(((byte)(135)))), ((int)(((byte)(214)))));
			this.panelControl.TabStop = false;
			this.panelControl.TitleColor = System.Drawing.Color.White;
			this.panelControl.TitleFont = new System.Drawing.Font("Tahoma", 8F);
			// 
			// checkBoxUseDefault
			// 
			resources.ApplyResources(this.checkBoxUseDefault, "checkBoxUseDefault");
			this.checkBoxUseDefault.BackColor = System.Drawing.Color.Transparent;
			this.checkBoxUseDefault.Checked = true;
			this.checkBoxUseDefault.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBoxUseDefault.ForeColor = System.Drawing.Color.White;
			this.checkBoxUseDefault.Name = "checkBoxUseDefault";
			this.checkBoxUseDefault.UseVisualStyleBackColor = false;
			this.checkBoxUseDefault.CheckedChanged += new System.EventHandler(this.checkBoxUseDefault_CheckedChanged);
			// 
			// labelDrillDown
			// 
			resources.ApplyResources(this.labelDrillDown, "labelDrillDown");
			this.labelDrillDown.BackColor = System.Drawing.Color.Transparent;
			this.labelDrillDown.Cursor = System.Windows.Forms.Cursors.Hand;
			this.labelDrillDown.ForeColor = System.Drawing.Color.LightCyan;
			this.labelDrillDown.Name = "labelDrillDown";
			this.labelDrillDown.Click += new System.EventHandler(this.labelDrillDown_Click);
			// 
			// CustomPropertyPane
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.panelControl);
			this.Name = "CustomPropertyPane";
			this.panelControl.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Availability of drill down.
		/// </summary>
		public bool DrillDownAvailable
		{
			// Drill-down is offered only when this flag is set and the use-default box is
			// unchecked; the setter and the check box handler both keep that rule.
			get { return isDrillDownAvailable; }
			set
			{
				isDrillDownAvailable = value;
				labelDrillDown.Visible = isDrillDownAvailable 
					&& !checkBoxUseDefault.Checked;
			}
		}

		/// <summary>
		/// Initializes control editing of property of propertyHolderObject object.
		/// </summary>
		/// <param name="control">
		/// Editor of property [must same property type and automatically if value 
		/// of property is same to default value must convert value to default for
		/// returned types].
		/// </param>
		/// <param name="propertyHolderObject">Object, holded property.</param>
		/// <param name="propertyInfo">
		/// Property of propertHolderObject object for editing.
		/// </param>
		public void Init( object newObjectTemplate,
			System.Windows.Forms.Control control, object propertyHolderObject,
			System.Reflection.PropertyInfo propertyInfo )
		{
			// The template is stored before argument checks, so a throwing call still replaces the
			// previous template.
			this.newObjectTemplate = newObjectTemplate;
			if( control == null )
			{
				throw new ArgumentNullException( "control" );
			}
			if( propertyHolderObject == null )
			{
				throw new ArgumentNullException( "propertyHolderObject" );
			}
			if( propertyInfo == null )
			{
				throw new ArgumentNullException( "propertyInfo" );
			}

			// Each Init overload clears the other two sources, so DisplayedObjectValue reads and
			// writes exactly one of them.
			customProperties = null;
			propertyKey = null;
			this.propertyHolderObject = propertyHolderObject;
			this.propertyInfo = propertyInfo;
			objectValue = null;

			internalInit( propertyInfo.Name, control, DisplayedObjectValue );
		}

		/// <summary>
		/// Initializes control editing of value in custom properties.
		/// </summary>
		/// <param name="control">
		/// Editor of property.
		/// </param>
		/// <param name="customProperties">
		/// Holds edited value in key.
		/// </param>
		/// <param name="propertyKey">
		/// Key for edited value in custom properties.
		/// </param>
		public void Init( object newObjectTemplate,
			System.Windows.Forms.Control control, CustomProperties customProperties,
			KeyValuePair propertyKey )
		{
			// As in the other overload, the template is replaced before the arguments are
			// validated.
			this.newObjectTemplate = newObjectTemplate;
			if( control == null )
			{
				throw new ArgumentNullException( "control" );
			}
			if( customProperties == null )
			{
				throw new ArgumentNullException( "customProperties" );
			}
			if( propertyKey == null )
			{
				throw new ArgumentNullException( "propertyKey" );
			}

			this.customProperties = customProperties;
			this.propertyKey = propertyKey;
			propertyHolderObject = null;
			propertyInfo = null;
			objectValue = null;

			internalInit( propertyKey.Key, control, DisplayedObjectValue );
		}

		/// <summary>
		/// Initializes control editing of object directly.
		/// </summary>
		public void Init( System.Windows.Forms.Control control, object objectValue, string objectTypeName )
		{
			// Direct object editing never has a template, so a null displayed value leaves the
			// pane disabled.
			newObjectTemplate = null;
			if( control == null )
			{
				throw new ArgumentNullException( "control" );
			}
			if( objectValue == null )
			{
				throw new ArgumentNullException( "objectValue" );
			}

			customProperties = null;
			propertyKey = null;
			propertyHolderObject = null;
			propertyInfo = null;
			this.objectValue = objectValue;

			internalInit( objectTypeName, control, DisplayedObjectValue );
		}

		public void Init( string propertyName, System.Windows.Forms.Control control )
		{
		}

		/// <summary>
		/// Retrieves and sets value of initialized editing object property.
		/// </summary>
		public object DisplayedObjectValue
		{
			// Sources are tried in order: custom-property key, then reflected property, then the
			// directly edited object.
			get
			{
				if( customProperties != null && propertyKey != null )
				{
					return customProperties[propertyKey.Key];
				}
				else if( propertyInfo != null )
				{
					if( this.propertyHolderObject != null )
					{
						return propertyInfo.GetValue( propertyHolderObject, null );
					}
				}
				return objectValue;
			}
			set
			{
				// Setting null through the custom-property key is how checking use-default clears
				// the stored value.
				if( customProperties != null && propertyKey != null )
				{
					customProperties[propertyKey.Key] = value;
					return;
				}
				else if( propertyInfo != null )
				{
					if( propertyHolderObject != null )
					{
						propertyInfo.SetValue( propertyHolderObject, value, null );
						return;
					}
				}
				objectValue = value;
			}
		}

		/// <summary>
		/// Performs initializing of panel content after all inputs are done.
		/// </summary>
		private void internalInit( string propertyName, System.Windows.Forms.Control control, object displayedObject )
		{
			// Set first so that setting checkBoxUseDefault.Checked below does not run the
			// CheckedChanged handler and write back to the edited value.
			this.isSelectionChanging = true;
			this.attachedControl = control;

			this.panelControl.Text = GridSelection.ChartCollectionHelper.GetTitleFromName( propertyName );

			// Editor is implementing protocol for correct setting
			// of value from DisplayingObjectValue property
			IDisplayedObjectHost friendlyValue = control as IDisplayedObjectHost;
			// A control that does not implement IDisplayedObjectHost always counts as undefined:
			// the default box is checked and the pane stays enabled only with a template.
			bool isDefinedValue = false;
			if( friendlyValue != null )
			{
				friendlyValue.DisplayedObject = displayedObject;
				isDefinedValue = friendlyValue.DisplayedObject != null;
			}

			// The use-default switch is shown only for custom-property editing; other modes rely
			// on the Enabled state alone.
			this.checkBoxUseDefault.Visible = customProperties != null;
			this.checkBoxUseDefault.Checked = !isDefinedValue;

			labelDrillDown.Visible = isDrillDownAvailable && isDefinedValue;
			// With no value and no template there is nothing to edit, so the pane is disabled and
			// collapsed below.
			this.Enabled = isDefinedValue || newObjectTemplate != null;

			panelControl.SuspendLayout();
			// Removing anothers controls in panel except checkBox
			foreach( System.Windows.Forms.Control c in panelControl.Controls )
			{
				if( c != checkBoxUseDefault && c != labelDrillDown )
				{
					panelControl.Controls.Remove( c );
				}
			}
			// Height is the panel's non-client part plus the editor height plus dock padding,
			// computed before the editor is docked. Example: panel 60, display area 40, editor 21,
			// padding 2 and 2 give 45.
			this.Height = panelControl.Height - panelControl.DisplayRectangle.Height
				+ control.Height + this.DockPadding.Top + this.DockPadding.Bottom;
			if( control != null )
			{
				panelControl.Controls.Add( control );
				control.Dock = DockStyle.Fill;
			}

			// A disabled pane is shrunk and resized to the shrunk panel height, overriding the
			// height computed above.
			PanelState expectedState = (this.Enabled ? PanelState.Expanded : PanelState.Collapsed);
			if( expectedState != panelControl.PanelState )
			{
				this.SuspendLayout();
				panelControl.PanelState = expectedState;
				this.Height = panelControl.Height + this.DockPadding.Top + this.DockPadding.Bottom;
				this.ResumeLayout( true );
			}
			panelControl.ResumeLayout( true );

			this.isSelectionChanging = false;
		}

		/// <summary>
		/// Handles modifications of checkBoxUseDefault.
		/// </summary>
		private void checkBoxUseDefault_CheckedChanged( object sender, EventArgs e )
		{
			// Ignores the Checked change made programmatically by internalInit.
			if( this.isSelectionChanging )
			{
				return;
			}

			bool isEnabled = !(sender as CheckBox).Checked;
			// Read before any change so that unchecking writes null only when a value is actually
			// stored.
			object oldObjectValue = DisplayedObjectValue;
			
			// Enabling or disabling of editing control
			if( isEnabled )
			{
				// If edited value soon must be available, it's
				// also necessary initialize editing control by some
				// value
				object newObjectValue = null;
				IDisplayedObjectHost friendlyValue = attachedControl as
					IDisplayedObjectHost;
				if( friendlyValue != null )
				{
					newObjectValue = friendlyValue.DisplayedObject;
					if( newObjectValue == null )
					{
						// Item templates are cloned so that each edited value is a separate
						// instance; other templates are used as they are.
						newObjectValue = (newObjectTemplate is Item)
							?(newObjectTemplate as Item).Clone()
							:newObjectTemplate;
						friendlyValue.DisplayedObject = newObjectValue;
					}
				}
				// A host whose DisplayedObject is still null, or an attached control that is not a
				// host, writes null here.
				DisplayedObjectValue = newObjectValue;
			}
			else if( oldObjectValue != null )
			{
				DisplayedObjectValue = null;
			}

			// Assumes an Init overload ran first; attachedControl is null before that.
			attachedControl.Enabled = isEnabled;
			// ... and making basic controls visible
			labelDrillDown.Visible = isDrillDownAvailable && isEnabled;
		}

		#region DrillDown
		/// <summary>
		/// On drill down perform.
		/// </summary>
		public event CustomPropertyPaneHandler DrillDown;

		private void labelDrillDown_Click( object sender, EventArgs e )
		{
			// Raised only when a handler is attached and drill-down is currently available.
			if( DrillDown != null )
			{
				if( DrillDownAvailable )
				{
					DrillDown( this );
				}
			}
		}
		#endregion

	}
}
