/*
 * Edits an XML data source connection string as three properties: a file URI, inline data and a
 * transformation document. The builder works in one of two modes. A connection string that is an
 * expression, or is not valid, is kept as-is and the properties are cleared. A literal string is
 * evaluated, parsed into the properties, and rebuilt from them each time ConnectionString is read.
 * Any property edit through UpdateProperty switches back to literal mode. Each edit raises the
 * change events that the surrounding designer listens to.
 */
using System;
using System.IO;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.BI.Data.DataProviders.Xml;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders.Base;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders
{
	internal class XmlConnectionBuilder : ActiveModel, IConnectionBuilder, IDisposable
	{
		private string _transformationDoc;
		private bool _isExpression;
		private bool _internalChange;

		private string _file;
		private string _data;

		private readonly IExpressionEvaluatorService _evaluator;

		private ExpressionInfo _connectionString;
		/// <summary>
		/// Parses at once, so the properties reflect connStr before any caller reads them.
		/// </summary>
		public XmlConnectionBuilder(ExpressionInfo connStr, IExpressionEvaluatorService evaluator)
		{
			_connectionString = connStr;
			_evaluator = evaluator;

			ParseConnectionString(_connectionString);
		}

		public string Data
		{
			get { return _data; }
			// The callback runs only when the value actually changes. Setting non-null inline data
			// clears File and TransformationDoc, and each clear raises its own notifications.
			set { UpdateProperty(ref _data, value, () => { if (_data != null) { File = null; TransformationDoc = null; } }); }
		}

		public string File
		{
			get { return _file; }
			set { UpdateProperty(ref _file, value); }
		}

		public string TransformationDoc
		{
			get { return _transformationDoc; }
			set { UpdateProperty(ref _transformationDoc, value); }
		}

		private void OnParse(string connStr)
		{
			try
			{
				var xmlConnectionString = XmlConnectionString.FromString(connStr);
				File = xmlConnectionString.Uri;
				// Inline data is kept only when no URI is present. With a URI the result is File
				// set and Data null.
				Data = string.IsNullOrEmpty(xmlConnectionString.Uri) ? xmlConnectionString.Data : null;
				TransformationDoc = xmlConnectionString.XsltUri;
			}
			catch (XmlDataProviderException) { }
		}

		private string BuildConnectionString()
		{
			return new XmlConnectionString
			{
				Uri = File,
				Data = Data,
				XsltUri = TransformationDoc
			} .ToString();
		}

		public ExpressionInfo ConnectionString
		{
			// In expression mode the stored expression is returned unchanged. Otherwise the string
			// is rebuilt from File, Data and TransformationDoc on every read.
			get { return _isExpression ? _connectionString : (ExpressionInfo)BuildConnectionString(); }
			set
			{
				// Comparing with the current effective value avoids needless parsing and change
				// events.
				if (ConnectionString == value) return;
				SetConnectionString(value);
			}
		}

		private void ParseConnectionString(ExpressionInfo connectionString)
		{
			// Backing fields are cleared directly here, so no per-property notifications fire.
			// SetConnectionString raises the combined events afterward.
			if (connectionString.IsExpression || !connectionString.IsValid())
			{
				_connectionString = connectionString;
				_isExpression = true;
				_file = null;
				_data = null;
				_transformationDoc = null;
				return;
			}

			_isExpression = false;
			_connectionString = null;

			// Evaluates the literal expression to its string form; OnParse then fills the
			// properties through their setters.
			var computedConnectionString = _evaluator.Evaluate(connectionString).ToString();
			OnParse(computedConnectionString);
		}

		public void Dispose()
		{
		}

		public event EventHandler ConnectionStringChanged;
		public event EventHandler ConnectionPropertyChanged;

		private void OnConnectionPropertyChanged()
		{
			ConnectionPropertyChanged?.Invoke(this, EventArgs.Empty);
		}

		private void OnConnectionStringChanged()
		{
			ConnectionStringChanged?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// Parsing comes first so that handlers of both events see the new state.
		/// </summary>
		public void SetConnectionString(ExpressionInfo connStr)
		{
			ParseConnectionString(connStr);

			OnConnectionStringChanged();
			RaisePropertyChanged(nameof(ConnectionString));
		}

		/// <summary>
		/// A null property name or an unchanged value stops here with no events. Otherwise the
		/// order is: field update, property notification, leaving expression mode, then the
		/// ConnectionPropertyChanged and ConnectionString notifications. The optional callback runs
		/// last.
		/// </summary>
		private void UpdateProperty<T>(ref T field, T value, Action beforePropertyChanged = null, [System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
		{
			if (propertyName == null)
				return;

			if (Equals(value, field))
				return;

			field = value;
			RaisePropertyChanged(propertyName);

			_isExpression = false;
			OnConnectionPropertyChanged();
			RaisePropertyChanged(nameof(ConnectionString));

			beforePropertyChanged?.Invoke();
		}
	}
}
