/*
 * Edits the chart title: its caption through a typed value editor and its font through a style
 * font editor. The font editor goes through a StyleDesigner over Title.Style, sited like the
 * chart. The caption goes through TitleWrapper, an IComponent adapter that exposes only Caption
 * and reports each real change to the designer's change service as a change to the chart.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel
{
	using StyleFontEditor = GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.StyleFontEditor;
	internal class ChartAppearanceTitlePage : ChartPageBase
	{
		private TypedValueEditor _typedValueChartTitle;
		private StyleFontEditor _styleFontEditor;
		private ChildPanelHeadingLabel _headingLabel;

		public ChartAppearanceTitlePage(ChartDesigner designer)
			: base(designer, "Title_Panel")
		{
			this.InitializeComponent();
		}

		private void InitializeComponent()
		{
			var sd = new StyleDesigner(
				this.Chart.Title.Style,
				this.Chart)
			{ Site = this.Chart.Site };

			_typedValueChartTitle = new TypedValueEditor(this.ServiceProvider, LayoutStyle.LabelAbove,
				ChartHomeSmartPanel.ChartTitleLabel,
				new TitleWrapper(this.Chart, this.Chart.Title), nameof(Title.Caption));

			this._styleFontEditor = new StyleFontEditor(this.ServiceProvider, sd, this.Chart);
			this._headingLabel = new ChildPanelHeadingLabel(this.ServiceProvider);

			using (new SuspendLayoutTransaction(this))
			{
				this.Controls.Clear();

				this._headingLabel.Text = ChartAppearanceSmartPanel.AppearanceTitleTitle;

				this.Controls.Add(this._headingLabel);
				this.Controls.Add(this._typedValueChartTitle);
				this.Controls.Add(this._styleFontEditor);
			}
		}

		public override Guid UserContext => SmartPanelContexts.ChartAppearanceSPTitleContext;

		/// <summary>
		/// Wraps a Title so the caption can be edited like a component property. Writes go to the
		/// real Title, and the owning report item is reported as changed.
		/// </summary>
		private sealed class TitleWrapper : IComponent
		{
			private readonly Title _realTitle;
			private readonly ReportItem _owner;

			public TitleWrapper(ReportItem owner, Title realTitle)
			{
				this._owner = owner;
				this._realTitle = realTitle;
			}

			/// <summary>
			/// These attributes let the caption be edited as a string expression with the
			/// expression editor.
			/// </summary>
			[TypeConverter(typeof(StringExpressionInfoConverter))]
			[Editor(typeof(ExpressionInfoUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
			public Enterprise.Data.Expressions.ExpressionInfo Caption
			{
				get => _realTitle.Caption;
				set
				{
					// Assigning an equal value does not write and raises no change notification.
					if (_realTitle.Caption != value)
					{
						_realTitle.Caption = value;
						this.RaiseComponentChanged();
					}
				}
			}

			private void RaiseComponentChanged()
			{
				// An unsited owner, or one whose site has no change service, gets no notification,
				// but the caption is still set.
				if (this._owner == null || this._owner.Site == null)
					return;

				if (!(this._owner.Site.GetService(typeof(IComponentChangeService)) is IComponentChangeService changeService))
					return;
				// Member and old/new values are null, so listeners learn only that the chart
				// changed.
				changeService.OnComponentChanged(this._owner, null, null, null);
			}

			public ISite Site
			{
				// Reports the owner's site, so service lookups resolve through the chart;
				// assigning a site throws.
				get => this._owner.Site;
				set => throw new NotSupportedException();
			}

			public event EventHandler Disposed;

			/// <summary>
			/// Dispose only raises Disposed; the wrapper holds no resources.
			/// </summary>
			public void Dispose()
			{
				this.OnDisposed();
			}

			private void OnDisposed()
			{
				this.Disposed?.Invoke(this, EventArgs.Empty);
			}
		}
	}
}
