/*
 * Builds one section of the chart gallery: a ChartTypePanel stacks a caption header above a panel
 * of selectable chart buttons, and a builder object chosen by the caller creates both. The simple
 * builder shows one button per chart type. The advanced builders show one button per type and
 * subtype pair, with icons loaded from resource images. Clicking a button, or pressing Enter on
 * it, selects it, and selection writes the chart type (and, for advanced buttons, the subtype)
 * through the subtype panel and ChartTypePanel into the owning BaseChartGalleryPanel. Each time
 * the button panel's bounds are set, it re-flows its buttons into wrapped rows and recomputes its
 * height, and ChartTypePanel then ends where that panel ends.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Diagnostics.CodeAnalysis;
using System.Drawing.Imaging;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using static GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel.BaseChartGalleryPanel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel
{
	internal sealed partial class ChartTypePanel : Panel, IPanelEx
	{
		#region ctors

		/// <summary>
		/// Strategy that decides which header and which button panel a ChartTypePanel hosts; the
		/// panel calls BuildHeader first and BuildSubtypePanel second, passing itself as the
		/// parent.
		/// </summary>
		internal abstract class BaseSubtypePanelBuilder
		{
			protected BaseSubtypePanelBuilder()
			{
			}

			/// <summary>
			/// Returns the caption strip placed at the top of the panel; the advanced
			/// implementation captions it from the first assigned chart type.
			/// </summary>
			internal abstract BaseChartGalleryItemsHeader BuildHeader(ChartTypePanel parent, ChartType[] assignedChartTypes);

			/// <summary>
			/// Returns the button panel; selectedSubtypes is used only by the advanced panel, where
			/// a non-null array replaces the default subtype list for every assigned type.
			/// </summary>
			internal abstract BaseChartGallerySubtypePanel BuildSubtypePanel(ChartTypePanel parent, ChartType[] assignedChartTypes, ChartSubtype[] selectedSubtypes);
		}

		/// <summary>
		/// Pairs a "Type" caption with one button per assigned chart type.
		/// </summary>
		internal sealed class SimpleTypePanelBuilder : BaseSubtypePanelBuilder
		{
			internal override BaseChartGalleryItemsHeader BuildHeader(ChartTypePanel parent, ChartType[] assignedChartTypes)
			{
				return new SimpleChartGalleryItemsHeader(parent, SimpleChartGalleryItemsHeader.ItemsEnum.Type);
			}

			internal override BaseChartGallerySubtypePanel BuildSubtypePanel(ChartTypePanel parent, ChartType[] assignedChartTypes, ChartSubtype[] selectedSubtypes)
			{
				return new SimpleChartGallerySubtypePanel(parent, assignedChartTypes, selectedSubtypes);
			}
		}

		/// <summary>
		/// Pairs a caption taken from the first assigned chart type with one button per chart type
		/// and subtype pair.
		/// </summary>
		internal class AdvancedSubtypePanelBuilder : BaseSubtypePanelBuilder
		{
			internal override BaseChartGalleryItemsHeader BuildHeader(ChartTypePanel parent, ChartType[] assignedChartTypes)
			{
				return new AdvancedChartGalleryItemsHeader(parent, assignedChartTypes);
			}

			internal override BaseChartGallerySubtypePanel BuildSubtypePanel(ChartTypePanel parent, ChartType[] assignedChartTypes, ChartSubtype[] selectedSubtypes)
			{
				return new AdvancedChartGallerySubtypePanel(parent, assignedChartTypes, selectedSubtypes);
			}
		}

		/// <summary>
		/// Keeps the advanced type-and-subtype buttons but swaps in the simple header showing the
		/// "Subtype" caption.
		/// </summary>
		internal sealed class SimpleSubypePanelBuilder : AdvancedSubtypePanelBuilder
		{
			internal override BaseChartGalleryItemsHeader BuildHeader(ChartTypePanel parent, ChartType[] assignedChartTypes)
			{
				return new SimpleChartGalleryItemsHeader(parent, SimpleChartGalleryItemsHeader.ItemsEnum.Subtype);
			}
		}
		#endregion

		#region public interface
		/// <summary>
		/// The parent and assigned types are stored before InitializeComponent runs, because the
		/// builders read _assignedChartTypes and the child controls reach back to this panel while
		/// they are constructed.
		/// </summary>
		public ChartTypePanel(BaseChartGalleryPanel parent, ChartType[] assignedChartTypes, ChartSubtype[] selectedSubtypes, BaseSubtypePanelBuilder builder)
		{
			_parent = parent;
			_assignedChartTypes = assignedChartTypes;
			InitializeComponent(builder, selectedSubtypes);
		}

		/// <summary>
		/// Holds no state of its own; reads and writes go straight to the gallery panel, so every
		/// section of that gallery sees the same subtype.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		internal ChartSubtype ChartSubtype
		{
			get { return _parent.ChartSubtype; }
			set { _parent.ChartSubtype = value; }
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		internal ChartType ChartType
		{
			get { return _parent.ChartType; }
			set { _parent.ChartType = value; }
		}

		/// <summary>
		/// Forwards to the button panel, which sets Selected on the matching button; selecting a
		/// button also writes its type back to the gallery.
		/// </summary>
		internal void UpdateSelectedItem(ChartType chartType, ChartSubtype chartSubtype)
		{
			_subtypePanel.UpdateSelectedItem(chartType, chartSubtype);
		}
		#endregion

		#region overridden protected methods

		/// <summary>
		/// The header is built before the button panel so it is added first. TabStop is cleared on
		/// both containers so keyboard focus moves between the buttons themselves. The height set
		/// here holds only until the first layout pass replaces it.
		/// </summary>
		[SuppressMessage("Style", "IDE0017:Simplify object initialization", Justification = "Initialization logic is long and such a change would make the code cumbersome.")]
		private void InitializeComponent(BaseSubtypePanelBuilder builder, ChartSubtype[] selectedSubtypes)
		{
			_header = builder.BuildHeader(this, _assignedChartTypes);
			_subtypePanel = builder.BuildSubtypePanel(this, _assignedChartTypes, selectedSubtypes);

			SuspendLayout();

			_header.TabStop = false;
			_subtypePanel.TabStop = false;

			Controls.Add(_header);
			Controls.Add(_subtypePanel);

			ResumeLayout(false);

			Size = new Size(ClientSize.Width, ChartTypePanelHeight);

			BackColor = ControlRendering.Colors.Window;
		}

		/// <summary>
		/// Stacks the header and the button panel at full client width.
		/// </summary>
		protected override void OnLayout(LayoutEventArgs e)
		{
			base.OnLayout(e);

			_header.SetBounds(0, 0, ClientSize.Width, _header.Height);
			// SetBounds reaches the button panel's SetBoundsCore, which re-flows its buttons for
			// this width and imposes its own height, so the height passed here is not kept.
			_subtypePanel.SetBounds(0, _header.Bottom, ClientSize.Width,
				_subtypePanel.Height);

			// The panel shrinks or grows to end exactly at the button panel's bottom edge, for
			// example 20 pixels of header plus 2 rows of 60 gives 140.
			Height = _subtypePanel.Bottom;
		}
		#endregion

		#region Helper Classes
		internal abstract partial class BaseChartGalleryItemsHeader : Panel, IPanelEx
		{
			/// <summary>
			/// The width comes from the owning ChartTypePanel's client area; the height is the
			/// fixed title bar height from the rendering settings.
			/// </summary>
			protected BaseChartGalleryItemsHeader(ChartTypePanel parent)
			{
				_parent = parent;

				_chartAreaTitleInfo = ControlRendering.ChartGalleryInfo.ListBoxInfo.ChartAreaTitleBarInfo;

				BackColor = ControlRendering.Colors.Window;

				Size = new Size(
					_parent.ClientSize.Width,
					_chartAreaTitleInfo.ChartAreaTitleBarHeight);
			}

			/// <summary>
			/// Draws a vertical gradient bar with a border, then the caption from the derived
			/// class, on one line.
			/// </summary>
			protected override void OnPaint(PaintEventArgs e)
			{
				base.OnPaint(e);

				// One pixel is taken off the width and height so that DrawRectangle's right and
				// bottom edges stay inside the control.
				var chartAreaRect = new Rectangle(0, 0, _parent.ClientSize.Width - 1, _chartAreaTitleInfo.ChartAreaTitleBarHeight - 1);
				using (var brush = new System.Drawing.Drawing2D.LinearGradientBrush(chartAreaRect, ControlRendering.Colors.InactiveCaptionStart, ControlRendering.Colors.InactiveCaptionEnd, 90))
				{
					e.Graphics.FillRectangle(brush, chartAreaRect);
				}

				using (var pen = new Pen(ControlRendering.Colors.InactiveBorder))
				{
					e.Graphics.DrawRectangle(pen, chartAreaRect);
				}

				// The text starts after the left padding and spans the full bar height, so the
				// center line alignment puts it in the vertical middle of the bar.
				var textRectangle = new Rectangle(
					_chartAreaTitleInfo.ChartAreaPaddingLeft,
					0,
					_parent.ClientSize.Width - _chartAreaTitleInfo.ChartAreaPaddingLeft,
					_chartAreaTitleInfo.ChartAreaTitleBarHeight);

				using (var format = new StringFormat())
				{
					format.LineAlignment = StringAlignment.Center;

					// Right-to-left drawing follows the owning ChartTypePanel's setting, not this
					// header's own.
					if (_parent.RightToLeft == RightToLeft.Yes)
					{
						format.FormatFlags = format.FormatFlags | StringFormatFlags.DirectionRightToLeft;
					}

					// Long captions stay on one line and end with an ellipsis instead of wrapping
					// out of the bar.
					format.FormatFlags = format.FormatFlags | StringFormatFlags.NoWrap;
					format.Trimming = StringTrimming.EllipsisCharacter;
					format.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.Hide;

					ControlRendering.DrawString(e.Graphics, GetItemCaption(), _chartAreaTitleInfo.TitleFont, ControlRendering.Brushes.ActiveCaptionText, textRectangle, format);
				}
			}
		}

		internal sealed partial class AdvancedChartGalleryItemsHeader : BaseChartGalleryItemsHeader
		{
			/// <summary>
			/// Keeps the assigned types only to build the caption; at least one entry is needed,
			/// since the caption reads index 0.
			/// </summary>
			internal AdvancedChartGalleryItemsHeader(ChartTypePanel parent, ChartType[] assignedChartTypes)
				: base(parent)
			{
				_assignedChartTypes = assignedChartTypes;
			}

			protected override string GetItemCaption()
			{
				return AdvancedChartGalleryButtonCaptionHelper.GetItemCaption(_assignedChartTypes[0]);
			}
		}

		internal sealed partial class SimpleChartGalleryItemsHeader : BaseChartGalleryItemsHeader
		{
			internal SimpleChartGalleryItemsHeader(ChartTypePanel parent, ItemsEnum type) : base(parent)
			{
				_type = type;
			}

			/// <summary>
			/// Returns the localized type or subtype title for the mode fixed at construction, and
			/// an empty string for any other enum value.
			/// </summary>
			protected override string GetItemCaption()
			{
				switch (_type)
				{
					case ItemsEnum.Type:
						return ChartHomeSmartPanel.ChartPanelTypeTitle;
					case ItemsEnum.Subtype:
						return ChartHomeSmartPanel.ChartPanelSubtypeTitle;
					default:
						return string.Empty;
				}
			}
		}

		internal abstract partial class BaseChartGallerySubtypePanel : Panel, IPanelEx
		{
			/// <summary>
			/// Fields are set before InitializeChartSubtypes, because creating the buttons reads
			/// the assigned types and selected subtypes.
			/// </summary>
			protected BaseChartGallerySubtypePanel(ChartTypePanel parent, ChartType[] assignedChartTypes, ChartSubtype[] selectedSubtypes)
			{
				_parent = parent;
				_assignedChartTypes = assignedChartTypes;
				_selectedSubtypes = selectedSubtypes;
				_chartTypeSectionInfo = ControlRendering.ChartGalleryInfo.ListBoxInfo.ChartTypeSectionInfo;

				// The starting height is a single button height; InitializeChartSubtypes
				// immediately replaces it with the height of all wrapped rows.
				Size = new Size(_parent.ClientSize.Width, _chartTypeSectionInfo.ChartTypeButtonInfo.InitialHeight);

				BackColor = ControlRendering.Colors.Window;
				InitializeChartSubtypes();
			}

			/// <summary>
			/// When designing a CustomControl, the design environment should consider this property a
			/// persisted property.
			/// </summary>
			[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
			public ChartSubtype ChartSubtype
			{
				get { return _parent.ChartSubtype; }
				set { _parent.ChartSubtype = value; }
			}

			/// <summary>
			/// When designing a CustomControl, the design environment should consider this property a
			/// persisted property.
			/// </summary>
			[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
			public ChartType ChartType
			{
				get { return _parent.ChartType; }
				set { _parent.ChartType = value; }
			}

			/// <summary>
			/// Every child must be a BaseChartGalleryButton, because the foreach casts each control
			/// to that type.
			/// </summary>
			public void UpdateSelectedItem(ChartType chartType, ChartSubtype chartSubtype)
			{
				foreach (BaseChartGalleryButton chartButton in Controls)
				{
					// The button whose type and subtype both equal the requested pair becomes
					// selected, and all others are cleared. A simple button reports the gallery's
					// current subtype, so for it the check comes down to the type.
					bool selected = (chartButton.ChartType == chartType && chartButton.ChartSubtype == chartSubtype);
					// Writing only when the value changes avoids needless repaints, and avoids
					// pushing an already selected button's type back into the gallery.
					if (selected != chartButton.Selected)
					{
						chartButton.Selected = selected;
					}
				}
			}

			private void InitializeChartSubtypes()
			{
				Height = CreateChartSubtypeButtons(ClientSize.Width);
			}

			/// <summary>
			/// Lays buttons out left to right and starts a new row when the next one would pass
			/// availableWidth. It returns the total height and assigns tab order in list order.
			/// Example: width 100, left padding 4, buttons 40 wide; they go at 4 and 44, and the
			/// third would end at 124, so it wraps to 4 on row two.
			/// </summary>
			private int CreateChartSubtypeButtons(int availableWidth)
			{
				int totalButtonHeight = 0;
				int rowCount = 1;
				int tabIndex = 0;
				int buttonLeft = _chartTypeSectionInfo.ChartTypeSectionPaddingLeft;
				int buttonTop = _chartTypeSectionInfo.ChartTypeSectionPaddingTop;

				SuspendLayout();

				// Calling this again reuses the existing button controls, so repeated layouts move
				// the buttons rather than duplicate them.
				var controls = GetChartGalleryButtons();
				foreach (var button in controls)
				{
					if (buttonLeft + button.Width > availableWidth)
					{
						buttonLeft = _chartTypeSectionInfo.ChartTypeSectionPaddingLeft;
						// The next row starts one button height plus the top padding below the
						// current one.
						buttonTop += button.Height + _chartTypeSectionInfo.ChartTypeSectionPaddingTop;
						rowCount++;
					}

					button.Location = new Point(buttonLeft, buttonTop);
					button.TabStop = true;
					button.TabIndex = tabIndex;

					buttonLeft += button.Width;
					tabIndex++;

					// Only the last button's height is used, so the total assumes all buttons in
					// the panel share a height. With no buttons it stays 0 and the panel gets
					// height 0.
					totalButtonHeight = button.Height + _chartTypeSectionInfo.ChartTypeSectionPaddingBottom + _chartTypeSectionInfo.ChartTypeSectionPaddingTop;
				}

				ResumeLayout(false);

				// Example: 2 rows of buttons 56 high, with top padding 4 and bottom padding 6,
				// give 2 * 66 = 132.
				return rowCount * totalButtonHeight;
			}

			/// <summary>
			/// Any caller-supplied height is ignored: the buttons are re-flowed for the new width,
			/// and the resulting height is forced by adding Height to the specified flags.
			/// </summary>
			protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
			{
				height = CreateChartSubtypeButtons(width);
				base.SetBoundsCore(x, y, width, height, specified | BoundsSpecified.Height);
			}

			internal abstract partial class BaseChartGalleryButton : Control
			{
				/// <summary>
				/// The button takes ownership of the image and disposes it together with itself.
				/// </summary>
				internal BaseChartGalleryButton(BaseChartGallerySubtypePanel parent, Image image)
				{
					_parent = parent;
					_image = image;
					_chartTypeSectionInfo = ControlRendering.ChartGalleryInfo.ListBoxInfo.ChartTypeSectionInfo;

					InitializeComponent();
				}

				/// <summary>
				/// _image is released only on explicit disposal; the null check covers buttons
				/// created without an icon.
				/// </summary>
				protected override void Dispose(bool disposing)
				{
					if (disposing)
					{
						if (_image != null)
						{
							_image.Dispose();
						}
					}

					base.Dispose(disposing);
				}

				/// <summary>
				/// The width comes from the caption, and the height comes from the shared button
				/// settings, which SimpleChartGalleryButton then replaces.
				/// </summary>
				private void InitializeComponent()
				{
					Size = new Size(GetMinWidth(), _chartTypeSectionInfo.ChartTypeButtonInfo.InitialHeight);
				}

				// Computes minimum width to make sure that the image and text will fit.
				private int GetMinWidth()
				{
					using (var graphics = CreateGraphics())
					{
						string caption = GetCaption();

						// A caption containing a space keeps the initial width, because the
						// centered, trimmed text can break between words.
						if (caption.IndexOfAny(new[] { ' ' }) > -1)
						{
							// Return initial width
							return _chartTypeSectionInfo.ChartTypeButtonInfo.InitialWidth;
						}
						else
						{
							// Ignore the width of image, text always takes more
							var textSize = graphics.MeasureString(caption, _chartTypeSectionInfo.ChartTypeFont);

							// The measured width is rounded to an int, and the larger of it and
							// InitialWidth wins. Example: InitialWidth 64 and a measured 71.6 give
							// 72, while a measured 50.2 gives 64.
							return Convert.ToInt32(textSize.Width) > (_chartTypeSectionInfo.ChartTypeButtonInfo.InitialWidth - 1) ?
								Convert.ToInt32(textSize.Width) : _chartTypeSectionInfo.ChartTypeButtonInfo.InitialWidth;
						}
					}
				}

				/// <summary>
				/// Setting true pushes this button's type, and for advanced buttons its subtype,
				/// into the gallery; setting false only repaints.
				/// </summary>
				[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
				internal bool Selected
				{
					get { return _selected; }
					set
					{
						_selected = value;
						if (_selected)
						{
							SetSelectedChartType();
						}

						Invalidate();
					}
				}

				/// <summary>
				/// Selection runs before Focus, so the gallery already holds the new type when the
				/// focus cue is drawn.
				/// </summary>
				protected override void OnClick(EventArgs e)
				{
					base.OnClick(e);

					Selected = true;
					Focus();

					Invalidate();
				}

				protected override void OnMouseHover(EventArgs e)
				{
					base.OnMouseHover(e);

					_isMouseOver = true;
					Invalidate();
				}

				protected override void OnMouseEnter(EventArgs e)
				{
					base.OnMouseEnter(e);

					_isMouseOver = true;
					Invalidate();
				}

				protected override void OnMouseLeave(EventArgs e)
				{
					base.OnMouseLeave(e);

					_isMouseOver = false;
					Invalidate();
				}

				protected override void OnGotFocus(EventArgs e)
				{
					base.OnGotFocus(e);

					Invalidate();
				}

				protected override void OnLostFocus(EventArgs e)
				{
					base.OnLostFocus(e);

					Invalidate();
				}

				/// <summary>
				/// Enter activates the focused button the same way a mouse click does, and is
				/// reported as handled.
				/// </summary>
				protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
				{
					if (keyData == Keys.Enter)
					{
						OnClick(EventArgs.Empty);
						return true;
					}

					return base.ProcessCmdKey(ref msg, keyData);
				}

				/// <summary>
				/// Paint order matters. The selection fill comes first, then the focus cue, then
				/// the mouse-over fill and border, which cover the earlier layers. The icon and
				/// caption are drawn last.
				/// </summary>
				protected override void OnPaint(PaintEventArgs e)
				{
					base.OnPaint(e);

					var clientRectangle = new Rectangle(0, 0, Width - 1, Height - 1);

					if (Selected)
					{
						using (Brush brush = new SolidBrush(ControlRendering.Colors.Selected))
						{
							e.Graphics.FillRectangle(brush, clientRectangle);
						}
					}

					if (Focused && ShowFocusCues)
					{
						// Padding is needed here because of the mouse-over button drawing. The button is drawn by calling DrawRectangle
						// which means that the left and top side will be drawn outside the client rectangle and hence 
						// the focus rectangle will be drawn over the button's border instead of beside it.
						var focusRectangle = new Rectangle(1, 1, Width - 1, Height - 1);
						ControlPaint.DrawFocusRectangle(e.Graphics, focusRectangle);
					}

					// The hover fill uses the selected color, or the stronger highlight when the
					// button is already selected, so hovering still changes how a selected button
					// looks.
					if (_isMouseOver)
					{
						var color = ControlRendering.Colors.Selected;
						if (Selected)
						{
							color = ControlRendering.Colors.SelectedHighlight;
						}

						using (Brush brush = new SolidBrush(color))
						{
							e.Graphics.FillRectangle(brush, clientRectangle);
						}

						using (Pen pen = new Pen(ControlRendering.Colors.ActiveCaptionStart, 1.0f))
						{
							// This rectangle is one pixel smaller again, so the hover border sits
							// inside the client area.
							var borderRectangle = new Rectangle(0, 0, clientRectangle.Width - 1, clientRectangle.Height - 1);
							e.Graphics.DrawRectangle(pen, borderRectangle);
						}
					}

					// The icon is centered horizontally and drawn at its natural size from the top
					// edge.
					e.Graphics.DrawImage(_image, Width / 2 - (_image.Width / 2), 0);

					// The caption area starts below the icon plus the configured spacing and fills
					// the rest of the button; its text is centered both ways.
					int textTop = _image.Height + _chartTypeSectionInfo.ChartTypeButtonInfo.TextSpacing;

					var textRectangle = new Rectangle(0, textTop, Width, Height - textTop);

					using (var format = new StringFormat())
					{
						format.LineAlignment = StringAlignment.Center;
						format.Alignment = StringAlignment.Center;

						if (_parent.RightToLeft == RightToLeft.Yes)
						{
							format.FormatFlags = format.FormatFlags | StringFormatFlags.DirectionRightToLeft;
						}

						format.Trimming = StringTrimming.EllipsisCharacter;
						format.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.Hide;

						ControlRendering.DrawString(e.Graphics, GetCaption(), _chartTypeSectionInfo.ChartTypeFont, ControlRendering.Brushes.WindowText, textRectangle, format);
					}
				}
			}

			internal sealed partial class AdvancedChartGalleryButton : BaseChartGalleryButton
			{
				/// <summary>
				/// The button stands for a fixed chart type and subtype pair, and both properties
				/// return those stored values.
				/// </summary>
				internal AdvancedChartGalleryButton(BaseChartGallerySubtypePanel parent, Image image, ChartSubtype selectedChartSubtype, ChartType chartType) : base(parent, image)
				{
					_chartType = chartType;
					_chartSubtype = selectedChartSubtype;
				}

				protected override string GetCaption()
				{
					return AdvancedChartGalleryButtonCaptionHelper.GetCaption(_chartType, _chartSubtype);
				}

				internal override ChartType ChartType
				{
					get { return _chartType; }
				}

				internal override ChartSubtype ChartSubtype
				{
					get { return _chartSubtype; }
				}

				protected override void SetSelectedChartType()
				{
					// We have to do this in two steps to make sure that SelectSubtype
					// gallery method has both the chart type and the chart subtype
					// set correctly by the time it gets called

					_parent.ChartType = _chartType;
					_parent.ChartSubtype = _chartSubtype;
				}
			}

			internal sealed partial class SimpleChartGalleryButton : BaseChartGalleryButton
			{
				/// <summary>
				/// The type's icon and caption appear on the button; the subtype is not stored and
				/// is read from the gallery.
				/// </summary>
				internal SimpleChartGalleryButton(BaseChartGallerySubtypePanel parent, Image image, ChartType chartType)
					: base(parent, image)
				{
					_chartType = chartType;
					// Replaces the height set by the base constructor, giving simple buttons their
					// own height.
					Height = _chartTypeSectionInfo.ChartTypeButtonInfo.InitialSimpleButtonHeight;
				}

				/// <summary>
				/// Returns a localized name for the five supported chart types, and an empty string
				/// for any other type.
				/// </summary>
				protected override string GetCaption()
				{
					switch (_chartType)
					{
						case ChartType.DotPlot:
							return ChartTypesIcons.DotPlotChartType;
						case ChartType.Bar:
							return ChartTypesIcons.BarChartType;
						case ChartType.Column:
							return ChartTypesIcons.ColumnChartType;
						case ChartType.Line:
							return ChartTypesIcons.LineChartType;
						case ChartType.Scatter:
							return ChartTypesIcons.ScatterChartType;
						default:
							return string.Empty;
					}
				}

				internal override ChartType ChartType
				{
					get { return _chartType; }
				}

				/// <summary>
				/// Reads whatever subtype the gallery currently holds, which is how
				/// UpdateSelectedItem can match a simple button for any subtype.
				/// </summary>
				internal override ChartSubtype ChartSubtype
				{
					get { return _parent.ChartSubtype; }
				}

				/// <summary>
				/// Selecting a simple button changes only the chart type and leaves the gallery's
				/// subtype as it was.
				/// </summary>
				protected override void SetSelectedChartType()
				{
					_parent.ChartType = _chartType;
				}
			}
		}

		internal sealed class SimpleChartGallerySubtypePanel : BaseChartGallerySubtypePanel
		{
			internal SimpleChartGallerySubtypePanel(ChartTypePanel parent, ChartType[] assignedChartTypes, ChartSubtype[] selectedSubtypes)
				: base(parent, assignedChartTypes, selectedSubtypes)
			{
			}

			/// <summary>
			/// Returns one button per assigned type in array order. A child button with the same
			/// type is reused, otherwise a new one is created and added to Controls. A repeated
			/// type in the array yields the same button twice.
			/// </summary>
			protected override List<BaseChartGalleryButton> GetChartGalleryButtons()
			{
				var buttons = new List<BaseChartGalleryButton>();

				foreach (var chartType in _assignedChartTypes)
				{
					bool fromCollection = false;
					SimpleChartGalleryButton button = null;

					foreach (var control in Controls)
					{
						button = control as SimpleChartGalleryButton;
						if (button != null && button.ChartType == chartType)
						{
							fromCollection = true;
							break;
						}
					}

					// Each icon is a transparent copy made for this button alone, which the button
					// later disposes.
					if (!fromCollection)
					{
						switch (chartType)
						{
							case ChartType.Bar:
								button = new SimpleChartGalleryButton(
									this,
									ImageTools.MakeTransparentCopy(CommonResources.BarChartSelector),
									chartType);
								break;
							case ChartType.Column:
								button = new SimpleChartGalleryButton(
									this,
									ImageTools.MakeTransparentCopy(CommonResources.ColumnChartSelector),
									chartType);
								break;
							case ChartType.Scatter:
								button = new SimpleChartGalleryButton(
									this,
									ImageTools.MakeTransparentCopy(CommonResources.ScatterChartSelector),
									chartType);
								break;
							case ChartType.Line:
								button = new SimpleChartGalleryButton(
									this,
									ImageTools.MakeTransparentCopy(CommonResources.LineChartSelector),
									chartType);
								break;
							case ChartType.DotPlot:
								button = new SimpleChartGalleryButton(
									this,
									ImageTools.MakeTransparentCopy(CommonResources.DotPlotChartSelector),
									chartType);
								break;
							// Types without an icon get a button with no image.
							default:
								button = new SimpleChartGalleryButton(
									this,
									null,
									chartType);
								break;
						}

						Controls.Add(button);
					}

					buttons.Add(button);
				}

				return buttons;
			}
		}

		internal sealed class AdvancedChartGallerySubtypePanel : BaseChartGallerySubtypePanel
		{
			internal AdvancedChartGallerySubtypePanel(ChartTypePanel parent, ChartType[] assignedChartTypes, ChartSubtype[] selectedSubtypes)
				: base(parent, assignedChartTypes, selectedSubtypes)
			{
			}

			/// <summary>
			/// Returns one button per type and subtype pair, typed in the outer loop and subtyped
			/// in the inner. An existing child with the same pair is reused, so layout passes after
			/// the first build no new controls.
			/// </summary>
			protected override List<BaseChartGalleryButton> GetChartGalleryButtons()
			{
				var buttons = new List<BaseChartGalleryButton>();

				foreach (var chartType in _assignedChartTypes)
				{
					// A non-null selectedSubtypes array applies to every assigned type; otherwise
					// each type uses its own default list from GetChartSubtypes.
					var chartSubtypes = _selectedSubtypes ?? GetChartSubtypes(chartType);

					foreach (var chartSubtype in chartSubtypes)
					{
						bool fromCollection = false;
						AdvancedChartGalleryButton button = null;

						foreach (var control in Controls)
						{
							button = control as AdvancedChartGalleryButton;
							if (button != null && button.ChartType == chartType && button.ChartSubtype == chartSubtype)
							{
								fromCollection = true;
								break;
							}
						}

						if (!fromCollection)
						{
							// Each new button owns the image made for it here, and disposes it
							// with itself.
							var image = Get3DChartSubtypeImage(chartType, chartSubtype);
							button = new AdvancedChartGalleryButton(this, image, chartSubtype, chartType);
							Controls.Add(button);
						}

						buttons.Add(button);
					}
				}

				return buttons;
			}

			/// <summary>
			/// The resource key joins the enum names, so Column with Stacked looks up
			/// "ColumnStacked" in the chart type icon resources, for the culture set on that
			/// resource class.
			/// </summary>
			public Image Get3DChartSubtypeImage(ChartType chartType, ChartSubtype chartSubtype)
			{
				return ImageTools.MakeTransparentCopy((Bitmap)ChartTypesIcons.ResourceManager.GetObject($"{chartType}{chartSubtype}", ChartTypesIcons.Culture));
			}

			/// <summary>
			/// Lists the subtypes offered for each chart type, in button order; most types offer
			/// only Overlap.
			/// </summary>
			private static ChartSubtype[] GetChartSubtypes(ChartType assignedChartType)
			{
				switch (assignedChartType)
				{
					case ChartType.WaterFall:
						return new[] { ChartSubtype.Overlap, ChartSubtype.Stacked, ChartSubtype.Stacked100 };
					case ChartType.Bar:
						return new[] { ChartSubtype.Overlap, ChartSubtype.Stacked, ChartSubtype.Stacked100 };
					case ChartType.Pareto:
						return new[] { ChartSubtype.Overlap };
					case ChartType.Column:
						return new[] { ChartSubtype.Overlap, ChartSubtype.Stacked, ChartSubtype.Stacked100 };
					case ChartType.Polar:
						return new[] { ChartSubtype.Overlap, ChartSubtype.Line };
					case ChartType.Radar:
						return new[] { ChartSubtype.Overlap };
					case ChartType.Pie:
						return new[] { ChartSubtype.Overlap };
					case ChartType.Funnel:
						return new[] { ChartSubtype.Overlap };
					case ChartType.Line:
						return new[] { ChartSubtype.Overlap, ChartSubtype.Right };
					case ChartType.StepLine:
						return new[] { ChartSubtype.Overlap, ChartSubtype.Line };
					case ChartType.Area:
						return new[] { ChartSubtype.Overlap };
					case ChartType.AreaWithPoints:
						return new[] { ChartSubtype.Overlap };
					case ChartType.Range:
						return new[] { ChartSubtype.Overlap };
					case ChartType.Scatter:
						return new[] { ChartSubtype.Overlap, ChartSubtype.Point, ChartSubtype.Bubble };
					case ChartType.Candlestick:
						return new[] { ChartSubtype.Stick, ChartSubtype.Candle, ChartSubtype.Bar };
					case ChartType.RangeBar:
						return new[] { ChartSubtype.Overlap };
					case ChartType.DotPlot:
						return new[] { ChartSubtype.Overlap };
					// Any type not listed here falls back to a single Overlap button.
					default:
						return new[] { ChartSubtype.Overlap };
				}
			}
		}
		#endregion
	}
}
