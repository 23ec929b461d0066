/*
 * Smart-panel page for the chart title. It holds a caption editor and a font editor, where the
 * font editor works through a StyleDesigner over Title.Style. The caption editor is bound to a
 * TitleWrapper rather than to the Title itself. The wrapper is an IComponent that forwards Caption
 * to the real title and reports each real change against the owning chart, so the designer sees
 * the chart as modified.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;
using ExpressionInfo = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel
{
	/// <summary>
	/// Summary description for ChartAppearanceTitlePage.
	/// </summary>
	internal partial class ChartAppearanceTitlePage : ChartPageBase
	{
		#region ** constructors

		public ChartAppearanceTitlePage(ChartDesigner chartdesigner)
			: base(chartdesigner, "Title_Panel")
		{
			InitializeComponent();
		}
		#endregion

		#region ** Methods (private)

		private void InitializeComponent()
		{
			StyleDesigner designer = new StyleDesigner(this.Chart.Title.Style, this.Chart) { Site = this.Chart.Site };
			_typedValueChartTitle = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, Resources.ChartHomeSmartPanel.ChartTitleLabel,
				new TitleWrapper(this.Chart, this.Chart.Title), "Caption");

			_styleFontEditor = new StyleFontEditor(ServiceProvider, designer, this.Chart);

			this._headingLabel = new ChildPanelHeadingLabel(this.ServiceProvider);

			using (new GrapeCity.ActiveReports.Design.Controls.SuspendLayoutTransaction(this))
			{
				this.Controls.Clear();

				this._headingLabel.Text = Resources.ChartAppearanceSmartPanel.AppearanceTitleTitle;
				this.Controls.Add(this._headingLabel);
				this.Controls.Add(_typedValueChartTitle);
				this.Controls.Add(_styleFontEditor);
			}
		}

		#endregion

		#region ** Infrastructure

		public override Guid UserContext
		{
			get
			{
				return SmartPanelContexts.ChartAppearanceSPTitleContext;
			}
		}
		#endregion

		/// <summary>
		/// This class wraps a <see cref="Title"/> to provide an object that has a <see cref="Caption"/> that bubbles up to a <see cref="ReportItem"/>
		/// </summary>
		private sealed class TitleWrapper : IComponent
		{
			/// <summary>
			/// The chart that change notifications and the Site are taken from.
			/// </summary>
			private readonly ReportItem _owner;
			/// <summary>
			/// The title whose Caption is read and written.
			/// </summary>
			private readonly Title _realTitle;

			public TitleWrapper(ReportItem owner, Title title)
			{
				_owner = owner;
				_realTitle = title;
			}
			#region ** IComponent Members

			/// <summary>
			/// The converter lets the editor show and accept the expression as a string.
			/// </summary>
			[TypeConverter(typeof(GrapeCity.ActiveReports.Design.DdrDesigner.Tools.StringExpressionInfoConverter))]
			[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
			public ExpressionInfo Caption
			{
				get
				{
					return _realTitle.Caption;
				}
				set
				{
					// Only a different value is stored and reported, so assigning the current
					// caption raises no change notification.
					if (_realTitle.Caption != value)
					{
						_realTitle.Caption = value;
						RaiseComponentChanged();
					}
				}
			}
			/// <summary>
			/// Reports the change against the owner, not the wrapper, with null member and values.
			/// Does nothing without an owner, a site or the service.
			/// </summary>
			private void RaiseComponentChanged()
			{
				if ((_owner != null) && (_owner.Site != null))
				{
					IComponentChangeService changeService = _owner.Site.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
					if (changeService != null)
					{
						changeService.OnComponentChanged(_owner, null, null, null);
					}
				}
			}

			#endregion
			#region IComponent Members

			/// <summary>
			/// The Site comes from the owner, so service lookups made through the wrapper reach the
			/// chart's site. The wrapper cannot be re-sited because the setter throws.
			/// </summary>
			public ISite Site
			{
				get
				{
					return _owner.Site;
				}
				set
				{
					throw new NotSupportedException();
				}
			}

			public event EventHandler Disposed;

			#endregion
			/// <summary>
			/// Disposing only raises Disposed; it does not release the title or the owner.
			/// </summary>
			public void Dispose()
			{
				OnDisposed();
			}
			private void OnDisposed()
			{
				if (this.Disposed != null)
				{
					this.Disposed(this, EventArgs.Empty);
				}
			}
		}
	}

}
