/*
 * Edits the caption of one toolbox tool or group in place, as a hidden text box laid over the
 * parent control. Tool or Group picks the target, ShowEdit places the box over it and grabs the
 * mouse, and Enter, losing focus or a click outside the box hides it and writes the text back.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using p = global::GrapeCity.ActiveReports.Design.Toolbox;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	// Edit box for toolbox items
	internal partial class InlineEditor : TextBox
	{
		public InlineEditor(Control parent)
		{
			InitializeComponent();
			Visible = false;
			Parent = parent;
		}

		/// <summary>
		/// Setting a tool clears the group, and the reverse, so only one target is ever written.
		/// </summary>
		internal void Tool(p.Tool t)
		{
			m_tool = t;
			m_group = null;
		}

		internal void Group(p.Group g)
		{
			m_group = g;
			m_tool = null;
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
			AutoSize = false;
			BorderStyle = BorderStyle.FixedSingle;
			Multiline = true;
		}

		protected override void OnLostFocus(EventArgs e)
		{
			Capture = false;
			Hide();
			Parent.Focus();

			// Text is assigned only when it differs, so an unchanged caption is not set again.
			if (m_group != null)
			{
				if (Text != m_group.Text)
				{
					m_group.Text = Text;
				}
			}
			else if (m_tool != null)
			{
				if (Text != m_tool.Text)
				{
					m_tool.Text = Text;
				}
			}
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Enter)
			{
				Capture = false;
				Hide();
				Parent.Focus();

				if (m_group != null)
				{
					if (Text != m_group.Text)
					{
						m_group.Text = Text;
					}
				}
				else if (m_tool != null)
				{
					if (Text != m_tool.Text)
					{
						m_tool.Text = Text;
					}
				}
			}
		}

		/// <summary>
		/// Taking capture back while visible keeps clicks coming here, so a click outside can still
		/// close the editor.
		/// </summary>
		protected override void OnMouseLeave(EventArgs e)
		{
			if (Visible)
			{
				if (!Capture)
				{
					Capture = true;
				}
			}
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			// Coordinates are client-relative, so a point outside ClientRectangle is a click
			// elsewhere.
			if (!ClientRectangle.Contains(e.X, e.Y))
			{
				Capture = false;
				Hide();
				Parent.Focus();

				if (m_group != null)
				{
					if (Text != m_group.Text)
					{
						m_group.Text = Text;
					}
				}
				else if (m_tool != null)
				{
					if (Text != m_tool.Text)
					{
						m_tool.Text = Text;
					}
				}
			}
		}

		internal void ShowEdit()
		{
			if (m_group != null)
			{
				// Rounding float bounds to pixels turns a width of 10.6 into 11.
				Bounds = Rectangle.Round(m_group.Bounds);
				Text = m_group.Text;
				Font = m_group.Font;
			}
			else if (m_tool != null)
			{
				Bounds = Rectangle.Round(m_tool.TextBounds);
				Text = m_tool.Text;
				Font = m_tool.Font;
			}
			Show();
			Focus();
			Capture = true;
		}
	}
}
