using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Win.Theming;

namespace GrapeCity.ActiveReports.Design.Controls
{
	/// <summary>
	/// The designer's tab control: a <see cref="TabControl"/> that tells which tab is under the
	/// mouse pointer, lets the user drag a tab to another place when AllowDragNDropStart is set,
	/// and takes the theme's panel colours. Written from its callers (declared in no file of the tree).
	/// </summary>
	internal class CustomTabControl : TabControl, IColorableControl
	{
		private int _dragIndex = -1;

		/// <summary>
		/// Whether a left-button drag on a tab moves that tab; the designer's section tabs leave it
		/// off, since their tab controller reorders them itself.
		/// </summary>
		public bool AllowDragNDropStart { get; set; }

		private TabStyle _displayStyle = TabStyle.Default;

		/// <summary>
		/// The tabs' look: Buttons draws them as buttons; the other styles as the usual tabs of the control.
		/// </summary>
		public TabStyle DisplayStyle
		{
			get => _displayStyle;
			set
			{
				_displayStyle = value;
				Appearance = value == TabStyle.Buttons ? TabAppearance.Buttons : TabAppearance.Normal;
			}
		}

		public Action<IColorableControl> ReApplyColors { get; set; }

		public IEnumerable<ColorableElement> GetElements()
		{
			yield return new ColorableElement { ControlType = ControlType.Panel, ElementType = ElementType.Background, ApplyColor = color => BackColor = color };
			yield return new ColorableElement { ControlType = ControlType.Panel, ElementType = ElementType.Foreground, ApplyColor = color => ForeColor = color };
		}

		public IEnumerable<IColorableControl> GetChildControls() => Enumerable.Empty<IColorableControl>();

		protected override void OnMouseDown(MouseEventArgs e)
		{
			_dragIndex = AllowDragNDropStart && e.Button == MouseButtons.Left ? ActiveIndex : -1;
			base.OnMouseDown(e);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			// The tab pressed moves to the place of the tab the button is released over.
			var target = ActiveIndex;
			if (_dragIndex >= 0 && target >= 0 && target != _dragIndex)
			{
				var page = TabPages[_dragIndex];
				TabPages.Remove(page);
				TabPages.Insert(target, page);
				SelectedTab = page;
			}
			_dragIndex = -1;
			base.OnMouseUp(e);
		}

		/// <summary>
		/// The index of the tab under the mouse pointer, or -1 when the pointer is over none.
		/// </summary>
		public int ActiveIndex
		{
			get
			{
				var point = PointToClient(MousePosition);
				for (int i = 0; i < TabCount; i++)
				{
					if (GetTabRect(i).Contains(point))
						return i;
				}
				return -1;
			}
		}
	}
}
