/*
 * Edits a chart light against a live preview graph. InitFrom must be called first: it clones the
 * given light once and shares that clone between the _light field and the preview's first chart
 * area. The type, position and ratio handlers then change that shared instance, so the preview
 * follows each edit. StoreTo copies the result out, and OK closes the hosting drop-down.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Chart.Graphics;

namespace GrapeCity.ActiveReports.Chart.Win.Designer.Controls
{
	/// <summary>
	/// Summary description for LigthDirCtl.
	/// </summary>
	internal sealed partial class LightDirCtl : UserControl
	{
		private Func<System.Drawing.Graphics, GrapeCity.ActiveReports.Chart.Graphics.Canvas> _canvasFactory;

		/// <summary>
		/// Specifies that editor uses specified canvas factory to create canvas on demand
		/// </summary>
		internal void SetCanvasFactory(System.Func<System.Drawing.Graphics, GrapeCity.ActiveReports.Chart.Graphics.Canvas> canvasFactory)
		{
			_canvasFactory = canvasFactory;
			// Forwarded so the preview graph creates its canvas through the same factory.
			sgrph.SetCanvasFactory(_canvasFactory);
		}

		private const int MINMAX_XYZ_VALUE = 10000;

		public LightDirCtl()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			Font = DefaultFontFactory.DefaultWinFormsFont;
			LocalizeComponent();

			// Widens the designer's 0..10000 range to -10000..10000 on all three axes, so the
			// light source can sit on either side of the origin.
			nudX.Maximum = nudY.Maximum = nudZ.Maximum = (decimal)MINMAX_XYZ_VALUE;
			nudX.Minimum = nudY.Minimum = nudZ.Minimum = (decimal)-MINMAX_XYZ_VALUE;

			sgrph = new SharpGraph(null);
			sgrph.SetCanvasFactory(_canvasFactory);

			// Loads the preview chart from the XML held in the "LightDir" resource string.
			try
			{
				string ss = new System.Resources.ResourceManager(GetType().Assembly.GetName().Name + ".Resources.Strings", GetType().Assembly).GetString("LightDir", System.Globalization.CultureInfo.CurrentCulture);
				System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
				System.IO.StringReader r = new System.IO.StringReader(ss);
				doc.Load(r);
				Exchange.Persistence.FromXml(sgrph, doc.DocumentElement);
			}
			catch
			{
				// Any load failure is swallowed, but at least one chart area is kept, because
				// InitFrom writes to ChartAreas[0].
				if (sgrph.ChartAreas.Count == 0)
				{
					sgrph.ChartAreas.Add(new ChartArea(true));
				}
			}

			sgrph.Cursor = Cursors.Default;
			sgrph.SetDesignMode(true);
			panel1.SuspendLayout();
			panel1.Controls.Add(sgrph);
			sgrph.Dock = DockStyle.Fill;
			panel1.ResumeLayout(true);
		}

		private void LocalizeComponent()
		{
			buttonOK.Text = Globalization.strings.ChartLightDirButtonOK;
			label1.Text = Globalization.strings.ChartLightDirX;
			label2.Text = Globalization.strings.ChartLightDirY;
			label3.Text = Globalization.strings.ChartLightDirZ;
			label4.Text = Globalization.strings.ChartLightDirRatio;
			rbAmbient.Text = Globalization.strings.OptionAmbientLight;
			rbDirectional.Text = Globalization.strings.OptionDirectionalLight;
			rbPoint.Text = Globalization.strings.OptionPointLight;
		}

		private Light _light;

		public void InitFrom(Light light)
		{
			// The single clone is shared, so edits never touch the caller's light until StoreTo
			// copies them back.
			_light = sgrph.ChartAreas[0].Light = (Light)light.Clone();

			switch (light.Type)
			{
				case LightType.Ambient:
					rbAmbient.Checked = true;
					break;
				case LightType.InfiniteDirectional:
					rbDirectional.Checked = true;
					break;
				case LightType.FiniteDirectional:
					rbPoint.Checked = true;
					break;
			}
			// Maps a ratio of 0..1 onto the 0..100 trackbar, for example 0.35 to 35; this fires
			// the ValueChanged handler, which writes the same value back.
			trackBarDirLightRatio.Value = (int)(light.DirectionalRatio * 100f);

			// Coordinates are truncated, for example 12.7 becomes 12, and must lie within ±10000.
			// Each assignment rebuilds Source from all three boxes, so Source matches the light
			// only after nudZ is set.
			nudX.Value = (decimal)(int)light.Source.X;
			nudY.Value = (decimal)(int)light.Source.Y;
			nudZ.Value = (decimal)(int)light.Source.Z;
		}

		public void StoreTo(ChartArea area)
		{
			// A fresh clone keeps the area independent of later edits in this control.
			area.Light = (Light)_light.Clone();
		}

		private void rbLightType_CheckedChanged(object sender, EventArgs e)
		{
			System.Windows.Forms.RadioButton rb = sender as System.Windows.Forms.RadioButton;
			// Both the unchecked and the checked button raise the event, and only the checked one
			// is acted on.
			if (_light == null || rb == null || !rb.Checked)
				return;

			try
			{
				errorProvider.SetError(sender as Control, string.Empty);
				_light.Type = (LightType)Enum.Parse(typeof(LightType), (string)(sender as System.Windows.Forms.RadioButton).Tag);

				// Ambient light has no position or ratio, so those inputs are disabled.
				bool isEnabled = rb != rbAmbient;
				nudX.Enabled = nudY.Enabled = nudZ.Enabled = trackBarDirLightRatio.Enabled = isEnabled;
			}
			catch (Exception ex)
			{
				errorProvider.SetError(sender as Control, ex.Message);
			}
		}

		private void lightPos_ValueChanged(object sender, EventArgs e)
		{
			if (_light == null) return;
			try
			{
				errorProvider.SetError(sender as Control, string.Empty);
				_light.Source = new Graphics.Point3d((float)nudX.Value, (float)nudY.Value, (float)nudZ.Value);
			}
			catch (Exception ex)
			{
				errorProvider.SetError(sender as Control, ex.Message);
			}
		}

		private void trackBarDirLightRatio_ValueChanged(object sender, EventArgs e)
		{
			if (_light == null) return;
			try
			{
				errorProvider.SetError(sender as Control, string.Empty);
				// For example, a trackbar value of 35 gives a ratio of 0.35.
				_light.DirectionalRatio = trackBarDirLightRatio.Value / 100f;
			}
			catch (Exception ex)
			{
				errorProvider.SetError(sender as Control, ex.Message);
			}
		}

		private void buttonOK_Click(object sender, EventArgs e)
		{
			// Outside a drop-down, the button does nothing.
			var ddw = this.Parent as ToolStripDropDown;
			if (ddw != null)
				ddw.Close();
		}
	}
}
