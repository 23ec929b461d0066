/*
 * Builds a panel with a title header, a row of radio buttons and, below them, the control for the
 * picked option, with one option per key of the supplied dictionary. Picking a radio button first
 * notifies ActivePageChagned subscribers and then tells the switcher to show that key; the
 * switcher gets the page's control from the option's factory. When the key type is the JSON
 * schema-types enum, the header also gets a round "?" button. The button opens an info tooltip,
 * and a message filter closes that tooltip on the next mouse press outside it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.XmlDataProvider;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
    internal class RadioButtonPages<T> : ItemBasePage
    {
        /// <summary>
        /// Maps each page key to its title and control factory. The constructor replaces this
        /// instance with the caller's dictionary by reference, so the switcher's later lookups see
        /// any changes the caller makes. The radio titles, by contrast, are copied once when the
        /// controls are built.
        /// </summary>
        private readonly Dictionary<T, Option> _options = new Dictionary<T, Option>();
        private RadioButtonsGroup<T> _typeSelector;
        private ControlsSwitcher<T> _swither;
        private LabelEx _label;
        /// <summary>
        /// Backing delegate for ActivePageChagned. The event accessors update it atomically, and
        /// the radio group's TypeChanged handler invokes it.
        /// </summary>
        private Action<T> _activePageChanged;
        /// <summary>
        /// All child controls are built at once here, so the label, radio group and switcher exist
        /// before any property below is used.
        /// </summary>
        public RadioButtonPages(IServiceProvider serviceProvider, Dictionary<T, Option> options) : base(serviceProvider, "")
        {
            _options = options;
            InitializeComponents();
        }

        public T ActivePage
        {
            set
            {
                // Write-only: it only selects the radio button for the key. The page switch and
                // the subscriber notification happen in the TypeChanged handler, not here.
                _typeSelector.SelectedRadioButton = value;
            }
        }

        public string Title
        {
            get
            {
                return _label.Text;
            }

            set
            {
                _label.Text = value;
            }
        }

        private void InitializeComponents()
        {
            using (new SuspendLayoutTransaction(this, true))
            {
                // Clears any existing children so the header, radio group and switcher are the
                // only controls on the page.
                this.Controls.Clear();
                // The radio captions are the option titles, copied into a new dictionary with the
                // same keys.
                _typeSelector = new RadioButtonsGroup<T>(ServiceProvider, _options.ToDictionary(pair => pair.Key, pair => pair.Value.Title))
                {
                    Dock = DockStyle.Top,
                    AccessibleName = "typeSelector"
                };
                // Subscribers learn the new key before the switcher shows its page.
                _typeSelector.TypeChanged += new Action<T>(page =>
                {
                    {
                        _activePageChanged?.Invoke(page);
                        _swither.Select(page);
                    }
                });
                // On each request the factory builds one control from the option's Func and docks
                // it to fill. A key missing from _options throws instead of showing an empty page.
                _swither = new ControlsSwitcher<T>(ServiceProvider, key =>
                {
                    if (_options.ContainsKey(key))
                    {
                        Control control = _options[key].Control();
                        control.Dock = DockStyle.Fill;
                        return new Control[]
                        {
                            control
                        };
                    }

                    throw new InvalidOperationException("Unknown option: " + key);
                })
                {
                    Dock = DockStyle.Top
                };
                Control header;
                // Only the JSON schema-types key type gets the help button; every other T gets a
                // plain top-docked label.
                if (typeof(T) == typeof(GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.XmlAndJsonDataProvider.JsonConnectionBuilder.SchemaTypes))
                {
                    // Docked left with auto size, so the label takes only its text width in the
                    // first table cell and the help button sits right after it.
                    _label = new LabelEx(ServiceProvider, null)
                    {
                        Dock = DockStyle.Left,
                        AutoSize = true,
                        Margin = new Padding(0)
                    };
                    TableLayoutPanel helpPanel = GetHelpPanel();
                    Button helpButton = GetHelpButton();
                    helpPanel.Controls.Add(_label, 0, 0);
                    helpPanel.Controls.Add(helpButton, 1, 0);
                    header = helpPanel;
                }
                else
                {
                    _label = new LabelEx(ServiceProvider, null)
                    {
                        Dock = DockStyle.Top,
                        AutoSize = true
                    };
                    header = _label;
                }

                // With Dock = Top, WinForms docks later-added controls first, so the order from
                // the top is header, radio group, then the selected page.
                Controls.AddRange(new Control[]
                {
                    _swither,
                    _typeSelector,
                    header
                });
                AutoSize = true;
            }
        }

        /// <summary>
        /// Walks up the parent chain starting from this page's parent. It returns null if no
        /// ancestor is a Form, which leaves the tooltip without an owner.
        /// </summary>
        private Form GetOwnerForm()
        {
            Control control = this;
            do
            {
                control = control.Parent;
            } while (!(control is Form) && control != null);

            return control as Form;
        }

        private Button GetHelpButton()
        {
            Button button = new Button
            {
                Font = new Font("Consolas", 16f, FontStyle.Bold, GraphicsUnit.Pixel, 0),
                Name = "buttonEx1",
                Size = new Size(16, 16),
                TabIndex = 0,
                Text = "?",
                UseVisualStyleBackColor = true,
                Anchor = (AnchorStyles.Bottom | AnchorStyles.Left),
                Margin = new Padding(0)
            };
            // Draws a circle in place of the normal button face: the face is cleared, filled grey
            // while the pointer is over the button, outlined, and the "?" is centred. For the
            // 16x16 button the ellipse spans 0..15, so the one-pixel outline stays inside the
            // client area.
            button.Paint += new PaintEventHandler((sender, e) =>
            {
                Button helpButton = (Button)sender;
                Graphics graphics = e.Graphics;
                graphics.Clear(helpButton.BackColor);
                graphics.SmoothingMode = (System.Drawing.Drawing2D.SmoothingMode.AntiAlias);
                if (helpButton.ClientRectangle.Contains(helpButton.PointToClient(MousePosition)))
                {
                    graphics.FillEllipse(Brushes.Gainsboro, 0, 0, helpButton.Width - 1, helpButton.Height - 1);
                }

                graphics.DrawEllipse(Pens.Black, 0, 0, helpButton.Width - 1, helpButton.Height - 1);
                SizeF textSize = graphics.MeasureString("?", helpButton.Font);
                graphics.DrawString("?", helpButton.Font, Brushes.Black, (helpButton.Width - textSize.Width) / 2f, (helpButton.Height - textSize.Height) / 2f);
            });
            // Each click creates a new tooltip form tied to the clicked button. The filter
            // registered here closes it on a later mouse press outside it.
            button.Click += new EventHandler((sender, e) =>
            {
                SchemaTypesTooltipForm tooltip = new SchemaTypesTooltipForm(ServiceProvider, CommonResources.JsonSchemaHelpMessage, (Control)sender)
                {
                    Owner = GetOwnerForm()
                };
                Application.AddMessageFilter(new MouseDownFilter(tooltip));
                tooltip.ShowWithoutFocus();
            });
            return button;
        }

        private TableLayoutPanel GetHelpPanel()
        {
            return new TableLayoutPanel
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
                    new RowStyle(SizeType.Percent, 50f)
                }
            };
        }

        /// <summary>
        /// Lock-free add and remove. Each retries Combine or Remove until CompareExchange confirms
        /// no other thread swapped the delegate in between, so concurrent subscriptions are not
        /// lost.
        /// </summary>
        public event Action<T> ActivePageChagned
        {
            add
            {
                Action<T> current = _activePageChanged;
                Action<T> previous;
                do
                {
                    previous = current;
                    Action<T> combined = (Action<T>)Delegate.Combine(previous, value);
                    current = Interlocked.CompareExchange(ref _activePageChanged, combined, previous);
                } while (current != previous);
            }
            remove
            {
                Action<T> current = _activePageChanged;
                Action<T> previous;
                do
                {
                    previous = current;
                    Action<T> combined = (Action<T>)Delegate.Remove(previous, value);
                    current = Interlocked.CompareExchange(ref _activePageChanged, combined, previous);
                } while (current != previous);
            }
        }

        /// <summary>
        /// One page: Title labels its radio button, and Control is the factory the switcher calls
        /// for the page's content.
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
        /// Info-style tooltip for the help button. It swaps the base image, uses a link label for
        /// the text and repositions itself so its tail points at the button.
        /// </summary>
        private class SchemaTypesTooltipForm : ErrorTooltipForm
        {
            public SchemaTypesTooltipForm(IServiceProvider serviceProvider, string message, Control affectedControl) : base(serviceProvider, message, affectedControl)
            {
            }

            protected override System.Drawing.Bitmap GetImage()
            {
                return Design.Resources.Images.Info;
            }

            protected override Label GetTextControl(IServiceProvider serviceProvider)
            {
                return new LinkLabelEx(serviceProvider);
            }

            protected override void InitTextControl(Label label, string text)
            {
                base.InitTextControl(label, text);
                // The double cast relies on GetTextControl having returned a LinkLabelEx, used
                // here as a LinkLabel.
                LinkLabel linkLabel = (LinkLabel)(object)label;
                // The resource holds "start,length"; for example, "10,5" links five characters
                // starting at index 10. Fewer than two parts, or a part that is not a number,
                // leaves the label's default link area.
                string[] linkParts = CommonResources.JsonSchemaHelpMessageLinkPart.Split(new char[]
                {
                    ','
                });
                if (linkParts.Length > 1 && int.TryParse(linkParts[0], out int start) && int.TryParse(linkParts[1], out int length))
                {
                    linkLabel.LinkArea = new LinkArea(start, length);
                }

                // Opens the schema site through the shell so the system's default handler deals
                // with it.
                linkLabel.LinkClicked += new LinkLabelLinkClickedEventHandler((sender, e) =>
                {
                    System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo
                    {
                        FileName = "http://json-schema.org/",
                        UseShellExecute = true
                    });
                });
            }

            protected override void InitalizeLocation()
            {
                base.InitalizeLocation();
                // The offsets move the tooltip so that the tail's third point lands on a corner of
                // the affected control.
                Point tailPoint = Tail.ThirdPoint;
                int offsetX = -tailPoint.X;
                int offsetY = -tailPoint.Y;
                Point screenLocation = _affectedControl.PointToScreen(new Point(0, 0));
                // Example: a 16x16 control at screen (100,200) with tail point (30,0) under
                // BottomLeft gives Location (86,216). That puts the tail point at (116,216), the
                // control's bottom-right corner. Any placement not listed keeps the location the
                // base chose.
                switch (_tooltipPlacement)
                {
                    default:
                    {
                        return;
                    }

                    case TooltipPlacement.BottomLeft:
                    {
                        Location = new Point(screenLocation.X + _affectedControl.Width + offsetX, screenLocation.Y + _affectedControl.Height + offsetY);
                        return;
                    }

                    case TooltipPlacement.BottomRight:
                    {
                        Location = new Point(screenLocation.X + offsetX, screenLocation.Y + _affectedControl.Height + offsetY);
                        return;
                    }

                    case TooltipPlacement.TopLeft:
                    {
                        Location = new Point(screenLocation.X + _affectedControl.Width + offsetX, screenLocation.Y + offsetY);
                        return;
                    }

                    case TooltipPlacement.TopRight:
                    {
                        Location = new Point(screenLocation.X + offsetX, screenLocation.Y + offsetY);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Application-wide filter that watches two mouse-press message codes and closes its form
        /// when a press targets a window outside it. It unregisters itself once the form is closed
        /// or disposed.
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
                if (m.Msg == 513 || m.Msg == 161)
                {
                    TryCloseFormAndRemove(m.HWnd);
                }

                // Returning false lets every message continue to its target, so the outside click
                // still does its normal work.
                return false;
            }

            private void TryCloseFormAndRemove(IntPtr handle)
            {
                IntPtr hwnd = handle;
                // A form that is already disposed only unregisters the filter, so the filter stops
                // running for every later message.
                if (_form.IsDisposed)
                {
                    Application.RemoveMessageFilter(this);
                    return;
                }

                // Only the form's own handle and those of its direct child controls count as
                // inside. A press on any other window unregisters the filter before closing the
                // form.
                if (_form.Handle != hwnd && _form.Controls.OfType<Control>().All(control => control.Handle != hwnd))
                {
                    Application.RemoveMessageFilter(this);
                    _form.Close();
                }
            }
        }
    }
}
