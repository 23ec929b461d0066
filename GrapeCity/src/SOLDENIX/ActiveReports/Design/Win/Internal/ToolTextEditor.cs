/*
 * In-place text box for renaming a toolbox tool or group. The owner chooses the target with Tool
 * or Group, each of which clears the other, and then calls ShowEdit. ShowEdit places the box over
 * the target's text area, loads its text and font, focuses it and captures the mouse. Editing ends
 * on Enter, on loss of focus, or on a click outside the box. Each of these paths releases capture,
 * hides the box, returns focus to the parent and writes the text back only if it changed; a group
 * target is checked before a tool.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Toolbox;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class ToolTextEditor : System.Windows.Forms.TextBox
	{
		private Group m_group;
		private Tool m_tool;
		private System.ComponentModel.Container components = null;

		public ToolTextEditor(Control parent)
		{
			InitializeComponent();

			// Stays hidden until ShowEdit; setting Parent makes it a child of the toolbox control.
			Visible = false;
			Parent = parent;
		}

		internal void Tool(Tool tool)
		{
			m_tool = tool;
			m_group = null;
		}

		internal void Group(Group group)
		{
			m_group = group;
			m_tool = null;
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}		

		/// <summary>
		/// AutoSize off lets ShowEdit set any height to match the target's text area.
		/// </summary>
		private void InitializeComponent()
		{
			AutoSize = false;
			BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			Multiline = true;
		}

		protected override void OnLostFocus(EventArgs e)
		{
			Capture = false;
			Hide();
			Parent.Focus();
			if(m_group != null)
			{
				// Comparing before assigning means that if the commit runs twice, the target's
				// Text is set only once.
				if (Text != m_group.Text)
					m_group.Text = Text;
			}
			else if(m_tool != null)
			{
				if (Text != m_tool.Text)
					m_tool.Text = Text;
			}
		}

		/// <summary>
		/// The base method isn't called, so KeyDown handlers never see any key. Only Enter commits;
		/// other keys change nothing here.
		/// </summary>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			if(e.KeyCode == System.Windows.Forms.Keys.Enter)
			{
				Capture = false;
				Hide();
				Parent.Focus();
				if(m_group != null)
				{
					if (Text != m_group.Text)
						m_group.Text = Text;
				}
				else if(m_tool != null)
				{
					if (Text != m_tool.Text)
						m_tool.Text = Text;
				}
			}
		}

		/// <summary>
		/// Capture is taken back when the pointer leaves, so a later click outside the box still
		/// reaches OnMouseDown.
		/// </summary>
		protected override void OnMouseLeave(EventArgs e)
		{
			if(Visible && !Capture)
				Capture = true;
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			// Under capture, a click anywhere arrives with client coordinates, and one outside
			// ClientRectangle ends editing.
			if(!ClientRectangle.Contains(e.X, e.Y))
			{
				Capture = false;
				Hide();
				Parent.Focus();
				if(m_group != null)
				{
					if (Text != m_group.Text)
						m_group.Text = Text;
				}
				else if(m_tool != null)
				{
					if (Text != m_tool.Text)
						m_tool.Text = Text;
				}
			}
		}

		/// <summary>
		/// With neither target set, the box shows with its previous bounds and text.
		/// Rectangle.Round rounds the float bounds to whole pixels.
		/// </summary>
		internal void ShowEdit()
		{
			if(m_group != null)
			{
				Bounds = Rectangle.Round(m_group.Bounds);
				Text = m_group.Text;
				Font = m_group.Font;
			}
			else if(m_tool != null)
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
