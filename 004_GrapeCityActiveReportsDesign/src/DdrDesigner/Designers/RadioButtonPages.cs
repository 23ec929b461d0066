/*
 * A generic page that shows a row of radio buttons, one per option key, above an area that builds
 * and shows the control for the selected key. The constructor stores the options, then builds the
 * selector from their titles and the switcher from their factories. A selection change goes
 * through OnTypeChanged, which raises ActivePageChagned and then tells the switcher to show that
 * key. When T is SchemaTypes, the title label shares a panel with a round "?" button. Clicking
 * that button opens an info tooltip beside it, which a message filter closes on the next left
 * click outside the tooltip.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.XmlDataProvider;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.XmlAndJsonDataProvider.JsonConnectionBuilder;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
    internal class RadioButtonPages<T> : ItemBasePage
    {
        /// <summary>
        /// Pairs the caption shown on a radio button with a factory that the switcher calls to
        /// build that option's page control.
        /// </summary>
        public class Option
        {
            public readonly string Title;
            public readonly Func<Control> Control;

            public Option(string title, Func<Control> control)
            {
                this.Title = title;
                this.Control = control;
            }
        }

        /// <summary>
        /// Tooltip variant that shows the info image instead of the base image and uses a link
        /// label for its text.
        /// </summary>
        private class SchemaTypesTooltipForm : ErrorTooltipForm
        {
            public SchemaTypesTooltipForm(IServiceProvider serviceProvider, string tooltipMessage, Control affectedControl) : base(serviceProvider, tooltipMessage, affectedControl)
            {
            }

            protected override Bitmap GetImage()
            {
                return Resources.Images.Info;
            }

            protected override Label GetTextControl(IServiceProvider serviceProvider)
            {
                return new LinkLabelEx(serviceProvider);
            }

            protected override void InitTextControl(Label control, string tooltipMessage)
            {
                base.InitTextControl(control, tooltipMessage);
                if (control is LinkLabel linkLabel)
                {
                    // The resource is read as "start,length". If it has fewer than two parts or
                    // either part is not an integer, the link area set by the base is kept.
                    var linkAreaArray = CommonResources.JsonSchemaHelpMessageLinkPart.Split(',');
                    if (linkAreaArray.Length > 1)
                    {
                        if (int.TryParse(linkAreaArray[0], out int start) &&
                            int.TryParse(linkAreaArray[1], out int length))
                        {
                            linkLabel.LinkArea = new LinkArea(start, length);
                        }
                    }
                    linkLabel.LinkClicked += (sender, args) => Process.Start(new ProcessStartInfo {FileName = "http://json-schema.org/", UseShellExecute = true});
                }
            }

            /// <summary>
            /// After the base placement, the form is shifted so its tail point P3 sits on a corner
            /// of the affected control. BottomLeft uses the bottom-right corner, BottomRight the
            /// bottom-left, TopLeft the top-right and TopRight the top-left. For example, with the
            /// control at screen (100,200), size 16x16 and P3 at (10,0), BottomLeft gives Location
            /// (106,216). Any other placement keeps the base location.
            /// </summary>
            protected override void InitalizeLocation()
            {
                base.InitalizeLocation();
                var tailLastPoint = Tail.P3;
                var x = -tailLastPoint.X;
                var y = -tailLastPoint.Y;
                var affectedPoint = _affectedControl.PointToScreen(new Point(0, 0));
                switch (_tooltipPlacement)
                {
                    case TooltipPlacement.BottomLeft:
                        Location = new Point(affectedPoint.X + _affectedControl.Width + x, affectedPoint.Y + _affectedControl.Height + y);
                        break;
                    case TooltipPlacement.BottomRight:
                        Location = new Point(affectedPoint.X + x, affectedPoint.Y + _affectedControl.Height + y);
                        break;
                    case TooltipPlacement.TopLeft:
                        Location = new Point(affectedPoint.X + _affectedControl.Width + x, affectedPoint.Y + y);
                        break;
                    case TooltipPlacement.TopRight:
                        Location = new Point(affectedPoint.X + x, affectedPoint.Y + y);
                        break;
                }
            }
        }

        /// <summary>
        /// Application-wide filter that closes the tooltip form when the left button goes down in a
        /// client or non-client area outside it. Only the form and its direct child controls count
        /// as inside.
        /// </summary>
        private class MouseDownFilter : IMessageFilter
        {
            private const int WM_LBUTTONDOWN = 0x0201;
            private const int WM_NCLBUTTONDOWN = 0x00A1;

            private readonly Form _form;

            public MouseDownFilter(Form form)
            {
                _form = form;
            }

            public bool PreFilterMessage(ref Message m)
            {
                if (m.Msg == WM_LBUTTONDOWN || m.Msg == WM_NCLBUTTONDOWN)
                {
                    TryCloseFormAndRemove(m.HWnd);
                }
                // Returning false lets every message continue to its window, so the click that
                // closes the tooltip still reaches its target.
                return false;
            }

            private void TryCloseFormAndRemove(IntPtr hwnd)
            {
                // A disposed form needs no closing, so the filter only unregisters itself and
                // never reads the form's Handle.
                if (_form.IsDisposed)
                {
                    Application.RemoveMessageFilter(this);
                    return;
                }
                // On a click outside, the filter unregisters before closing, so each filter closes
                // its form at most once.
                if (_form.Handle != hwnd && _form.Controls.OfType<Control>().All(c => c.Handle != hwnd))
                {
                    Application.RemoveMessageFilter(this);
                    _form.Close();
                }
            }
        }

        /// <summary>
        /// The options must be stored before InitializeComponents, because both the selector and
        /// the switcher are built from them. Each key becomes one radio button.
        /// </summary>
        public RadioButtonPages(IServiceProvider serviceProvider, Dictionary<T, Option> options) : base(serviceProvider, "")
        {
            _options = options;
            InitializeComponents();
        }

        private readonly Dictionary<T, Option> _options = new Dictionary<T, Option>();
        private ControlsSwitcher<T> _swither;
        private RadioButtonsGroup<T> _typeSelector;
        private LabelEx _label;

        /// <summary>
        /// Write-only; it only forwards the key to the radio group's selection.
        /// </summary>
        public T ActivePage { set => _typeSelector.SelectedRadioButton = value; }

        public string Title
        {
            get => _label.Text;
            set => _label.Text = value;
        }

        private void InitializeComponents()
        {
            using (new SuspendLayoutTransaction(this, true))
            {
                // Removes any controls already on the page, so the layout is built from scratch.
                Controls.Clear();

                _typeSelector = new RadioButtonsGroup<T>(ServiceProvider, _options.ToDictionary(x => x.Key, x => x.Value.Title))
                {
                    Dock = DockStyle.Top,
                    AccessibleName = "typeSelector",
                };
                _typeSelector.TypeChanged += OnTypeChanged;

                // The switcher asks this factory for the controls of a key. An unknown key throws
                // InvalidOperationException, and a null key gives the message "Unknown option: "
                // with nothing after it. A known key gets a single control, docked to fill.
                _swither = new ControlsSwitcher<T>(ServiceProvider, type =>
                {
                    if (!_options.ContainsKey(type))
                    {
                        throw new InvalidOperationException("Unknown option: " + type?.ToString());
                    }
                    var control = _options[type].Control();
                    control.Dock = DockStyle.Fill;
                    return new[] { control };
                })
                { Dock = DockStyle.Top };

                Control label;
                // Only SchemaTypes pages get the help button. Here the label is docked left in
                // cell (0,0) of a two-column panel, with the button in cell (1,0).
                if (typeof(T) == typeof(SchemaTypes))
                {
                    _label = new LabelEx(ServiceProvider)
                    {
                        Dock = DockStyle.Left, 
                        AutoSize = true, 
                        Margin = Padding.Empty
                    };
                    var helpPanel = GetHelpPanel();
                    var helpButton = GetHelpButton();
                    helpPanel.Controls.Add(_label, 0, 0);
                    helpPanel.Controls.Add(helpButton, 1, 0);
                    label = helpPanel;
                }
                else
                {
                    _label = new LabelEx(ServiceProvider) {Dock = DockStyle.Top, AutoSize = true};
                    label = _label;
                }

                // Top-docked controls are laid out from the end of the collection, so the page
                // shows, from top to bottom, the label, then the selector, then the switcher.
                Controls.AddRange(new Control[] { _swither, _typeSelector, label });
            }
            // The page sizes itself to the selector, the switcher's current content and the label.
            AutoSize = true;
        }

        private void OnTypeChanged(T type)
        {
            // Subscribers are notified before the switcher changes the visible page.
            ActivePageChagned?.Invoke(type);
            _swither?.Select(type);
        }

        public event Action<T> ActivePageChagned;

        /// <summary>
        /// Walks up the parent chain to the nearest Form. It returns null when the page is not
        /// hosted in a form, and the tooltip then has no owner.
        /// </summary>
        private Form GetOwnerForm()
        {
            var target = (Control)this;
            while (target != null && !(target is Form))
            {
                target = target.Parent;
            }
            return target as Form;
        }

        private Button GetHelpButton()
        {
            var button = new Button
            {
                Font = new Font("Consolas", 16.0f, FontStyle.Bold, GraphicsUnit.Pixel, 0),
                Name = "buttonEx1",
                Size = new Size(16, 16),
                TabIndex = 0,
                Text = "?",
                UseVisualStyleBackColor = true,
                Anchor = AnchorStyles.Bottom | AnchorStyles.Left,
                Margin = new Padding(0),
            };

            // Custom paint: clears the face and fills a gray circle only while the cursor is over
            // the button. It then outlines the circle and centres "?" by its measured size. The
            // hover check runs only when the button repaints.
            button.Paint += (sender, args) =>
            {
                var currentButton = (Button)sender;
                var graphics = args.Graphics;
                graphics.Clear(currentButton.BackColor);
                graphics.SmoothingMode = SmoothingMode.AntiAlias;
                if (currentButton.ClientRectangle.Contains(currentButton.PointToClient(Control.MousePosition)))
                {
                    graphics.FillEllipse(Brushes.Gainsboro, 0, 0, currentButton.Width - 1, currentButton.Height - 1);
                }
                graphics.DrawEllipse(Pens.Black, 0, 0, currentButton.Width - 1, currentButton.Height - 1);
                var size = graphics.MeasureString("?", currentButton.Font);
                graphics.DrawString("?", currentButton.Font, Brushes.Black, (currentButton.Width - size.Width) / 2, (currentButton.Height - size.Height) / 2);
            };

            // Each click creates a new tooltip form and registers a new filter for it. The form
            // stays open until a left click outside it.
            button.Click += (sender, args) =>
            {
                var tooltipMessage = CommonResources.JsonSchemaHelpMessage;
                var helpTooltipForm = new SchemaTypesTooltipForm(ServiceProvider, tooltipMessage, (Control)sender)
                {
                    Owner = GetOwnerForm()
                };
                Application.AddMessageFilter(new MouseDownFilter(helpTooltipForm));
                helpTooltipForm.ShowWithoutFocus();
            };

            return button;
        }

        /// <summary>
        /// Two auto-sized columns in a single row hold the label and the button, and the panel
        /// grows and shrinks to fit them.
        /// </summary>
        private TableLayoutPanel GetHelpPanel()
        {
            var panel = new TableLayoutPanel
            {
                AccessibleName = "tableLayoutPanel1",
                AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink,
                ColumnCount = 2,
                ColumnStyles =
                {
                    new ColumnStyle(),
                    new ColumnStyle()
                },
                Dock = DockStyle.Top,
                RowCount = 1,
                RowStyles =
                {
                    new RowStyle(SizeType.Percent, 50.0f)
                }
            };
            return panel;
        }
    }
}
