/*
 * A WinForms toolbar that edits the style, weight and colour of one attached Line, with an
 * optional template style picker in front of those editors. AttachObject stores the line and
 * pushes its values into the editors while suppressUpdateData is set, so the change handlers only
 * refresh the editors' state. After that, each user edit writes straight into the attached Line
 * and calls OnObjectChanged on the style picker. Choosing a template copies its three values into
 * the current line and shows them again.
 */
using System;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Chart.Graphics;
using GrapeCity.ActiveReports.Chart.Win.Designer;
using GrapeCity.ActiveReports.Chart.Win.Designer.ToolBtns;
using GrapeCity.ActiveReports.Chart.Win.Globalization;
using GrapeCity.ActiveReports.Chart.Win.Internal2;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;

namespace GrapeCity.ActiveReports.Chart.Win.Designer.Toolbars
{
	internal class ToolBarLineStyle : UserControl, IDisplayedObjectHost
	{
		private ChooseLineStyleToolBtn dropDownLineStyle;

		private ChooseLineWeightToolBtn dropDownLineWeight;

		private ToolStripSeparator tb1Sep1;

		private ToolStripSeparator tb1Sep2;

		private ToolStripSeparator tb1Sep3;

		private ToolStripSeparator tb1Sep4;

		private ToolStrip tbarLineStyle;

		private ToolStripDropDownButton chooseStyleDropDownButton;

		private StylePickerToolBtn dropDownChooseStyle = new StylePickerToolBtn();

		private ToolStripDropDownButton lineColorDropDownButton;

		private ChooseColorToolBtn dropDownLineColor = new ChooseColorToolBtn();

		private Container components;

		private Label labelStyle;

		/// <summary>
		/// Starts as a new Line, so the change handlers have an object to write to until
		/// AttachObject replaces it.
		/// </summary>
		private Line currentLine = new Line();

		/// <summary>
		/// Set only while AttachObject runs, so the handlers it triggers update enabled state and
		/// previews without writing the shown values back into the line.
		/// </summary>
		private bool suppressUpdateData;

		public bool IsStyleAvailable
		{
			get
			{
				return chooseStyleDropDownButton.Visible;
			}
			set
			{
				// The label and the picker button are shown or hidden together, while the getter
				// reads only the button.
				chooseStyleDropDownButton.Visible = (labelStyle.Visible = value);
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public object DisplayedObject
		{
			get
			{
				return currentLine;
			}
			set
			{
				// A null value keeps the button text but still reaches AttachObject, which
				// disables the whole strip.
				if (value != null)
				{
					chooseStyleDropDownButton.Text = string.Empty;
				}
				AttachObject(value as Line);
			}
		}

		public ToolBarLineStyle()
			: this(isStyleAvailable: false)
		{
		}

		public ToolBarLineStyle(bool isStyleAvailable)
		{
			// Must run before LocalizeComponent and the wiring below, because it creates the
			// controls they use.
			InitializeComponent();
			LocalizeComponent();
			tbarLineStyle.Renderer = new Dpi.ToolBarRenderer();
			dropDownChooseStyle.StyleChanged += chooseStyle_StyleChanged;
			chooseStyleDropDownButton.DropDown = dropDownChooseStyle;
			// The colour button opens the colour picker, and a picked colour is stored like the other values.
			dropDownLineColor.Control.Picked += new ItemEventHandler(LineColor_Picked);
			lineColorDropDownButton.DropDown = dropDownLineColor;
			// The strip gets an image list whose image size is 1 by 16 pixels, and no images are
			// added to it here.
			ImageList imageList = new ImageList();
			imageList.ImageSize = new Size(1, 16);
			tbarLineStyle.ImageList = imageList;
			// When false, visibility stays as the designer resources set it in
			// InitializeComponent.
			if (isStyleAvailable)
			{
				IsStyleAvailable = true;
			}
		}

		private void LocalizeComponent()
		{
			chooseStyleDropDownButton.ToolTipText = strings.ToolBarLineStyleChooseStyleToolTipText;
			chooseStyleDropDownButton.Font = DefaultFontFactory.DefaultWinFormsFont;
			labelStyle.Text = strings.ToolBarLineStyleLabelStyleText;
			labelStyle.Font = DefaultFontFactory.DefaultWinFormsFont;
			lineColorDropDownButton.Text = strings.ToolBarLineStyleTbLineColorText;
			lineColorDropDownButton.Font = DefaultFontFactory.DefaultWinFormsFont;
			lineColorDropDownButton.ToolTipText = strings.ToolBarLineStyleTbLineColorToolTipText;
			dropDownLineStyle.Text = strings.ToolBarLineStyleTbLineStyleText;
			dropDownLineStyle.Font = DefaultFontFactory.DefaultWinFormsFont;
			dropDownLineStyle.ToolTipText = strings.ToolBarLineStyleTbLineStyleToolTipText;
			dropDownLineStyle.Font = DefaultFontFactory.DefaultWinFormsFont;
			dropDownLineWeight.Text = strings.ToolBarLineStyleTbLineWeightText;
			dropDownLineWeight.Font = DefaultFontFactory.DefaultWinFormsFont;
			dropDownLineWeight.ToolTipText = strings.ToolBarLineStyleTbLineWeightToolTipText;
			dropDownLineWeight.Font = DefaultFontFactory.DefaultWinFormsFont;
		}

		/// <summary>
		/// The picker's type and value are set before redisplayObject, so the OnObjectChanged calls
		/// made by the handlers already refer to the new line. A null line disables the strip and
		/// skips the refresh, so the editors keep their previous values.
		/// </summary>
		public void AttachObject(Line line)
		{
			suppressUpdateData = true;
			currentLine = line;
			tbarLineStyle.Enabled = currentLine != null;
			if (currentLine != null)
			{
				dropDownChooseStyle.ObjectType = line.GetType();
				dropDownChooseStyle.ObjectValue = currentLine;
				redisplayObject();
				dropDownChooseStyle.OnObjectChanged();
			}
			tbarLineStyle.Invalidate();
			suppressUpdateData = false;
		}

		/// <summary>
		/// Each handler is called directly, so the enabled state, the dash preview and the picker
		/// update happen whether or not setting a value raised its event.
		/// </summary>
		private void redisplayObject()
		{
			dropDownLineStyle.LineStyle = currentLine.Style;
			dropDownLineWeight.Weight = currentLine.Weight;
			dropDownLineColor.Color = currentLine.Color;
			ToolStripItem[] array = new ToolStripItem[3]
			{
				dropDownLineStyle,
				dropDownLineWeight,
				lineColorDropDownButton
			};
			foreach (ToolStripItem button in array)
			{
				handleNewButtonValue(button);
			}
		}

		/// <summary>
		/// A null template leaves the line unchanged but still refreshes the display. Because
		/// suppressUpdateData is false here, the handlers write the copied values back into the
		/// line a second time.
		/// </summary>
		private void copyStyleFrom(Line line)
		{
			if (line != null)
			{
				currentLine.Style = line.Style;
				currentLine.Weight = line.Weight;
				currentLine.Color = line.Color;
			}
			redisplayObject();
			tbarLineStyle.Invalidate(invalidateChildren: true);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GrapeCity.ActiveReports.Chart.Win.Designer.Toolbars.ToolBarLineStyle));
			tbarLineStyle = new System.Windows.Forms.ToolStrip();
			chooseStyleDropDownButton = new System.Windows.Forms.ToolStripDropDownButton();
			tb1Sep1 = new System.Windows.Forms.ToolStripSeparator();
			dropDownLineStyle = new GrapeCity.ActiveReports.Chart.Win.Designer.ToolBtns.ChooseLineStyleToolBtn();
			tb1Sep2 = new System.Windows.Forms.ToolStripSeparator();
			dropDownLineWeight = new GrapeCity.ActiveReports.Chart.Win.Designer.ToolBtns.ChooseLineWeightToolBtn();
			tb1Sep3 = new System.Windows.Forms.ToolStripSeparator();
			lineColorDropDownButton = new System.Windows.Forms.ToolStripDropDownButton();
			tb1Sep4 = new System.Windows.Forms.ToolStripSeparator();
			labelStyle = new System.Windows.Forms.Label();
			tbarLineStyle.SuspendLayout();
			SuspendLayout();
			resources.ApplyResources(tbarLineStyle, "tbarLineStyle");
			tbarLineStyle.Items.AddRange(new System.Windows.Forms.ToolStripItem[8]
			{
				chooseStyleDropDownButton,
				tb1Sep1,
				dropDownLineStyle,
				tb1Sep2,
				dropDownLineWeight,
				tb1Sep3,
				lineColorDropDownButton,
				tb1Sep4
			});
			tbarLineStyle.Name = "tbarLineStyle";
			resources.ApplyResources(chooseStyleDropDownButton, "chooseStyleDropDownButton");
			chooseStyleDropDownButton.Name = "chooseStyleDropDownButton";
			chooseStyleDropDownButton.Size = GrapeCity.ActiveReports.Chart.Win.Dpi.DpiHelper.ScaleSizeToDevice(chooseStyleDropDownButton.Size);
			chooseStyleDropDownButton.ShowDropDownArrow = false;
			resources.ApplyResources(tb1Sep1, "tb1Sep1");
			tb1Sep1.Name = "tb1Sep1";
			dropDownLineStyle.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			dropDownLineStyle.LineStyle = GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.LineStyle.None;
			dropDownLineStyle.Name = "dropDownLineStyle";
			resources.ApplyResources(dropDownLineStyle, "dropDownLineStyle");
			dropDownLineStyle.SelectedIndexChanged += new System.EventHandler(dropDownLineStyle_SelectedIndexChanged);
			dropDownLineStyle.Size = GrapeCity.ActiveReports.Chart.Win.Dpi.DpiHelper.ScaleSizeToDevice(dropDownLineStyle.Size);
			resources.ApplyResources(tb1Sep2, "tb1Sep2");
			tb1Sep2.Name = "tb1Sep2";
			resources.ApplyResources(dropDownLineWeight, "dropDownLineWeight");
			dropDownLineWeight.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			dropDownLineWeight.DropDownWidth = 70;
			dropDownLineWeight.GdiDashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
			dropDownLineWeight.Name = "dropDownLineWeight";
			dropDownLineWeight.SelectedIndexChanged += new System.EventHandler(dropDownLineWeight_SelectedIndexChanged);
			dropDownLineWeight.Size = GrapeCity.ActiveReports.Chart.Win.Dpi.DpiHelper.ScaleSizeToDevice(dropDownLineWeight.Size);
			tb1Sep3.Name = "tb1Sep3";
			resources.ApplyResources(tb1Sep3, "tb1Sep3");
			resources.ApplyResources(lineColorDropDownButton, "lineColorDropDownButton");
			lineColorDropDownButton.Name = "lineColorDropDownButton";
			tb1Sep4.Name = "tb1Sep4";
			resources.ApplyResources(tb1Sep4, "tb1Sep4");
			resources.ApplyResources(labelStyle, "labelStyle");
			labelStyle.Name = "labelStyle";
			Controls.Add(tbarLineStyle);
			Controls.Add(labelStyle);
			Name = "ToolBarLineStyle";
			resources.ApplyResources(this, "$this");
			base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			tbarLineStyle.ResumeLayout(false);
			tbarLineStyle.PerformLayout();
			ResumeLayout(false);
			PerformLayout();
		}

		private void chooseStyle_StyleChanged(object sender, object templateObject)
		{
			if (sender == dropDownChooseStyle)
			{
				copyStyleFrom(templateObject as Line);
			}
		}

		/// <summary>
		/// Chooses the handler by comparing references, and an item that matches none of the three
		/// is ignored. Null arguments are enough because the handlers never read them.
		/// </summary>
		private void handleNewButtonValue(ToolStripItem button)
		{
			if (button == dropDownLineStyle)
			{
				dropDownLineStyle_SelectedIndexChanged(null, null);
				return;
			}
			if (button == dropDownLineWeight)
			{
				dropDownLineWeight_SelectedIndexChanged(null, null);
				return;
			}
			ToolStripItem toolStripItem = button;
			if (toolStripItem == lineColorDropDownButton)
			{
				LineColor_Picked(null, null);
			}
		}

		private void dropDownLineStyle_SelectedIndexChanged(object sender, EventArgs e)
		{
			// With style None, the weight and colour editors are both disabled. The dash style is
			// passed on so the weight list draws its samples in the chosen dash.
			dropDownLineWeight.Enabled = (lineColorDropDownButton.Enabled = ((dropDownLineStyle.LineStyle != LineStyle.None) ? true : false));
			dropDownLineWeight.GdiDashStyle = dropDownLineStyle.GdiDashStyle;
			tbarLineStyle.Invalidate();
			if (!suppressUpdateData)
			{
				currentLine.Style = dropDownLineStyle.LineStyle;
			}
			dropDownChooseStyle.OnObjectChanged();
			tbarLineStyle.Invalidate();
		}

		private void dropDownLineWeight_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (!suppressUpdateData)
			{
				currentLine.Weight = dropDownLineWeight.Weight;
			}
			dropDownChooseStyle.OnObjectChanged();
			tbarLineStyle.Invalidate();
		}

		/// <summary>
		/// Takes the colour from the picker rather than from e, so handleNewButtonValue can call
		/// this with null arguments.
		/// </summary>
		private void LineColor_Picked(object sender, ColorChangedEventArgs e)
		{
			if (!suppressUpdateData)
			{
				currentLine.Color = dropDownLineColor.Color;
			}
			dropDownChooseStyle.OnObjectChanged();
			tbarLineStyle.Invalidate();
		}
	}
}
