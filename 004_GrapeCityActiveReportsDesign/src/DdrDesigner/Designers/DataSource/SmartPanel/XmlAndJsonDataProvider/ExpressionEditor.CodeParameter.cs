/*
 * Shows a single expression field bound to the Expression property, which reads and writes the
 * connection builder's expression directly. In the other direction, a ConnectionPropertyChanged
 * handler copies the builder's expression back into the field, so edits from either side stay in
 * step. The handler is attached in the constructor and removed in Dispose.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ControlLayouts;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.Generic;
using GrapeCity.ActiveReports.Design.Resources;
using static GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.XmlAndJsonDataProvider.XmlAndJsonConnectionBuilder;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.XmlAndJsonDataProvider
{
	internal partial class ExpressionEditor : ItemBasePage
	{
		public ExpressionEditor(IServiceProvider serviceProvider, XmlAndJsonConnectionBuilder connectionBuilder) : base(serviceProvider, "")
		{
			_connectionBuilder = connectionBuilder;
			InitializeComponents();
			_connectionBuilder.ConnectionPropertyChanged += ConnectionBuilderOnConnectionPropertyChanged;
			string oldValue = _connectionBuilder.Expression;
			// Clearing and then restoring the expression after the handler is attached lets any
			// change event the builder raises copy the starting value into the field.
			_connectionBuilder.Expression = string.Empty;
			connectionBuilder.Expression = oldValue;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				_connectionBuilder.ConnectionPropertyChanged -= ConnectionBuilderOnConnectionPropertyChanged;
				base.Dispose(disposing);
			}

		}

		private void ConnectionBuilderOnConnectionPropertyChanged(object sender, EventArgs args)
		{
			// Detaching while the field is written stops a write-back through the bound Expression
			// property from re-entering this handler.
			_connectionBuilder.ConnectionPropertyChanged -= ConnectionBuilderOnConnectionPropertyChanged;
			_editor.Value = _connectionBuilder.Expression;
			_connectionBuilder.ConnectionPropertyChanged += ConnectionBuilderOnConnectionPropertyChanged;
		}


		private void InitializeComponents()
		{
			using (new SuspendLayoutTransaction(this))
			{
				AutoSize = true;
				_editor = AddEditor(DataSourceSmartPanel.ConnectionEditor_TypeExpression, this, nameof(Expression));
				_editor.Dock = DockStyle.Fill;
			}
		}

		public string Expression
		{
			get => _connectionBuilder.Expression;
			set => _connectionBuilder.Expression = value;
		}
	}
}
