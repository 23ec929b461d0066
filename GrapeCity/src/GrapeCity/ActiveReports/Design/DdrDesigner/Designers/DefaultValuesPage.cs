/*
 * Shows a page for editing a parameter's default value: a heading above an editor that offers
 * three choices, non-queried, from query or none. The page's SetComponent rebuilds its children on
 * each call, and the nested DefaultValuesEditor shows the sub-editor that matches the checked
 * radio button. When the user checks a button whose kind differs from the value's current Type,
 * the value is reset before the sub-editor is swapped. Whenever the editor resizes, the page
 * recomputes the height of its stacked layout.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common.SmartPanel;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	internal sealed class DefaultValuesPage : DesignerActionPage
	{
		private ChildPanelHeadingLabel _headingLabel;
		private DefaultValuesEditor _defaultValuesEditor;

		private Control _layout;

		public DefaultValuesPage(ReportDesigner reportDesigner)
			: base(reportDesigner.Component.Site, "")
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			AutoScroll = true;
		}

		private void DefaultValuesEditorOnResize(object sender, EventArgs e)
		{
			if (_layout == null)
			{
				return;
			}
			// Only the height is applied (BoundsSpecified.Height), so the stacked layout grows or
			// shrinks to the editor's new preferred height while its position and width stay as
			// they are.
			var size = _layout.GetPreferredSize(_layout.Size);
			_layout.SetBounds(0, 0, 0, size.Height, BoundsSpecified.Height);
		}

		public void SetComponent(DesignDefaultValue designDefaultValue)
		{
			// Children are cleared before the null check, so passing null leaves the page empty.
			Controls.Clear();
			if (designDefaultValue == null)
			{
				return;
			}

			_headingLabel = new ChildPanelHeadingLabel(ServiceProvider);
			_defaultValuesEditor = new DefaultValuesEditor(ServiceProvider, designDefaultValue);
			_defaultValuesEditor.AutoSize = true;
			_defaultValuesEditor.Resize += DefaultValuesEditorOnResize;

			using (new SuspendLayoutTransaction(this, true))
			{
				_headingLabel.Dock = DockStyle.Top;
				_headingLabel.TabIndex = 0;
				_headingLabel.Text = CommonSmartPanel.DefaultValues;
				_layout = Stack(_headingLabel, _defaultValuesEditor);

				Controls.Add(_layout);
				AutoScroll = true;
			}
		}

		/// <summary>
		/// Three radio buttons map to DefaultValueType: non-queried to Predefined, from query to
		/// FromQuery, none to None. Each button shows at most one sub-editor.
		/// </summary>
		private sealed class DefaultValuesEditor : DesignerActionContainer
		{
			private readonly DesignDefaultValue _component;
			private RadioButtonEx _radiobuttonNonQueried;
			private RadioButtonEx _radiobuttonFromQuery;
			private RadioButtonEx _radiobuttonNone;
			private DefaultValuesFromQueryEditor _fromQueryEditor;
			private NonQueriedValuesEditor _nonQueriedEditor;

			private bool _isInitialized;
			private DesignDefaultValue _designDefaultValue;

			private Control _layout;

			public DefaultValuesEditor(IServiceProvider serviceProvider, DesignDefaultValue component)
				: base(serviceProvider, false)
			{
				// The outer page returns early on a null value, so it never builds this editor
				// with null.
				_component = component ?? throw new ArgumentNullException(nameof(component));
				InitializeComponent();
				SetComponent(component);
			}

			private void InitializeComponent()
			{
				_fromQueryEditor = new DefaultValuesFromQueryEditor(ServiceProvider, _component);
				_nonQueriedEditor = new NonQueriedValuesEditor(ServiceProvider);
				_radiobuttonNonQueried = Radio(CommonSmartPanel.NonQueried, true);
				_radiobuttonNonQueried.Name = "_radiobuttonNonQueried";
				_radiobuttonFromQuery = Radio(CommonSmartPanel.FromQuery, true);
				_radiobuttonFromQuery.Name = "_radiobuttonFromQuery";
				_radiobuttonNone = Radio(CommonSmartPanel.None, true);
				_radiobuttonNone.Name = "_radiobuttonNone";

				using (var _ = SuspendLayoutTransaction.Create(this))
				{
					//
					// _radiobuttonNonQueried
					//
					_radiobuttonNonQueried.Height = 32;
					_radiobuttonNonQueried.CheckedChanged += OnUIControlChangedCallback;
					_radiobuttonNonQueried.TabIndex = 1;
					_radiobuttonNonQueried.Indentions = 0;

					//
					// _radiobuttonFromQuery
					//
					_radiobuttonFromQuery.Height = 32;
					_radiobuttonFromQuery.CheckedChanged += OnUIControlChangedCallback;
					_radiobuttonFromQuery.TabIndex = 2;

					//
					// _radiobuttonNone
					//
					_radiobuttonNone.Height = 32;
					_radiobuttonNone.Checked = true;
					_radiobuttonNone.CheckedChanged += OnUIControlChangedCallback;
					_radiobuttonNone.TabIndex = 3;

					_fromQueryEditor.Visible = false;
					_fromQueryEditor.TabIndex = 4;
					_nonQueriedEditor.Visible = false;
					_nonQueriedEditor.TabIndex = 5;
					_layout = Stack(
						Row(_radiobuttonNonQueried, _radiobuttonFromQuery, _radiobuttonNone),
						_fromQueryEditor,
						_nonQueriedEditor);
					Controls.Add(_layout);
				}
			}

			private void OnUIControlChangedCallback(object sender, EventArgs e)
			{
				// SetComponent clears this flag while it checks the radio buttons itself. The
				// CheckedChanged events raised then must not reset the value being loaded.
				if (!_isInitialized)
				{
					return;
				}

				var radioButton = (RadioButton)sender;

				if (_designDefaultValue == null)
				{
					return;
				}

				// CheckedChanged fires on the button being unchecked as well as on the one being
				// checked. Only the checked one acts.
				if (radioButton.Checked)
				{
					// Any sender that is neither the none nor the from-query button maps to
					// Predefined. Reset runs only when the chosen kind differs from the stored
					// Type, so checking the button already matching the value keeps its data.
					if ((int)((sender == _radiobuttonNone) ? DefaultValueType.None : (sender == _radiobuttonFromQuery) ? DefaultValueType.FromQuery : DefaultValueType.Predefined) != (int)_designDefaultValue.Type)
					{
						_designDefaultValue.Reset();
					}

					ChooseEditor();
				}
			}

			private void ChooseEditor()
			{
				_nonQueriedEditor.Visible = _radiobuttonNonQueried.Checked;
				// The non-queried editor rebuilds its expression list on every call, even while it
				// is hidden.
				_nonQueriedEditor.SetComponent(_designDefaultValue);

				_fromQueryEditor.Visible = _radiobuttonFromQuery.Checked;

				var size = _layout.GetPreferredSize(_layout.Size);
				// After the visibility changes, the layout is resized to its preferred size so the
				// newly shown or hidden sub-editor is taken into account.
				_layout.SetBounds(0, 0, size.Width, size.Height, BoundsSpecified.Size);
			}

			public void SetComponent(DesignDefaultValue designDefaultValue)
			{
				_isInitialized = false;
				_designDefaultValue = designDefaultValue;
				SetRadiobuttonPosition();
				ChooseEditor();
				_isInitialized = true;
			}

			private void SetRadiobuttonPosition()
			{
				// A null value gives a null Type, which matches no case. Like None, it falls
				// through to checking the none button.
				switch (_designDefaultValue?.Type)
				{
					case DefaultValueType.None:
						break;
					case DefaultValueType.Predefined:
						_radiobuttonNonQueried.Checked = true;
						return;
					case DefaultValueType.FromQuery:
						_radiobuttonFromQuery.Checked = true;
						return;
				}

				_radiobuttonNone.Checked = true;
			}
		}

		private sealed class DefaultValuesFromQueryEditor : DesignerActionContainer
		{
			private TypedValueEditor _dataSetEditor;
			private TypedValueEditor _fieldEditor;
			private readonly DesignDefaultValue _designer;

			public DefaultValuesFromQueryEditor(IServiceProvider serviceProvider, DesignDefaultValue designer)
				: base(serviceProvider)
			{
				_designer = designer;
				InitializeComponent();
			}

			/// <summary>
			/// Both editors bind by property name to the DataSetReference of the value passed to
			/// the constructor. A later SetComponent on the parent editor does not rebind them.
			/// </summary>
			private void InitializeComponent()
			{
				_dataSetEditor = new TypedValueEditor(
					ServiceProvider, LayoutStyle.LabelAbove,
					DataSetSmartPanel.Dataset, _designer.DataSetReference, "DataSetName");
				_fieldEditor = new TypedValueEditor(
					ServiceProvider, LayoutStyle.LabelAbove,
					CommonSmartPanel.ValueField, _designer.DataSetReference, "ValueField");

				using (new SuspendLayoutTransaction(this, true))
				{
					Controls.Add(_dataSetEditor);
					Controls.Add(_fieldEditor);
				}
			}
		}

		internal sealed class NonQueriedValuesEditor : DesignerActionContainer
		{
			public NonQueriedValuesEditor(IServiceProvider serviceProvider) : base(serviceProvider)
			{
			}

			public void SetComponent(DesignDefaultValue designDefaultValue)
			{
				SuspendLayout();
				Controls.Clear();

				// When the value or its Values collection is null, the panel is left empty.
				DesignExpressionCollection designExpressions = designDefaultValue?.Values;
				if (designExpressions != null)
				{
					var panel =
						new ExpressionsCollectionEditor(ServiceProvider, designExpressions);
					Controls.Add(panel);
				}
				ResumeLayout();
			}
		}
	}
}
