/*
 * Shows the PageBreakAtStart and PageBreakAtEnd editors side by side for one component. The
 * control does its own layout and caches the resulting size. OnLayout clears the cache and
 * recomputes it. GetDesiredSize returns the cached size, computing it only when the cache is
 * empty. _isInitialized stops DoLayout from touching the editors while InitializeComponent is
 * still creating and adding them.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls
{
	internal sealed partial class PageBreakAtEditor : DesignerActionContainer
	{
		public PageBreakAtEditor(IServiceProvider serviceProvider) : this(serviceProvider, null)
		{
		}

		public PageBreakAtEditor(IServiceProvider serviceProvider, object component) : base(serviceProvider, false)
		{
			this._cachedSize = Size.Empty;
			if (component == null)
			{
				// A null component becomes a plain object, so the editors always receive a
				// non-null target.
				component = new object();
			}
			this._component = component;
			this.InitializeComponent();
		}

		public void ResetComponent(object component)
		{
			this._component = component;
			this._typedValuePageBreakAtStart.ComponentProperty = ComponentProperty.Create(this._component, "PageBreakAtStart");
			this._typedValuePageBreakAtEnd.ComponentProperty = ComponentProperty.Create(this._component, "PageBreakAtEnd");
		}

		private void InitializeComponent()
		{
			this._isInitialized = false;
			this._typedValuePageBreakAtStart = new TypedValueEditor(this.ServiceProvider, LayoutStyle.NoLabel, CommonSmartPanel.PageBreakAtStart, this._component, "PageBreakAtStart");
			this._typedValuePageBreakAtEnd = new TypedValueEditor(this.ServiceProvider, LayoutStyle.NoLabel, CommonSmartPanel.PageBreakAtEnd, this._component, "PageBreakAtEnd");
			using (new SuspendLayoutTransaction(this))
			{
				base.Controls.Clear();
				base.Controls.Add(this._typedValuePageBreakAtStart);
				base.Controls.Add(this._typedValuePageBreakAtEnd);
			}
			this._isInitialized = true;
		}

		protected override void OnLayout(LayoutEventArgs levent)
		{
			base.OnLayout(levent);
			this._cachedSize = Size.Empty;
			this.DoLayout();
		}

		private Size DoLayout()
		{
			if (this._isInitialized)
			{
				if (this._cachedSize.IsEmpty)
				{
					using (new SuspendLayoutTransaction(this, true))
					{
						int indention = LayoutUtils.GetIndention(this.ControlRendering, this._typedValuePageBreakAtStart);
						int gutter = LayoutUtils.GetGutter(this.ControlRendering, this._typedValuePageBreakAtStart, this._typedValuePageBreakAtEnd);
						// Splits the width after the indent into two equal halves minus half a
						// gutter. For example, width 300, indent 10 and gutter 8 give (290)/2 - 4
						// = 141. Start then sits at x 10, End at 159, and End's right edge is 300.
						int num = (base.ClientSize.Width - indention) / 2 - gutter / 2;
						int num2 = 0;
						this._typedValuePageBreakAtStart.SetBounds(indention, num2, num, this._typedValuePageBreakAtStart.Height);
						// Only X, Y and Width are applied, so End keeps its own height and the 0
						// is ignored.
						this._typedValuePageBreakAtEnd.SetBounds(this._typedValuePageBreakAtStart.Right + gutter, num2, num, 0, BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width);
						num2 = this._typedValuePageBreakAtEnd.Bottom;
						// The cached height is End's bottom edge, measured from a top of 0.
						this._cachedSize = new Size(base.ClientSize.Width, num2);
					}
				}
			}
			// Before initialization this is Size.Empty, which the constructor set.
			return this._cachedSize;
		}

		public override Size GetDesiredSize(Size proposedSize)
		{
			// The proposed size is ignored. The width always comes from the current client width.
			return this.DoLayout();
		}
	}
}
