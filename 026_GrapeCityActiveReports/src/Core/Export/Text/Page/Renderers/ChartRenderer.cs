/*
 * Exports a chart to XML as nested series and category members, with data point values as
 * attributes. Render opens the chart element and, when the chart has rows, walks the series member
 * tree. Each leaf series member's position in PlainSeriesMembers picks a row, and the category
 * tree is then walked for that row. Each leaf category's position in PlainCategoryMembers picks
 * the column in DataPointCollection. Hidden members still get elements, but hidden leaves write no
 * data unless OutputHiddenMatrixMembers is set.
 */
using System;
using GrapeCity.ActiveReports.Export.Xml.Page;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart;

namespace GrapeCity.ActiveReports.Core.Export.Text.Page.Renderers
{
	internal sealed class ChartRenderer : ReportItemRendererBase
	{
		public static readonly ChartRenderer Instance = new ChartRenderer();

		/// <summary>
		/// The cast throws for an item that is not an IChart. Default is returned even when NoRows
		/// leaves the element empty.
		/// </summary>
		public override DataElementOutputResults Render(XmlExportContext context, IReportItem reportItem)
		{
			IChart chart = (IChart)reportItem;
			if (chart.DataElementOutput == DataElementOutput.NoOutput)
			{
				return DataElementOutputResults.NoContent;
			}
			context.Writer.WriteStartElement(chart.DataElementName);
			if (!chart.NoRows)
			{
				Write(context, chart.SeriesMemberCollection, chart);
			}
			context.Writer.WriteEndElement();
			return DataElementOutputResults.Default;
		}

		private static void Write(XmlExportContext context, IItemCollection<IChartMember> seriesMembers, IChart chart)
		{
			bool isFirst = true;
			bool collectionStarted = false;
			for (int i = 0; i < seriesMembers.Count; i++)
			{
				context.Cancel.ThrowIfCancellationRequested();
				IChartMember chartMember = seriesMembers[i];
				bool isVisible = !chartMember.Hidden || context.XmlExportSettings.OutputHiddenMatrixMembers;
				// A member with no output is skipped; the later siblings are still written and
				// the collection element, if opened, is still closed after the loop.
				if (chartMember.DataElementOutput == DataElementOutput.NoOutput)
				{
					continue;
				}
				// The collection element is opened once, at the first visible dynamic member;
				// static members before it are not wrapped. If no such member exists, no
				// collection element is written.
				if (isFirst && !chartMember.IsStatic && isVisible)
				{
					context.Writer.WriteStartElement(chartMember.DataCollectionName);
					collectionStarted = true;
					isFirst = false;
				}
				string text = context.ToXmlString(chartMember.LabelValue);
				// A static member that has a parent and an empty label gets no element of its own,
				// so its children are written into the enclosing element.
				bool writeMember = !chartMember.IsStatic || chartMember.Parent == null || !string.IsNullOrEmpty(text);
				if (writeMember)
				{
					context.Writer.WriteStartElement(chartMember.DataElementName);
				}
				if (writeMember)
				{
					string label = context.ToXmlString(chartMember.LabelValue);
					if (!string.IsNullOrEmpty(label))
					{
						context.Writer.WriteAttributeString("Label", label);
					}
				}
				// Members with children recurse, and only leaves reach data. Hidden leaves are
				// skipped unless the export setting allows them.
				if (chartMember.Children != null && chartMember.Children.Count > 0)
				{
					Write(context, chartMember.Children, chart);
				}
				else if (isVisible)
				{
					// Example: a leaf that is the third entry of PlainSeriesMembers passes index
					// 2, which selects row 2 of the data points for every category.
					int seriesMember = Array.IndexOf(chart.PlainSeriesMembers, chartMember);
					Write(context, seriesMember, chart.CategoryMemberCollection, chart);
				}
				if (writeMember)
				{
					context.Writer.WriteEndElement();
				}
			}
			if (collectionStarted)
			{
				context.Writer.WriteEndElement();
			}
		}

		private static void Write(XmlExportContext context, int seriesPlainIndex, IItemCollection<IChartMember> categoryMembers, IChart chart)
		{
			bool isFirst = true;
			bool collectionStarted = false;
			for (int i = 0; i < categoryMembers.Count; i++)
			{
				context.Cancel.ThrowIfCancellationRequested();
				IChartMember chartMember = categoryMembers[i];
				bool isVisible = !chartMember.Hidden || context.XmlExportSettings.OutputHiddenMatrixMembers;
				if (chartMember.DataElementOutput == DataElementOutput.NoOutput)
				{
					continue;
				}
				if (isFirst && !chartMember.IsStatic && isVisible)
				{
					context.Writer.WriteStartElement(chartMember.DataCollectionName);
					collectionStarted = true;
					isFirst = false;
				}
				string text = context.ToXmlString(chartMember.LabelValue);
				bool writeMember = !chartMember.IsStatic || chartMember.Parent == null || !string.IsNullOrEmpty(text);
				if (writeMember)
				{
					context.Writer.WriteStartElement(chartMember.DataElementName);
				}
				if (writeMember)
				{
					string label = context.ToXmlString(chartMember.LabelValue);
					if (!string.IsNullOrEmpty(label))
					{
						context.Writer.WriteAttributeString("Label", label);
					}
				}
				if (chartMember.Children != null && chartMember.Children.Count > 0)
				{
					Write(context, seriesPlainIndex, chartMember.Children, chart);
				}
				else if (isVisible)
				{
					int num = Array.IndexOf(chart.PlainCategoryMembers, chartMember);
					// A category leaf not found in PlainCategoryMembers gives -1, so no data point
					// is written for it.
					if (num >= 0)
					{
						IChartDataPoint dataPoint = chart.DataPointCollection[seriesPlainIndex, num];
						Write(context, dataPoint);
					}
				}
				if (writeMember)
				{
					context.Writer.WriteEndElement();
				}
			}
			if (collectionStarted)
			{
				context.Writer.WriteEndElement();
			}
		}

		/// <summary>
		/// Each non-null value becomes an attribute named DataValue plus its index. Example: values
		/// {5, null, 7} give DataValue0 and DataValue2, so the numbering keeps each value's
		/// position.
		/// </summary>
		private static void Write(XmlExportContext context, IChartDataPoint dataPoint)
		{
			if (dataPoint.DataElementOutput == DataElementOutput.NoOutput)
			{
				return;
			}
			object[] dataValues = dataPoint.DataValues;
			for (int i = 0; i < dataValues.Length; i++)
			{
				context.Cancel.ThrowIfCancellationRequested();
				if (dataValues[i] != null)
				{
					string value = context.ToXmlString(dataValues[i]);
					context.Writer.WriteAttributeString("DataValue" + i, value);
				}
			}
		}
	}
}
