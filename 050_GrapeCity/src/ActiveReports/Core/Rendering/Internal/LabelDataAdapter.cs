/*
 * Holds the data set name, key and label of a slider's label data as an ILabelData. The values are
 * copied from a PageReportModel.LabelData or given directly.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Tablix;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	[Obsolete("This is not used anywhere, and should be removed")]
	internal class LabelDataAdapter : ILabelData
	{
		string dataSetName;
		string key;
		string label;
		/// <summary>
		/// The three values are read once here, so later changes to the definition object do not
		/// show up in this adapter.
		/// </summary>
		public LabelDataAdapter(PageReportModel.LabelData labelData) {
			this.DataSetName = labelData.DataSetName;
			this.Key = labelData.Key;
			this.Label = labelData.Label;
		}

		/// <summary>
		/// Null strings are kept as null.
		/// </summary>
		public LabelDataAdapter(string dataSetName, string key, string label) {
			this.DataSetName = dataSetName;
			this.Key = key;
			this.Label = label;
		}

		///<inheritdoc />
		public string DataSetName {
			get {
				return this.dataSetName;
			}
			private set {
				this.dataSetName = value;
			}
		}

		///<inheritdoc />
		public string Key {
			get {
				return this.key;
			}
			private set {
				this.key = value;
			}
		}

		///<inheritdoc />
		public string Label {
			get {
				return this.label;
			}
			private set {
				this.label = value;
			}
		}
	}
}
