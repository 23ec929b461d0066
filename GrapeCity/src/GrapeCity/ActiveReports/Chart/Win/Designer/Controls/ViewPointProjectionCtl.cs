/*
 * Provides a drop-down editor for a chart area's 3D view: horizontal and vertical rotation,
 * orthogonal offsets, perspective ratio and Z depth, with a small preview chart (sgrph) that can
 * also be dragged to rotate. InitFrom must run first, because until it sets _projection every
 * value handler returns at once. InitFrom puts one cloned projection into both _projection and the
 * preview's first chart area, so each handler's edit applies to the preview as well. StoreTo
 * writes a fresh clone, plus the Z depth from its spinner, back to the caller's area.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Globalization;
using System.IO;
using System.Resources;
using System.Xml;
using GrapeCity.ActiveReports.Chart;
using GrapeCity.ActiveReports.Chart.Exchange;
using GrapeCity.ActiveReports.Chart.Graphics;
using GrapeCity.ActiveReports.Chart.Win.Designer.Widgets;
using GrapeCity.ActiveReports.Chart.Win.Globalization;

namespace GrapeCity.ActiveReports.Chart.Win.Designer.Controls
{
	internal sealed partial class ViewPointProjectionCtl : UserControl
	{
		private readonly SharpGraph sgrph;
		private bool _trackingAngles = false;
		/// <summary>
		/// Passed on to the preview chart by SetCanvasFactory. The constructor hands the preview
		/// this field while it is still null.
		/// </summary>
		private System.Func<System.Drawing.Graphics, GrapeCity.ActiveReports.Chart.Graphics.Canvas> _canvasFactory;
		private Projection _projection;
		internal void SetCanvasFactory(System.Func<System.Drawing.Graphics, GrapeCity.ActiveReports.Chart.Graphics.Canvas> canvasFactory)
		{
			_canvasFactory = canvasFactory;
			sgrph.SetCanvasFactory(_canvasFactory);
		}

		/// <summary>
		/// Anchor of the current drag, in preview client coordinates, used to turn mouse motion
		/// into angle deltas.
		/// </summary>
		private System.Drawing.Point _lastMousePos = System.Drawing.Point.Empty;

		public ViewPointProjectionCtl()
		{
			InitializeComponent();
			nudDX.BringToFront();
			nudDY.BringToFront();
			labelVerticalRotation.BringToFront();
			nudPerspRatio.BringToFront();
			Font = DefaultFontFactory.DefaultWinFormsFont;
			LocalizeComponent();
			// Leaves the same margin below the preview panel as above it.
			panelViewPoint.Height = Height - panelViewPoint.Top * 2;
			panelPerspective.Location = panelOrtho.Location;
			// Overrides the designer's spinner limits so both rotation spinners accept -90 to 90,
			// matching the track bars.
			nudHR.Maximum = (nudVR.Maximum = 90);
			nudHR.Minimum = (nudVR.Minimum = -90);
			sgrph = new SharpGraph(null);
			sgrph.SetCanvasFactory(_canvasFactory);
			try
			{
				// Fills the preview chart's layout from an XML document stored as an embedded
				// resource.
				ResourceManager resourceManager = new ResourceManager("GrapeCity.ActiveReports.Chart.Win.I.ibse.ukem.aufc(4)", GetType().Assembly);
				string text = resourceManager.GetString("GrapeCity.ActiveReports.Chart.Win.I.ibse.ukem.aufc(8)", CultureInfo.CurrentCulture);
				XmlDocument xmlDocument = new XmlDocument();
				StringReader textReader = new StringReader(text);
				xmlDocument.Load(textReader);
				Persistence.FromXml(sgrph, xmlDocument.DocumentElement);
			}
			catch
			{
				// On any load failure, ensures there is at least one chart area, since InitFrom
				// and nudZDepth_ValueChanged index ChartAreas[0].
				if (sgrph.ChartAreas.Count == 0)
				{
					sgrph.ChartAreas.Add(new ChartArea(true));
				}
			}
			sgrph.SetDesignMode(true);
			sgrph.Cursor = Cursors.SizeAll;
			sgrph.MouseDown += sgrph_MouseDown;
			sgrph.MouseUp += sgrph_MouseUp;
			sgrph.MouseMove += sgrph_MouseMove;
			panelViewPoint.SuspendLayout();
			panelViewPoint.Controls.Add(sgrph);
			sgrph.Dock = DockStyle.Fill;
			panelViewPoint.ResumeLayout(performLayout: true);
		}

		private void LocalizeComponent()
		{
			labelHorizontalRotation.Text = strings.bndx;
			labelVerticalRotation.Text = strings.bndy;
			label7.Text = strings.bndu;
			label8.Text = strings.bndv;
			label9.Text = strings.bndw;
			checkBoxOrtogonal.Text = strings.bnds;
			label11.Text = strings.bndt;
		}

		public void InitFrom(GrapeCity.ActiveReports.Chart.ChartArea area)
		{
			// The caller's projection is cloned, so the passed area is left unchanged until
			// StoreTo. The horizontal track bar holds the negated angle: a rotation of 30 shows as
			// -30 on the bar and 30 in nudHR.
			sgrph.ChartAreas[0].Projection = _projection = (Projection)area.Projection.Clone();
			trackBarVerticalRotation.Value = (int)_projection.VerticalRotation;
			trackBarHorizontalRotation.Value = -(int)_projection.HorizontalRotation;
			nudDX.Value = (decimal)_projection.ProjectionDX;
			nudDY.Value = (decimal)_projection.ProjectionDY;
			nudZDepth.Value = (decimal)area.ZDepthRatio;
			nudPerspRatio.Value = (trackBarPerspRatio.Value = (int)_projection.PerspectiveRatioPct);
			checkBoxOrtogonal.Checked = _projection.ProjectionType == GrapeCity.ActiveReports.Chart.Graphics.ProjectionType.Orthogonal;
			panelPerspective.Visible = _projection.ProjectionType == GrapeCity.ActiveReports.Chart.Graphics.ProjectionType.Perspective;
			panelOrtho.Visible = _projection.ProjectionType == GrapeCity.ActiveReports.Chart.Graphics.ProjectionType.Orthogonal;
			// Runs the scroll handler for each bar so that nudHR and nudVR match the values just
			// set.
			trackBarRotation_Scroll(trackBarVerticalRotation, new System.EventArgs());
			trackBarRotation_Scroll(trackBarHorizontalRotation, new System.EventArgs());
		}

		public void StoreTo(GrapeCity.ActiveReports.Chart.ChartArea area)
		{
			area.Projection = (Projection)_projection.Clone();
			area.ZDepthRatio = (float)nudZDepth.Value;
		}

		private void sgrph_MouseMove(object sender, MouseEventArgs e)
		{
			// A zero width or height would divide by zero below.
			if (_projection == null || !_trackingAngles || sgrph.Width == 0 || sgrph.Height == 0)
			{
				return;
			}
			// Drag distance as a fraction of the preview size. Dragging the full width turns the
			// view by 180 degrees; for example, 20 px on a 360 px wide preview is 0.0556 × 180, or
			// 10 degrees.
			float num = (float)(e.X - _lastMousePos.X) / (float)sgrph.Width;
			float num2 = (float)(e.Y - _lastMousePos.Y) / (float)sgrph.Height;
			float num3 = trackBarHorizontalRotation.Value;
			float num4 = trackBarVerticalRotation.Value;
			if (_trackingAngles)
			{
				num3 += num * 180f;
				num4 += num2 * 180f;
			}
			// The check runs on the unclamped, truncated values, so an axis counts as moved only
			// after at least one whole degree of change.
			bool movedH = (int)num3 != trackBarHorizontalRotation.Value;
			bool movedV = (int)num4 != trackBarVerticalRotation.Value;
			// Clamps to the -90..90 track bar range; assigning a value outside Minimum..Maximum
			// would throw.
			trackBarHorizontalRotation.Value = (int)Math.Min(Math.Max(num3, -90f), 90f);
			trackBarVerticalRotation.Value = (int)Math.Min(Math.Max(num4, -90f), 90f);
			// Setting the spinners raises their ValueChanged handlers, which write the same values
			// back to the bars and the projection.
			nudHR.Value = -trackBarHorizontalRotation.Value;
			nudVR.Value = trackBarVerticalRotation.Value;
			// The last position on an axis is updated only once that axis has turned by a whole
			// degree, so slow motion accumulates until it takes effect.
			_lastMousePos = new System.Drawing.Point(movedH ? e.X : _lastMousePos.X, movedV ? e.Y : _lastMousePos.Y);
			_projection.HorizontalRotation = -trackBarHorizontalRotation.Value;
			_projection.VerticalRotation = trackBarVerticalRotation.Value;
		}

		private void sgrph_MouseDown(object sender, MouseEventArgs e)
		{
			// Any button press resets the anchor, but only the left button starts rotation
			// tracking.
			_trackingAngles = e.Button == MouseButtons.Left;
			_lastMousePos = new System.Drawing.Point(e.X, e.Y);
		}

		private void sgrph_MouseUp(object sender, MouseEventArgs e)
		{
			_trackingAngles = false;
		}

		/// <summary>
		/// Only closes the hosting drop-down; copying the edits back is left to the caller through
		/// StoreTo.
		/// </summary>
		private void buttonOK_Click(object sender, EventArgs e)
		{
			if (Parent is ToolStripDropDown toolStripDropDown)
			{
				toolStripDropDown.Close();
			}
		}

		private void trackBarRotation_Scroll(object sender, EventArgs e)
		{
			if (_projection == null)
			{
				return;
			}
			try
			{
				// Clears any earlier error on this control; the catch shows the exception text
				// instead, for instance when a value falls outside a control's range.
				errorProvider.SetError(sender as Control, string.Empty);
				if (!(sender is TrackBar trackBar))
				{
					return;
				}
				if (trackBar == trackBarHorizontalRotation)
				{
					_projection.HorizontalRotation = -trackBar.Value;
					nudHR.Value = -trackBar.Value;
				}
				else if (trackBar == trackBarVerticalRotation)
				{
					_projection.VerticalRotation = trackBar.Value;
					nudVR.Value = trackBar.Value;
				}
			}
			catch (Exception ex)
			{
				errorProvider.SetError(sender as Control, ex.Message);
			}
		}

		private void checkBoxOrtogonal_CheckedChanged(object sender, EventArgs e)
		{
			if (_projection == null)
			{
				return;
			}
			try
			{
				errorProvider.SetError(sender as Control, string.Empty);
				if (checkBoxOrtogonal.Checked)
				{
					_projection.ProjectionType = GrapeCity.ActiveReports.Chart.Graphics.ProjectionType.Orthogonal;
					panelPerspective.Visible = false;
					panelOrtho.Visible = true;
				}
				else
				{
					_projection.ProjectionType = GrapeCity.ActiveReports.Chart.Graphics.ProjectionType.Perspective;
					panelOrtho.Visible = false;
					panelPerspective.Visible = true;
				}
			}
			catch (Exception ex)
			{
				errorProvider.SetError(sender as Control, ex.Message);
			}
		}

		private void nudZDepth_ValueChanged(object sender, EventArgs e)
		{
			if (sgrph == null)
			{
				return;
			}
			try
			{
				errorProvider.SetError(sender as Control, string.Empty);
				// Z depth goes straight to the preview area rather than into _projection; StoreTo
				// reads it from the spinner.
				sgrph.ChartAreas[0].ZDepthRatio = (float)nudZDepth.Value;
			}
			catch (Exception ex)
			{
				errorProvider.SetError(sender as Control, ex.Message);
			}
		}

		private void nudDX_ValueChanged(object sender, EventArgs e)
		{
			if (_projection == null)
			{
				return;
			}
			try
			{
				errorProvider.SetError(sender as Control, string.Empty);
				_projection.ProjectionDX = (float)nudDX.Value;
			}
			catch (Exception ex)
			{
				errorProvider.SetError(sender as Control, ex.Message);
			}
		}

		private void nudDY_ValueChanged(object sender, EventArgs e)
		{
			if (_projection == null)
			{
				return;
			}
			try
			{
				errorProvider.SetError(sender as Control, string.Empty);
				_projection.ProjectionDY = (float)nudDY.Value;
			}
			catch (Exception ex)
			{
				errorProvider.SetError(sender as Control, ex.Message);
			}
		}

		private void flatHR_ValueChanged(object sender, EventArgs e)
		{
			if (_projection == null)
			{
				return;
			}
			try
			{
				errorProvider.SetError(sender as Control, string.Empty);
				// Negates the spinner value to keep the track bar's reversed sign for horizontal
				// rotation.
				trackBarHorizontalRotation.Value = (int)(0 - nudHR.Value);
				_projection.HorizontalRotation = -trackBarHorizontalRotation.Value;
			}
			catch (Exception ex)
			{
				errorProvider.SetError(sender as Control, ex.Message);
			}
		}

		private void flatVR_ValueChanged(object sender, EventArgs e)
		{
			if (_projection == null)
			{
				return;
			}
			try
			{
				errorProvider.SetError(sender as Control, string.Empty);
				_projection.VerticalRotation = (trackBarVerticalRotation.Value = (int)nudVR.Value);
			}
			catch (Exception ex)
			{
				errorProvider.SetError(sender as Control, ex.Message);
			}
		}

		private void trackBarPerspRatio_Scroll(object sender, EventArgs e)
		{
			if (_projection == null)
			{
				return;
			}
			try
			{
				errorProvider.SetError(sender as Control, string.Empty);
				// The two ratio controls set each other. This equality test, and the one in
				// nudPerspRatio_ValueChanged, stops the echo once both hold the same percentage
				// (the bar's range is 0 to 100).
				if (_projection.PerspectiveRatioPct != trackBarPerspRatio.Value)
				{
					_projection.PerspectiveRatioPct = (int)(nudPerspRatio.Value = trackBarPerspRatio.Value);
				}
			}
			catch (Exception ex)
			{
				errorProvider.SetError(sender as Control, ex.Message);
			}
		}

		private void nudPerspRatio_ValueChanged(object sender, EventArgs e)
		{
			if (_projection == null)
			{
				return;
			}
			try
			{
				errorProvider.SetError(sender as Control, string.Empty);
				if (_projection.PerspectiveRatioPct != (int)nudPerspRatio.Value)
				{
					_projection.PerspectiveRatioPct = (trackBarPerspRatio.Value = (int)nudPerspRatio.Value);
				}
			}
			catch (Exception ex)
			{
				errorProvider.SetError(sender as Control, ex.Message);
			}
		}
	}
}
