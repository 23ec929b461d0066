/*
 * Maps an XML data source connection string to editable properties and back. OnParse reads the
 * string into the source type, file path, inline data and XSLT reference, and OnBuild writes those
 * properties into a new XmlConnectionString, choosing Uri or Data by source type. Changing the
 * transformation document can reset the connection string to an empty constant.
 */
using System;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.XmlAndJsonDataProvider;
using GrapeCity.BI.Data.DataProviders;
using GrapeCity.BI.Data.DataProviders.Xml;
using GrapeCity.Enterprise.Data.Expressions;
using System.ComponentModel;
using System.Drawing.Design;
using XmlResources = GrapeCity.ActiveReports.Design.Resources.CommonResources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders
{
	internal class XmlConnectionBuilder : XmlAndJsonConnectionBuilder
	{
		/// <summary>
		/// XSLT document reference, written to XsltUri on every External or Embedded build.
		/// </summary>
		private string _transformationDoc;

		public XmlConnectionBuilder(ExpressionInfo expressionInfo, IExpressionEvaluatorService eval) : base(expressionInfo, eval, SmartPanelProviderType.Xml)
		{
		}

		[Editor(typeof(OptionalUiTypeEditor), typeof(UITypeEditor))]
		[OptionalUiTypeEditorOptions(
			openDialogTitleResourceKey: nameof(XmlResources.XsltFileTypeEditor_OpenFileTitle),
			openDialogFilterResourceKey: nameof(XmlResources.XsltFileTypeEditor_Filter),
			dropDownFilesExtension: "xslt")]
		public string TransformationDoc
		{
			get => _transformationDoc;
			set
			{
				if (_transformationDoc != value)
				{
					// An expression connection string is cleared to an empty constant before the
					// transformation document is stored.
					if (!ConnectionString.IsConstant)
						SetConnectionString(ExpressionInfo.FromString(string.Empty));

					_transformationDoc = value;
					OnPropertyChanged(nameof(TransformationDoc));
				}
			}
		}

		/// <summary>
		/// A malformed string throws XmlDataProviderException, which is swallowed, so any
		/// properties already assigned before the failure keep their new values.
		/// </summary>
		protected override void OnParse(string connectionString)
		{
			try
			{
				XmlConnectionString xcs = XmlConnectionString.FromString(connectionString);

				// A Uri, or the absence of both Uri and Data, means an external source; inline
				// data without a Uri means embedded.
				if (xcs.Uri != null || xcs.Data == null)
				{
					Type = SourceType.External;
				}
				else
				{
					Type = SourceType.Embedded;
				}

				File = xcs.Uri ?? string.Empty;
				Data = xcs.Data ?? string.Empty;

                // The setter raises a change notification only when the value differs.
                TransformationDoc = xcs.XsltUri;
            }
            catch (XmlDataProviderException)
            {
            }
		}

		protected override string OnBuild()
		{
			XmlConnectionString xcs = new XmlConnectionString();
			switch (Type)
			{
				case SourceType.External:
					// A null path becomes an empty string, so Uri is never null here.
					xcs.Uri = File ?? "";						
					break;
				case SourceType.Embedded:
					xcs.Data = Data ?? "";
					break;
				case SourceType.Expression:
					// An expression source produces no XML connection string and drops the
					// transformation document.
					return string.Empty;
			}

			xcs.XsltUri = TransformationDoc;
			return xcs.ToString();
		}

		protected void Dispose()
		{
			_transformationDoc = default(string);
			base.Dispose();
		}

		/// <summary>
		/// Does not call the base handler; it only raises a property change named after this
		/// method.
		/// </summary>
		protected override void AdvancedConnectionPropertyValueChanged(object sender, EventArgs e)
		{
			OnPropertyChanged("AdvancedConnectionPropertyValueChanged");
		}
	}
}
