/*
 * Lets a caller pick a color through a modal dialog. Reading ColorChooser.Color shows
 * ColorSelectionDialog through the host's IUIService, seeded with the last color, and IsValid then
 * says whether that read produced a real choice. The dialog closes with OK only when its
 * ColorDropDown reports a user choice. Its Cancel button, or any other way of closing it, makes
 * the read return Color.Empty.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using Panel=GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.PanelEx;
using GrapeCity.ActiveReports.Rdl.Themes;
using IServiceProvider=System.IServiceProvider;
using Point=System.Drawing.Point;
using Size=System.Drawing.Size;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI
{
	internal sealed class ColorChooser
	{
		#region Private Members
        private readonly IServiceProvider serviceProvider;
		private Color currentColor;
		private bool isValid = false;
		#endregion

		public ColorChooser(IServiceProvider serviceProvider)
		{
		    this.serviceProvider = serviceProvider;
		}

		public Color Color
		{
			// Each read opens the dialog again, so callers should read once per pick and then
			// check IsValid.
			get
			{
				isValid = false;
                var dialog = new ColorSelectionDialog(currentColor,serviceProvider);
				var uiService = serviceProvider.GetService(typeof(System.Windows.Forms.Design.IUIService)) as System.Windows.Forms.Design.IUIService;
                if (uiService.ShowDialog(dialog) != DialogResult.OK)
                {
                    // currentColor is kept here, so after a cancel the next dialog is still seeded
                    // with the previous color.
                    return Color.Empty;
                }

				isValid = true;
                currentColor = dialog.Color;

				return currentColor;
			}
			set
			{
				currentColor = value;
			}
		}

		/// <summary>
		/// True only when the latest read of Color ended with OK; it is false before any read.
		/// </summary>
		public bool IsValid
		{
			get
			{
				return isValid;
			}

		}
    }
}

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI
{
    /// <summary>
    /// ColorSelectionDialog
    /// </summary>
    internal class ColorSelectionDialog : Form
    {
        #region Designer              

        private Panel panel1;

        private ButtonEx btnCancel;

        private ColorDropDown colorPanel;

        private Color color;

        private System.ComponentModel.Container components = null;

        private readonly IServiceProvider serviceProvider;
        internal ColorSelectionDialog(Color color, IServiceProvider serviceProvider)
        {
            this.serviceProvider = serviceProvider;
            this.color = color;

            InitializeComponent();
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
            this.panel1 = new Panel();
            ITheme theme = serviceProvider.GetService(typeof(ITheme)) as ITheme;
            this.colorPanel = new ColorDropDown(theme,color, serviceProvider,true, false, false);
            this.btnCancel = new ButtonEx(serviceProvider, null);
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.btnCancel);
            this.panel1.Dock = DockStyle.Bottom;
            this.panel1.Location = new Point(0, 226);
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(214, 40);
            this.panel1.TabIndex = 0;
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom)
                        | AnchorStyles.Right)));
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(120, 9);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(80, 23);
            this.btnCancel.TabIndex = 1;
            this.btnCancel.Text = Resources.CommonResources.ColorDialogButtonCancel;
            this.colorPanel.Dock = DockStyle.Fill;
            this.colorPanel.SelectedColorChanged += this.OnSelectedColorChanged;
            // 
            // ColorSelectionDialog
            // 
            this.CancelButton = this.btnCancel;
            this.AutoScaleBaseSize = new Size(5, 13);
            this.ClientSize = new Size(214, this.panel1.Height + this.colorPanel.Height);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.colorPanel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ColorSelectionDialog";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = SizeGripStyle.Hide;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = Resources.CommonResources.ColorDialogTitle;
            this.TopMost = true;
            this.panel1.ResumeLayout(false);
            colorPanel.BringToFront();
            this.Width = 208;
            this.ResumeLayout(false);
        }
        #endregion
        /// <summary>
        /// Holds the seed color until a pick replaces it, so after Cancel it still equals the color
        /// passed to the constructor.
        /// </summary>
        internal Color Color
        {
            get
            {
                return color;
            }
        }

        /// <summary>
        /// A change with UserChoice None is ignored and leaves the dialog open. Otherwise the
        /// picked color becomes the result, and setting OK ends ShowDialog.
        /// </summary>
        private void OnSelectedColorChanged(object sender,EventArgs e)
        {
            if (colorPanel.UserChoice == ColorDropDown.Choice.None)
                return;
            color = colorPanel.SelectedColor;
            DialogResult = DialogResult.OK;
            Close();
        }
        #endregion
    }
}
