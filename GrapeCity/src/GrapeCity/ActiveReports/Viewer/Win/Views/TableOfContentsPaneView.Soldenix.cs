/*
 * Shows report parameters as a stack of editor controls in panelParameters, one per
 * ParameterViewModel, with panelCommands and its execute button placed after them. A change to the
 * model's Params rebuilds the whole stack. Each parameter also gets a binding on RepresentedWith
 * that posts ReplaceControl to the UI thread, which swaps in a control of the matching type when
 * needed. These per-parameter bindings live in _subscribes and are disposed on every rebuild and
 * when the pane is disposed. The execute button runs RefreshReport only when CanExecute allows it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.ActiveReports.Viewer.Win.Theming;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.Viewer.Common.ViewModel;

namespace GrapeCity.ActiveReports.Viewer.Win.Views
{
	internal sealed class ParametersPaneView : UserControl, IColorableControl
	{
		/// <summary>
		/// Holds one live RepresentedWith binding per parameter; swapping a control replaces the
		/// entry rather than adding one.
		/// </summary>
		private readonly Dictionary<ParameterViewModel, IDisposable> _subscribes = new Dictionary<ParameterViewModel, IDisposable>();

		private System.ComponentModel.IContainer components;

		private Panel panelParameters;

		private Panel panelCommands;

		private GrapeCity.ActiveReports.Viewer.Win.Controls.ModernUIButton buttonExecute;

		private UITheme _mode = UITheme.Modern;

		public ParametersPaneView(ParametersViewModel model)
		{
			InitializeComponent();
			// panelParameters is the target, so it arrives as contentHolder in
			// PopulateParametersControls.
			model.Bind((ParametersViewModel m) => m.Params, panelParameters, PopulateParametersControls);
			buttonExecute.Click += delegate
			{
				IDelegateCommand refreshReport = model.RefreshReport;
				if (refreshReport.CanExecute(null))
				{
					refreshReport.Execute(null);
				}
			};
			// The model receives the pane's own menu, and the binding below copies later model
			// values back; a value that is not a ContextMenuStrip sets the menu to null.
			model.ContextMenu = base.ContextMenuStrip;
			model.Bind((ParametersViewModel m) => m.ContextMenu, this, delegate(ParametersPaneView c, object menu)
			{
				c.ContextMenuStrip = menu as ContextMenuStrip;
			});
			model.Bind((ParametersViewModel m) => m.Text, this, delegate(ParametersPaneView c, string text)
			{
				c.Text = text;
			});
			// Releasing the per-parameter bindings here stops the model from calling into a
			// disposed pane.
			base.Disposed += delegate
			{
				UnSubscribe();
			};
		}

		public IEnumerable<ColorableElement> GetElements()
		{
			// Two pane-level entries, background and text, come first, followed by the elements of
			// the button and both panels.
			return new ColorableElement[2]
			{
				new ColorableElement
				{
					ControlType = ControlType.Panel,
					ElementType = ElementType.Background,
					ApplyColor = delegate(Color color)
					{
						BackColor = color;
					}
				},
				new ColorableElement
				{
					ControlType = ControlType.Panel,
					ElementType = ElementType.Text,
					ApplyColor = delegate(Color color)
					{
						ForeColor = color;
					}
				}
			}.Concat(buttonExecute.GetComponentElements()).Concat(panelParameters.GetComponentElements()).Concat(panelCommands.GetComponentElements());
		}

		public IEnumerable<IColorableControl> GetChildControls()
		{
			// Only direct children of panelParameters that themselves implement IColorableControl
			// are returned.
			return panelParameters.Controls.OfType<IColorableControl>();
		}

		public Action<IColorableControl> ReApplyColors { get; set; }

		public void SetMode(UITheme mode)
		{
			// Only the execute button reacts to the theme; an unchanged mode skips the layout
			// suspension entirely.
			if (_mode != mode)
			{
				_mode = mode;
				SuspendLayout();
				buttonExecute.SetMode(mode);
				ResumeLayout(performLayout: false);
			}
		}

		private void UnSubscribe()
		{
			if (_subscribes.Count != 0)
			{
				foreach (IDisposable value in _subscribes.Values)
				{
					value.Dispose();
				}
				_subscribes.Clear();
			}
		}

		private void PopulateParametersControls(Control contentHolder, IList<ParameterViewModel> parameters)
		{
			// A null list is treated as empty, so every parameter control is removed and only
			// panelCommands remains.
			if (parameters == null)
			{
				PopulateParametersControls(contentHolder, new ParameterViewModel[0]);
				return;
			}
			UnSubscribe();
			// The old controls are captured before removal so they can be disposed once the new
			// layout is in place.
			List<Control> controls = contentHolder.Controls.Cast<Control>().ToList();
			contentHolder.SuspendLayout();
			foreach (Control control in panelParameters.Controls)
			{
				if (control != panelCommands)
				{
					panelParameters.Controls.Remove(control);
				}
			}
			foreach (ParameterViewModel item in parameters)
			{
				Control valueControl = CreateValueControl(item);
				ParameterViewModel pvm = item;
				// BeginInvoke queues the swap on the UI thread after the current notification; it
				// is skipped when the holder is disposed or has no handle yet.
				_subscribes[pvm] = item.Bind((ParameterViewModel p) => p.RepresentedWith, this, delegate(ParametersPaneView view, VisualRepresentation representation)
				{
					if (!contentHolder.IsDisposed && contentHolder.IsHandleCreated)
					{
						contentHolder.BeginInvoke(new MethodInvoker(delegate
						{
							ReplaceControl(pvm, valueControl);
						}));
					}
				});
				valueControl.Dock = DockStyle.Top;
				contentHolder.Controls.Add(valueControl);
				// With Dock Top, bringing each control to the front docks it after the earlier
				// ones, so parameters stack top to bottom in list order and panelCommands, brought
				// forward last, sits below them.
				valueControl.BringToFront();
			}
			panelCommands.Dock = DockStyle.Top;
			panelCommands.BringToFront();
			contentHolder.ResumeLayout();
			foreach (Control item2 in controls)
			{
				if (item2 != panelCommands)
				{
					item2.Dispose();
				}
			}
			// Lets the theming host recolor the newly created controls.
			ReApplyColors?.Invoke(this);
		}

		/// <summary>
		/// Does nothing unless the old control's type no longer fits. For example, a String
		/// parameter switching to MultiValue has its TextParameterControl replaced by a
		/// MultivalueParameterControl in the same slot with the same tab index.
		/// </summary>
		internal void ReplaceControl(ParameterViewModel pvm, Control oldControl)
		{
			if (RequiredNewValueControl(pvm, oldControl))
			{
				Control control = CreateValueControl(pvm);
				control.TabIndex = oldControl.TabIndex;
				// The new list keeps the current order with the new control in oldControl's slot,
				// so re-adding it preserves every position.
				List<Control> newControls = new List<Control>();
				foreach (Control control3 in panelParameters.Controls)
				{
					if (control3 != panelCommands)
					{
						if (control3 == oldControl)
						{
							newControls.Add(control);
						}
						else
						{
							newControls.Add(control3);
						}
					}
				}
				panelParameters.SuspendLayout();
				foreach (Control control4 in panelParameters.Controls)
				{
					if (control4 != panelCommands)
					{
						panelParameters.Controls.Remove(control4);
					}
				}
				foreach (Control control5 in newControls)
				{
					control5.Dock = DockStyle.Top;
					panelParameters.Controls.Add(control5);
					control5.BringToFront();
				}
				panelCommands.Dock = DockStyle.Top;
				panelCommands.BringToFront();
				panelParameters.ResumeLayout();
				// The old binding captured oldControl, so it is rebuilt around the new control,
				// and later changes compare against the control actually shown.
				_subscribes[pvm].Dispose();
				_subscribes[pvm] = pvm.Bind((ParameterViewModel p) => p.RepresentedWith, this, delegate(ParametersPaneView view, VisualRepresentation representation)
				{
					if (!panelParameters.IsDisposed && panelParameters.IsHandleCreated)
					{
						panelParameters.BeginInvoke(new MethodInvoker(delegate
						{
							ReplaceControl(pvm, control);
						}));
					}
				});
				// The replaced control is disposed only after the new layout has been applied.
				oldControl.Dispose();
				ReApplyColors?.Invoke(this);
			}
		}

		/// <summary>
		/// MultiLine and SingleValue share the per-type editors; any other representation throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		private static Control CreateValueControl(ParameterViewModel parameter)
		{
			return parameter.RepresentedWith switch
			{
				VisualRepresentation.MultiValue => new ParameterViews.MultivalueParameterControl(parameter), 
				VisualRepresentation.SelectOneFromMany => new ParameterViews.ChooseOneParameterControl(parameter), 
				VisualRepresentation.MultiLine => CreateSingleValueControl(parameter), 
				VisualRepresentation.SingleValue => CreateSingleValueControl(parameter), 
				_ => throw new ArgumentOutOfRangeException("unknown representation: " + parameter.RepresentedWith), 
			};
		}

		/// <summary>
		/// String, Int and Float all map to TextParameterControl, so a change among those three
		/// types keeps the existing control.
		/// </summary>
		private static Control CreateSingleValueControl(ParameterViewModel parameter)
		{
			return parameter.ParameterType switch
			{
				ReportParameterType.Bool => new ParameterViews.BoolParameterControl(parameter), 
				ReportParameterType.String => new ParameterViews.TextParameterControl(parameter), 
				ReportParameterType.Int => new ParameterViews.TextParameterControl(parameter), 
				ReportParameterType.Float => new ParameterViews.TextParameterControl(parameter), 
				ReportParameterType.DateTime => new ParameterViews.DateTimeParameterControl(parameter), 
				_ => throw new ArgumentOutOfRangeException("Unknown parameter type:" + parameter.ParameterType), 
			};
		}

		/// <summary>
		/// Returns true when oldControl's exact runtime type differs from what CreateValueControl
		/// would build now, so a subclass also counts as different.
		/// </summary>
		private bool RequiredNewValueControl(ParameterViewModel parameter, Control oldControl)
		{
			return parameter.RepresentedWith switch
			{
				VisualRepresentation.MultiValue => oldControl.GetType() != typeof(ParameterViews.MultivalueParameterControl), 
				VisualRepresentation.SelectOneFromMany => oldControl.GetType() != typeof(ParameterViews.ChooseOneParameterControl), 
				VisualRepresentation.MultiLine => RequiredNewSingleValueControl(parameter, oldControl), 
				VisualRepresentation.SingleValue => RequiredNewSingleValueControl(parameter, oldControl), 
				_ => throw new ArgumentOutOfRangeException("unknown representation: " + parameter.RepresentedWith), 
			};
		}

		private bool RequiredNewSingleValueControl(ParameterViewModel parameter, Control oldControl)
		{
			return parameter.ParameterType switch
			{
				ReportParameterType.Bool => oldControl.GetType() != typeof(ParameterViews.BoolParameterControl), 
				ReportParameterType.String => oldControl.GetType() != typeof(ParameterViews.TextParameterControl), 
				ReportParameterType.Int => oldControl.GetType() != typeof(ParameterViews.TextParameterControl), 
				ReportParameterType.Float => oldControl.GetType() != typeof(ParameterViews.TextParameterControl), 
				ReportParameterType.DateTime => oldControl.GetType() != typeof(ParameterViews.DateTimeParameterControl), 
				_ => throw new ArgumentOutOfRangeException("Unknown parameter type:" + parameter.ParameterType), 
			};
		}

		/// <summary>
		/// Only the designer container is disposed here; the per-parameter bindings are released by
		/// the Disposed handler.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Layout, text and sizes come from the resources. panelCommands is nested inside
		/// panelParameters, which is why the rebuild and replace loops skip it.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GrapeCity.ActiveReports.Viewer.Win.Views.ParametersPaneView));
			this.panelParameters = new System.Windows.Forms.Panel();
			this.panelCommands = new System.Windows.Forms.Panel();
			this.buttonExecute = new GrapeCity.ActiveReports.Viewer.Win.Controls.ModernUIButton();
			this.panelParameters.SuspendLayout();
			this.panelCommands.SuspendLayout();
			this.SuspendLayout();
			// 
			// panelParameters
			// 
			resources.ApplyResources(this.panelParameters, "panelParameters");
			this.panelParameters.Controls.Add(this.panelCommands);
			this.panelParameters.Name = "panelParameters";
			// 
			// panelCommands
			// 
			this.panelCommands.Controls.Add(this.buttonExecute);
			resources.ApplyResources(this.panelCommands, "panelCommands");
			this.panelCommands.Name = "panelCommands";
			// 
			// buttonExecute
			// 
			resources.ApplyResources(this.buttonExecute, "buttonExecute");
			this.buttonExecute.Name = "buttonExecute";
			this.buttonExecute.UseVisualStyleBackColor = true;
			// 
			// ParametersPaneView
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.panelParameters);
			this.Name = "ParametersPaneView";
			this.panelParameters.ResumeLayout(false);
			this.panelCommands.ResumeLayout(false);
			this.ResumeLayout(false);
		}
	}
}
