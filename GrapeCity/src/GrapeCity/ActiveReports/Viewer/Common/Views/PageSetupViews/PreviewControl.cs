/*
 * Draws a scaled, centered thumbnail of the preview page into a picture box. Changes to the
 * model's preview page, paper size or orientation trigger a redraw, and so does resizing the box.
 * Each redraw builds a new bitmap and disposes the old one.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq.Expressions;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Common;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using static GrapeCity.ActiveReports.Viewer.Common.PageProcessor.PageProcessorDocument;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.Viewer.Common.Model.PageSetup;
using GrapeCity.Viewer.Common.ViewModel;
using Size = GrapeCity.Viewer.Common.Size;
using Orientation = GrapeCity.Viewer.Common.Model.PageSetup.Orientation;

namespace GrapeCity.ActiveReports.Viewer.Common.Views.PageSetupViews
{
	internal class PreviewControl : UserControl
	{
		private PageSetupViewModel _model;

		public PreviewControl()
		{
			InitializeComponent();
			gbPreview.Text = PageSetupResources.PreviewControl_PreviewControl_Preview;
		}

		internal void BindToModel(PageSetupViewModel model)
		{
			_model = model;

			// All three listeners share this callback, which does nothing until the model has a
			// preview page.
			Action cb = () =>
			{
				if (model.PagePreview != null)
				{
					UpdatePicture(CreatePreviewImage(model.PagePreview, model.PaperSizeIn, model.PaperOrientation));
				}
			};
			model.Listen(m => m.PagePreview, cb);
			model.Listen(m => m.PaperSizeIn, cb);
			model.Listen(m => m.PaperOrientation, cb);

			navigationToolStrip.BindToModel(model);
		}

		/// <summary>
		/// Truncates, but lifts zero to 1 (0.4 gives 1, 612.9 gives 612), so the paper rectangle
		/// always has some width and height.
		/// </summary>
		private static int Round(double v)
		{
			var i = (int)v;
			return i == 0 ? 1 : i;
		}

		private Image CreatePreviewImage(PageView pageView, Size paperSize, Orientation paperOrientation)
		{
			var ret = new Bitmap(pictureBox.ClientSize.Width, pictureBox.ClientSize.Height);
			// When the page view can report a page's own orientation and a current page index is
			// set, that orientation overrides the model's.
			var paperOrientationEffective = (pageView is PageViewImpl pageViewImpl && _model.CurrentPageIndex.HasValue)
				? pageViewImpl.GetPageOrientation(_model.CurrentPageIndex.Value)
				: paperOrientation;

			using (var g = Graphics.FromImage(ret))
			{
				// Size times DPI gives pixels; landscape swaps the axes. For example, 8.5 x 11 at
				// 96 DPI gives 1056 x 816.
				var paperPxSize =
					paperOrientationEffective == Orientation.Portrait ?
						new Size(paperSize.Width * g.DpiX, paperSize.Height * g.DpiY) :
						new Size(paperSize.Height * g.DpiX, paperSize.Width * g.DpiY);

				// Takes the larger of page and paper on each axis, so content that overflows the
				// paper still fits.
				var pageSize = new Size(
					Math.Max(pageView.Size.Width * g.DpiX, paperPxSize.Width),
					Math.Max(pageView.Size.Height * g.DpiY, paperPxSize.Height));

				// The smaller ratio fits both axes. For example, a 366 x 320 box and a 1056 x 816
				// area give a scale of about 0.347, which leaves about 18.6 px above and below.
				var scale = (float)Math.Min(ret.Width / pageSize.Width, ret.Height / pageSize.Height);
				float leftTranslation = (float)(ret.Width - scale * pageSize.Width) / 2;
				float topTranslation = (float)(ret.Height - scale * pageSize.Height) / 2;

				g.InterpolationMode = InterpolationMode.HighQualityBicubic;
				g.SmoothingMode = SmoothingMode.HighQuality;
				// Translating before scaling keeps the offset in box pixels, while later drawing
				// is in paper pixels.
				g.TranslateTransform(leftTranslation, topTranslation);
				g.ScaleTransform(scale, scale);
				g.FillRectangle(Brushes.White, new Rectangle(0, 0, Round(paperPxSize.Width), Round(paperPxSize.Height)));
				((IGraphicsRenderer)pageView).Render(g);
			}
			return ret;
		}

		private void OnPictureBoxClientSizeChanged(object sender, EventArgs e)
		{
			if (_model != null && _model.PagePreview != null)
			{
				UpdatePicture(CreatePreviewImage(_model.PagePreview, _model.PaperSizeIn, _model.PaperOrientation));
			}
		}

		private void UpdatePicture(Image newPicture)
		{
			// Disposing the old image stops repeated resize redraws from piling up bitmaps.
			if (pictureBox.Image != null)
			{
				pictureBox.Image.Dispose();
				pictureBox.Image = null;
			}
			pictureBox.Image = newPicture;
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
            this.toolStripContainer1 = new System.Windows.Forms.ToolStripContainer();
            this.gbPreview = new System.Windows.Forms.GroupBox();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.pictureBox = new System.Windows.Forms.PictureBox();
            this.navigationToolStrip = new PreviewNavigationToolStrip();
            this.toolStripContainer1.SuspendLayout();
            this.gbPreview.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).BeginInit();
            this.SuspendLayout();
            // toolStripContainer1
            // toolStripContainer1.ContentPanel
            this.toolStripContainer1.ContentPanel.Size = new System.Drawing.Size(386, 378);
            this.toolStripContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.toolStripContainer1.LeftToolStripPanelVisible = false;
            this.toolStripContainer1.Location = new System.Drawing.Point(0, 0);
            this.toolStripContainer1.Name = "toolStripContainer1";
            this.toolStripContainer1.RightToolStripPanelVisible = false;
            this.toolStripContainer1.Size = new System.Drawing.Size(386, 378);
            this.toolStripContainer1.TabIndex = 3;
            this.toolStripContainer1.Text = "toolStripContainer1";
            this.toolStripContainer1.TopToolStripPanelVisible = false;
            // gbPreview
            this.gbPreview.Controls.Add(this.tableLayoutPanel1);
            this.gbPreview.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gbPreview.Location = new System.Drawing.Point(0, 0);
            this.gbPreview.Name = "gbPreview";
            this.gbPreview.Padding = new System.Windows.Forms.Padding(5);
            this.gbPreview.Size = new System.Drawing.Size(386, 378);
            this.gbPreview.TabIndex = 0;
            this.gbPreview.TabStop = false;
            this.gbPreview.Text = "Preview";
            // tableLayoutPanel1
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.panel1, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.navigationToolStrip, 0, 1);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(5, 18);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.Size = new System.Drawing.Size(376, 355);
            this.tableLayoutPanel1.TabIndex = 4;
            // panel1
            this.panel1.BackColor = System.Drawing.SystemColors.ControlDarkDark;
            this.panel1.Controls.Add(this.pictureBox);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(3, 3);
            this.panel1.Name = "panel1";
            this.panel1.Padding = new System.Windows.Forms.Padding(2);
            this.panel1.Size = new System.Drawing.Size(370, 324);
            this.panel1.TabIndex = 1;
            // pictureBox
            this.pictureBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pictureBox.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.pictureBox.Location = new System.Drawing.Point(2, 2);
            this.pictureBox.Name = "pictureBox";
            this.pictureBox.Size = new System.Drawing.Size(366, 320);
            this.pictureBox.TabIndex = 0;
            this.pictureBox.TabStop = false;
            this.pictureBox.ClientSizeChanged += new System.EventHandler(this.OnPictureBoxClientSizeChanged);
            // navigationToolStrip
            this.navigationToolStrip.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.navigationToolStrip.Dock = System.Windows.Forms.DockStyle.None;
            this.navigationToolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.navigationToolStrip.Location = new System.Drawing.Point(109, 330);
            this.navigationToolStrip.Name = "navigationToolStrip";
            this.navigationToolStrip.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.navigationToolStrip.Size = new System.Drawing.Size(157, 25);
            this.navigationToolStrip.TabIndex = 2;
            this.navigationToolStrip.Text = "toolStrip1";
            // PreviewControl
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.gbPreview);
            this.Controls.Add(this.toolStripContainer1);
            this.Name = "PreviewControl";
            this.Size = new System.Drawing.Size(386, 378);
            this.toolStripContainer1.ResumeLayout(false);
            this.toolStripContainer1.PerformLayout();
            this.gbPreview.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion
        private System.ComponentModel.IContainer components;
        private GroupBox gbPreview;
        private PictureBox pictureBox;
        private Panel panel1;
        private PreviewNavigationToolStrip navigationToolStrip;
        private ToolStripContainer toolStripContainer1;
        private TableLayoutPanel tableLayoutPanel1;
    }
}
