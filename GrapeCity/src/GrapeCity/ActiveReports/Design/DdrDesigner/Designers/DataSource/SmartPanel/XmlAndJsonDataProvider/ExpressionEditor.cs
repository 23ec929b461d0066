/*
 * Shows a single expression editor bound to this page's Expression property, which reads and
 * writes the shared XmlAndJsonConnectionBuilder, and keeps that editor in step with the builder
 * through its ConnectionPropertyChanged event. The constructor subscribes first and then toggles
 * the builder's expression, so the handler runs and loads the current value into the editor.
 */
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.XmlAndJsonDataProvider
{
	internal class ExpressionEditor : ItemBasePage
	{
		#region Fields
		private readonly XmlAndJsonConnectionBuilder _connectionBuilder;
		private Panel _panel;
		private TypedValueEditor _editor;
		#endregion

		#region Constructors
		public ExpressionEditor(IServiceProvider sp, XmlAndJsonConnectionBuilder connectionBuilder) : base(sp, string.Empty)
		{
			_connectionBuilder = connectionBuilder;

			InitializeComponents();

			_connectionBuilder.ConnectionPropertyChanged += ConnectionBuilderOnConnectionPropertyChanged;

			var expression = _connectionBuilder.Expression;
			_connectionBuilder.Expression = string.Empty; // It's a hack, because sets to the same value does not fires the ExpressionPropertyChanged
			connectionBuilder.Expression = expression;
		}
		#endregion
		#region Methods

		/// <summary>
		/// Unsubscribes while copying the builder's expression into the editor, so a change the
		/// editor writes back through Expression does not re-enter this handler; it resubscribes
		/// afterwards.
		/// </summary>
		private void ConnectionBuilderOnConnectionPropertyChanged(object sender, EventArgs e)
		{
			_connectionBuilder.ConnectionPropertyChanged -= ConnectionBuilderOnConnectionPropertyChanged;
			_editor.Value = _connectionBuilder.Expression;
			_connectionBuilder.ConnectionPropertyChanged += ConnectionBuilderOnConnectionPropertyChanged;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Detaching here stops the builder from calling into a disposed editor.
				_connectionBuilder.ConnectionPropertyChanged -= ConnectionBuilderOnConnectionPropertyChanged;
				base.Dispose(disposing);
			}
		}

		private void InitializeComponents()
		{
			using (new SuspendLayoutTransaction(this))
			{
				AutoSize = true;

				// Binding to this page's Expression rather than to the builder brings in the
				// ExpressionInfoUITypeEditor attribute declared on that property below.
				_editor = AddEditor(DataSourceSmartPanel.ConnectionEditor_TypeExpression, this, nameof(Expression));
				_editor.Dock = DockStyle.Top;
			}
		}
		#endregion

		#region Properties
		[Editor(typeof(ExpressionInfoUITypeEditor), typeof(UITypeEditor))]
		public string Expression
		{
			get => _connectionBuilder.Expression;
			set => _connectionBuilder.Expression = value;
		}
		#endregion
	}
}
