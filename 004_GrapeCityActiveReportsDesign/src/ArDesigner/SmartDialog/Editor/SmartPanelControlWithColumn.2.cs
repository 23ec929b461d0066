using System;
using System.ComponentModel;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using System.Drawing;
namespace GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog.Editor
{
	/// <summary>
	/// SmartPanelControl that contains arranged elements in multi columns.
	/// </summary>
	internal partial class SmartPanelControlWithColumn : SmartPanelControlGroupingBase
	{
		#region Constructors
		/// <summary>
		/// Initializes a new instance of the <see cref="T:SmartPanelControlWithColumn"/> class.
		/// </summary>
		/// <param name="serviceProvider">The service provider.</param>
		/// <param name="component">The component to show property panel.</param>
		public SmartPanelControlWithColumn(IServiceProvider serviceProvider, IComponent component) : this(serviceProvider, component, 1) { }

		/// <summary>
		/// Initializes a new instance of the <see cref="T:SmartPanelControlWithColumn"/> class.
		/// </summary>
		/// <param name="serviceProvider">The service provider.</param>
		/// <param name="component">The component to show property panel.</param>
		/// <param name="columnCount">The column count.</param>
		public SmartPanelControlWithColumn(IServiceProvider serviceProvider, IComponent component, int columnCount) : base(serviceProvider, component)
		{
			this._columnCount = 1;
			this._cachedLayoutSize = Size.Empty;
			if (columnCount < 1)
			{
				throw new ArgumentOutOfRangeException("columnCount should equal to or more than 1.");
			}
			this._columnCount = columnCount;
			// Set last, so that any layout raised while the base constructor runs returns
			// Size.Empty instead of arranging with a column count not yet assigned.
			_isInitialized = true;
		}
		#endregion

		#region Properties
		/// <summary>
		/// Gets the column count.
		/// </summary>
		public int ColumnCount
		{
			get
			{
				return this._columnCount;
			}
		}
		#endregion

		#region Methods
		/// <summary>
		/// Raises the <see cref="E:System.Windows.Forms.Control.Layout"/> event.
		/// </summary>
		/// <param name="levent">A <see cref="T:System.Windows.Forms.LayoutEventArgs"/> that contains the event data.</param>
		protected override void OnLayout(LayoutEventArgs levent)
		{
			base.OnLayout(levent);
			// Clear the cache so the layout is computed again for the new size; GetDesiredSize
			// calls between layouts reuse the cached size.
			this._cachedLayoutSize = Size.Empty;
			DoLayout();
		}

		/// <summary>
		/// Performs the layout.
		/// </summary>
		/// <returns></returns>
		private Size DoLayout()
		{
			if (!_isInitialized)
			{
				return Size.Empty;
			}
			if (this._cachedLayoutSize.IsEmpty)
			{
				int width = Width;
				int height = Height;
				int count = this.Controls.Count;
				// With no controls or a single column, nothing is moved and the panel reports its
				// current Width and Height.
				if (count > 0 && this._columnCount > 1)
				{
					using (new SuspendLayoutTransaction(this, true))
					{
						DesignerActionContainer container = this.Controls[0] as DesignerActionContainer;
						BoundsSpecified specified = BoundsSpecified.Location | BoundsSpecified.Width;

						// initialize the container's width so that it will return correct height.
						container.GetDesiredSize(Size);
						int y = 0;
						int controlX = LayoutUtils.GetIndention(ControlRendering, container);
						int gutter = LayoutUtils.GetGutter(ControlRendering as IControlRendering, container);
						if (count > 1)
						{
							DesignerActionContainer container2 = this.Controls[1] as DesignerActionContainer;
							int gap = LayoutUtils.GetGap(ControlRendering, container, container2);
						}
						// Equal column width after the indent and the gutters between columns.
						// Example: ClientSize.Width 300, indent 10, gutter 6, 3 columns gives (300
						// - 10 - 12) / 3 = 92; leftover pixels stay at the right.
						int controlWidth = (ClientSize.Width - controlX - gutter * (_columnCount - 1)) / _columnCount;
						for (int i = 0; i < count;)
						{
							int height2 = 0;
							// The first pass only measures the tallest container of the row and
							// leaves i unchanged, so the second pass walks the same controls.
							for (int j = 0, k = i; (j < this._columnCount) && (k < count); j++, k++)
							{
								container = this.Controls[k] as DesignerActionContainer;
								height2 = Math.Max(height2, container.Height);
							}

							for (int j = 0; (j < this._columnCount) && (i < count); j++, i++)
							{
								container = this.Controls[i] as DesignerActionContainer;
								int controlY = y;
								TypedValueEditor typedValueEditor = container as TypedValueEditor;
								if (typedValueEditor != null && typedValueEditor.LayoutStyle == ValueEditorLayoutStyle.AboveControl)
								{
									// AboveControl editors are aligned to the bottom of the row,
									// so their editing parts line up with shorter neighbours.
									controlY = y + height2 - container.Height;
								}
								// The height argument of 0 is ignored because specified leaves out
								// Height, so each container keeps its own height. With the numbers
								// above, column j starts at 10 + j * 98.
								container.SetBounds(controlX + j * (controlWidth + gutter), controlY, controlWidth, 0, specified);
							}

							y += height2;
						}

						// The desired height is the sum of the row heights; the width stays the
						// current Width.
						height = y;
					}
				}
				this._cachedLayoutSize = new Size(width, height);
			}
			return this._cachedLayoutSize;
		}

		#endregion

		/// <summary>
		/// Overloaded to return panel layout size
		/// </summary>
		public override Size GetDesiredSize(Size contraintSize)
		{
			return DoLayout();
		}
	}
}
