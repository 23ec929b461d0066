/*
 * Builds a flat-styled toolbox out of HoverToolButton tools and shows the name of the tool under
 * the mouse in a tooltip. Hover and move events hit-test the pointer and update the tooltip text
 * on the toolbox itself. Maximized turns label text on or off for the hover buttons already in the
 * groups.
 */
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Toolbox
{
	/// <summary>
	/// Represents the Flat toolbox control containing tools and groups.
	/// </summary>
	public sealed class FlatToolbox : BaseToolbox
	{
		private bool maximized;
		public System.Windows.Forms.ToolTip _tooltip;
		/// <summary>
		/// Set by OnMouseHover and cleared on leave. HoverTools only assigns new tooltip text while
		/// it is true, so mouse moves before the first hover event show nothing.
		/// </summary>
		private bool _hovered;

		public FlatToolbox() : base(true)
		{
			BackColor = Color.FromArgb(241, 241, 241);
			Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, (byte)204);
			this._tooltip = new System.Windows.Forms.ToolTip();
		}

		public bool Maximized
		{
			get => maximized;
			set
			{
				maximized = value;
				// Only tools that are HoverToolButton are updated. Buttons made later by
				// CreateButton start with text hidden until Maximized is set again.
				Groups.ForEach(group =>
				{
					group.Tools.OfType<HoverToolButton>().ForEach(button =>
					{
						button.IsTextShown = maximized;
					});
				});
			}
		}

		internal override Button CreateButton(ToolboxItem toolboxItem)
		{
			var provider = new HoverToolButton
			{
				Text = toolboxItem.DisplayName,
				Image = DpiScaler.ScaleToCurrentDpi(toolboxItem.Bitmap, toolboxItem.Bitmap.Size),
				ButtonStyle = ButtonStyle.Check,
				ToolboxItem = toolboxItem,
				IsTextShown = false,
				Size = DpiScaler.ScaleToCurrentDpi(new Size(220, 40)),
				FlatLook = true,
				Font = this.Font,
				ForeColor = Color.FromArgb(80, 80, 80),
				HoverColor = Color.FromArgb(216, 216, 216),
				PressColor = Color.FromArgb(224, 224, 224),
				HorizontalPadding = DpiScaler.ScaleToCurrentDpiX(15)
			};
			// The per-button tooltip shows the item's display name.
			_tooltip.SetToolTip(provider, provider.Text);
			Controls.Add(provider);

			return provider;
		}

		public override void AddToolboxItem(ToolboxItem toolboxItem, string category)
		{
			// For this tab, the bitmap comes from the provider's lookup by type name. If the
			// service is absent or returns null, the item keeps its own bitmap.
			if (category == CommonResources.ActiveReportsTabNameEud)
			{
				var reportItemToolboxProvider = GlobalServices.Instance.GetService(typeof(ReportItemToolboxProvider2)) as ReportItemToolboxProvider;
				var bitMap = reportItemToolboxProvider?.GetBitmapFromType(toolboxItem.TypeName);
				if (bitMap != null)
				{
					toolboxItem.Bitmap = bitMap;
				}
			}
			base.AddToolboxItem(toolboxItem, category);
		}

		protected override void OnMouseEnter(EventArgs e)
		{
			base.OnMouseEnter(e);
		}

		protected override void OnMouseHover(EventArgs e)
		{
			_hovered = true;
			var clientPosition = PointToClient(MousePosition);
			HoverTools(clientPosition.X, clientPosition.Y);
			base.OnMouseHover(e);
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			_hovered = false;
			this._tooltip.SetToolTip(this, "");
			base.OnMouseLeave(e);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			HoverToolsMouseMove(e);
			base.OnMouseMove(e);
		}

		private void HoverToolsMouseMove(MouseEventArgs others)
		{
			HoverTools(others.X, others.Y);
		}

		private void HoverTools(int locationX, int locationY)
		{
			var toolTo = HitTest(locationX, locationY);
			// A null hit leaves the current tooltip text as it was.
			if (toolTo == null)
				return;

			if (toolTo is Tool tool)
			{
				// Comparing with the current text means repeated moves over the same tool do not
				// reset the tooltip. It is cleared and then set to the new tool's text.
				if (this._tooltip.GetToolTip(this) != tool.Text && _hovered)
				{
					this._tooltip.SetToolTip(this, "");
					this._tooltip.SetToolTip(this, tool.Text);
				}
			}
			else
			{
				// A hit that is not a Tool, such as a group header area, clears the tooltip.
				this._tooltip.SetToolTip(this, "");
			}
		}
	}
}
