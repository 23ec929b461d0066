/*
 * Shows a titled page where a group of radio buttons, one per option key, picks which option's
 * control fills the area below. Choosing a key raises ActivePageChagned and then asks the switcher
 * to show that option, whose control the option's factory builds. When HelpMessage is set, a round
 * "?" button sits beside the title. Clicking it opens an info tooltip with a link and installs a
 * message filter that watches left-button presses.
 */
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common.Controls
{
	internal partial class RadioButtonPages<T> : ItemBasePage
	{
		public partial class Option
		{
			/// <summary>
			/// The control is given as a factory, so the switcher can build it when the option is
			/// shown instead of at construction.
			/// </summary>
			public Option(string title, Func<Control> control)
			{
				Title = title;
				Control = control;
			}
		}

		private class SchemaTypesTooltipForm : ErrorTooltipForm
		{
			public SchemaTypesTooltipForm(IServiceProvider serviceProvider, string message, Control affectedControl)
				: base(serviceProvider, message, affectedControl)
			{
			}

			protected override Bitmap GetImage() => Resources.Images.Info;

			protected override Label GetTextControl(IServiceProvider serviceProvider) => new LinkLabelEx(serviceProvider);

			protected override void InitTextControl(Label label, string message)
			{
				base.InitTextControl(label, message);

				var link = label as LinkLabel;
				var linkData = CommonResources.JsonSchemaHelpMessageLinkPart.Split(',');
				// The resource holds "start,length": for "10,5" the link covers five characters
				// from index 10. With fewer than two parts or a part that is not a number, the
				// link area is left unchanged.
				if (linkData.Length > 1 &&
					int.TryParse(linkData[0], out var linkStart) &&
					int.TryParse(linkData[1], out var linkEnd))
				{
					link.LinkArea = new LinkArea(linkStart, linkEnd);
				}

				link.LinkClicked += (sender, e) =>
				{
					// Opens the schema site through the shell, so the system's default handler
					// loads it.
					Process.Start(new ProcessStartInfo
					{
						FileName = "http://json-schema.org/",
						UseShellExecute = true
					});
				};
			}

			protected override void InitalizeLocation()
			{
				base.InitalizeLocation();

				// Offsets by the negated tail tip so point P3 lands on the chosen corner of the
				// control. With P3 at (10,20) and the control at screen (100,200) and 50 wide,
				// TopLeft puts the form at (140,180).
				var dx = -Tail.P3.X;
				var dy = -Tail.P3.Y;

				var ls = this._affectedControl.PointToScreen(new Point(0, 0));
				switch (_tooltipPlacement)
				{
					case TooltipPlacement.TopLeft:
						this.Location = new Point(ls.X + _affectedControl.Width + dx, ls.Y + dy);
						return;

					case TooltipPlacement.TopRight:
						this.Location = new Point(ls.X + dx, ls.Y + dy);
						return;

					case TooltipPlacement.BottomLeft:
						this.Location = new Point(ls.X + _affectedControl.Width + dx, ls.Y + _affectedControl.Height + dy);
						return;

					case TooltipPlacement.BottomRight:
						this.Location = new Point(ls.X + dx, ls.Y + _affectedControl.Height + dy);
						return;
				}
			}
		}

		private RadioButtonsGroup<T> _typeSelector;
		private ControlsSwitcher<T> _swither;

		public RadioButtonPages(IServiceProvider serviceProvider, Dictionary<T, Option> options) : base(serviceProvider, "")
		{
			_options = new Dictionary<T, Option>();
			_options = options;
			// The options must be assigned before this call, since both the selector labels and
			// the switcher factory read them.
			InitializeComponents();
		}

		public T ActivePage
		{
			set
			{
				// Checking the matching radio button raises TypeChanged, which runs OnTypeChanged
				// and switches the shown control.
				_typeSelector.SelectedRadioButton = value;
			}
		}

		public string Title
		{
			// _label exists once the constructor has run InitializeComponents.
			get => _label.Text;
			set => _label.Text = value;
		}

		private void InitializeComponents()
		{
			using (new SuspendLayoutTransaction(this, true))
			{
				Controls.Clear();
				_typeSelector = new RadioButtonsGroup<T>(ServiceProvider, _options.ToDictionary(a => a.Key, a => a.Value.Title))
				{
					Dock = DockStyle.Top,
					AccessibleName = "typeSelector"
				};
				_typeSelector.TypeChanged += OnTypeChanged;

				_swither = new ControlsSwitcher<T>(ServiceProvider,
					type =>
					{
						// Each call builds a new control from the option's factory, and a key that
						// is not among the options throws.
						if (!_options.ContainsKey(type))
							throw new InvalidOperationException("Unknown option: " + type)!;
						var control = _options[type].Control();
						control.Dock = DockStyle.Fill;
						return new Control[] { control };
					})
				{
					Dock = DockStyle.Top
				};

				Control mainControl;
				// Without help text the title label stands alone; otherwise it shares a two-column
				// row with the help button.
				if (string.IsNullOrEmpty(HelpMessage))
				{
					_label = new LabelEx(ServiceProvider)
					{
						Dock = DockStyle.Top,
						AutoSize = true
					};
					mainControl = _label;
				}
				else
				{
					_label = new LabelEx(ServiceProvider)
					{
						Dock = DockStyle.Left,
						AutoSize = true,
						Margin = Padding.Empty
					};

					var panel = GetHelpPanel();
					var helpButton = GetHelpButton();

					panel.Controls.Add(_label, 0, 0);
					panel.Controls.Add(helpButton, 1, 0);
					mainControl = panel;
				}

				// Top-docked controls added later dock first, so from the top this shows the
				// title, then the radio buttons, then the selected option's control.
				Controls.AddRange(new Control[] { _swither, _typeSelector, mainControl });
				AutoSize = true;
			}
		}

		private void OnTypeChanged(T type)
		{
			// Listeners hear of the new key before the switcher changes the shown control.
			ActivePageChagned?.Invoke(type);
			_swither?.Select(type);
		}

		public event Action<T> ActivePageChagned;

		private partial class MouseDownFilter : IMessageFilter
		{
			public MouseDownFilter(Form form)
			{
				_form = form;
			}

			public bool PreFilterMessage(ref Message m)
			{
				// 0x201 and 0xA1 are the Win32 left-button-down messages for the client and
				// non-client areas.
				if (m.Msg == 0x201 || m.Msg == 0xA1)
				{
					TryCloseFormAndRemove(m.HWnd);
				}
				// Returning false lets every message go on to its target, so the click itself
				// still works.
				return false;
			}
		}

		private TableLayoutPanel GetHelpPanel()
		{
			var panel = new TableLayoutPanel
			{
				AccessibleName = "tableLayoutPanel1",
				AutoSize = true,
				AutoSizeMode = AutoSizeMode.GrowAndShrink,
				ColumnCount = 2
			};
			panel.ColumnStyles.Add(new ColumnStyle());
			panel.ColumnStyles.Add(new ColumnStyle());
			panel.Dock = DockStyle.Top;
			panel.RowCount = 1;
			panel.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
			return panel;
		}

		private void OnHelpButtonClick(object sender, EventArgs e)
		{
			// Each click creates a new tooltip anchored to the help button and registers a filter
			// of its own that holds that form.
			var form = new SchemaTypesTooltipForm(ServiceProvider, HelpMessage, (Control)sender);
			// The owner is null when the page is not inside a Form.
			form.Owner = GetOwnerForm();

			var filter = new MouseDownFilter(form);
			Application.AddMessageFilter(filter);

			form.ShowWithoutFocus();
		}

		private static void PaintHelpButton(object sender, PaintEventArgs e)
		{
			var btn = (Button)sender;
			var g = e.Graphics;
			g.Clear(btn.BackColor);
			g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

			// The circle is filled only while the mouse is over the button. Width - 1 and Height -
			// 1 keep the circle's edge inside the client area.
			if (btn.ClientRectangle.Contains(btn.PointToClient(MousePosition)))
			{
				g.FillEllipse(Brushes.Gainsboro, 0, 0, btn.Width - 1, btn.Height - 1);
			}

			g.DrawEllipse(Pens.Black, 0, 0, btn.Width - 1, btn.Height - 1);

			var textSize = g.MeasureString("?", btn.Font);
			// Centres the "?" by placing it at half the leftover space on each axis.
			g.DrawString("?", btn.Font, Brushes.Black, (btn.Width - textSize.Width) / 2, (btn.Height - textSize.Height) / 2);
		}

		private Form GetOwnerForm()
		{
			var owner = (Control)this;
			// Walks up the Parent links until it reaches a Form or the top of the chain.
			while (!(owner is Form) && owner != null)
			{
				owner = owner.Parent;
			}

			return owner as Form;
		}
	}
}
