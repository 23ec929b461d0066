/*
 * Builds a page where a row of radio buttons, one per option key, picks which option's control is
 * shown below them, under a title label that can carry a help button. The options dictionary feeds
 * two consumers: the selector gets each key's title, and the switcher gets each key's control
 * factory. A button being checked raises TypeChanged, which OnTypeChanged forwards to
 * ActivePageChagned and then to the switcher. The constructor builds everything before HelpMessage
 * can be set, so the title starts as a plain label and is rebuilt once a help message appears.
 * Clicking the help button opens a tooltip form, and a message filter closes it on the next mouse
 * press outside it.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common.Controls
{
    using GrapeCity.ActiveReports.Design.Controls;
    using GrapeCity.ActiveReports.Design.Resources;
    using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Linq;
    using System.Windows.Forms;

    internal class RadioButtonPages<T> : ItemBasePage
    {
        private readonly Dictionary<T, Option> _options;
        private RadioButtonsGroup<T> _typeSelector;
        private ControlsSwitcher<T> _swither;
        private LabelEx _label;

        public RadioButtonPages(IServiceProvider serviceProvider, Dictionary<T, Option> options)
            : base(serviceProvider, "")
        {
            _options = options;
            InitializeComponents();
        }

        public T ActivePage
        {
            set => _typeSelector.SelectedRadioButton = value;
        }

        public string Title
        {
            get => _label.Text;
            set => _label.Text = value;
        }

        private void InitializeComponents()
        {
            using (new SuspendLayoutTransaction(this, true))
            {
                Controls.Clear();

                // The selector receives only key-to-title pairs; it tags each button with its key,
                // and that key comes back through TypeChanged.
                _typeSelector = new RadioButtonsGroup<T>(ServiceProvider, _options.ToDictionary(x => x.Key, x => x.Value.Title))
                {
                    Dock = DockStyle.Top,
                    AccessibleName = "typeSelector"
                };
                _typeSelector.TypeChanged += OnTypeChanged;

                // The factory asks the Option for a control on each call, fills it into the
                // switcher, and throws for a key missing from the options.
                _swither = new ControlsSwitcher<T>(
                        ServiceProvider,
                        type =>
                            {
                                if (!_options.ContainsKey(type))
                                {
                                    throw new InvalidOperationException("Unknown option: " + type);
                                }

                                var control = _options[type].Control();
                                control.Dock = DockStyle.Fill;
                                return new Control[] { control };
                            })
                {
                    Dock = DockStyle.Top
                };

                Control optionLabelCnt = CreateLabel();

                // WinForms docks from the last control in the collection to the first, so the
                // label sits on top, then the selector, then the switcher.
                Controls.AddRange(new Control[] { _swither, _typeSelector, optionLabelCnt });
                AutoSize = true;
            }
        }

        /// <summary>
        /// Creates the title label, in a panel with the help button when HelpMessage is set. A
        /// HelpMessage set later replaces it when the help button must be added or removed.
        /// </summary>
        private Control CreateLabel()
        {
            if (!string.IsNullOrEmpty(HelpMessage))
            {
                _label = new LabelEx(ServiceProvider)
                {
                    Dock = DockStyle.Left,
                    AutoSize = true,
                    Margin = Padding.Empty,
                };
                var helpPanel = GetHelpPanel();
                var helpButton = GetHelpButton();
                helpPanel.Controls.Add(_label, 0, 0);
                helpPanel.Controls.Add(helpButton, 1, 0);

                return helpPanel;
            }
            _label = new LabelEx(ServiceProvider)
            {
                Dock = DockStyle.Top,
                AutoSize = true,
            };
            return _label;
        }

        private void OnTypeChanged(T type)
        {
            // Subscribers are told before the switcher changes its content; the null check covers
            // a call that comes before the switcher is assigned.
            ActivePageChagned?.Invoke(type);
            _swither?.Select(type);
        }

        private Form GetOwnerForm()
        {
            // Starts at this control's parent and climbs until it finds a Form; it returns null
            // when the page is not yet inside a form.
            Control parent = this;
            do
            {
                parent = parent.Parent;
            }
            while (!(parent is Form) && parent != null);

            return parent as Form;
        }

        private Button GetHelpButton()
        {
            Button helpButton = new Button
            {
                Font = new Font("Consolas", 16, FontStyle.Bold, GraphicsUnit.Pixel, ((byte)0)),
                Name = "buttonEx1",
                Text = "?",
                UseVisualStyleBackColor = true,
                Size = new Size(16, 16),
                Anchor = AnchorStyles.Bottom | AnchorStyles.Left,
                TabIndex = 0,
                Margin = new Padding(0),
            };

            // Custom painting replaces the standard button look with a circled question mark; the
            // hover fill depends on where the cursor is at paint time.
            helpButton.Paint += (object sender, PaintEventArgs args) =>
            {
                var btn = (Button)sender;
                var g = args.Graphics;
                g.Clear(btn.BackColor);
                g.SmoothingMode = SmoothingMode.AntiAlias;
                if (btn.ClientRectangle.Contains(btn.PointToClient(Control.MousePosition)))
                {
                    g.FillEllipse(Brushes.Gainsboro, 0, 0, btn.Width - 1, btn.Height - 1);
                }

                g.DrawEllipse(Pens.Black, 0, 0, btn.Width - 1, btn.Height - 1);
                var clientSize = g.MeasureString("?", btn.Font);
                // Centers the glyph: for example, a 10-pixel-wide string on the 16-pixel button is
                // drawn at x = (16 - 10) / 2 = 3.
                g.DrawString("?", btn.Font, Brushes.Black, (btn.Width - clientSize.Width) / 2, (btn.Height - clientSize.Height) / 2);
            };

            helpButton.Click += (object sender, EventArgs args) =>
            {
                // Each click creates a new tooltip form, and HelpMessage is read at click time, so
                // a changed message shows without a rebuild.
                var form = new SchemaTypesTooltipForm(ServiceProvider, HelpMessage, (Control)sender)
                {
                    Owner = GetOwnerForm(),
                };
                // The filter is registered before the form is shown so that the next mouse press
                // anywhere in the application can close it.
                Application.AddMessageFilter(new MouseDownFilter(form));
                form.ShowWithoutFocus();
            };

            return helpButton;
        }

        private string _helpMessage;

        public string HelpMessage
        {
            get => _helpMessage;
            set
            {
                // The title is rebuilt only when the message goes from empty to set or back, e.g.
                // null to "x"; changing "a" to "b" keeps the current button.
                bool rebuild = string.IsNullOrEmpty(_helpMessage) != string.IsNullOrEmpty(value);
                _helpMessage = value;
                if (rebuild)
                {
                    // Only the title row is replaced, so the selected page and its controls stay.
                    var title = _label.Text;
                    // When the help button is present the label sits inside the help panel, so the
                    // panel is removed, not the label alone.
                    var oldLabel = _label.Parent == this ? _label : _label.Parent;
                    // The new title is added last, which docks it first and keeps it on top,
                    // matching the layout set by InitializeComponents.
                    Controls.Add(CreateLabel());
                    Controls.Remove(oldLabel);
                    oldLabel.Dispose();
                    // CreateLabel always makes a new LabelEx, so the old text has to be copied
                    // across.
                    _label.Text = title;
                }
            }
        }

        TableLayoutPanel GetHelpPanel()
        {
            // Lays the label and the help button side by side in two auto-sized columns of one
            // row.
            var tableLayoutPanel = new TableLayoutPanel()
            {
                AccessibleName = "tableLayoutPanel1",
                AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink,
                ColumnCount = 2,
                ColumnStyles =
                {
                    new ColumnStyle(),
                    new ColumnStyle(),
                },
                Dock = DockStyle.Top,
                RowCount = 1,
            };

            tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
            return tableLayoutPanel;
        }

        public event Action<T> ActivePageChagned;

        /// <summary>
        /// Title is the radio button text, and Control is the factory the switcher calls for that
        /// key.
        /// </summary>
        public class Option
        {
            public readonly string Title;
            public readonly Func<Control> Control;

            public Option(string title, Func<Control> control)
            {
                Title = title;
                Control = control;
            }
        }

        /// <summary>
        /// Tooltip that shows the help text with an info image in a link label and is placed so
        /// that its tail points at the help button.
        /// </summary>
        private class SchemaTypesTooltipForm : ErrorTooltipForm
        {
            public SchemaTypesTooltipForm(IServiceProvider serviceProvider, string tooltipMessage, Control affectedControl)
                : base(serviceProvider, tooltipMessage, affectedControl)
            {
            }

            protected override Bitmap GetImage() => Images.Info;

            protected override Label GetTextControl(IServiceProvider serviceProvider)
            {
                var control = new LinkLabelEx(serviceProvider);
                return control;
            }

            protected override void InitTextControl(Label control, string tooltipMessage)
            {
                base.InitTextControl(control, tooltipMessage);
                var linkLabel = (LinkLabel)control;
                // The resource holds the link start and length as two comma-separated numbers; if
                // either is missing or not a number, the label keeps its default link area.
                var linkParts = CommonResources.JsonSchemaHelpMessageLinkPart.Split(',');
                if (linkParts.Length > 1 && int.TryParse(linkParts[0], out int firstPart) && int.TryParse(linkParts[1], out int secondPart))
                {
                    linkLabel.LinkArea = new LinkArea(firstPart, secondPart);
                }

                linkLabel.LinkClicked += (object sender, LinkLabelLinkClickedEventArgs args) =>
                {
                    // Opens a fixed web address through the shell, which hands it to the system's
                    // default browser.
                    Process.Start(new ProcessStartInfo("http://json-schema.org/") { UseShellExecute = true });
                };
            }

            /// <summary>
            /// After the base positioning, moves the form so that the tail's third point lands on a
            /// corner of the button: the bottom-right corner for BottomLeft, bottom-left for
            /// BottomRight, top-right for TopLeft and top-left for TopRight.
            /// </summary>
            protected override void InitalizeLocation()
            {
                base.InitalizeLocation();
                var tail = Tail.ThirdPoint;
                int horizontalTailShift = -tail.X;
                int verticalTailShift = -tail.Y;
                Point absoluteAffPos = _affectedControl.PointToScreen(new Point(0, 0));
                switch (_tooltipPlacement)
                {
                    case TooltipPlacement.BottomLeft:
                        // Example: a 16x16 button at screen (100, 200) with the tail point at (10,
                        // 0) puts the form at (106, 216).
                        Location = new Point(absoluteAffPos.X + _affectedControl.Width + horizontalTailShift, absoluteAffPos.Y + _affectedControl.Height + verticalTailShift);
                        break;
                    case TooltipPlacement.BottomRight:
                        Location = new Point(absoluteAffPos.X + horizontalTailShift, absoluteAffPos.Y + _affectedControl.Height + verticalTailShift);
                        break;
                    case TooltipPlacement.TopLeft:
                        Location = new Point(absoluteAffPos.X + _affectedControl.Width + horizontalTailShift, absoluteAffPos.Y + verticalTailShift);
                        break;
                    case TooltipPlacement.TopRight:
                        Location = new Point(absoluteAffPos.X + horizontalTailShift, absoluteAffPos.Y + verticalTailShift);
                        break;
                }
            }
        }

        private class MouseDownFilter : IMessageFilter
        {
            private const int WM_MOUSEDOWN = 0x0201;
            private const int WM_NCLBUTTONDOWN = 0x00A1;
            private readonly Form _form;

            public MouseDownFilter(Form form)
            {
                _form = form;
            }

            /// <summary>
            /// Returns false, so every message still reaches its target, and the filter only
            /// watches for the two button-down messages.
            /// </summary>
            public bool PreFilterMessage(ref Message m)
            {
                if (m.Msg == WM_MOUSEDOWN || m.Msg == WM_NCLBUTTONDOWN)
                {
                    TryCloseFormAndRemove(m.HWnd);
                }

                return false;
            }

            private void TryCloseFormAndRemove(IntPtr hwnd)
            {
                // A form that is already closed and disposed only needs its filter removed.
                if (_form.IsDisposed)
                {
                    Application.RemoveMessageFilter(this);
                    return;
                }

                // Only the form's own handle and those of its direct child controls count as
                // inside; a press on any other window closes the form and removes the filter.
                if (_form.Handle != hwnd && _form.Controls.OfType<Control>().All(c => c.Handle != hwnd))
                {
                    Application.RemoveMessageFilter(this);
                    _form.Close();
                }
            }
        }
    }
}
