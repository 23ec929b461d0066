/*
 * Hosts the editor for one filter condition held by a ByConditionFilterViewModel: a drop-down of
 * condition types and up to two text inputs. Assigning Filter releases the old subscriptions,
 * refills the drop-down from the model's available conditions, selects the model's current
 * condition, and binds each input panel's visibility and each text value to the model. User edits
 * flow back through event handlers that write the chosen condition or typed text into the model,
 * and do nothing while no model is set. Theming code recolors the control and its three inputs
 * through the elements it reports.
 */
namespace GrapeCity.ActiveReports.Viewer.Win.Views
{
	using GrapeCity.ActiveReports.Document;
	using GrapeCity.ActiveReports.Viewer.Common;
	using GrapeCity.ActiveReports.Viewer.Common.Internal;
	using GrapeCity.ActiveReports.Viewer.Win.Globalization;
	using GrapeCity.ActiveReports.Viewer.Win.Theming;
	using GrapeCity.Viewer.Common;
	using GrapeCity.Viewer.Common.ViewModel.Interactivity;
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Drawing;
	using System.Linq;
	using System.Windows.Forms;
	using Point = System.Drawing.Point;
	using Size = System.Drawing.Size;

	internal sealed class ByConditionFilterView : UserControl, IColorableControl
	{
		private ByConditionFilterViewModel _filter;
		private IContainer components;
		private Panel container;
		private Panel nestedCondition;
		private Panel nestedFirstValue;
		private Panel nestedSecondValue;
		private Panel pnlFirstValue;
		private Panel pnlSecondValue;
		private TextBox txtConditionSecondValue;
		private Label lblConditionSecondValue;
		private TextBox txtConditionValue;
		private Label lblConditionValue;
		private ComboBox cmbCondition;
		private Label lblCondition;
		/// <summary>
		/// Holds the visibility subscriptions made in BindFilter, so that UnbindFilter can release
		/// them before another model is bound.
		/// </summary>
		private readonly DisposablesCollection _listeners = new DisposablesCollection();

		public ByConditionFilterView()
		{
			InitializeComponent();
			LocalizeComponent();
		}

		public ByConditionFilterViewModel Filter
		{
			get
			{
				return _filter;
			}
			set
			{
				// Reassigning the same instance returns early, so the drop-down is not refilled
				// and the subscriptions are not rebuilt.
				if (_filter == value)
					return;

				// Unbinding comes before the swap so that subscriptions on the outgoing model are
				// released. When value is null, BindFilter only empties the drop-down.
				UnbindFilter();
				_filter = value;
				BindFilter();
			}
		}

		private void LocalizeComponent()
		{
			lblCondition.Text = ViewerStrings.InteractivityPaneView_lblConditionText;
			lblConditionValue.Text = ViewerStrings.InteractivityPaneView_lblConditionValueText;
			lblConditionSecondValue.Text = ViewerStrings.InteractivityPaneView_lblConditionSecondValueText;
		}

		/// <summary>
		/// The first two entries recolor this control's own background and text. The drop-down and
		/// both text boxes then add their own elements through GetComponentElements.
		/// </summary>
		public IEnumerable<ColorableElement> GetElements()
		{
			return new ColorableElement[]
			{
				new ColorableElement()
				{
					ControlType = ControlType.Panel,
					ElementType = ElementType.Background,
					ApplyColor = color => BackColor = color
				},
				new ColorableElement()
				{
					ControlType = ControlType.Panel,
					ElementType = ElementType.Text,
					ApplyColor = color => ForeColor = color
				}
			}.Concat(cmbCondition.GetComponentElements())
				.Concat(txtConditionValue.GetComponentElements())
				.Concat(txtConditionSecondValue.GetComponentElements());
		}

		/// <summary>
		/// There are no nested colorable controls, because the child inputs are already covered by
		/// GetElements.
		/// </summary>
		public IEnumerable<IColorableControl> GetChildControls()
		{
			return Enumerable.Empty<IColorableControl>();
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public Action<IColorableControl> ReApplyColors { get; set; }

		/// <summary>
		/// Besides the designer components, disposal releases the model subscriptions so the model
		/// no longer updates the disposed panels.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				components?.Dispose();
				UnbindFilter();
			}
			base.Dispose(disposing);
		}

		private void UnbindFilter()
		{
			_listeners.Dispose();
		}

		private void BindFilter()
		{
			// Clearing first keeps a rebind from duplicating entries, and leaves the list empty
			// when no model is set.
			cmbCondition.Items.Clear();

			if (_filter != null)
			{
				var availableConditions = _filter.AvailableConditions;
				foreach (var condition in availableConditions)
				{
					cmbCondition.Items.Add(new ConditionItem(condition, GetConditionDisplayName(condition)));
				}
				// Setting the index raises SelectedIndexChanged, which writes the condition back
				// into the model. For example, if the available conditions are [Contains, Equals]
				// and the model holds Between, index 0 is chosen and the model becomes Contains.
				SelectConditionInComboBox(_filter.SelectedConditionType);

				_listeners.Add(_filter.Bind(bc => bc.ShowFirstInput, this, (c, show) => pnlFirstValue.Visible = show));
				_listeners.Add(_filter.Bind(bc => bc.ShowSecondInput, this, (c, show) => pnlSecondValue.Visible = show));
				_filter.TwoWayBind(txtConditionValue, x => x.ConditionValue);
				_filter.TwoWayBind(txtConditionSecondValue, x => x.ConditionSecondValue);
			}
		}

		/// <summary>
		/// Pairs a condition with its localized label. The drop-down displays items through
		/// ToString, so it shows DisplayName while the handler reads Condition.
		/// </summary>
		private sealed class ConditionItem
		{
			public ConditionItem(FilterConditionType condition, string displayName)
			{
				Condition = condition;
				DisplayName = displayName;
			}

			public FilterConditionType Condition { get; }

			public string DisplayName { get; }

			public override string ToString()
			{
				return DisplayName;
			}
		}

		/// <summary>
		/// Maps each condition to a localized label. Any value without a case here falls back to
		/// its enum name.
		/// </summary>
		private static string GetConditionDisplayName(FilterConditionType condition)
		{
			switch (condition)
			{
				case FilterConditionType.IsEmpty:
					return ViewerStrings.FilterCondition_IsEmpty;
				case FilterConditionType.IsNotEmpty:
					return ViewerStrings.FilterCondition_IsNotEmpty;
				case FilterConditionType.Contains:
					return ViewerStrings.FilterCondition_TextContains;
				case FilterConditionType.DoesNotContain:
					return ViewerStrings.FilterCondition_TextDoesNotContain;
				case FilterConditionType.BeginsWith:
					return ViewerStrings.FilterCondition_TextStartsWith;
				case FilterConditionType.EndsWith:
					return ViewerStrings.FilterCondition_TextEndsWith;
				case FilterConditionType.Equals:
					return ViewerStrings.FilterCondition_TextIsExactly;
				case FilterConditionType.Date:
					return ViewerStrings.FilterCondition_DateIs;
				case FilterConditionType.DateBefore:
					return ViewerStrings.FilterCondition_DateIsBefore;
				case FilterConditionType.DateAfter:
					return ViewerStrings.FilterCondition_DateIsAfter;
				case FilterConditionType.DateBetween:
					return ViewerStrings.FilterCondition_DateIsBetween;
				case FilterConditionType.DateNotBetween:
					return ViewerStrings.FilterCondition_DateIsNotBetween;
				case FilterConditionType.Equal:
					return ViewerStrings.FilterCondition_IsEqualTo;
				case FilterConditionType.NotEqual:
					return ViewerStrings.FilterCondition_IsNotEqualTo;
				case FilterConditionType.GreaterThan:
					return ViewerStrings.FilterCondition_GreaterThan;
				case FilterConditionType.GreaterThanOrEqual:
					return ViewerStrings.FilterCondition_GreaterThanOrEqual;
				case FilterConditionType.LessThan:
					return ViewerStrings.FilterCondition_LessThan;
				case FilterConditionType.LessThanOrEqual:
					return ViewerStrings.FilterCondition_LessThanOrEqual;
				case FilterConditionType.Between:
					return ViewerStrings.FilterCondition_IsBetween;
				case FilterConditionType.NotBetween:
					return ViewerStrings.FilterCondition_IsNotBetween;
				default:
					return condition.ToString();
			}
		}

		/// <summary>
		/// The type check skips a null selection, which can occur while Items.Clear runs during
		/// rebinding.
		/// </summary>
		private void CmbCondition_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (_filter == null)
				return;

			if (cmbCondition.SelectedItem is ConditionItem selectedItem)
			{
				_filter.SelectedConditionType = selectedItem.Condition;
			}
		}

		/// <summary>
		/// Pushes the text into the model on every change, so each keystroke updates it.
		/// </summary>
		private void TxtConditionValue_TextChanged(object sender, EventArgs e)
		{
			if (_filter == null)
				return;

			_filter.ConditionValue = txtConditionValue.Text;
		}

		private void TxtConditionSecondValue_TextChanged(object sender, EventArgs e)
		{
			if (_filter == null)
				return;

			_filter.ConditionSecondValue = txtConditionSecondValue.Text;
		}

		/// <summary>
		/// Searches the items in order and selects the first match. If nothing matches, the first
		/// item is selected. With an empty list, the selection is left unchanged.
		/// </summary>
		private void SelectConditionInComboBox(FilterConditionType conditionType)
		{
			for (int i = 0; i < cmbCondition.Items.Count; i++)
			{
				if (cmbCondition.Items[i] is ConditionItem item && item.Condition == conditionType)
				{
					cmbCondition.SelectedIndex = i;
					return;
				}
			}

			if (cmbCondition.Items.Count > 0)
			{
				cmbCondition.SelectedIndex = 0;
			}
		}

		/// <summary>
		/// Every child is docked Top, and WinForms docks the last-added control first. Because of
		/// that, lblCondition is added to the container last so it sits highest, followed by the
		/// drop-down, the first value panel and the second value panel.
		/// </summary>
		private void InitializeComponent()
		{
			this.container = new Panel();
			this.nestedCondition = new Panel();
			this.nestedFirstValue = new Panel();
			this.nestedSecondValue = new Panel();
			this.cmbCondition = new ComboBox();
			this.lblCondition = new Label();
			this.pnlFirstValue = new Panel();
			this.lblConditionValue = new Label();
			this.txtConditionValue = new TextBox();
			this.pnlSecondValue = new Panel();
			this.lblConditionSecondValue = new Label();
			this.txtConditionSecondValue = new TextBox();
			this.container.SuspendLayout();
			this.nestedCondition.SuspendLayout();
			this.nestedFirstValue.SuspendLayout();
			this.nestedSecondValue.SuspendLayout();
			this.pnlFirstValue.SuspendLayout();
			this.pnlSecondValue.SuspendLayout();
			this.SuspendLayout();
			// 
			// container
			// 
			this.container.AutoSize = true;
			this.container.Dock = DockStyle.Top;
			// 
			// nestedCondition
			// 
			this.nestedCondition.AutoSize = true;
			this.nestedCondition.Dock = DockStyle.Top;
			this.nestedCondition.Padding = new Padding(5, 0, 5, 0);
			// 
			// nestedFirstValue
			// 
			this.nestedFirstValue.AutoSize = true;
			this.nestedFirstValue.Controls.Add(this.txtConditionValue);
			this.nestedFirstValue.Dock = DockStyle.Top;
			this.nestedFirstValue.Padding = new Padding(5, 0, 5, 0);
			// 
			// nestedSecondValue
			// 
			this.nestedSecondValue.AutoSize = true;
			this.nestedSecondValue.Controls.Add(this.txtConditionSecondValue);
			this.nestedSecondValue.Dock = DockStyle.Top;
			this.nestedSecondValue.Padding = new Padding(5, 0, 5, 0);
			// 
			// cmbCondition
			// 
			this.cmbCondition.Dock = DockStyle.Top;
			this.cmbCondition.DropDownStyle = ComboBoxStyle.DropDownList;
			this.cmbCondition.FormattingEnabled = true;
			this.cmbCondition.Location = new Point(4, 35);
			this.cmbCondition.Margin = new Padding(4, 5, 4, 5);
			this.cmbCondition.Name = "cmbCondition";
			this.cmbCondition.Size = new Size(367, 28);
			this.cmbCondition.TabIndex = 1;
			this.cmbCondition.SelectedIndexChanged += new EventHandler(this.CmbCondition_SelectedIndexChanged);
			// 
			// lblCondition
			// 
			this.lblCondition.AutoSize = true;
			this.lblCondition.Dock = DockStyle.Top;
			this.lblCondition.Location = new Point(4, 5);
			this.lblCondition.Margin = new Padding(4, 0, 4, 0);
			this.lblCondition.Name = "lblCondition";
			this.lblCondition.Padding = new Padding(0, 5, 0, 5);
			this.lblCondition.Size = new Size(76, 30);
			this.lblCondition.TabIndex = 0;
			this.lblCondition.Text = "Condition";
			// 
			// pnlFirstValue
			// 
			this.pnlFirstValue.Controls.Add(this.nestedFirstValue);
			this.pnlFirstValue.Controls.Add(this.lblConditionValue);
			this.pnlFirstValue.Dock = DockStyle.Top;
			this.pnlFirstValue.Location = new Point(4, 63);
			this.pnlFirstValue.Name = "pnlFirstValue";
			this.pnlFirstValue.Size = new Size(367, 100);
			this.pnlFirstValue.TabIndex = 6;
			// 
			// lblConditionValue
			// 
			this.lblConditionValue.AutoSize = true;
			this.lblConditionValue.Dock = DockStyle.Top;
			this.lblConditionValue.Location = new Point(0, 0);
			this.lblConditionValue.Margin = new Padding(4, 0, 4, 0);
			this.lblConditionValue.Name = "lblConditionValue";
			this.lblConditionValue.Padding = new Padding(0, 9, 0, 5);
			this.lblConditionValue.Size = new Size(50, 34);
			this.lblConditionValue.TabIndex = 3;
			this.lblConditionValue.Text = "Value";
			// 
			// txtConditionValue
			// 
			this.txtConditionValue.Dock = DockStyle.Top;
			this.txtConditionValue.Location = new Point(0, 34);
			this.txtConditionValue.Margin = new Padding(4, 5, 4, 5);
			this.txtConditionValue.Name = "txtConditionValue";
			this.txtConditionValue.Size = new Size(367, 26);
			this.txtConditionValue.TabIndex = 4;
			// 
			// pnlSecondValue
			// 
			this.pnlSecondValue.Controls.Add(this.lblConditionSecondValue);
			this.pnlSecondValue.Controls.Add(this.nestedSecondValue);
			this.pnlSecondValue.Dock = DockStyle.Top;
			this.pnlSecondValue.Location = new Point(4, 163);
			this.pnlSecondValue.Name = "pnlSecondValue";
			this.pnlSecondValue.Padding = new Padding(0);
			this.pnlSecondValue.Size = new Size(367, 100);
			this.pnlSecondValue.TabIndex = 7;
			// 
			// lblConditionSecondValue
			// 
			this.lblConditionSecondValue.AutoSize = true;
			this.lblConditionSecondValue.Dock = DockStyle.Top;
			this.lblConditionSecondValue.Location = new Point(0, 0);
			this.lblConditionSecondValue.Margin = new Padding(4, 0, 4, 0);
			this.lblConditionSecondValue.Name = "lblConditionSecondValue";
			this.lblConditionSecondValue.Padding = new Padding(0, 9, 0, 5);
			this.lblConditionSecondValue.Size = new Size(27, 34);
			this.lblConditionSecondValue.TabIndex = 5;
			this.lblConditionSecondValue.Text = "To";
			// 
			// txtConditionSecondValue
			// 
			this.txtConditionSecondValue.Dock = DockStyle.Top;
			this.txtConditionSecondValue.Location = new Point(0, 34);
			this.txtConditionSecondValue.Margin = new Padding(4, 5, 4, 5);
			this.txtConditionSecondValue.Name = "txtConditionSecondValue";
			this.txtConditionSecondValue.Size = new Size(367, 26);
			this.txtConditionSecondValue.TabIndex = 6;
			// 
			// ByConditionFilterView
			// 
			this.AutoScaleDimensions = new SizeF(9F, 20F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.nestedCondition.Controls.Add(this.cmbCondition);
			this.container.Controls.Add(this.pnlSecondValue);
			this.container.Controls.Add(this.pnlFirstValue);
			this.container.Controls.Add(this.nestedCondition);
			this.container.Controls.Add(this.lblCondition);
			this.Controls.Add(this.container);
			this.Margin = new Padding(4, 5, 4, 5);
			this.Name = "ByConditionFilterView";
			this.Padding = new Padding(2, 5, 2, 5);
			this.Size = new Size(375, 425);
			this.pnlFirstValue.ResumeLayout(false);
			this.pnlSecondValue.ResumeLayout(false);
			this.nestedCondition.ResumeLayout(false);
			this.nestedFirstValue.ResumeLayout(false);
			this.nestedSecondValue.ResumeLayout(false);
			this.container.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
