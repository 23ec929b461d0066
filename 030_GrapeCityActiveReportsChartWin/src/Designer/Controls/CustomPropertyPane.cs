/*
 * Hosts an editor control inside a titled, collapsible panel and binds it to one value. The value
 * can come from a property on a holder object read by reflection, from an entry in a
 * CustomProperties collection, or from a standalone object. Each Init overload records one source
 * and clears the others, and DisplayedObjectValue then reads and writes through whichever source
 * is set. internalInit hands the current value to the editor when it implements IDisplayHost,
 * swaps the editor into the panel and sizes the pane. The use-default check box switches between a
 * null value and an object taken from the editor or the template, and the drill-down label raises
 * DrillDown.
 */
using System;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using System.Windows.Forms.Design.Behavior;
using GrapeCity.ActiveReports.Chart.Win.Globalization;
using GrapeCity.ActiveReports.Chart.Win.GridSelection;

namespace GrapeCity.ActiveReports.Chart.Win.Designer.Controls
{
	internal class CustomPropertyPane : UserControl
	{
		/// <summary>
		/// Builds the child controls first, because LocalizeComponent writes to fields that
		/// InitializeComponent creates.
		/// </summary>
		public CustomPropertyPane()
		{
			InitializeComponent();
			LocalizeComponent();
		}

		/// <summary>
		/// Replaces the resource texts with ResourceStrings values; internalInit later overwrites
		/// panelControl.Text with the title of the bound property.
		/// </summary>
		private void LocalizeComponent()
		{
			checkBoxUseDefault.Text = ResourceStrings.UseDefault;
			labelDrillDown.Text = ResourceStrings.DrillDown;
			panelControl.Text = ResourceStrings.Custom;
		}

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



		#region Windows Form Designer generated code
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
		/// Setting this shows the drill-down label only while the check box is cleared, that is,
		/// while a non-default value is in use.
		/// </summary>
		public bool DrillDownAvailable
		{
			get
			{
				return isDrillDownAvailable;
			}
			set
			{
				isDrillDownAvailable = value;
				labelDrillDown.Visible = isDrillDownAvailable && !checkBoxUseDefault.Checked;
			}
		}

		/// <summary>
		/// Binds to a property read and written by reflection on propertyHolderObject;
		/// customProperties and propertyKey are cleared because DisplayedObjectValue tests that
		/// source first.
		/// </summary>
		public void Init(object newObjectTemplate, Control control, object propertyHolderObject, PropertyInfo propertyInfo)
		{
			this.newObjectTemplate = newObjectTemplate;
			if (control == null)
			{
				throw new ArgumentNullException("control");
			}
			if (propertyHolderObject == null)
			{
				throw new ArgumentNullException("propertyHolderObject");
			}
			if (propertyInfo == null)
			{
				throw new ArgumentNullException("propertyInfo");
			}
			customProperties = null;
			propertyKey = null;
			this.propertyHolderObject = propertyHolderObject;
			this.propertyInfo = propertyInfo;
			objectValue = null;
			internalInit(propertyInfo.Name, control, DisplayedObjectValue);
		}

		/// <summary>
		/// Binds to the entry propertyKey.Key of a CustomProperties collection; this is the only
		/// source that makes the use-default check box visible (see internalInit).
		/// </summary>
		public void Init(object newObjectTemplate, Control control, CustomProperties customProperties, KeyValuePair propertyKey)
		{
			this.newObjectTemplate = newObjectTemplate;
			if (control == null)
			{
				throw new ArgumentNullException("control");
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
			propertyHolderObject = null;
			propertyInfo = null;
			objectValue = null;
			internalInit(propertyKey.Key, control, DisplayedObjectValue);
		}

		/// <summary>
		/// Binds to a standalone value kept in objectValue, with objectTypeName used only for the
		/// title; the template is cleared, so the pane is disabled whenever the editor reports no
		/// object.
		/// </summary>
		public void Init(Control control, object objectValue, string objectTypeName)
		{
			newObjectTemplate = null;
			if (control == null)
			{
				throw new ArgumentNullException("control");
			}
			if (objectValue == null)
			{
				throw new ArgumentNullException("objectValue");
			}
			customProperties = null;
			propertyKey = null;
			propertyHolderObject = null;
			propertyInfo = null;
			this.objectValue = objectValue;
			internalInit(objectTypeName, control, DisplayedObjectValue);
		}

		public void Init(string propertyName, Control control)
		{
		}

		/// <summary>
		/// Resolves in order: collection entry, then reflected property (only when a holder is
		/// set), then objectValue. For example, after the reflection overload a set calls
		/// propertyInfo.SetValue on the holder and leaves objectValue null.
		/// </summary>
		public object DisplayedObjectValue
		{
			get
			{
				if (customProperties != null && propertyKey != null)
				{
					return customProperties[propertyKey.Key];
				}
				if (propertyInfo != null)
				{
					if (propertyHolderObject != null)
					{
						return propertyInfo.GetValue(propertyHolderObject, null);
					}
				}
				return objectValue;
			}
			set
			{
				if (customProperties != null && propertyKey != null)
				{
					customProperties[propertyKey.Key] = value;
					return;
				}
				if (propertyInfo != null)
				{
					if (propertyHolderObject != null)
					{
						propertyInfo.SetValue(propertyHolderObject, value, null);
						return;
					}
				}
				objectValue = value;
			}
		}

		/// <summary>
		/// isSelectionChanging stays raised for the whole method, so setting
		/// checkBoxUseDefault.Checked below does not run the CheckedChanged handler and write a
		/// value back.
		/// </summary>
		private void internalInit(string propertyName, Control control, object displayedObject)
		{
			isSelectionChanging = true;
			attachedControl = control;
			panelControl.Text = GridSelection.ChartCollectionHelper.GetTitleFromName(propertyName);
			bool showCheckBox = false;
			IDisplayHost displayed = control as IDisplayHost;
			if (displayed != null)
			{
				displayed.DisplayedObject = displayedObject;
				// True when the editor still holds an object after the assignment; an editor that
				// is not an IDisplayHost leaves it false.
				showCheckBox = displayed.DisplayedObject != null;
			}
			checkBoxUseDefault.Visible = customProperties != null;
			// Checked means "use default", so it is the inverse of whether the editor shows an
			// object.
			checkBoxUseDefault.Checked = !showCheckBox;
			labelDrillDown.Visible = isDrillDownAvailable && showCheckBox;
			// With a template the pane stays usable even with no value, because clearing the check
			// box can then create an object from it.
			Enabled = showCheckBox || newObjectTemplate != null;
			panelControl.SuspendLayout();
			// Drops the editor from any earlier Init, so only the check box, the label and the new
			// editor remain.
			foreach (Control childControl in panelControl.Controls)
			{
				if (childControl != checkBoxUseDefault && childControl != labelDrillDown)
				{
					panelControl.Controls.Remove(childControl);
				}
			}
			// Height is the panel chrome (panel height minus its display area) plus the editor
			// height and dock padding. Example: a 120-high panel with a 100-high display area, a
			// 60-high editor and zero padding gives 20 + 60 = 80.
			Height = panelControl.Height - panelControl.DisplayRectangle.Height + control.Height + DockPadding.Top + DockPadding.Bottom;
			if (control != null)
			{
				panelControl.Controls.Add(control);
				control.Dock = DockStyle.Top;
			}
			// A disabled pane collapses; when the state changes, the height is recomputed from the
			// panel's new height, replacing the value set above.
			PanelState newState = Enabled ? PanelState.Expanded : PanelState.Collapsed;
			if (newState != panelControl.PanelState)
			{
				this.SuspendLayout();
				panelControl.PanelState = newState;
				Height = panelControl.Height + DockPadding.Top + DockPadding.Bottom;
				this.ResumeLayout();
			}
			panelControl.ResumeLayout();
			isSelectionChanging = false;
		}

		/// <summary>
		/// Ignored during internalInit. Clearing the box stores the editor's object, or a new one
		/// made from the template (Item templates are cloned rather than stored). Checking it
		/// stores null, but only when a value exists.
		/// </summary>
		private void checkBoxUseDefault_CheckedChanged(object sender, EventArgs e)
		{
			if (isSelectionChanging)
			{
				return;
			}
			bool state = !(sender as CheckBox).Checked;
			object value = DisplayedObjectValue;
			if (state)
			{
				object displayedObject = null;
				IDisplayHost displayed = attachedControl as IDisplayHost;
				if (displayed != null)
				{
					displayedObject = displayed.DisplayedObject;
					if (displayedObject == null)
					{
						displayedObject = newObjectTemplate is Item ? (newObjectTemplate as Item).Clone() : newObjectTemplate;
						displayed.DisplayedObject = displayedObject;
					}
				}
				DisplayedObjectValue = displayedObject;
			}
			else if (value != null)
			{
				DisplayedObjectValue = null;
			}
			// The editor is editable only while a non-default value is in use.
			attachedControl.Enabled = state;
			labelDrillDown.Visible = isDrillDownAvailable && state;
		}

		/// <summary>
		/// Raises DrillDown, with this pane as sender, only when a handler is attached and
		/// drill-down is available.
		/// </summary>
		private void labelDrillDown_Click(object sender, EventArgs e)
		{
			if (onDrillDown != null)
			{
				if (DrillDownAvailable)
				{
					onDrillDown(this);
				}
			}
		}

		private YaPanel panelControl;
		private CheckBox checkBoxUseDefault;
		private Label labelDrillDown;

		/// <summary>
		/// Supplies the object created when the use-default box is cleared and the editor holds
		/// nothing.
		/// </summary>
		private object newObjectTemplate;
		private object propertyHolderObject;
		private PropertyInfo propertyInfo;
		private CustomProperties customProperties;
		private KeyValuePair propertyKey;
		private object objectValue;
		private System.ComponentModel.Container components;

		private Control attachedControl;
		/// <summary>
		/// True while internalInit runs; it suppresses the CheckedChanged handler.
		/// </summary>
		private bool isSelectionChanging;
		private bool isDrillDownAvailable;

		private PropertyPaneEventHandler onDrillDown;
		/// <summary>
		/// Event is invoked when drill down clicked. The even sender parameter is current CustomPropertyPane.
		/// </summary>
		public event PropertyPaneEventHandler DrillDown
		{
			add
			{
				// Compare-and-swap loop: builds the combined delegate from a snapshot and retries
				// until onDrillDown still equals that snapshot at the moment of the swap.
				PropertyPaneEventHandler origin;
				PropertyPaneEventHandler comparand;
				do
				{
					origin = onDrillDown;
					PropertyPaneEventHandler update = origin + value;
					comparand = System.Threading.Interlocked.CompareExchange(ref onDrillDown, update, origin);
				} while (origin != comparand);
			}

			remove
			{
				// Same retry loop, but it removes the handler.
				PropertyPaneEventHandler origin;
				PropertyPaneEventHandler comparand;
				do
				{
					origin = onDrillDown;
					PropertyPaneEventHandler update = origin - value;
					comparand = System.Threading.Interlocked.CompareExchange(ref onDrillDown, update, origin);
				} while (origin != comparand);
			}
		}
	}
}
