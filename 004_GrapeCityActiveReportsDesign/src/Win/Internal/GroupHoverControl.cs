using System;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Toolbox;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal sealed partial class GroupHoverControl : Control
	{
		public GroupHoverControl(GroupListbar bar)
		{
			listBar = bar;
			SetStyle(ControlStyles.SupportsTransparentBackColor, true);
			BackColor = Color.Transparent;
			CreateControl();
		}

		/// <summary>
		/// Takes mouse capture so move and release reach this control even outside the group
		/// header; a disabled group is tracked but never shown pressed.
		/// </summary>
		public void Show(Group group)
		{
			Capture = true;
			this.group = group;
			if (this.group.Enabled)
			{
				this.group.Pressed = true;
			}
			tab = this.group.Bounds;
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			Point pt = new Point(e.X, e.Y);
			pt = PointToScreen(pt);
			pt = listBar.PointToClient(pt); // can't use passed-in value, may be another coordinate system and no way to get that other system

			// While captured, the group looks pressed only while the pointer stays inside the
			// header it was pressed on.
			if (group != null && group.Enabled)
			{
				if (tab.Contains(pt))
				{
					if (!group.Pressed)
					{
						group.Pressed = true;
					}
				}
				else
				{
					if (group.Pressed)
					{
						group.Pressed = false;
					}
				}
			}
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			Point pt = PointToScreen(new Point(e.X, e.Y)); // can't use passed-in value, may be another coordinate system and no way to get that other system
			pt = listBar.PointToClient(pt); // now in client of primary window
			// Cleared before the hit test so the header never stays drawn pressed, whatever the
			// release does.
			group.Pressed = false;
			Object o = listBar.HitTest(pt.X, pt.Y);
			// A click counts only when the release lands on the same enabled group that was
			// pressed; releasing elsewhere cancels it.
			if (o != null && o == group)
			{
				if (((Group)o).Enabled)
				{
					listBar.GroupClicked((Group)o);
				}
			}

			Capture = false;
			Hide();
		}

		/// <summary>
		/// Escape drops capture without a click, leaving Pressed as it was.
		/// </summary>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			if (e.KeyData != Keys.Escape)
			{
				return;
			}
			Capture = false;
			Hide();
		}
	}

	internal sealed partial class ToolHoverControl : Control
	{
		public ToolHoverControl(GroupListbar bar)
		{
			listBar = bar;
			SetStyle(ControlStyles.SupportsTransparentBackColor, true);
			BackColor = Color.Transparent;
			CreateControl();
		}

		/// <summary>
		/// Same press tracking as the group version, but bounded by the tool's hit-test rectangle.
		/// </summary>
		public void Show(Tool tool)
		{
			Capture = true;
			m_theTool = tool;
			if (m_theTool.Enabled)
			{
				m_theTool.Pressed = true;
			}
			m_rcTool = m_theTool.HitTestBounds;
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			Point pt = new Point(e.X, e.Y);
			pt = PointToScreen(pt);
			pt = listBar.PointToClient(pt); // can't use passed-in value, may be another coordinate system and no way to get that other system

			if (m_theTool != null)
			{
				if (m_rcTool.Contains(pt))
				{
					if (!m_theTool.Pressed)
					{
						m_theTool.Pressed = true;
					}
				}
				else
				{
					if (m_theTool.Pressed)
					{
						m_theTool.Pressed = false;
					}
				}
			}
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			Point pt = PointToScreen(new Point(e.X, e.Y)); // can't use passed-in value, may be another coordinate system and no way to get that other system
			pt = listBar.PointToClient(pt); // now in client of primary window
			m_theTool.Pressed = false;
			var button = m_theTool as GrapeCity.ActiveReports.Design.Toolbox.Button;
			if (button != null)
			{
				// A Button flips its checked state on any release, even one outside the tool that
				// raises no click.
				button.Checked = !button.Checked;
			}
			// Cleared on every release and on Escape so the bar never stays in a held state.
			listBar.IsMouseDown = false;
			Object o = listBar.HitTest(pt.X, pt.Y);
			if (o != null && o == m_theTool && m_theTool.Enabled)
			{
				var tool = o as Tool;
				if (tool is LinkButton)
				{
					var lbutton = (LinkButton)o;
					// A link button with a URL opens it through the shell; without a URL it acts
					// as an ordinary tool.
					if (!string.IsNullOrEmpty(lbutton.Url))
					{
						System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo() { Verb = "Open", FileName = lbutton.Url, UseShellExecute = true });
					}
					else
					{
						listBar.RaiseToolClick(tool, e.Clicks);
					}
				}
				else
				{
					listBar.RaiseToolClick(tool, e.Clicks);
				}
			}
			Capture = false;
			Hide();
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			if (e.KeyData != Keys.Escape)
			{
				return;
			}
			listBar.IsMouseDown = false;
			Capture = false;
			Hide();
		}
	}
}
