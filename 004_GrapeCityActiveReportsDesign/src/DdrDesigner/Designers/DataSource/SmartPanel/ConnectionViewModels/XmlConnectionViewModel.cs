/*
 * Edits an XML data source whose data comes from an external file, embedded text, or an expression
 * connection string, and exposes which of these is in use as Type. Builder changes are forwarded
 * as property change events. Type is detected again from the builder at construction, after a
 * non-blank connection string is set, and when the connection string changes to a non-blank value.
 * Setting Type to a different source clears every source value first, so only one source is ever
 * filled in.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.XmlAndJsonDataProvider;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionViewModels
{
	internal class XmlConnectionViewModel : BaseConnectionViewModel
	{
		private SourceType _type;

		public XmlConnectionViewModel(XmlConnectionBuilder builder, DataSource dataSource, Action<Action<DataSource>> update) : base(builder, dataSource, update)
		{
			// Subscribing before DetectType lets later builder changes keep the detected type
			// current.
			SubscribeToChanges(builder);
			DetectType();
		}

		private void SubscribeToChanges(XmlConnectionBuilder builder)
		{
			builder.Listen(x => x.File, () => RaisePropertyChanged(nameof(File)));
			builder.Listen(x => x.TransformationDoc, () => RaisePropertyChanged(nameof(TransformationFile)));
			builder.Listen(x => x.Data, () => RaisePropertyChanged(nameof(Data)));
			builder.Listen(x => x.ConnectionString, () =>
			{
				RaisePropertyChanged(nameof(Expression));
				// A blank connection string, such as the one Type's setter writes when clearing,
				// does not trigger detection again, so the newly chosen type is not overwritten.
				if (!string.IsNullOrWhiteSpace(ConnectionString))
				{
					DetectType();
				}
			});
		}

		private void DetectType()
		{
			SourceType newValue;
			// Checked in order: a non-empty expression wins, then any embedded data, and otherwise
			// the source is an external file.
			if (Builder.ConnectionString.IsExpression && !Builder.ConnectionString.IsEmptyString)
			{
				newValue = SourceType.Expression;
			}
			else if (Builder.Data != null)
			{
				newValue = SourceType.Embedded;
			}
			else
			{
				newValue = SourceType.External;
			}

			if (_type != newValue)
			{
				_type = newValue;
				RaisePropertyChanged(nameof(Type));
			}
		}

		protected override void OnConnectionStringSet()
		{
			if (!string.IsNullOrWhiteSpace(ConnectionString))
			{
				DetectType();
			}
			RaisePropertyChanged(nameof(ConnectionString));
		}

		private XmlConnectionBuilder Builder => (XmlConnectionBuilder)ConnectionBuilder;

		public SourceType Type
		{
			get => _type;

			set
			{
				// Clears data, file, transform and connection string before storing the new type;
				// choosing the same type again clears nothing.
				if (_type != value)
				{
					Data = null;
					File = null;
					TransformationFile = null;
					ConnectionString = string.Empty;
				}
				SetProperty(ref _type, value, null);
			}
		}

		[Editor(typeof(ExpressionInfoUITypeEditor), typeof(UITypeEditor))]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string Expression
		{
			// Gives null unless the source type is Expression, so the expression editor shows
			// nothing for file or embedded sources.
			get => Type == SourceType.Expression ? ConnectionString : null;
			set
			{
				if (ConnectionString != value)
				{
					// Saves through the base class, and the builder's connection string listener
					// may then detect the type again.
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
			get => Builder.Data;
			set => Builder.Data = value;
		}

		[Editor(typeof(FileUiTypeEditor),typeof(UITypeEditor))]
		[FileUiTypeEditor("XsltFileTypeEditor_OpenFileTitle", "XsltFileTypeEditor_Filter", "xslt")]
		public string TransformationFile
		{
			get => Builder.TransformationDoc;
			set => Builder.TransformationDoc = value;
		}

		public enum SourceType
		{
			External,
			Embedded,
			Expression
		}
	}
}
