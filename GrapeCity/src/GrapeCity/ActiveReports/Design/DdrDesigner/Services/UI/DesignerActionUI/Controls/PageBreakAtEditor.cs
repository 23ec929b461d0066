/*
 * Shows the PageBreakAtStart and PageBreakAtEnd editors of one component side by side and sizes
 * itself to them. DoLayout computes the layout and caches it in _cachedSize. OnLayout clears the
 * cache so that each layout pass recomputes, while GetDesiredSize reuses the last result.
 * ResetComponent rebinds both editors to another component.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls
{
	internal sealed class PageBreakAtEditor : DesignerActionContainer
	{
		private object _component;

		private TypedValueEditor _typedValuePageBreakAtStart;
		private TypedValueEditor _typedValuePageBreakAtEnd;
		private bool _isInitialized = false;

		public PageBreakAtEditor(IServiceProvider serviceProvider) : this(serviceProvider,null)
		{
		}

		private Size _cachedSize = Size.Empty;

		public PageBreakAtEditor(IServiceProvider serviceProvider, object component) : base(serviceProvider, false)
		{
			// A null component is replaced by a plain object, so the editors are built with a
			// non-null target.
			if (component == null)
				component = new object();

			this._component = component;
			this.InitializeComponent();
		}

		public void ResetComponent(object component)
		{
			this._component = component;
			_typedValuePageBreakAtStart.ComponentProperty = ComponentProperty.Create(_component, "PageBreakAtStart");
			_typedValuePageBreakAtEnd.ComponentProperty   = ComponentProperty.Create(_component, "PageBreakAtEnd");
		}


		/// <summary>
		///		Initialize subcomponents.
		/// </summary>
		private void InitializeComponent()
		{
			_isInitialized = false;
			_typedValuePageBreakAtStart = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel, CommonSmartPanel.PageBreakAtStart, _component, "PageBreakAtStart");
			_typedValuePageBreakAtEnd = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel, CommonSmartPanel.PageBreakAtEnd, _component, "PageBreakAtEnd");
			using (new SuspendLayoutTransaction(this))
			{
				Controls.Clear();
				Controls.Add(_typedValuePageBreakAtStart);
				Controls.Add(_typedValuePageBreakAtEnd);
			}
			_isInitialized = true;
		}

		protected override void OnLayout(LayoutEventArgs levent)
		{
			base.OnLayout(levent);
			_cachedSize = Size.Empty;
			DoLayout();
		}

		private Size DoLayout()
		{
			// Until InitializeComponent has created both editors, this returns the cached size
			// unchanged, which is Size.Empty at first.
			if (_isInitialized)
			{
				if (_cachedSize.IsEmpty)
				{
					using (new SuspendLayoutTransaction(this,true))
					{
						int indent = LayoutUtils.GetIndention(ControlRendering, _typedValuePageBreakAtStart);
						int gutter = LayoutUtils.GetGutter(ControlRendering, _typedValuePageBreakAtStart, _typedValuePageBreakAtEnd);

						// Splits the width left after the indent into two equal columns separated
						// by the gutter: with width 300, indent 10 and gutter 6, each editor gets
						// 290 / 2 - 3 = 142, the first at x 10 and the second at x 158, ending at
						// 300.
						int width = (ClientSize.Width - indent) / 2 - gutter / 2;
						int y = 0;

						_typedValuePageBreakAtStart.SetBounds(indent, y, width, _typedValuePageBreakAtStart.Height);
						// Height is not among the specified bounds, so the end editor keeps its
						// own height.
						_typedValuePageBreakAtEnd.SetBounds(_typedValuePageBreakAtStart.Right + gutter, y, width, 0, BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width);

						y = _typedValuePageBreakAtEnd.Bottom;
						// The desired height is the bottom of the end editor, since both editors
						// sit on one row at y 0.
						_cachedSize = new Size(ClientSize.Width, y);
					}
				}
			}
			return _cachedSize;
		}

		public override Size GetDesiredSize(Size propOrProposed)
		{
			return DoLayout();
		}
	}
}
