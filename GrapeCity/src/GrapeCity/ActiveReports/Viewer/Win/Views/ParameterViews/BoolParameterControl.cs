/*
 * Edits a true/false report parameter with two radio buttons that share one host panel.
 * BindContentControls creates both buttons, docks them side by side and two-way binds each to the
 * model's Value. It returns a single disposable for both bindings. The theming methods expose both
 * buttons' elements and report no child controls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.ActiveReports.Viewer.Win.Theming;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.ViewModel;

namespace GrapeCity.ActiveReports.Viewer.Win.Views.ParameterViews
{
	internal class BoolParameterControl : ParameterControlBase, IColorableControl
	{
		public BoolParameterControl(ParameterViewModel model) : base(model)
		{
		}

		private RadioButton _rbTrue;
		private RadioButton _rbFalse;

		protected override IDisposable BindContentControls(ParameterViewModel model, Panel host)
		{
			_rbTrue = new RadioButton { Dock = DockStyle.Left, Text = Properties.Resources.True, AutoSize = true };
			_rbFalse = new RadioButton { Dock = DockStyle.Left, Text = Properties.Resources.False, AutoSize = true };
			// WinForms docks the last control in the collection first, so adding False before True
			// puts True on the left.
			host.Controls.AddRange(new Control[] { _rbFalse, _rbTrue });
			
			var toDispose = new DisposablesCollection();
			// Both buttons bind to the same Value, and each adapter is given the constant that its
			// button stands for.
			toDispose.Add(model.TwoWayBind(_rbTrue, m => m.Value, (cb, cc) => cb.Value = cc, new RadioAdapter(_rbTrue, true)));
			toDispose.Add(model.TwoWayBind(_rbFalse, m => m.Value, (cd, ce) => cd.Value = ce, new RadioAdapter(_rbFalse, false)));
			return toDispose;
		}

		/// <summary>
		/// The fields are set only in BindContentControls, so this relies on binding having run
		/// first.
		/// </summary>
		public IEnumerable<ColorableElement> GetElements()
		{
			return _rbTrue.GetComponentElements().Concat(_rbFalse.GetComponentElements());
		}

		public IEnumerable<IColorableControl> GetChildControls()
		{
			return Enumerable.Empty<IColorableControl>();
		}

		public Action<IColorableControl> ReApplyColors { get; set; }
	}
}
