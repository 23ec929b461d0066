/*
 * Edits PageBreakAtStart and PageBreakAtEnd with two label-less typed editors placed side by side
 * on one row. DoLayout computes their bounds once and caches the resulting size. OnLayout clears
 * the cache so that each layout pass recomputes it, while GetDesiredSize reuses the last result.
 * _isInitialized keeps layout away from the editors until they exist.
 */
using System;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using System.Windows.Forms;
using System.Drawing;
using GrapeCity.ActiveReports.Design.Resources.SmartPanels;
using GrapeCity.ActiveReports.Design.Controls;
using System.Windows.Forms.Layout;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls
{
	internal sealed class PageBreakAtEditor : DesignerActionContainer
	{
		public PageBreakAtEditor(IServiceProvider serviceProvider) : this(serviceProvider, null)
		{}

		public PageBreakAtEditor(IServiceProvider serviceProvider, object component) : base(serviceProvider, false)
		{
			// A null component becomes a plain object, so the editors always receive a non-null
			// target.
			if (component == null)
				component = new object();
			this._component = component;

			InitializeComponent();
		}

		public void ResetComponent(object component)
		{
			this._component = component;
			this._typedValuePageBreakAtStart.ComponentProperty = ComponentProperty.Create(_component, "PageBreakAtStart");
			this._typedValuePageBreakAtEnd.ComponentProperty = ComponentProperty.Create(_component, "PageBreakAtEnd");
		}

		private void InitializeComponent()
		{
			this._isInitialized = false;
			this._typedValuePageBreakAtStart = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel, Common.PageBreakAtStart, _component, "PageBreakAtStart");
			this._typedValuePageBreakAtEnd = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel, Common.PageBreakAtEnd, _component, "PageBreakAtEnd");

			using(new SuspendLayoutTransaction(this))
			{
				this.Controls.Clear();
				this.Controls.Add(_typedValuePageBreakAtStart);
				this.Controls.Add(_typedValuePageBreakAtEnd);
			}
			this._isInitialized = true;
		}

		private Object _component;
		private TypedValueEditor _typedValuePageBreakAtStart, _typedValuePageBreakAtEnd;
		/// <summary>
		/// False while InitializeComponent builds the editors, so a layout raised by Controls.Add
		/// returns an empty size instead of touching unfinished controls.
		/// </summary>
		private Boolean _isInitialized;

		#region Layout

		/// <summary>
		/// Size.Empty marks "not yet computed"; DoLayout recomputes only then.
		/// </summary>
		private Size _cachedSize = Size.Empty;

		protected override void OnLayout(LayoutEventArgs levent)
		{
			base.OnLayout(levent);
			_cachedSize = Size.Empty;
			DoLayout();
		}

		private Size DoLayout()
		{
			if (_isInitialized)
			{
				if (this._cachedSize.IsEmpty)
				{
					using(new SuspendLayoutTransaction(this, true))
					{
						var indent = LayoutUtils.GetIndention(this.ControlRendering, this._typedValuePageBreakAtStart);
						var gutter = LayoutUtils.GetGutter(this.ControlRendering, this._typedValuePageBreakAtStart, this._typedValuePageBreakAtEnd);
						// Two equal halves of the width after the indent, each shortened by half
						// the gutter; for example, width 300, indent 10 and gutter 8 give (290 /
						// 2) - 4 = 141, so the second editor starts at 10 + 141 + 8 = 159 and ends
						// at 300.
						var width = ((ClientSize.Width - indent) / 2) - gutter / 2;

						int top = 0;
						this._typedValuePageBreakAtStart.SetBounds(indent, top, width, this._typedValuePageBreakAtStart.Height);
						// The height argument 0 is ignored because BoundsSpecified omits Height,
						// so the End editor keeps its own height.
						this._typedValuePageBreakAtEnd.SetBounds(this._typedValuePageBreakAtStart.Right + gutter, top, width, 0, BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width);
						// The desired height is taken from the End editor's bottom alone.
						top = this._typedValuePageBreakAtEnd.Bottom;
						_cachedSize = new Size(this.ClientSize.Width, top);
					}
				}
			}
			// Before initialization this is Size.Empty.
			return _cachedSize;
		}

		public override Size GetDesiredSize(Size availableSize)
		{
			var t = DoLayout();
			return t;
		}

		#endregion
	}
}
