/*
 * Provides an in-place editor for renaming a toolbox group or tool. Group and Tool set the target,
 * and each clears the other. ShowEdit copies the target's bounds, text and font, then shows the
 * box, focuses it and captures the mouse. Losing focus, pressing Enter or clicking outside commits
 * the edit. The box releases capture, hides, focuses the parent, and writes the text back only if
 * it changed, with a group taking precedence over a tool.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;
	using GrapeCity.ActiveReports.Design.Toolbox;

	internal class ToolTextEditor : TextBox
	{
		private Group m_group = null;
		private Tool m_tool = null;

		private IContainer components = null;

		public ToolTextEditor( Control parentControl )
		{
			InitializeComponent();

			this.Visible = false;
			this.Parent = parentControl;
		}
		internal void Tool( Tool tool )
		{
			m_tool = tool;
			m_group = null;
		}
		internal void Group( Group group )
		{
			m_group = group;
			m_tool = null;
		}
		#region Component Designer generated code
		protected override void Dispose( bool disposing )
		{
			if ( disposing )
			{
				if ( components != null )
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		private void InitializeComponent()
		{
			this.AutoSize = false;
			this.BorderStyle = BorderStyle.FixedSingle;
			this.Multiline = true;
		}
		#endregion
		protected override void OnLostFocus( EventArgs e )
		{
			Capture = false;

			Hide();

			Parent.Focus();

			if ( m_group != null )
			{
				if ( this.Text != m_group.Text )
					m_group.Text = this.Text;
			}
			else if ( m_tool != null )
			{
				if ( this.Text != m_tool.Text )
					m_tool.Text = this.Text;
			}
		}
		protected override void OnKeyDown( KeyEventArgs e )
		{
			if ( e.KeyCode == Keys.Return )
			{
				Capture = false;

				Hide();

				Parent.Focus();

				if ( m_group != null )
				{
					if ( Text != m_group.Text )
						m_group.Text = Text;
				}
				else if ( m_tool != null )
				{
					if ( Text != m_tool.Text )
						m_tool.Text = Text;
				}
			}
		}
		/// <summary>
		/// Leaving the box while it is shown grabs the mouse again, so a later click outside still
		/// arrives here and ends the edit.
		/// </summary>
		protected override void OnMouseLeave( EventArgs e )
		{
			if ( Visible )
			{
				if ( Capture == false )
					Capture = true;
			}
		}
		protected override void OnMouseDown( MouseEventArgs e )
		{
			// While capture is held, clicks anywhere are reported here in client coordinates, so a
			// point outside the client rectangle means the user clicked away.
			if ( !ClientRectangle.Contains( e.X, e.Y ) )
			{
				Capture = false;

				Hide();

				Parent.Focus();
				if ( m_group != null )
				{
					if ( Text != m_group.Text )
						m_group.Text = Text;
				}
				else if ( m_tool != null )
				{
					if ( Text != m_tool.Text )
						m_tool.Text = Text;
				}
			}
		}
		internal void ShowEdit()
		{
			if ( m_group != null )
			{
				Bounds = Rectangle.Round( m_group.Bounds );
				Text = m_group.Text;
				Font = m_group.Font;
			}
			else if ( m_tool != null )
			{
				Bounds = Rectangle.Round( m_tool.TextBounds );
				Text = m_tool.Text;
				Font = m_tool.Font;
			}
			this.Show();
			this.Focus();

			Capture = true;
		}
	}
}
