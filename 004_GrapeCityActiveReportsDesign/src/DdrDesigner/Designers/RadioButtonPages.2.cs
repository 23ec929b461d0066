/*
 * Shows a generic page that picks one option control per key of type T through radio buttons.
 * InitializeComponents builds a RadioButtonsGroup from the option titles and a ControlsSwitcher
 * whose factory calls the option's control delegate for the chosen key. A type change first raises
 * ActivePageChagned and then switches the shown control. When T is the JSON schema types enum, the
 * caption label sits in a two-column table beside a help button. OnHelpButtonClick then shows an
 * info tooltip with a link, owned by the enclosing form and watched by a mouse-down message
 * filter.
 */
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.XmlDataProvider;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Diagnostics;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	internal partial class RadioButtonPages<T> : ItemBasePage
	{
		/// <summary>
		/// Tooltip variant that shows an info image and a link label in place of the plain error
		/// text.
		/// </summary>
		private class SchemaTypesTooltipForm : ErrorTooltipForm
		{
			public SchemaTypesTooltipForm(IServiceProvider service, string errorMessage, Control affectedControl)
				: base(service, errorMessage, affectedControl)
			{
			}

			protected override Bitmap GetImage() => Images.Info;

			protected override Label GetTextControl(IServiceProvider service) => new LinkLabelEx(service);

			protected override void InitTextControl(Label control, string message)
			{
				base.InitTextControl(control, message);
				LinkLabel linkControl = (LinkLabel)control;
				// The resource holds two comma-separated numbers, and LinkArea takes them as start
				// and length. For example, "5,10" links characters 5 to 14. If either number fails
				// to parse, the label keeps its default link area.
				var linkStartEnd = CommonResources.JsonSchemaHelpMessageLinkPart.Split(',');
				if (linkStartEnd.Length > 1 && int.TryParse(linkStartEnd[0], out var linkStart) && int.TryParse(linkStartEnd[1], out var linkEnd))
				{
					linkControl.LinkArea = new LinkArea(linkStart, linkEnd);
				}
				// UseShellExecute lets the system's default handler open the JSON Schema site.
				linkControl.LinkClicked += (s, e) =>
					Process.Start(new ProcessStartInfo("http://json-schema.org/")
					{
						UseShellExecute = true
					});
			}

			/// <summary>
			/// After the base placement, the form is shifted by the negated Tail.P3 so that point
			/// lands on the chosen corner of the control. For example, a control at screen
			/// (100,200), 80 wide, with P3 (10,5) under TopLeft gives (170,195).
			/// </summary>
			protected override void InitalizeLocation()
			{
				base.InitalizeLocation();
				var shiftP3 = Tail.P3;
				var vshift = -shiftP3.Y;
				var hshift = -shiftP3.X;
				var controlLocation = _affectedControl.PointToScreen(new Point(0, 0));
				switch (_tooltipPlacement)
				{
					case TooltipPlacement.TopLeft:
						Location = new Point(controlLocation.X + _affectedControl.Width + hshift, controlLocation.Y + vshift);
						break;
					case TooltipPlacement.TopRight:
						Location = new Point(controlLocation.X + hshift, controlLocation.Y + vshift);
						break;
					case TooltipPlacement.BottomLeft:
						Location = new Point(controlLocation.X + _affectedControl.Width + hshift, controlLocation.Y + _affectedControl.Height + vshift);
						break;
					case TooltipPlacement.BottomRight:
						Location = new Point(controlLocation.X + hshift, controlLocation.Y + _affectedControl.Height + vshift);
						break;
				}
			}
		}

		private partial class MouseDownFilter : IMessageFilter
		{
			public MouseDownFilter(Form form)
			{
				_form = form;
			}

			/// <summary>
			/// Reacts to left-button presses in both client and non-client areas. It returns false
			/// so the message still reaches its normal target.
			/// </summary>
			public bool PreFilterMessage(ref Message msg)
			{
				if (msg.Msg == WM_LBUTTONDOWN || msg.Msg == WM_NCLBUTTONDOWN)
				{
					TryCloseFormAndRemove(msg.HWnd);
				}
				return false;
			}
		}

		public partial class Option
		{
			public Option(string title, Func<Control> control)
			{
				Title = title;
				Control = control;
			}
		}

		public RadioButtonPages(IServiceProvider service, Dictionary<T, Option> options) : base(service, "")
		{
			_options = new Dictionary<T, Option>();
			// _options ends up referencing the caller's dictionary, so later changes to it are
			// seen by the switcher's factory.
			_options = options;
			InitializeComponents();
		}

		public T ActivePage { set => _typeSelector.SelectedRadioButton = value; }

		public string Title
		{
			get => _label.Text;
			set => _label.Text = value;
		}

		private void InitializeComponents()
		{
			using (new SuspendLayoutTransaction(this, suspendResume: true))
			{
				Controls.Clear();
				// The selector receives only the titles; the control factories stay in _options.
				_typeSelector = new RadioButtonsGroup<T>(ServiceProvider, _options.ToDictionary(a => a.Key, a => a.Value.Title))
				{
					Dock = DockStyle.Top,
					AccessibleName = "typeSelector"
				};
				_typeSelector.TypeChanged += (t) =>
				{
					ActivePageChagned?.Invoke(t);
					_swither.Select(t);
				};

				// Each call of the factory invokes the option's delegate, fills the control into
				// the switcher, and throws InvalidOperationException for a key missing from
				// _options.
				_swither = new ControlsSwitcher<T>(ServiceProvider, t =>
					{
						if (_options.ContainsKey(t))
						{
							var control = _options[t].Control();
							control.Dock = DockStyle.Fill;
							return new Control[]
							{
									control
							};
						}
						throw new InvalidOperationException("Unknown option: " + t);
					})
				{
					Dock = DockStyle.Top,
				};

				Control bottomControl;
				// Only the JSON schema types page gets the help button row; every other T gets a
				// plain top-docked label.
				if (typeof(T) == typeof(Designers.DataSource.SmartPanel.XmlAndJsonDataProvider.JsonConnectionBuilder.SchemaTypes))
				{
					_label = new LabelEx(ServiceProvider, null)
					{
						Dock = DockStyle.Left,
						AutoSize = true,
						Margin = new Padding(0)
					};
					var tableLayoutPanel = GetHelpPanel();
					var helpButton = GetHelpButton();

					tableLayoutPanel.Controls.Add(_label, 0, 0);
					tableLayoutPanel.Controls.Add(helpButton, 1, 0);
					bottomControl = tableLayoutPanel;
				}
				else
				{
					_label = new LabelEx(ServiceProvider, null)
					{
						Dock = DockStyle.Top,
						AutoSize = true,
					};
					bottomControl = _label;
				}
				// All three children are docked to the top, and WinForms docks from the end of the
				// collection. As a result the label row sits highest, the selector below it and
				// the switcher lowest.
				Controls.AddRange(new Control[]
				{
					_swither,
					_typeSelector,
					bottomControl
				});
				AutoSize = true;
			}
		}

		/// <summary>
		/// Walks up the parent chain until it reaches a Form, and returns null if there is none.
		/// </summary>
		private Form GetOwnerForm()
		{
			Control panel = this;
			do
			{
				panel = panel.Parent;
			} while (!(panel is Form) && panel != null);
			return panel as Form;
		}

		private TableLayoutPanel GetHelpPanel()
		{
			TableLayoutPanel tableLayoutPanel = new TableLayoutPanel();
			tableLayoutPanel.AccessibleName = "tableLayoutPanel1";
			tableLayoutPanel.AutoSize = true;
			tableLayoutPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			tableLayoutPanel.ColumnCount = 2;
			tableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
			tableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
			tableLayoutPanel.Dock = DockStyle.Top;
			tableLayoutPanel.RowCount = 1;
			// One row and two auto-sized columns hold the label at column 0 and the help button at
			// column 1.
			tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
			return tableLayoutPanel;
		}

		public event Action<T> ActivePageChagned;

		private void OnHelpButtonClick(object sender, EventArgs e)
		{
			// The clicked button becomes the affected control that the tooltip positions itself
			// against.
			var errorTooltipForm = new SchemaTypesTooltipForm(ServiceProvider, CommonResources.JsonSchemaHelpMessage, (Control)sender);
			errorTooltipForm.Owner = GetOwnerForm();
			// A new filter is registered on every click, before the tooltip is shown.
			Application.AddMessageFilter(new MouseDownFilter(errorTooltipForm));
			errorTooltipForm.ShowWithoutFocus();
		}

	}
}
