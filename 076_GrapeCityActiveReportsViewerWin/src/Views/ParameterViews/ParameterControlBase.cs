/*
 * Base user control for one report parameter, made of a prompt label, an optional null check box
 * and a content panel that subclasses fill by overriding BindContentControls. The constructor
 * builds the designer layout and sizes the control from the label. It then binds Enabled,
 * ValueEnabled and ErrorType from the model, the subclass's controls and, for nullable parameters,
 * the null check box. Every binding goes into one collection that is disposed when the control
 * raises Disposed. The control's height grows by however much the content panel grew during
 * binding.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.ActiveReports.Viewer.Win.Properties;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.Viewer.Common.ViewModel;
using ControlAdapter = GrapeCity.ActiveReports.Viewer.Common.Internal.ControlAdapter<bool>;
using CommonViewerResource = GrapeCity.ActiveReports.Viewer.Common.Properties.Resources;

namespace GrapeCity.ActiveReports.Viewer.Win.Views.ParameterViews
{
	internal class ParameterControlBase : UserControl
	{
		public const int MULTILINE_HEIGHT = 100;

		private System.ComponentModel.IContainer components;
		private Label lblPrompt;
		private CheckBox cbNull;
		private Panel contentPanel;
		private ErrorProvider errorProvider;
		private Panel outerPanel;
		private readonly DisposablesCollection _disposables = new DisposablesCollection();

		public ParameterControlBase(ParameterViewModel model)
		{
			InitializeComponent();

			lblPrompt.SizeChanged += LblPromptOnSizeChanged;
			Disposed += OnDisposed;
			_disposables.Add(() =>
				{
					Disposed -= OnDisposed;
					lblPrompt.SizeChanged -= LblPromptOnSizeChanged;
				});

			// Sizes the control once from the initial panel and label heights, before the prompt
			// text is set.
			LblPromptOnSizeChanged(null, EventArgs.Empty);

			BindToModel(model);
		}

		private void OnDisposed(object sender, EventArgs args)
		{
			_disposables.Dispose();
		}

		private void LblPromptOnSizeChanged(object sender, EventArgs args)
		{
			SuspendLayout();
			Height = contentPanel.Height + lblPrompt.Height;
			ResumeLayout(false);

		}

		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged(e);
			// Capping the label at the control's size keeps a long prompt from growing wider than
			// the control.
			lblPrompt.MaximumSize = Size;
			contentPanel.Invalidate(true);
		}

		private void BindToModel(ParameterViewModel model)
		{
			int initialHeight = contentPanel.Height;
			lblPrompt.Text = model.Prompt;
			cbNull.Visible = model.Nullable;

			SuspendLayout();
			_disposables.Add(
				model.Bind(m => m.Enabled, this, (me, v) => me.Enabled = v),
				model.Bind(m => m.ValueEnabled, contentPanel, (panel, b) => panel.Enabled = b),
				model.Bind(m => m.ErrorType, errorProvider, (provider, err) =>
				{
					string error = string.Empty;
					if (err.HasValue)
					{
						switch (err.Value)
						{
							case ParameterViewModelErrorType.ValidationErrorValueRequired:
								error = CommonViewerResource.ValidationError_ValueRequired;
								break;
							case ParameterViewModelErrorType.ValidationErrorInvalidParameterValue:
								error = CommonViewerResource.ValidationError_InvalidParameterValue;
								break;
							case ParameterViewModelErrorType.Extended:
								error = model.ExtendedInfo;
								break;
						}
					}
					// An empty string clears the error icon. This happens when ErrorType is null
					// or holds a value the switch does not list.
					provider.SetError(contentPanel, error);
				}),
				BindContentControls(model, contentPanel));
			if (model.Nullable)
			{
				_disposables.Add(
					model.TwoWayBind(cbNull, m => m.IsValueNull, (m, v) =>
					{
						if(m.ParameterType == ReportParameterType.Date)
							m.Value = DateTime.Now; // So the calendar updates when the parameter is set to null via the checkbox.

						m.IsValueNull = v;
					},
					new CheckBoxAdapter(cbNull)));
			}
			// The outer panel is set to the lowest bottom edge among the content children, and
			// becomes 0 when there are none.
			int maxBottom = 0;
			foreach (Control control in contentPanel.Controls)
			{
				maxBottom = Math.Max(maxBottom, control.Bottom);
			}

			outerPanel.Height = maxBottom;
			// Example: if binding grew the content panel from 20 to 118 pixels, the control gains
			// 98.
			Height += (contentPanel.Height - initialHeight);

			ResumeLayout(false);
		}

		protected virtual IDisposable BindContentControls(ParameterViewModel model, Panel contentHolder)
		{
			// Subclasses must override this, because the base constructor always calls it through
			// BindToModel.
			throw new InvalidOperationException("You must implement this method.");
		}

		protected void ChangeContentPanelHeight(int height)
		{
			SuspendLayout();
			Height += height;
			outerPanel.Height += height;
			ResumeLayout(false);
		}

		internal Panel ContentPanel { get { return contentPanel; } }

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ParameterControlBase));
			this.lblPrompt = new System.Windows.Forms.Label();
			this.cbNull = new System.Windows.Forms.CheckBox();
			this.contentPanel = new System.Windows.Forms.Panel();
			this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
			this.outerPanel = new System.Windows.Forms.Panel();
			((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
			this.outerPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// lblPrompt
			// 
			resources.ApplyResources(this.lblPrompt, "lblPrompt");
			this.lblPrompt.Name = "lblPrompt";
			// 
			// cbNull
			// 
			resources.ApplyResources(this.cbNull, "cbNull");
			this.cbNull.Name = "cbNull";
			this.cbNull.UseVisualStyleBackColor = true;
			// 
			// contentPanel
			// 
			resources.ApplyResources(this.contentPanel, "contentPanel");
			this.contentPanel.Name = "contentPanel";
			// 
			// errorProvider
			// 
			this.errorProvider.ContainerControl = this;
			// 
			// outerPanel
			// 
			this.outerPanel.Controls.Add(this.contentPanel);
			resources.ApplyResources(this.outerPanel, "outerPanel");
			this.outerPanel.Name = "outerPanel";
			// 
			// ParameterControlBase
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.outerPanel);
			this.Controls.Add(this.cbNull);
			this.Controls.Add(this.lblPrompt);
			this.Name = "ParameterControlBase";
			((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
			this.outerPanel.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
	}
}
