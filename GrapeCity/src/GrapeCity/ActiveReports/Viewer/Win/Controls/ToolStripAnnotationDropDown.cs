/*
 * Shows a drop-down of annotation buttons that mirrors and sets the toolbar model's current
 * annotation kind. Each button's Tag carries its AnnotationKind, and BindToModel uses that Tag
 * both to check the active button and to toggle the kind on click. SetMode switches icons, sizing
 * and renderer between the Modern look and the classic look. In Modern mode, CreateParams caches
 * whether desktop composition is on, and WndProc then uses that value on non-client paint to
 * extend the frame.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.ActiveReports.Viewer.Win.Internal;
using GrapeCity.ActiveReports.Viewer.Win.Properties;
using GrapeCity.ActiveReports.Viewer.Win.Views;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.Viewer.Common.Model.Annotations;
using GrapeCity.Viewer.Common.ViewModel;

namespace GrapeCity.ActiveReports.Viewer.Win.Controls
{
	internal class ToolStripAnnotationDropDown : ToolStripDropDown
	{
		/// <summary>
		/// This list drives check-state updates and click wiring; its order need not match the
		/// display order in Items.
		/// </summary>
		private readonly List<ToolStripButton> _buttons;
		private UITheme _mode;
		/// <summary>
		/// This is set inside the CreateParams getter and read later by WndProc, so it holds
		/// whatever was seen when the handle was last created.
		/// </summary>
		private bool m_aeroEnabled;
		private IContainer components;
		private ToolStripButton tbTextAnnotation;
		private ToolStripButton tbCircleAnnotation;
		private ToolStripButton tbSquareAnnotation;
		private ToolStripButton tbArrowAnnotation;
		private ToolStripButton tbLineAnnotation;
		private ToolStripButton tbBalloonAnnotation;
		private ToolStripButton tbImageAnnotation;

		public ToolStripAnnotationDropDown()
		{
			InitializeComponent();
			// This call must follow InitializeComponent because it reads Items and replaces the
			// button images.
			SetMode(UITheme.Modern);
			Font = DefaultFontFactory.ApplicationDefaultFont;
			DropShadowEnabled = false;
			// BindToModel casts every Tag to AnnotationKind, so each button in _buttons needs one;
			// no button is tagged None.
			tbArrowAnnotation.Tag = AnnotationKind.Arrow;
			tbCircleAnnotation.Tag = AnnotationKind.Circle;
			tbLineAnnotation.Tag = AnnotationKind.Line;
			tbSquareAnnotation.Tag = AnnotationKind.Square;
			tbTextAnnotation.Tag = AnnotationKind.Text;
			tbImageAnnotation.Tag = AnnotationKind.Image;
			tbBalloonAnnotation.Tag = AnnotationKind.Balloon;
			_buttons = new List<ToolStripButton> { tbArrowAnnotation, tbCircleAnnotation, tbLineAnnotation, tbSquareAnnotation, tbTextAnnotation, tbBalloonAnnotation, tbImageAnnotation };
		}

		public void BindToModel(ToolbarViewModel model)
		{
			model.Bind(m => m.CurrentAnnotationKind, this, (dropDown, kind) =>
			{
				// At most one button is checked; when the kind is None, or any kind without a
				// button, none are.
				_buttons.ForEach(button => button.Checked = (AnnotationKind)button.Tag == kind);
			});
			model.Bind(m => m.AnnotationButtonsAvailable, this, (dropDown, available) => dropDown.Enabled = available);

			EventHandler setAnnotationKind = (btn, _) =>
			{
				var cb = (AnnotationKind)((ToolStripButton)btn).Tag;
				// Clicking the active kind clears it: with Circle active, Circle gives None, while
				// Square gives Square.
				model.CurrentAnnotationKind = model.CurrentAnnotationKind == cb ? AnnotationKind.None : cb;
			};
			_buttons.ForEach(btn => btn.Click += setAnnotationKind);
		}

		public void SetMode(UITheme mode)
		{
			_mode = mode;
			if (mode == UITheme.Modern)
			{
				tbBalloonAnnotation.Image = Resources.CmdIcon_Annotation_Balloon_modern;
				tbTextAnnotation.Image = Resources.CmdIcon_Annotation_Text_modern;
				tbCircleAnnotation.Image = Resources.CmdIcon_Annotation_Circle_modern;
				tbSquareAnnotation.Image = Resources.CmdIcon_Annotation_Square_modern;
				tbArrowAnnotation.Image = Resources.CmdIcon_Annotation_Arrow_modern;
				tbLineAnnotation.Image = Resources.CmdIcon_Annotation_Line_modern;
				tbBalloonAnnotation.Image = Resources.CmdIcon_Annotation_Balloon_modern;
				tbImageAnnotation.Image = Resources.CmdIcon_ImageAnnotation_modern;
				foreach (var toolStripItem in Items)
				{
					if (toolStripItem is ToolStripButton toolStripButton)
					{
						toolStripButton.AutoSize = false;
						// The button is fixed at 32x32 scaled to the current DPI, and the image is
						// prescaled, so ImageScaling None draws it unchanged.
						toolStripButton.Size = DpiScaling.ScaleToCurrentDpi(new Size(32, 32));
						toolStripButton.ImageScaling = ToolStripItemImageScaling.None;
						toolStripButton.Image = DpiScaling.ScaleToCurrentDpi(toolStripButton.Image, toolStripButton.Image.Size);
						toolStripButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
						toolStripButton.Margin = new Padding(4, 4, 4, 4);
						toolStripButton.Padding = new Padding(4, 4, 4, 4);
					}
				}
				Renderer = new ModernToolStripRenderer();
			}
			else
			{
				foreach (var toolStripItem in Items)
				{
					if (toolStripItem is ToolStripButton toolStripButton)
					{
						toolStripButton.AutoSize = true;
						// ApplyResources restores each button's designer resources by name; the
						// icons are assigned after this loop, so they override any image those
						// resources set.
						var resources = new ComponentResourceManager(typeof(ToolStripAnnotationDropDown));
						resources.ApplyResources(toolStripButton, toolStripButton.Name);
						toolStripButton.ImageScaling = ToolStripItemImageScaling.SizeToFit;
						toolStripButton.Margin = new Padding(0, 1, 0, 2);
						toolStripButton.Padding = new Padding(0, 0, 0, 0);
					}
				}
				tbBalloonAnnotation.Image = Resources.CmdIcon_Annotation_Balloon;
				tbTextAnnotation.Image = Resources.CmdIcon_Annotation_Text;
				tbCircleAnnotation.Image = Resources.CmdIcon_Annotation_Circle;
				tbSquareAnnotation.Image = Resources.CmdIcon_Annotation_Square;
				tbArrowAnnotation.Image = Resources.CmdIcon_Annotation_Arrow;
				tbLineAnnotation.Image = Resources.CmdIcon_Annotation_Line;
				tbBalloonAnnotation.Image = Resources.CmdIcon_Annotation_Balloon;
				tbImageAnnotation.Image = Resources.ImageAnnotation;
				Renderer = new ToolStripProfessionalRenderer();
			}
		}

		protected override CreateParams CreateParams
		{
			get
			{
				// Office2010Blue keeps the default parameters; other modes add a class style only
				// when composition is off.
				if (_mode == UITheme.Office2010Blue)
					return base.CreateParams;
				
				// Because CreateParams is read when the handle is created, the composition state
				// is cached at that point.
				m_aeroEnabled = CheckAeroEnabled();
				var cp = base.CreateParams;
				
				if (!m_aeroEnabled)
					cp.ClassStyle |= 0x00020000;

				return cp;
			}
		}

		private bool CheckAeroEnabled()
		{
			// On versions below major 6 the check reports false without calling DWM.
			if (Environment.OSVersion.Version.Major >= 6)
			{
				int enabled = 0;
				WinUtils.DwmIsCompositionEnabled(ref enabled);
				// Only a reported value of 1 counts as enabled.
				return (enabled == 1) ? true : false;
			}
			return false;
		}

		protected override void WndProc(ref Message m)
		{
			if (_mode == UITheme.Modern)
			{
				const int WM_NCPAINT = 0x0085;
				if (m.Msg == WM_NCPAINT)
				{
					// With composition on, the DWM frame is extended 2 pixels into the client area
					// on each side at every non-client paint.
					if (m_aeroEnabled)
					{
						var v = 3;
						WinUtils.DwmSetWindowAttribute(Handle, 33, ref v, 4);
						var margins = new WinUtils.MARGINS()
						{
							bottomHeight = 2,
							leftWidth = 2,
							rightWidth = 2,
							topHeight = 2
						};
						WinUtils.DwmExtendFrameIntoClientArea(Handle, ref margins);
					}
				}
			}
			// The base handler always runs, including after the frame setup above.
			base.WndProc(ref m);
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

		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(ToolStripAnnotationDropDown));
			tbBalloonAnnotation = new System.Windows.Forms.ToolStripButton();
			tbImageAnnotation = new System.Windows.Forms.ToolStripButton();
			tbTextAnnotation = new System.Windows.Forms.ToolStripButton();
			tbCircleAnnotation = new System.Windows.Forms.ToolStripButton();
			tbSquareAnnotation = new System.Windows.Forms.ToolStripButton();
			tbArrowAnnotation = new System.Windows.Forms.ToolStripButton();
			tbLineAnnotation = new System.Windows.Forms.ToolStripButton();
			SuspendLayout();
			// 
			// tbBalloonAnnotation
			// 
			tbBalloonAnnotation.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			tbBalloonAnnotation.Image = Resources.CmdIcon_Annotation_Balloon;
			resources.ApplyResources(tbBalloonAnnotation, "tbBalloonAnnotation");
			tbBalloonAnnotation.Name = "tbBalloonAnnotation";
			// 
			// tbImageAnnotation
			// 
			tbImageAnnotation.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			tbImageAnnotation.Image = Resources.ImageAnnotation;
			resources.ApplyResources(tbImageAnnotation, "tbImageAnnotation");
			tbImageAnnotation.Name = "tbImageAnnotation";
			// 
			// tbTextAnnotation
			// 
			tbTextAnnotation.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			tbTextAnnotation.Image = Resources.CmdIcon_Annotation_Text;
			resources.ApplyResources(tbTextAnnotation, "tbTextAnnotation");
			tbTextAnnotation.Name = "tbTextAnnotation";
			// 
			// tbCircleAnnotation
			// 
			tbCircleAnnotation.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			tbCircleAnnotation.Image = Resources.CmdIcon_Annotation_Circle;
			resources.ApplyResources(tbCircleAnnotation, "tbCircleAnnotation");
			tbCircleAnnotation.Name = "tbCircleAnnotation";
			// 
			// tbSquareAnnotation
			// 
			tbSquareAnnotation.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			tbSquareAnnotation.Image = Resources.CmdIcon_Annotation_Square;
			resources.ApplyResources(tbSquareAnnotation, "tbSquareAnnotation");
			tbSquareAnnotation.Name = "tbSquareAnnotation";
			// 
			// tbArrowAnnotation
			// 
			tbArrowAnnotation.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			tbArrowAnnotation.Image = Resources.CmdIcon_Annotation_Arrow;
			resources.ApplyResources(tbArrowAnnotation, "tbArrowAnnotation");
			tbArrowAnnotation.Name = "tbArrowAnnotation";
			// 
			// tbLineAnnotation
			// 
			tbLineAnnotation.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			tbLineAnnotation.Image = Resources.CmdIcon_Annotation_Line;
			resources.ApplyResources(tbLineAnnotation, "tbLineAnnotation");
			tbLineAnnotation.Name = "tbLineAnnotation";
			// 
			// ToolStripAnnotationDropDown
			// 
			Items.AddRange(new ToolStripItem[] {
            tbTextAnnotation,
            tbCircleAnnotation,
            tbSquareAnnotation,
            tbArrowAnnotation,
            tbBalloonAnnotation,
            tbLineAnnotation,
            tbImageAnnotation});
			ResumeLayout(false);
		}
	}
}
