using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Chart.Win.Internal2;

namespace GrapeCity.ActiveReports.Chart.Win.Designer.Controls
{
	/// <summary>
	/// Button with flat embossment.
	/// </summary>
	[ ToolboxBitmap(typeof(Button)) ]
	internal class FlatButton : Button
	{		
		public FlatButton()
		{
			// Styles for painting are settled for optimizing painting
			SetStyle( ControlStyles.DoubleBuffer, true );
			// With UserPaint and AllPaintingInWmPaint, OnPaint draws everything and background
			// erasing is skipped; ResizeRedraw repaints after every resize.
			SetStyle( ControlStyles.UserPaint, true );
			SetStyle( ControlStyles.AllPaintingInWmPaint, true );
			SetStyle( ControlStyles.ResizeRedraw, true );
		}
		
		bool isHovering = false;

		protected override void OnPaint( PaintEventArgs e )
		{
			// Drawing order matters: background, border, text, then the focus rectangle on top.
			Rectangle rect = new Rectangle( Point.Empty, Size );
			// Painting gradient background
			PaintGradientBackdrop( this, e.Graphics, isHovering );
			// Drawing border
			ControlPaint.DrawBorder( e.Graphics, rect, FlatColors.BorderColor, ButtonBorderStyle.Solid );

			// Drawing caption text
			using( Brush brush = new SolidBrush( Color.FromKnownColor(
				   Enabled ?KnownColor.ControlText : KnownColor.ControlDarkDark ) ) )
			{
				// HotkeyPrefix.Show renders ampersand mnemonics as underlines, as a native button
				// does.
				StringFormat stringFormat = new StringFormat();
				stringFormat.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.Show;
				stringFormat.Alignment = StringAlignment.Center;
				stringFormat.LineAlignment = StringAlignment.Center;
				stringFormat.Trimming = StringTrimming.EllipsisWord;
				e.Graphics.DrawString( Text, Font, brush, rect, stringFormat );
			}

			// Drawing focus rectangle for focused button
			if( Focused )
			{
				// The focus rectangle is inset 2 px inside the solid border.
				rect.Inflate( -2, -2 );
				ControlPaint.DrawBorder( e.Graphics, rect, FlatColors.BorderColor, ButtonBorderStyle.Dotted );
			}
		}

		/// <summary>
		/// Paints gradient rectangle from colors, defined by
		/// focus state.
		/// </summary>
		public static void PaintGradientBackdrop( Control ctrl, Graphics g, bool isHot )
		{
			Rectangle rect = new Rectangle( Point.Empty, ctrl.Size );
			// A disabled button uses a single color, so DrawBackground uses a solid brush instead
			// of a gradient.
			DrawBackground( g, ctrl.Enabled ?
				isHot ? new GradientTypes.GradientColors2( FlatColors.HotStartColor, FlatColors.HotEndColor ) :
				new GradientTypes.GradientColors2( FlatColors.NormalStartColor, FlatColors.NormalEndColor ) :
				new GradientTypes.GradientColors2( FlatColors.NormalStartColor ),	rect );
		}

		/// <summary>
		/// Patches Drawing in flat style.
		/// </summary>
		private static void DrawBackground( Graphics g, GradientTypes.GradientColors2 colors, Rectangle rect )
		{
			if( rect.Width <= 0 || rect.Height <= 0 )
			{
				return;
			}
			using( Brush brush = colors.Start == colors.End ?
				   (Brush)new SolidBrush( colors.Start ) :
				   new System.Drawing.Drawing2D.LinearGradientBrush( rect,
				   colors.Start, colors.End, System.Drawing.Drawing2D.LinearGradientMode.Vertical )
				 )
			{
				g.FillRectangle( brush, rect );
			}
		}

		/// <summary>
		/// Response on focus loosing.
		/// </summary>
		protected override void OnLostFocus( EventArgs e )
		{
			base.OnLostFocus (e);
			Invalidate();
		}
		
		/// <summary>
		/// Response on focus receiving.
		/// </summary>
		protected override void OnGotFocus( EventArgs e )
		{
			base.OnGotFocus (e);
			Invalidate();
		}

		/// <summary>
		/// Response on the start of hovering
		/// </summary>
		protected override void OnMouseMove( MouseEventArgs e )
		{
			base.OnMouseMove (e);
			// Any mouse move sets hover, and only leaving the control clears it.
			if( !isHovering )
			{
				this.isHovering = true;
				Invalidate();
			}
		}
		
		/// <summary>
		/// Response on the end of hovering
		/// </summary>
		protected override void OnMouseLeave( EventArgs e )
		{
			base.OnMouseLeave (e);
			if( isHovering )
			{
				this.isHovering = false;
				Invalidate();
			}
		}

	}
}
