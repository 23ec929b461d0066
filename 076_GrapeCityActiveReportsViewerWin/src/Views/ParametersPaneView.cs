/*
 * Builds the report parameters pane. Each parameter view model gets one value control, and these
 * stack top-down in panelParameters above a commands panel that holds the execute button. When the
 * bound parameter list changes, PopulateParametersControls rebuilds the stack and stores one
 * RepresentedWith binding per parameter in _subscribes. A representation change is posted through
 * BeginInvoke to ReplaceControl, which swaps in a new control only when the current one's type no
 * longer fits. CreateValueControl and RequiredNewValueControl share one representation-then-type
 * table and must be edited together.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Win.Theming;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.ActiveReports.Viewer.Win.Views.ParameterViews;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.ViewModel;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Viewer.Win.Views
{
    internal sealed partial class ParametersPaneView : UserControl, IColorableControl
    {
        /// <summary>
        /// Last theme passed to SetMode. It starts at Light, so a first SetMode(Light) does
        /// nothing.
        /// </summary>
        private UITheme _mode = UITheme.Light;
        /// <summary>
        /// Binding handle per parameter, keyed by its view model. ReplaceControl replaces an entry,
        /// and UnSubscribe disposes all of them.
        /// </summary>
        private readonly Dictionary<ParameterViewModel, IDisposable> _subscribes;

        public ParametersPaneView(ParametersViewModel model)
        {
            _subscribes = new Dictionary<ParameterViewModel, IDisposable>();
            // InitializeComponent has to run before the bindings below, because they target
            // panelParameters and the button it creates.
            InitializeComponent();

            // Rebuilds the parameter stack when Params changes, passing panelParameters as the
            // content holder.
            model.Bind(m => m.Params, panelParameters, PopulateParametersControls);

            this.buttonExecute.Click += (a, b) =>
            {
                // CanExecute is checked first, so a click while refresh is unavailable does
                // nothing.
                var c = model.RefreshReport;
                if (c.CanExecute(null))
                {
                    c.Execute(null);
                }
            };

            // The model's ContextMenu is seeded with this control's current strip before binding
            // it back. A menu that is not a ContextMenuStrip becomes null through the as cast.
            model.ContextMenu = ContextMenuStrip;
            model.Bind(m => m.ContextMenu, this, (c, menu) =>
            {
                c.ContextMenuStrip = menu as ContextMenuStrip;
            });
            model.Bind(m => m.Text, this, (c, text) => c.Text = text );

            // Releases the per-parameter bindings when the control is disposed.
            this.Disposed += (_, __) => { UnSubscribe(); };
        }

        public IEnumerable<ColorableElement> GetElements()
        {
            // Theme slots for the pane's own background and text come first, followed by the slots
            // of the button and both panels.
            return new[] {
                new ColorableElement()
                {
                    ControlType = ControlType.Panel,
                    ElementType = ElementType.Background,
                    ApplyColor = (color) => this.BackColor = color
                },
                new ColorableElement()
                {
                    ControlType = ControlType.Panel,
                    ElementType = ElementType.Text,
                    ApplyColor = (color) => this.ForeColor = color
                }
            }
            .Concat(buttonExecute.GetComponentElements())
            .Concat(panelParameters.GetComponentElements())
            .Concat(panelCommands.GetComponentElements());
        }

        /// <summary>
        /// Only children of panelParameters that implement IColorableControl are returned for
        /// theming.
        /// </summary>
        public IEnumerable<IColorableControl> GetChildControls() => panelParameters.Controls.OfType<IColorableControl>();

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Action<IColorableControl> ReApplyColors { get; set; }

        public void SetMode(UITheme mode)
        {
            // Repeated calls with the current theme are ignored. Only the execute button is
            // re-themed here.
            if (_mode == mode) return;
            _mode = mode;
            this.SuspendLayout();
            this.buttonExecute.SetMode(mode);
            this.ResumeLayout(false);
        }

        private void UnSubscribe()
        {
            // With no bindings stored, nothing needs disposing.
            if (_subscribes.Count == 0)
                return;

            foreach (var s in _subscribes.Values)
                s.Dispose();

            _subscribes.Clear();
        }

        private void PopulateParametersControls(Control contentHolder, IList<ParameterViewModel> parameters)
        {
            // A null list is treated as an empty one, which clears the pane down to the commands
            // panel.
            if (parameters == null)
            {
                PopulateParametersControls(contentHolder, new ParameterViewModel[] { });
                return;
            }
            // Old bindings are dropped first so they no longer point at controls that are about to
            // be disposed.
            UnSubscribe();

            // Snapshot of the current children, taken before removal, so they can be disposed once
            // the new layout is in place.
            var old = contentHolder.Controls.Cast<Control>().ToList();
            contentHolder.SuspendLayout();

            foreach (Control c in panelParameters.Controls)
                if (c != panelCommands) panelParameters.Controls.Remove(c);

            // Each control is docked Top and brought to front, so it docks below the ones added
            // before it. For parameters A, B, C the front-to-back order becomes C, B, A, and they
            // show top-down as A, B, C.
            foreach (var param in parameters)
            {
                Control valueControl = CreateValueControl(param);
                var pvm = param;
                // The handler schedules ReplaceControl only while the holder is alive and has a
                // window handle, which BeginInvoke needs. Posting it runs the swap later on the UI
                // thread, not inside the notification.
                _subscribes[pvm] = param.Bind((p) => p.RepresentedWith, this, (view, representation) =>
                {
                    if (!contentHolder.IsDisposed)
                    {
                        if (contentHolder.IsHandleCreated)
                        {
                            contentHolder.BeginInvoke(new MethodInvoker(() => ReplaceControl(pvm, valueControl)));
                        }
                    }
                });

                valueControl.Dock = DockStyle.Top;
                contentHolder.Controls.Add(valueControl);
                valueControl.BringToFront();

            }

            this.panelCommands.Dock = DockStyle.Top;
            // Bringing panelCommands to front last makes it dock after every parameter, so the
            // execute button sits under the final one.
            this.panelCommands.BringToFront();

            contentHolder.ResumeLayout();

            // Former controls are disposed only after the new ones are laid out. panelCommands is
            // kept because it is reused.
            foreach (Control o in old)
            {
                if (o != panelCommands)
                    o.Dispose();
            }

            // Lets the owner re-theme the newly created controls.
            ReApplyColors?.Invoke(this);
        }

        internal void ReplaceControl(ParameterViewModel pvm, Control oldControl)
        {
            // If the existing control already has the required type, nothing changes. For example,
            // a TextBox parameter moving from Integer to Float keeps its TextParameterControl.
            if (!RequiredNewValueControl(pvm, oldControl))
                return;

            var newControl = CreateValueControl(pvm);
            // The new control keeps the old one's tab index, so keyboard order is unchanged.
            newControl.TabIndex = oldControl.TabIndex; 

            // Copies the parameter controls in collection order, front-most first, with the old
            // control replaced by the new one.
            List<Control> newControls = new List<Control>();
            foreach (Control c in panelParameters.Controls)
            {
                if (c != panelCommands)
                {
                    if (c == oldControl)
                        newControls.Add(newControl);
                    else
                        newControls.Add(c);
                }
            }

            this.panelParameters.SuspendLayout();

            foreach (Control c in panelParameters.Controls)
                if (c != panelCommands) panelParameters.Controls.Remove(c);


            // Walking the copy in reverse and bringing each control to front rebuilds the same
            // z-order. For example, a copy of C, B', A re-adds A, B', C and ends front-to-back as
            // C, B', A.
            foreach (var control in Enumerable.Reverse(newControls))
            {
                control.Dock = DockStyle.Top;
                this.panelParameters.Controls.Add(control);
                control.BringToFront();
            }

            this.panelCommands.Dock = DockStyle.Top;
            this.panelCommands.BringToFront();

            this.panelParameters.ResumeLayout();

            // The binding is rebuilt so later representation changes compare against and replace
            // newControl instead of the disposed old one.
            _subscribes[pvm].Dispose();
            _subscribes[pvm] = pvm.Bind((p) => p.RepresentedWith, this, (view, representation) =>
            {
                if (!this.panelParameters.IsDisposed)
                {
                    if (this.panelParameters.IsHandleCreated)
                    {
                        this.panelParameters.BeginInvoke(new MethodInvoker(() => ReplaceControl(pvm, newControl)));
                    }
                }
            });

            // The old control is disposed only after it has left the collection and its binding
            // has been replaced.
            oldControl.Dispose();
            ReApplyColors?.Invoke(this);
        }

        private static Control CreateValueControl(ParameterViewModel parameter)
        {
            // TextBox and None defer to the parameter type. Any other representation throws.
            switch (parameter.RepresentedWith)
            {
                case VisualRepresentation.MultiValue:
                    {
                        return new MultivalueParameterControl(parameter);
                    }
                case VisualRepresentation.DropdownList:
                    {
                        return new ChooseOneParameterControl(parameter);
                    }
                case VisualRepresentation.TextBox:
                case VisualRepresentation.None:
                    {
                        return CreateSingleValueControl(parameter);
                    }
                default:
                    throw new ArgumentOutOfRangeException("unknown representation: " + parameter.RepresentedWith.ToString());
            }
        }

        private static Control CreateSingleValueControl(ParameterViewModel parameter)
        {
            // Text, Float and Integer all share the text control. Any other type throws.
            switch (parameter.ParameterType)
            {
                case ReportParameterType.Boolean:
                    {
                        return new BoolParameterControl(parameter);
                    }
                case ReportParameterType.Text:
                case ReportParameterType.Float:
                case ReportParameterType.Integer:
                    {
                        return new TextParameterControl(parameter);
                    }
                case ReportParameterType.DateTime:
                    {
                        return new DateTimeParameterControl(parameter);
                    }
                default:
                    throw new ArgumentOutOfRangeException("Unknown parameter type:" + parameter.ParameterType.ToString());
            }
        }

        private bool RequiredNewValueControl(ParameterViewModel parameter, Control oldControl)
        {
            // Mirrors CreateValueControl. It returns true when oldControl's exact runtime type
            // differs from the class that would be created now, so a subclass instance also counts
            // as needing replacement.
            switch (parameter.RepresentedWith)
            {
                case VisualRepresentation.MultiValue:
                    {
                        return oldControl.GetType() != typeof(MultivalueParameterControl);
                    }
                case VisualRepresentation.DropdownList:
                    {
                        return oldControl.GetType() != typeof(ChooseOneParameterControl);
                    }
                case VisualRepresentation.TextBox:
                case VisualRepresentation.None:
                    {
                        return RequiredNewSingleValueControl(parameter, oldControl);
                    }
                default:
                    throw new ArgumentOutOfRangeException("unknown representation: " + parameter.RepresentedWith.ToString());
            }
        }

        private bool RequiredNewSingleValueControl(ParameterViewModel parameter, Control oldControl)
        {
            switch (parameter.ParameterType)
            {
                case ReportParameterType.Boolean:
                    {
                        return oldControl.GetType() != typeof(BoolParameterControl);
                    }
                case ReportParameterType.Text:
                case ReportParameterType.Float:
                case ReportParameterType.Integer:
                    {
                        return oldControl.GetType() != typeof(TextParameterControl);
                    }
                case ReportParameterType.DateTime:
                    {
                        return oldControl.GetType() != typeof(DateTimeParameterControl);
                    }
                default:
                    throw new ArgumentOutOfRangeException("Unknown parameter type:" + parameter.ParameterType.ToString());
            }
        }
    }
}
