/*
 * Hosts one property editor control inside a titled, collapsible gradient panel and binds it to a
 * value kept in one of three stores: a CustomProperties entry, a reflected property on a holder
 * object, or a standalone object. An Init overload records the store, and DisplayedObjectValue
 * reads and writes through it. internalInit then attaches the editor, pushes the value into it
 * when it implements IDisplayedObjectHolder, and sizes the pane. The use-default checkbox clears
 * the value or fills it from the editor or a template, and the drill-down label raises DrillDown.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Data;
using System.Windows.Forms;
using System.Reflection;
using GrapeCity.ActiveReports.Chart.Win.Dpi;
using GrapeCity.ActiveReports.Chart.Win.Globalization;

namespace GrapeCity.ActiveReports.Chart.Win.Designer.Controls
{
    internal class CustomPropertyPane : System.Windows.Forms.UserControl
    {
        YaPanel panelControl;
        private System.Windows.Forms.CheckBox checkBoxUseDefault;
        private System.Windows.Forms.Label labelDrillDown;
        /// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
        /// <summary>
        /// Used to create a value when the default box is unchecked and the editor holds nothing;
        /// an Item template is cloned so each property gets its own copy.
        /// </summary>
        object newObjectTemplate = null;
        object propertyHolderObject = null; // bottom level object which holds the property
        PropertyInfo propertyInfo = null;
        CustomProperties customProperties = null;
        KeyValuePair propertyKey = null;
        object objectValue = null; // temporary holder of the chart area property value
        Control attachedControl = null;
        /// <summary>
        /// True while internalInit sets the checkbox, so checkBoxUseDefault_CheckedChanged ignores
        /// that change and does not write to the property.
        /// </summary>
        bool isSelectionChanging = false;
        bool isDrillDownAvailable = false;

        public CustomPropertyPane()
        {
            InitializeComponent();
            LocalizeComponent();
        }

        private void LocalizeComponent()
        {
            checkBoxUseDefault.Text = strings.DefaultValue;
            labelDrillDown.Text = strings.DrillDown;
            panelControl.Text = strings.HelpEditProperty;
        }

        /// <summary>
		/// Clean up any resources being used.
		/// </summary>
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

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(CustomPropertyPane));
            this.panelControl = new YaPanel();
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
            resources.ApplyResources(this.panelControl, ((string)(("panelControl"))));
            this.panelControl.EndColor = System.Drawing.Color.FromArgb(((int)(((byte)(3)))), ((int)(((byte)(56)))), ((int)(((byte)(147)))));
            this.panelControl.Expandable = false;
            this.panelControl.GradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
            this.panelControl.Name = ((string)(("panelControl")));
            this.panelControl.PanelState = PanelState.Expanded;
            this.panelControl.StartColor = System.Drawing.Color.FromArgb(((int)(((byte)(89)))), ((int)(((byte)(135)))), ((int)(((byte)(214)))));
            this.panelControl.TabStop = false;
            this.panelControl.TitleColor = System.Drawing.Color.White;
            this.panelControl.TitleFont = new System.Drawing.Font(((string)("Verdana")), 8F);
            // 
            // checkBoxUseDefault
            // 
            resources.ApplyResources(this.checkBoxUseDefault, ((string)(("checkBoxUseDefault"))));
            this.checkBoxUseDefault.BackColor = System.Drawing.Color.Transparent;
            this.checkBoxUseDefault.Checked = true;
            this.checkBoxUseDefault.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxUseDefault.ForeColor = System.Drawing.Color.White;
            this.checkBoxUseDefault.Name = ((string)(("checkBoxUseDefault")));
            this.checkBoxUseDefault.UseVisualStyleBackColor = false;
            this.checkBoxUseDefault.CheckedChanged += new System.EventHandler(this.checkBoxUseDefault_CheckedChanged);
            // 
            // labelDrillDown
            // 
            resources.ApplyResources(this.labelDrillDown, ((string)(("labelDrillDown"))));
            this.labelDrillDown.BackColor = System.Drawing.Color.Transparent;
            this.labelDrillDown.Cursor = System.Windows.Forms.Cursors.Hand;
            this.labelDrillDown.ForeColor = System.Drawing.Color.LightCyan;
            this.labelDrillDown.Name = ((string)(("labelDrillDown")));
            this.labelDrillDown.Click += new System.EventHandler(this.labelDrillDown_Click);
            // 
            // CustomPropertyPane
            // 
            resources.ApplyResources(this, ((string)(("$this"))));
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.panelControl);
            this.Name = ((string)(("CustomPropertyPane")));
            this.panelControl.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Setting this refreshes the label at once, and it shows only while the default box is
        /// unchecked.
        /// </summary>
        public bool DrillDownAvailable
        {
            set
            {
                isDrillDownAvailable = value;
                labelDrillDown.Visible = isDrillDownAvailable && !checkBoxUseDefault.Checked;
            }
            get
            {
                return isDrillDownAvailable;
            }
        }

         /// <summary>
         /// Binds to a property read and written by reflection on propertyHolderObject. The other
         /// stores are cleared so DisplayedObjectValue picks this one.
         /// </summary>
         public void Init(object newObjectTemplate, System.Windows.Forms.Control control, object propertyHolderObject, PropertyInfo propertyInfo)
         {
             this.newObjectTemplate = newObjectTemplate;
             if (control == null)
             {
                 throw new ArgumentNullException(strings.PropertyEditorControl);
             }
             if (propertyHolderObject == null)
             {
                 throw new ArgumentNullException("propertyHolderObject");
             }
             if (propertyInfo == null)
             {
                 throw new ArgumentNullException("propertyInfo");
             }
             this.customProperties = null;
             this.propertyKey = null;
             this.propertyHolderObject = propertyHolderObject;
             this.propertyInfo = propertyInfo;
             this.objectValue = null;
             internalInit(propertyInfo.Name, control, DisplayedObjectValue);
         }

        /// <summary>
        /// Binds to the entry propertyKey.Key in customProperties, the only store for which the
        /// use-default checkbox is shown.
        /// </summary>
        public void Init(object newObjectTemplate, System.Windows.Forms.Control control, CustomProperties customProperties, KeyValuePair propertyKey)
        {
            this.newObjectTemplate = newObjectTemplate;
            if (control == null)
            {
                throw new ArgumentNullException(strings.PropertyEditorControl);
            }
            if (customProperties == null)
            {
                throw new ArgumentNullException("customProperties");
            }
            if (propertyKey == null)
            {
                throw new ArgumentNullException("propertyKey");
            }
            this.customProperties = customProperties;
            this.propertyKey = propertyKey;
            this.propertyHolderObject = null;
            this.propertyInfo = null;
            this.objectValue = null;
            internalInit(propertyKey.Key, control, DisplayedObjectValue);
        }

        /// <summary>
        /// No template is kept, so the pane is enabled only if the editor reports a non-null
        /// displayed object.
        /// </summary>
        public void Init(System.Windows.Forms.Control control, object objectValue, string objectTypeName)
        {
            newObjectTemplate = null;
            if (control == null)
            {
                throw new ArgumentNullException(strings.PropertyEditorControl);
            }
            if (objectValue == null)
            {
                throw new ArgumentNullException("objectValue");
            }
            this.customProperties = null;
            this.propertyKey = null;
            this.propertyHolderObject = null;
            this.propertyInfo = null;
            this.objectValue = objectValue;
            internalInit(objectTypeName, control, DisplayedObjectValue);
        }

		public void Init(string propertyName, System.Windows.Forms.Control control)
        {
        }

        /// <summary>
		/// Sets or returns the object in the displayed
		/// </summary>
        public object DisplayedObjectValue
        {
            // A custom-property binding wins over a reflected one, and objectValue is used only
            // when neither pair is fully set.
            get
            {
                if (customProperties != null && propertyKey != null)
                {
                    return customProperties[propertyKey.Key];
                }
                else if (propertyInfo != null && propertyHolderObject != null)
                {
                    return propertyInfo.GetValue(propertyHolderObject, null);
                }
                else
                {
                    return objectValue;
                }
            }
            // Uses the same store order as the getter. Writing null here is how checking the
            // default box resets a custom or reflected value.
            set
            {
                if (customProperties != null && propertyKey != null)
                {
                    customProperties[propertyKey.Key] = value;
                }
                else if (propertyInfo != null && propertyHolderObject != null)
                {
                    propertyInfo.SetValue(propertyHolderObject, value, null);
                }
                else
                {
                    objectValue = value;
                }
            }
        }

        /// <summary>
        /// initializes property editing control with the given object. 
        /// </summary>
        /// <param name="propertyName"></param>
        /// <param name="control"></param>
        private void internalInit(string propertyName, Control control, object displayedObject)
        {
            isSelectionChanging = true;
            this.attachedControl = control;
            // For example, a property named BorderColor gets the title "Border Color".
            panelControl.Text = UiHelpers.SplitCamelCase(propertyName);
            IDisplayedObjectHolder csp = control as IDisplayedObjectHolder;
            bool isDisplayedObject = false;
            if (csp != null)
            {
                csp.DisplayedObject = displayedObject;
                // Read back from the editor rather than testing displayedObject, so the editor
                // decides whether it holds a value.
                isDisplayedObject = csp.DisplayedObject != null;
            }

            // add checkbox "use default value"
            checkBoxUseDefault.Visible = customProperties != null;
            // No displayed value means the property is at its default.
            checkBoxUseDefault.Checked = !isDisplayedObject;
            labelDrillDown.Visible = isDrillDownAvailable && isDisplayedObject;
            // With no value and no template there is nothing to edit or create, so the pane is
            // disabled and, below, collapsed.
            Enabled = isDisplayedObject || newObjectTemplate != null;
            panelControl.SuspendLayout();
            // Removes the editor attached by an earlier Init, keeping only the checkbox and the
            // label.
            foreach (Control controlTemp in panelControl.Controls)
            {
                if (controlTemp != checkBoxUseDefault && controlTemp != labelDrillDown)
                {
                    panelControl.Controls.Remove(controlTemp);
                }
            }
            // The panel's chrome is its height minus its display area, plus the editor. For
            // example, a 100 panel with an 80 display area, a 60 editor and no padding gives 100 -
            // 80 + 60 = 80.
            Height = panelControl.Height - panelControl.DisplayRectangle.Height + control.Height + DockPadding.Top + DockPadding.Bottom;
            if (control != null)
            {
                panelControl.Controls.Add(control);
                control.Dock = DockStyle.Fill;
            }
            // Changing PanelState changes panelControl.Height, so the pane's own height is
            // recomputed from it.
            PanelState panelState = Enabled ? PanelState.Expanded : PanelState.Collapsed;
            if (panelState != panelControl.PanelState)
            {
                SuspendLayout();
                panelControl.PanelState = panelState;
                Height = panelControl.Height + DockPadding.Top + DockPadding.Bottom;
                ResumeLayout(true);
            }
            panelControl.ResumeLayout(true);
            isSelectionChanging = false;
        }

        /// <summary>
        /// Handles clicking on checkBoxUseDefault
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void checkBoxUseDefault_CheckedChanged(object sender, System.EventArgs e)
        {
            if (isSelectionChanging)
            {
                return;
            }
            // Unchecked means the user wants a non-default value, so the editor will be enabled.
            bool enabled = !(sender as System.Windows.Forms.CheckBox).Checked;
            object oldDisplayedObject = DisplayedObjectValue;
            if (enabled)
            {
                object newObject = null;
                IDisplayedObjectHolder csp = attachedControl as IDisplayedObjectHolder;
                if (csp != null)
                {
                    newObject = csp.DisplayedObject;
                    if (newObject == null)
                    {
                        // The editor has no value yet, so a new one comes from the template. A
                        // template that is not an Item is shared as is, and a null template leaves
                        // newObject null.
                        newObject = newObjectTemplate is Item ? ((Item)newObjectTemplate).Clone() : newObjectTemplate;
                        csp.DisplayedObject = newObject;
                    }
                }
                // If the attached control is not an IDisplayedObjectHolder, newObject stays null
                // and null is written.
                DisplayedObjectValue = newObject;
            }
            else
            {
                // Skips the write when the value is already null.
                if (oldDisplayedObject != null)
                {
                    DisplayedObjectValue = null;
                }
            }
            attachedControl.Enabled = enabled;
            labelDrillDown.Visible = isDrillDownAvailable && enabled;
        }
        private void labelDrillDown_Click(object sender, System.EventArgs e)
        {
            // The event is raised only while drill-down is available, whatever the label's
            // visibility.
            if (DrillDown != null && DrillDownAvailable)
            {
                DrillDown(this);
            }
        }
        public event PropertyPaneHandler DrillDown = null;
    }
}
