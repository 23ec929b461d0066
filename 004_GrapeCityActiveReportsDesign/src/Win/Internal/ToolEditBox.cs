/*
 * Edits the caption of a toolbox tool or group in place. A hidden multiline text box is attached
 * to a parent and pointed at one target. ShowEdit then shows it over that target with the target's
 * text and font, and takes the mouse capture. Editing ends on focus loss, Enter, or a mouse press
 * outside the box. Each of these releases capture, hides the box, refocuses the parent and writes
 * the text back only if it changed.
 */
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Toolbox;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal partial class ToolEditBox : TextBox
	{
		public ToolEditBox( Control parent )
		{
			InitializeComponent();
			this.Visible = false;
			this.Parent = parent;
		}

		/// <summary>
		/// Setting a tool clears the group, so later edits and write-backs go only to the tool.
		/// </summary>
		internal void Tool( GrapeCity.ActiveReports.Design.Toolbox.Tool value )
		{
			m_tool = value;
			m_group = null;
		}

		internal void Group( Group value )
		{
			m_group = value;
			m_tool = null;
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null ) 
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this.AutoSize = false;
			this.BorderStyle = BorderStyle.FixedSingle;
			this.Multiline = true;
		}

		protected override void OnLostFocus( System.EventArgs e )
		{
			this.Capture = false;
			this.Hide();
			this.Parent.Focus();

			// The group is checked first, but Tool and Group each clear the other, so only one
			// target is set.
			if( this.m_group != null )
			{
				if( this.Text != this.m_group.Text )
					this.m_group.Text = this.Text;
			}
			else if( this.m_tool != null )
			{
				if( this.Text != this.m_tool.Text )
					this.m_tool.Text = this.Text;
			}
		}

		protected override void OnKeyDown( KeyEventArgs e )
		{
			if( e.KeyCode == Keys.Enter )
			{
				this.Capture = false;
				this.Hide();
				this.Parent.Focus();
				
				if( this.m_group != null )
				{
					if( this.Text != this.m_group.Text )
						this.m_group.Text = this.Text;
				}
				else if( this.m_tool != null )
				{
					if( this.Text != this.m_tool.Text )
						this.m_tool.Text = this.Text;
				}
			}
		}

		protected override void OnMouseLeave( System.EventArgs e )
		{
			// Taking the capture back while the box is visible keeps mouse presses outside it
			// coming here, so OnMouseDown can end the edit.
			if( this.Visible )
			{
				if( !this.Capture )
					this.Capture = true;
			}
		}

		protected override void OnMouseDown( MouseEventArgs e )
		{
			if( !this.ClientRectangle.Contains( e.X, e.Y ) )
			{
				this.Capture = false;
				this.Hide();
				this.Parent.Focus();

				if( this.m_group != null )
				{
					if( this.Text != this.m_group.Text )
						this.m_group.Text = this.Text;
				}
				else if( this.m_tool != null )
				{
					if( this.Text != this.m_tool.Text )
						this.m_tool.Text = this.Text;
				}
			}
		}

		internal void ShowEdit()
		{
			if( this.m_group != null )
			{
				this.Bounds = Rectangle.Round( this.m_group.Bounds );
				this.Text = this.m_group.Text;
				this.Font = this.m_group.Font;
			}
			else if( this.m_tool != null )
			{
				// A tool's box covers its text area rather than its full bounds, and the float
				// bounds are rounded to whole pixels.
				this.Bounds = Rectangle.Round( this.m_tool.TextBounds );
				this.Text = this.m_tool.Text;
				this.Font = this.m_tool.Font;
			}

			this.Show();
			this.Focus();
			this.Capture = true;
		}
	}
}
