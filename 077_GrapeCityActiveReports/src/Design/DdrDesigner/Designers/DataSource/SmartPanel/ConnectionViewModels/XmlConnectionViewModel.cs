/*
 * Lets the user choose among three XML source kinds: an external file with an optional XSLT
 * transformation, embedded data, or an expression held in the connection string. The kind is
 * worked out from the builder on construction, and again whenever a non-blank connection string
 * arrives. Setting the kind by hand clears every source field first. Builder listeners forward
 * builder changes as property notices for File, TransformationFile, Data and Expression.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders.Base;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.XmlAndJsonDataProvider;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Viewer.Common.Model;


namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionViewModels
{
	using DataSource = GrapeCity.ActiveReports.PageReportModel.DataSource;
	internal class XmlConnectionViewModel : BaseConnectionViewModel
	{
		private SourceType _type;

		public XmlConnectionViewModel(XmlConnectionBuilder connectionBuilder, DataSource connection, Action<Action<DataSource>> saveCommand) : base(connectionBuilder, connection, saveCommand)
		{
			SubscribeToChanges(connectionBuilder);
			DetectType();
		}

		private void SubscribeToChanges(XmlConnectionBuilder connectionBuilder)
		{
			connectionBuilder.Listen(x => x.File, () => RaisePropertyChanged(nameof(File)));
			connectionBuilder.Listen(x => x.TransformationDoc, () => RaisePropertyChanged(nameof(TransformationFile)));
			connectionBuilder.Listen(x => x.Data, () => RaisePropertyChanged(nameof(Data)));
			// A blank connection string skips detection, so clearing it, as the Type setter does,
			// keeps the kind the user picked.
			connectionBuilder.Listen(x => x.ConnectionString, () =>
			{
				RaisePropertyChanged(nameof(Expression));
				if (!string.IsNullOrWhiteSpace(ConnectionString))
					DetectType();
			});
		}

		private void DetectType()
		{
			SourceType newType;
			// Order of precedence: a non-empty expression wins, then embedded data, and otherwise
			// external. For example, a constant string together with non-null Data gives Embedded.
			if (Builder.ConnectionString.IsExpression && ! Builder.ConnectionString.IsEmptyString)
				newType = SourceType.Expression;
			else if (Builder.Data != null)
				newType = SourceType.Embedded;
			else
				newType = SourceType.External;
			if (_type != newType)
			{
				_type = newType;
				RaisePropertyChanged(nameof(Type));
			}
		}

		/// <summary>
		/// Overrides the base hook. The kind is detected again only for a non-blank string before
		/// ConnectionString is raised.
		/// </summary>
		protected override void OnConnectionStringSet()
		{
			if (!string.IsNullOrWhiteSpace(ConnectionString))
				DetectType();
			RaisePropertyChanged(nameof(ConnectionString));
		}

		private XmlConnectionBuilder Builder => (XmlConnectionBuilder)ConnectionBuilder;

		public SourceType Type
		{
			get => _type;
			set
			{
				// Changing the kind clears Data, File, TransformationFile and the connection
				// string so nothing is left over from the old kind. Setting the same kind keeps
				// them.
				if (_type != value)
				{
					Data = null;
					File = null;
					TransformationFile = null;
					ConnectionString = string.Empty;
				}
				SetProperty(ref _type, value, null, nameof(Type));
			}
		}

		[Editor(typeof(ExpressionInfoUITypeEditor), typeof(UITypeEditor))]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string Expression
		{
			get
			{
				// Reads as null unless the kind is Expression, so other kinds show no expression.
				if (Type != SourceType.Expression)
					return null;
				return ConnectionString;
			}
			set
			{
				// Saves only an actual change, then raises Expression.
				if (ConnectionString != value)
				{
					SaveConnectionString(value);
					RaisePropertyChanged(nameof(Expression));
				}
			}
		}

		[Editor(typeof(FileUiTypeEditor), typeof(UITypeEditor))]
		[FileUiTypeEditor("XmlFileTypeEditor_OpenFileTitle", "XmlFileTypeEditor_Filter", "xml")]
		public string File
		{
			get => Builder.File;
			set => Builder.File = value;
		}

		public string Data
		{
			get
			{
				return Builder.Data;
			}
			set => Builder.Data = value;
		}

		[Editor(typeof(FileUiTypeEditor), typeof(UITypeEditor))]
		[FileUiTypeEditor("XsltFileTypeEditor_OpenFileTitle", "XsltFileTypeEditor_Filter", "xslt")]
		public string TransformationFile
		{
			get
			{
				return Builder.TransformationDoc;
			}
			set => Builder.TransformationDoc = value;
		}

		/// <summary>
		/// Detection and the Type setter use these three values: External and Embedded stand for a
		/// file or embedded data, and Expression for a connection-string expression.
		/// </summary>
		public enum SourceType
		{
			External,
			Embedded,
			Expression
		}
	}
}
