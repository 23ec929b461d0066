/*
 * Edits a date/time report parameter with a DateTimePicker whose custom format comes from the
 * model or the current culture. When the model supports relative dates, the picker goes on one tab
 * of a TabControl. A second tab holds three combo boxes for the start, shift and range parts. The
 * selected tab is bound to IsRelativeDate, and switching tabs resizes the tab control and the
 * content panel. All bindings and the tab event handler are returned together for disposal.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.ActiveReports.Viewer.Win.Theming;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.Viewer.Common.ViewModel;

namespace GrapeCity.ActiveReports.Viewer.Win.Views.ParameterViews
{
	internal class DateTimeParameterControl : ParameterControlBase, IColorableControl
	{
		public DateTimeParameterControl(ParameterViewModel model) : base(model)
		{
		}

		private DateTimePicker _dtpValue;
		/// <summary>
		/// These are the minimum tab control heights for the specific-date tab and the
		/// relative-date tab. Their difference, 91 - 47 = 44, is the amount the content panel grows
		/// or shrinks on a tab switch.
		/// </summary>
		private const int SpecificDateHeight = 47;
		private const int RelativeDateHeight = 91;

		protected override IDisposable BindContentControls(ParameterViewModel model, Panel host)
		{
			var format = CultureInfo.CurrentCulture.DateTimeFormat;
			var margins = new Padding(0);
			_dtpValue = (model.IsRunningInsideVisualStudio?.Invoke() ?? false) ?
				new ColorableDatePicker(() => model.IsRunningInsideFlatEUD?.Invoke() ?? false) { Dock = DockStyle.Fill, Margin = new Padding(0), Format = DateTimePickerFormat.Custom } :
				new DateTimePicker { Dock = DockStyle.Fill, Margin = new Padding(0), Format = DateTimePickerFormat.Custom };
			if (!string.IsNullOrWhiteSpace(model.DisplayFormat))
			{
				// A one-character format is treated as a standard format specifier. For example,
				// "d" resolves to the culture's first matching pattern. An unknown specifier makes
				// GetAllDateTimePatterns throw, and the catch falls back to the short date
				// pattern.
				if (model.DisplayFormat.Length == 1)
				{
					try
					{
						string customFormatString = format.GetAllDateTimePatterns(model.DisplayFormat[0]).FirstOrDefault();
						_dtpValue.CustomFormat = customFormatString ?? format.ShortDatePattern; 
					}
					catch
					{
						_dtpValue.CustomFormat = format.ShortDatePattern;
					}
				}
				else
				{
					// Any longer string is used directly as a custom format.
					_dtpValue.CustomFormat = model.DisplayFormat;
				}
			}
			else
			{
				// With no display format, the time is shown with the long time pattern unless the
				// model is date-only.
				_dtpValue.CustomFormat = !model.DateOnly ? format.ShortDatePattern + " " + format.LongTimePattern : format.ShortDatePattern;
			}

			if (model.SupportRelativeDate)
			{
				var specificDateTab = new TabPage
				{
					Text = Properties.Resources.SpecificDate,
					Margin = margins,
				};
				specificDateTab.Controls.Add(_dtpValue);

				var relativeDateTab = new TabPage
				{
					Text = Properties.Resources.RelativeDate,
					Margin = margins
				};
				// The three combo boxes are stacked 22 px apart and sized to the tab's width at
				// creation. The Left|Right anchor then stretches them with the tab.
				ComboBox startDateComboBox = InitComboBox(RelativeDatePart.DateStartValues, new Point(0, 0), relativeDateTab.Width);
				ComboBox shiftDateComboBox = InitComboBox(RelativeDatePart.DateShiftValues, new Point(0, 22), relativeDateTab.Width);
				ComboBox rangeDateComboBox = InitComboBox(RelativeDatePart.DateRangeValues, new Point(0, 44), relativeDateTab.Width);
				relativeDateTab.Controls.AddRange(new[] { rangeDateComboBox, shiftDateComboBox, startDateComboBox });

				// The initial minimum height follows whichever tab the model's IsRelativeDate will
				// select.
				Size minimalSize = model.IsRelativeDate ? new Size(50, RelativeDateHeight) : new Size(50, SpecificDateHeight);
				var tabControl = new TabControl
				{
					Dock = DockStyle.Fill,
					Margin = margins,
					MinimumSize = minimalSize
				};
				tabControl.Controls.Add(specificDateTab);
				tabControl.Controls.Add(relativeDateTab);
				tabControl.SelectedIndexChanged += TabControlOnSelectedIndexChanged;

				host.Controls.Add(tabControl);

				var result = new DisposablesCollection();
				result.Add(model.TwoWayBind(tabControl, m => m.IsRelativeDate, (by, ce) => by.IsRelativeDate = ce, new DateTimeTabControlAdapter(tabControl)));
				// In this branch the picker's value is bound alongside the tab and the three
				// relative-date parts.
				result.Add(model.TwoWayBind(_dtpValue, m => m.Value, (cy, @do) => cy.Value = @do, new DateTimePickerAdapter(_dtpValue, DateTime.Now)));
				result.Add(model.TwoWayBind(startDateComboBox, m => m.StartDatePart, (ds, dx) => ds.StartDatePart = dx, new ComboBoxValueAdapter<RelativeDatePart>(startDateComboBox)));
				result.Add(model.TwoWayBind(shiftDateComboBox, m => m.ShiftDatePart, (dy, el) => dy.ShiftDatePart = el, new ComboBoxValueAdapter<RelativeDatePart>(shiftDateComboBox)));
				result.Add(model.TwoWayBind(rangeDateComboBox, m => m.RangeDatePart, (ex, ey) => ex.RangeDatePart = ey, new ComboBoxValueAdapter<RelativeDatePart>(rangeDateComboBox)));
				// The handler attached above is removed when the returned collection is disposed.
				result.Add(() => tabControl.SelectedIndexChanged -= TabControlOnSelectedIndexChanged);
				
				return result;
			}
			else
			{
				// Without relative-date support, the picker sits directly in the host and has a
				// single binding.
				host.Controls.Add(_dtpValue);
				return model.TwoWayBind(_dtpValue, m => m.Value, (fk, fn) => fk.Value = fn,
					new DateTimePickerAdapter(_dtpValue, DateTime.Now));
			}
		}

		public IEnumerable<ColorableElement> GetElements()
		{
			return _dtpValue.GetComponentElements();
		}

		public IEnumerable<IColorableControl> GetChildControls()
		{
			return Enumerable.Empty<IColorableControl>();
		}

		public Action<IColorableControl> ReApplyColors { get; set; }

		private void TabControlOnSelectedIndexChanged(object sender, EventArgs eventArgs)
		{
			var tabControl = sender as TabControl;
			if (tabControl == null)
			{
				return;
			}
			// Index 1 is the relative-date tab, since it was added second. Switching to it grows
			// the content panel by 44. Switching back shrinks it by 44.
			if (tabControl.SelectedIndex == 1)
			{
				tabControl.MinimumSize = new Size(50, RelativeDateHeight);
				ChangeContentPanelHeight(RelativeDateHeight - SpecificDateHeight);
			}
			else
			{
				tabControl.MinimumSize = new Size(50, SpecificDateHeight);
				ChangeContentPanelHeight(SpecificDateHeight - RelativeDateHeight);
			}
		}

		/// <summary>
		/// Fills a drop-down list with the given parts at a fixed position and width. The anchor
		/// makes it widen with its parent.
		/// </summary>
		private static ComboBox InitComboBox(IEnumerable<RelativeDatePart> src, Point p, int w)
		{
			var result = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = p, Width = w,
				Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right
			};
			foreach (RelativeDatePart item in src)
			{
				result.Items.Add(item);
			}
			return result;
		}
	}
}
