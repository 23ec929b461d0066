/*
 * Hosts a set of pages, one per option key, and shows the page whose radio button is checked,
 * under a title row. InitializeComponents builds the key-to-title radio group and a switcher whose
 * factory turns a key into that option's control. Checking a button raises TypeChanged, and
 * OnTypeChanged then raises ActivePageChagned and tells the switcher to show that key. Setting
 * HelpMessage can swap the title row between a plain label and a label with a "?" button. That
 * button opens a tooltip that a message filter closes on the next outside click.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common.Controls
{
    /// <summary>
    ///     Represents a dynamic set of pages available for selection with radio buttons
    /// </summary>
    /// <typeparam name="T">Type of the page header</typeparam>
    internal class RadioButtonPages<T> : ItemBasePage
    {
        /// <summary>
        /// Keys are the page identifiers, shared with the radio group's button tags; the
        /// constructor replaces this instance with the caller's dictionary.
        /// </summary>
        private readonly Dictionary<T, Option> _options = new Dictionary<T, Option>();
        private RadioButtonsGroup<T> _typeSelector;
        /// <summary>
        /// Switches pages by key, using the factory built in InitializeComponents.
        /// </summary>
        private ControlsSwitcher<T> _swither;

        private LabelEx _label;

        #region Constructors and disposal

        /// <summary>
        ///     Creates a new instance of <see cref="RadioButtonPages{T}"/>
        /// </summary>
        /// <param name="serviceProvider">Service provider</param>
        /// <param name="options">Set of the options</param>
        public RadioButtonPages(IServiceProvider serviceProvider, Dictionary<T, Option> options) : base(serviceProvider, "")
        {
            // Must be assigned before InitializeComponents, because both the radio labels and the
            // page factory read _options; the caller's dictionary is stored by reference, not
            // copied.
            _options = options;
            InitializeComponents();
        }
        #endregion

        #region Public properties

        /// <summary>
        ///     Active radio button control.
        /// </summary>
        public T ActivePage
        {
            // Only checks the matching radio button; the page switch and ActivePageChagned follow
            // from that button's CheckedChanged. A key that matches no button unchecks every
            // button and switches nothing.
            set
            {
                _typeSelector.SelectedRadioButton = value;
            }
        }

        /// <summary>
        ///     Title of currently displayed <see cref="ItemBasePage"/>.
        /// </summary>
        public string Title
        {
            // Reads the current _label, which the HelpMessage setter may replace; that setter
            // carries the text over.
            get { return _label.Text; }
            set { _label.Text = value; }
        }
        #endregion

        #region Public events

        /// <summary>
        ///     Raised when the active page changes
        /// </summary>
        public event Action<T> ActivePageChagned;

        #endregion

        #region Controls initialization

        /// <summary>
        ///     Initializes <see cref="RadioButtonPages{T}"/>
        /// </summary>
        private void InitializeComponents()
        {
            using (new SuspendLayoutTransaction(this, true))
            {
                // Any controls already on the page are removed, so the page holds only the rows
                // added below.
                Controls.Clear();

                // Only the titles go to the radio group, keyed the same way, so a checked button's
                // tag can be looked up in _options again.
                _typeSelector = new RadioButtonsGroup<T>(ServiceProvider, _options.ToDictionary(a => a.Key, a => a.Value.Title))
                {
                    Dock = DockStyle.Top,
                    AccessibleName = "typeSelector"
                };
                _typeSelector.TypeChanged += OnTypeChanged;
                // The factory calls the option's Control delegate each time it runs, so that
                // delegate decides whether a page is newly built. Unknown keys fail loudly rather
                // than showing an empty page.
                _swither = new ControlsSwitcher<T>(ServiceProvider, (a) =>
                    {
                        if (!_options.ContainsKey(a))
                            throw new System.InvalidOperationException("Unknown option: " + a);

                        Control ctrl = _options[a].Control();
                        ctrl.Dock = DockStyle.Fill;
                        return new[] { ctrl };
                    })
                { Dock = DockStyle.Top };

                Control label = CreateLabel();

                // WinForms docks from the last control in the collection to the first, so with all
                // rows docked Top the label is placed first at the top, the radio buttons below
                // it, and the page below them.
                Controls.AddRange(new Control[]
                {
                    _swither,
                    _typeSelector,
                    label
                });
                AutoSize = true;
            }
        }

        /// <summary>
        ///     Creates next <see cref="Control">control</see> to display after options to select were changed.
        /// </summary>
        /// <param name="obj"></param>
        private void OnTypeChanged(T obj)
        {
            // Listeners are notified before the page is switched. The null check matters because
            // _swither is only assigned after TypeChanged is subscribed.
            ActivePageChagned?.Invoke(obj);
            _swither?.Select(obj);
        }

        /// <summary>
        ///     Creates the title label, in a panel with the help button when HelpMessage is set.
        ///     Setting HelpMessage later replaces it when the help button must be added or removed.
        /// </summary>
        private Control CreateLabel()
        {
            // With a help message the label sits left in column 0 of a one-row panel and the "?"
            // button sits in column 1. Otherwise a bare label is returned.
            if (!string.IsNullOrEmpty(HelpMessage))
            {
                _label = new LabelEx(ServiceProvider) { Dock = DockStyle.Left, AutoSize = true, Margin = Padding.Empty };
                TableLayoutPanel panel = GetHelpPanel();
                Button button = GetHelpButton();
                panel.Controls.Add(_label, 0, 0);
                panel.Controls.Add(button, 1, 0);
                return panel;
            }
            _label = new LabelEx(ServiceProvider) { Dock = DockStyle.Top, AutoSize = true };
            return _label;
        }

        #endregion Controls initialization

        #region Helpers
        /// <summary>
        /// Walks up the parent chain until it reaches a Form. It returns null when the page is not
        /// inside a form, and the tooltip then has no owner.
        /// </summary>
        private Form GetOwnerForm()
        {
            Control current = this;
            do
            {
                current = current.Parent;
            } while (!(current is Form) && current != null);
            return current as Form;
        }

        private Button GetHelpButton()
        {
            // A fixed 16×16 pixel button anchored bottom-left, so it lines up with the bottom of
            // the label's row.
            Button button = new Button
            {
                Font = new Font("Consolas", 16f, FontStyle.Bold, GraphicsUnit.Pixel, ((byte)(0))),
                Name = "buttonEx1",
                Size = new Size(16, 16),
                TabIndex = 0,
                Text = "?",
                UseVisualStyleBackColor = true,
                Anchor = AnchorStyles.Bottom | AnchorStyles.Left,
                Margin = new Padding(0)
            };
            // All painting is done here. The background is cleared, a filled circle is drawn while
            // the cursor is over the button, and then the outline and a centred "?" are drawn. The
            // hover test runs only when painting, so the highlight follows repaints. Centring
            // example: width 16 and text width 10 give x = (16 − 10) / 2 = 3.
            button.Paint += (a, e) =>
            {
                Button self = (Button)a;
                Graphics g = e.Graphics;
                g.Clear(self.BackColor);
                g.SmoothingMode = SmoothingMode.AntiAlias;
                if (self.ClientRectangle.Contains(self.PointToClient(Control.MousePosition)))
                {
                    g.FillEllipse(Brushes.Gainsboro, 0, 0, self.Width - 1, self.Height - 1);
                }

                g.DrawEllipse(Pens.Black, 0, 0, self.Width - 1, self.Height - 1);
                SizeF textSize = g.MeasureString("?", self.Font);
                g.DrawString("?", self.Font, Brushes.Black,
                    (self.Width - textSize.Width) / 2,
                    (self.Height - textSize.Height) / 2);
            };
            // Each click creates a new tooltip pointing at the button, owned by the enclosing
            // form. It registers a filter that closes the tooltip on a later mouse-down elsewhere,
            // and shows it without taking focus.
            button.Click += (a, e) =>
            {
                var tooltip = new SchemaTypesTooltipForm(ServiceProvider, HelpMessage, (Control)a) { Owner = GetOwnerForm() };
                Application.AddMessageFilter(new MouseDownFilter(tooltip));
                tooltip.ShowWithoutFocus();
            };
            return button;
        }

        private string _helpMessage;

        public string HelpMessage
        {
            get { return _helpMessage; }
            set
            {
                // The row is rebuilt only when the message switches between empty and non-empty.
                // For example, null to "x" rebuilds and "a" to "b" does not, because the button's
                // click handler reads HelpMessage at click time.
                bool rebuild = string.IsNullOrEmpty(_helpMessage) != string.IsNullOrEmpty(value);
                _helpMessage = value;
                if (rebuild)
                {
                    // Only the title row is replaced, so the selected page and its controls stay.
                    string title = _label.Text;
                    // The old row is the label itself when it was added directly, or the panel
                    // that contains it.
                    Control oldLabel = _label.Parent == this ? _label : _label.Parent;
                    // The new row is added last, so it docks first and stays above the radio
                    // buttons, as the original label did.
                    Controls.Add(CreateLabel());
                    Controls.Remove(oldLabel);
                    oldLabel.Dispose();
                    // CreateLabel made a new, empty label, so the saved title is copied back.
                    _label.Text = title;
                }
            }
        }

        /// <summary>
        /// A single row with two columns, the label in column 0 and the help button in column 1.
        /// </summary>
        private TableLayoutPanel GetHelpPanel() => new TableLayoutPanel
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
                new RowStyle(SizeType.Percent, 50f),
            },
        };

        #endregion Helpers

        #region Other classes
        /// <summary>
        /// Title is shown on the radio button, and Control is the factory the switcher calls to
        /// build that option's page.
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
        /// Custom version of TooltipForm (with <see cref="SchemaTypesTooltipForm.GetTextControl(IServiceProvider)"/> and <see cref="SchemaTypesTooltipForm.InitTextControl(Label, string)"/> overridden).
        /// Creates LinkLabelEx control to display the message.
        /// </summary>
        private class SchemaTypesTooltipForm : ErrorTooltipForm
        {
            public SchemaTypesTooltipForm(IServiceProvider serviceProvider, string message, Control affectedControl)
                : base(serviceProvider, message, affectedControl) { }

            protected override Bitmap GetImage() => Resources.Images.Info;

            /// <summary>
            ///    Creates LinkLabelEx control
            /// </summary>
            /// <param name="serviceProvider"></param>
            /// <returns></returns>
            protected override Label GetTextControl(IServiceProvider serviceProvider)
            {
                return new LinkLabelEx(serviceProvider);
            }

            /// <summary>
            ///    Sets <see cref="Label.Text"/> and wires <see cref="LinkLabel.LinkClicked"/> event.
            /// </summary>
            /// <param name="label"></param>
            /// <param name="message"></param>
            protected override void InitTextControl(Label label, string message)
            {
                base.InitTextControl(label, message);
                LinkLabel lbl = (LinkLabel)label;

                // The resource is read as "start,length". For example, "5,10" makes characters 5
                // through 14 the link. If there are fewer than two parts or either part fails to
                // parse, the default LinkArea is kept.
                string[] range = CommonResources.JsonSchemaHelpMessageLinkPart.Split(',');
                if (range.Length > 1 
                    && int.TryParse(range[0], out int start) 
                    && int.TryParse(range[1], out int length))
                {
                    lbl.LinkArea = new LinkArea(start, length);
                }

                // Clicking the link opens a fixed web address through the shell.
                lbl.LinkClicked += (a, e) =>
                {
                    Process.Start(new ProcessStartInfo()
                    {
                        FileName = "http://json-schema.org/",
                        UseShellExecute = true,
                    });
                };
            }

            /// <summary>
            /// After the base placement, the form is shifted so that its tail point P3 lands on a
            /// corner of the button. For example, with the button at screen (100,200), size 16×16
            /// and P3 at (10,0), BottomRight gives Location (90,216).
            /// </summary>
            protected override void InitalizeLocation()
            {
                base.InitalizeLocation();

                Point tail = Tail.P3;
                int tailOffsetX = -tail.X;
                int tailOffsetY = -tail.Y;
                Point controlLocationOnScreen = _affectedControl.PointToScreen(new Point(0, 0));
                switch (_tooltipPlacement)
                {
                    case TooltipPlacement.BottomLeft: //tail on top-right corner
                        Location = new Point(controlLocationOnScreen.X + _affectedControl.Width + tailOffsetX, controlLocationOnScreen.Y + _affectedControl.Height + tailOffsetY);
                        break;
                    case TooltipPlacement.BottomRight: //tail on top-left corner
                        Location = new Point(controlLocationOnScreen.X + tailOffsetX, controlLocationOnScreen.Y + _affectedControl.Height + tailOffsetY);
                        break;
                    case TooltipPlacement.TopLeft: //tail on bottom-right corner
                        Location = new Point(controlLocationOnScreen.X + _affectedControl.Width + tailOffsetX, controlLocationOnScreen.Y + tailOffsetY);
                        break;
                    case TooltipPlacement.TopRight: //tail on bottom-left corner
                        Location = new Point(controlLocationOnScreen.X + tailOffsetX, controlLocationOnScreen.Y + tailOffsetY);
                        break;
                }
            }
        }

        /// <summary>
        /// Watches application messages for left mouse-button presses, in the client or non-client
        /// area, and never consumes them because it always returns false.
        /// </summary>
        private class MouseDownFilter : IMessageFilter
        {
            private readonly Form _form;
            public MouseDownFilter(Form form)
            {
                _form = form;
            }

            public bool PreFilterMessage(ref Message m)
            {
                if (m.Msg == NativeMethods.WM_LBUTTONDOWN || m.Msg == NativeMethods.WM_NCLBUTTONDOWN)
                {
                    TryCloseFormAndRemove(m.HWnd);
                }

                return false;
            }

            /// <summary>
            /// A disposed tooltip just unregisters the filter. Otherwise, a press on the tooltip or
            /// one of its direct child controls keeps it open, and any other press unregisters the
            /// filter and closes the tooltip.
            /// </summary>
            private void TryCloseFormAndRemove(IntPtr hwnd)
            {
                IntPtr intPtr = hwnd;
                if (_form.IsDisposed)
                {
                    Application.RemoveMessageFilter(this);
                }
                else if (_form.Handle != intPtr)
                {
                    bool notOurs = _form.Controls.OfType<Control>().All((Control c) => c.Handle != intPtr);
                    if (notOurs)
                    {
                        Application.RemoveMessageFilter(this);
                        _form.Close();
                    }
                }
            }
        }
        #endregion Other classes
    }
}
