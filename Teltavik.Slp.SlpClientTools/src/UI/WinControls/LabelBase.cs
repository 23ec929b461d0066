// Written for the build: the shared label base of Teltavik.Slp.UI.WinControls, with the members
// its callers in the SLP programs use.
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Teltavik.Slp.UI.WinControls
{
	/// <summary>
	/// A System.Windows.Forms.Label that paints its background as a colour gradation, from
	/// BaseColor to HighlightColor, framed in KeynoteColor.
	/// </summary>
	public class LabelBase : System.Windows.Forms.Label
	{
		/// <summary>
		/// How the background is painted.
		/// </summary>
		public enum DrawPatterns
		{
			/// <summary>Gradation from left to right.</summary>
			Gradation,
			/// <summary>Gradation from top to bottom.</summary>
			Gradation5,
		}

		private DrawPatterns drawPattern = DrawPatterns.Gradation;
		private Color baseColor = SystemColors.Control;
		private Color highlightColor = SystemColors.Control;
		private Color keynoteColor = Color.Empty;
		private Size imageSize = Size.Empty;
		private string normalMessage;

		public DrawPatterns DrawPattern
		{
			get { return drawPattern; }
			set { drawPattern = value; Invalidate(); }
		}

		/// <summary>
		/// Colour the gradation starts with.
		/// </summary>
		public Color BaseColor
		{
			get { return baseColor; }
			set { baseColor = value; Invalidate(); }
		}

		/// <summary>
		/// Colour the gradation ends with.
		/// </summary>
		public Color HighlightColor
		{
			get { return highlightColor; }
			set { highlightColor = value; Invalidate(); }
		}

		/// <summary>
		/// Colour of the frame; Color.Empty draws none.
		/// </summary>
		public Color KeynoteColor
		{
			get { return keynoteColor; }
			set { keynoteColor = value; Invalidate(); }
		}

		/// <summary>
		/// Size of the label's image as the designer gives it.
		/// </summary>
		public Size ImageSize
		{
			get { return imageSize; }
			set { imageSize = value; }
		}

		/// <summary>
		/// Message of the label in its normal state; null for none.
		/// </summary>
		public string NormalMessage
		{
			get { return normalMessage; }
			set { normalMessage = value; }
		}

		protected override void OnPaintBackground(PaintEventArgs e)
		{
			Rectangle rc = ClientRectangle;
			if (rc.Width <= 0 || rc.Height <= 0)
			{
				base.OnPaintBackground(e);
				return;
			}
			float angle = drawPattern == DrawPatterns.Gradation5 ? 90f : 0f;
			using (LinearGradientBrush brush = new LinearGradientBrush(rc, baseColor, highlightColor, angle))
			{
				e.Graphics.FillRectangle(brush, rc);
			}
			if (!keynoteColor.IsEmpty)
			{
				using (Pen pen = new Pen(keynoteColor))
				{
					e.Graphics.DrawRectangle(pen, 0, 0, rc.Width - 1, rc.Height - 1);
				}
			}
		}
	}
}
