/*
 * Turns a series' x and y member expressions into an array of PointData. Each expression is parsed
 * into a MarkupNode tree and mapped to an IItemCollection2. That source is a string or number
 * constant, a single recognised data call (a field of the data source, a three-number range, or a
 * value keyed on a series name or an index), or a CompositeDataSource. A composite swaps its data
 * calls for indexed placeholders and registers with one shared VB CalcEngine. BuildPointData
 * resolves all sources, records them on the series, sizes the result to the longest source and
 * fills each point. Public helpers list the column names a data source offers, and
 * NotifyGraphNodes binds the series a source depends on, within a depth limit.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.Common;
using System.Globalization;
using GrapeCity.ActiveReports.Chart.Internal;
namespace GrapeCity.ActiveReports.Chart
{
	/// <summary>
	/// Provides helpers for binding chart series to data.
	/// </summary>
	public static class BindingUtil
	{
		/// <summary>
		/// Each access builds a new FormulaParser, so no parser state carries over from one parse
		/// to the next.
		/// </summary>
		private static FormulaParser Parser
		{
			get
			{
				return new FormulaParser();
			}
		}

		/// <summary>
		/// Checks the data source.
		/// </summary>
		/// <param name="dataSource">The data source.</param>
		public static void CheckDataSource(object dataSource)
		{
		}

		internal static PointData[] GetPointData(Series series, object dataSource)
		{
			// X and y members are both read from the same data source; GetPointDataForSeries lets
			// callers pass separate ones.
			return GetPointDataForSeries(series, dataSource, series.ValueMemberX, dataSource, series.ValueMembersY);
		}

		internal static PointData[] GetPointDataForSeries(Series series, object xDataSource, string xMember, object yDataSource, string yMembers)
		{
			// The parent collection is needed to look other series up by name; a series without a
			// SeriesCollection parent yields null instead of points.
			SeriesCollection seriesCollection = ((IGraphItem)series).Parent as SeriesCollection;
			if (seriesCollection == null)
			{
				return null;
			}
			return BuildPointData(series, seriesCollection, xDataSource, xMember, yDataSource, yMembers);
		}

		internal static IItemCollection2 ResolveSingleValue(string expression, object dataSource, SeriesCollection seriesCollection)
		{
			MarkupNode root = Parser.Parse(expression);
			// The expression must parse to exactly one top-level child; a root with 2 children
			// throws, with 2 formatted into the message.
			if (root.Children.Count != 1)
			{
				throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, ResourceStringTable.GetResourceString(22492), root.Children.Count), ResourceStringTable.GetResourceString(22423));
			}
			return CreateValueSource((MarkupNode)root.Children[0], dataSource, seriesCollection);
		}

		internal static PointData[] BuildPointData(Series series, SeriesCollection seriesCollection, object xDataSource, string xMember, object yDataSource, string yMembers)
		{
			// Cleared first so BoundSources only holds the sources of the latest build; when
			// yMembers is null or empty it stays empty and null is returned.
			series.BoundSources.Clear();
			if (string.IsNullOrEmpty(yMembers))
			{
				return null;
			}
			ArrayList allSources = new ArrayList();
			ArrayList ySources;
			// xSource stays null when xMember is blank; allSources receives every y source
			// followed by the x source.
			IItemCollection2 xSource = ResolveValueSource(xMember, xDataSource, seriesCollection, yMembers, yDataSource, out ySources, allSources);
			series.BoundSources.AddRange(allSources);
			// The point count is the longest source's count: sources with 4, 7 and 2 items give 7
			// points, and no sources at all (whitespace-only yMembers and no x) give an empty
			// array.
			int count = GetMaxCount(allSources);
			int yCount = ySources.Count;
			// The calculator exists only if some source is a CompositeDataSource, and every
			// composite is registered with it before any value is read.
			CalcEngine calculator = CreateCalculator(allSources);
			PointData[] points = new PointData[count];
			for (int i = 0; i < count; i++)
			{
				object xValue = null;
				// Plain sources are read straight away; PointDataSource ones are deferred until
				// the point object exists.
				if (xSource != null && !(xSource is PointDataSource))
				{
					xValue = xSource[i];
				}
				object[] yValues = new object[yCount];
				for (int j = 0; j < yCount; j++)
				{
					IItemCollection2 ySource = (IItemCollection2)ySources[j];
					if (!(ySource is PointDataSource))
					{
						yValues[j] = ySource[i];
					}
				}
				// PointData keeps this yValues array by reference, so the later writes into
				// yValues land in the point itself.
				PointData point = new PointData(xValue, yValues);
				// The x PointDataSource receives the point while its x is still null and only the
				// plain y values are filled in; its result then becomes the point's x.
				if (xSource is PointDataSource)
				{
					((PointDataSource)xSource).SetPointData(point);
					point.XValue = xSource[i];
				}
				// Point-relative y sources are resolved in order after x is set, so each one sees
				// x and the results of the y sources before it.
				for (int j = 0; j < yCount; j++)
				{
					IItemCollection2 ySource = (IItemCollection2)ySources[j];
					if (ySource is PointDataSource)
					{
						((PointDataSource)ySource).SetPointData(point);
						yValues[j] = ySource[i];
					}
				}
				points[i] = point;
			}
			if (calculator != null)
			{
				// Reset runs once, after the last point, not per point.
				calculator.Reset();
			}
			return points;
		}

		/// <summary>
		/// One VB CodeCalcEngine is shared by every composite in the list: each registers with it,
		/// then Complete runs once after all registrations. Returns null when no composite is
		/// present.
		/// </summary>
		internal static CalcEngine CreateCalculator(ArrayList sources)
		{
			ArrayList composites = new ArrayList();
			foreach (IItemCollection2 source in sources)
			{
				if (source is CompositeDataSource)
				{
					composites.Add(source);
				}
			}
			CalcEngine calculator = null;
			if (composites.Count > 0)
			{
				calculator = new CodeCalcEngine(CalcEngines.VB);
			}
			foreach (CompositeDataSource composite in composites)
			{
				composite.Register(calculator);
			}
			if (calculator != null)
			{
				calculator.Complete();
			}
			return calculator;
		}

		internal static IItemCollection2 ResolveValueSource(string xMember, object xDataSource, SeriesCollection seriesCollection, string yMembers, object yDataSource, out ArrayList ySources, ArrayList allSources)
		{
			IItemCollection2 xSource = null;
			// A null, empty or whitespace-only xMember leaves x unbound.
			if (xMember != null && xMember.Trim().Length > 0)
			{
				xSource = ResolveSingleValue(xMember, xDataSource, seriesCollection);
			}
			ySources = new ArrayList();
			MarkupNode node = null;
			if (yMembers != null && yMembers.Trim().Length > 0)
			{
				node = Parser.Parse(yMembers);
			}
			// Walks the parsed y list as a chain: in each link, the first child of the item kind
			// is one y expression, and the child right after it, if any, is the next link. Sources
			// are added in written order.
			while (node != null)
			{
				MarkupNode item;
				int index = 0;
				do
				{
					item = (MarkupNode)node.Children[index];
					index++;
				}
				while (item.Name != ResourceStringTable.GetResourceString(22347));
				if (index < node.Children.Count)
				{
					node = (MarkupNode)node.Children[index];
				}
				else
				{
					node = null;
				}
				ySources.Add(CreateValueSource(item, yDataSource, seriesCollection));
			}
			allSources.AddRange(ySources);
			if (xSource != null)
			{
				allSources.Add(xSource);
			}
			return xSource;
		}

		/// <summary>
		/// Every element must implement IItemCollection2, or the cast throws.
		/// </summary>
		internal static int GetMaxCount(ArrayList sources)
		{
			int maxCount = 0;
			foreach (object source in sources)
			{
				int count = ((IItemCollection2)source).Count;
				if (count > maxCount)
				{
					maxCount = count;
				}
			}
			return maxCount;
		}

		/// <summary>
		/// Tries, in turn, a lone string or number literal, a lone recognised data call, and
		/// finally a composite built from the whole expression.
		/// </summary>
		private static IItemCollection2 CreateValueSource(MarkupNode node, object dataSource, SeriesCollection seriesCollection)
		{
			// Any other root node kind is rejected with ArgumentException.
			if (node.Name != ResourceStringTable.GetResourceString(22389))
			{
				throw new ArgumentException(ResourceStringTable.GetResourceString(22272), ResourceStringTable.GetResourceString(22323));
			}
			if (node.Children.Count == 1)
			{
				MarkupNode child = (MarkupNode)node.Children[0];
				if (child.Name == ResourceStringTable.GetResourceString(22101) && child.Children.Count == 1)
				{
					MarkupNode literal = (MarkupNode)child.Children[0];
					if (literal.Name == ResourceStringTable.GetResourceString(22126))
					{
						return new SingleValueSource(literal.Text);
					}
					if (literal.Name == ResourceStringTable.GetResourceString(22001))
					{
						// Number literals are parsed with the invariant culture, so "1.5" reads as
						// 1.5 whatever the current culture.
						return new SingleValueSource(double.Parse(literal.Text, CultureInfo.InvariantCulture));
					}
				}
				// Null means the lone child is not a recognised data call, so control falls
				// through to the composite path.
				IItemCollection2 source = CreateDataSource(child, dataSource, seriesCollection);
				if (source != null)
				{
					return source;
				}
			}
			CompositeDataSource composite = new CompositeDataSource();
			// ReplaceDataCalls edits node in place, so the Name taken afterwards is the rewritten
			// text, with placeholders where the data calls were.
			ReplaceDataCalls(composite, node, dataSource, seriesCollection);
			composite.Name = node.ToString();
			return composite;
		}

		/// <summary>
		/// Depth-first pass that replaces each subtree CreateDataSource recognises with a
		/// placeholder node whose text is formatted from the source's index in the composite. A
		/// replaced node's children are not visited, so nothing nested inside it is extracted on
		/// its own.
		/// </summary>
		private static void ReplaceDataCalls(CompositeDataSource composite, MarkupNode node, object dataSource, SeriesCollection seriesCollection)
		{
			bool visitChildren = true;
			if (node.Name == ResourceStringTable.GetResourceString(21895))
			{
				IItemCollection2 source = CreateDataSource(node, dataSource, seriesCollection);
				if (source != null)
				{
					visitChildren = false;
					int index = composite.AddChild(source);
					node.Name = ResourceStringTable.GetResourceString(21912);
					node.Children.Clear();
					node.Text = string.Format(CultureInfo.InvariantCulture, ResourceStringTable.GetResourceString(21908), index);
				}
			}
			if (visitChildren)
			{
				foreach (MarkupNode child in node.Children)
				{
					ReplaceDataCalls(composite, child, dataSource, seriesCollection);
				}
			}
		}

		/// <summary>
		/// Matches node against a fixed sequence of tree shapes and returns the source for the
		/// first match, or null when none fits. Because the checks run in order, a shape that fits
		/// an earlier pattern never reaches a later one.
		/// </summary>
		private static IItemCollection2 CreateDataSource(MarkupNode node, object dataSource, SeriesCollection seriesCollection)
		{
			if (node.Name == ResourceStringTable.GetResourceString(21841) && node.Children.Count == 2)
			{
				MarkupNode function = (MarkupNode)node.Children[0];
				if (function.Name == ResourceStringTable.GetResourceString(21866) && function.Text == ResourceStringTable.GetResourceString(21885))
				{
					MarkupNode arguments = (MarkupNode)node.Children[1];
					if (arguments.Name == ResourceStringTable.GetResourceString(21784) && arguments.Children.Count == 1)
					{
						MarkupNode list = (MarkupNode)arguments.Children[0];
						if (list.Name == ResourceStringTable.GetResourceString(21822) && list.Children.Count == 3)
						{
							MarkupNode values = (MarkupNode)list.Children[1];
							if (values.Name == ResourceStringTable.GetResourceString(21704))
							{
								// Only a list of exactly three numbers forms a ValueRangeSource:
								// numbers 1, 10 and 0.5 become ValueRangeSource(1, 10, 0.5). Any
								// other count or item shape falls through to the later patterns.
								double[] numbers = ParseNumberList(values);
								if (numbers != null && numbers.Length == 3)
								{
									return new ValueRangeSource(numbers[0], numbers[1], numbers[2]);
								}
							}
						}
					}
				}
			}
			if (node.Name == ResourceStringTable.GetResourceString(21841) && node.Children.Count == 1)
			{
				MarkupNode function = (MarkupNode)node.Children[0];
				if (function.Name == ResourceStringTable.GetResourceString(21866) && function.Text == ResourceStringTable.GetResourceString(21634))
				{
					return new XValueSource();
				}
			}
			if (node.Name == ResourceStringTable.GetResourceString(21841) && node.Children.Count == 2)
			{
				MarkupNode seriesNode = (MarkupNode)node.Children[0];
				if (seriesNode.Name == ResourceStringTable.GetResourceString(21866))
				{
					string seriesName = seriesNode.Text;
					MarkupNode arguments = (MarkupNode)node.Children[1];
					if (arguments.Name == ResourceStringTable.GetResourceString(21784) && arguments.Children.Count == 1)
					{
						MarkupNode member = (MarkupNode)arguments.Children[0];
						if (member.Name == ResourceStringTable.GetResourceString(21632) && member.Children.Count == 2)
						{
							MarkupNode memberName = (MarkupNode)member.Children[1];
							if (memberName.Name == ResourceStringTable.GetResourceString(21866) && memberName.Text == ResourceStringTable.GetResourceString(21634))
							{
								// FindSeries throws when no series has that name, so an unknown
								// name never yields a source.
								return new SeriesXValueSource(FindSeries(seriesName, seriesCollection));
							}
						}
					}
				}
			}
			if (node.Name == ResourceStringTable.GetResourceString(21841) && node.Children.Count == 2)
			{
				MarkupNode function = (MarkupNode)node.Children[0];
				if (function.Name == ResourceStringTable.GetResourceString(21866) && function.Text == ResourceStringTable.GetResourceString(21650))
				{
					MarkupNode arguments = (MarkupNode)node.Children[1];
					if (arguments.Name == ResourceStringTable.GetResourceString(21784) && arguments.Children.Count == 1)
					{
						MarkupNode indexer = (MarkupNode)arguments.Children[0];
						if (indexer.Name == ResourceStringTable.GetResourceString(21648) && indexer.Children.Count == 3)
						{
							MarkupNode indexNode = (MarkupNode)indexer.Children[1];
							if (indexNode.Name == ResourceStringTable.GetResourceString(21667))
							{
								// The index text is parsed as an invariant-culture integer; a
								// non-integer or out-of-range value makes int.Parse throw.
								return new YValueSource(int.Parse(indexNode.Text, CultureInfo.InvariantCulture));
							}
						}
					}
				}
			}
			if (node.Name == ResourceStringTable.GetResourceString(21841) && node.Children.Count == 2)
			{
				MarkupNode seriesNode = (MarkupNode)node.Children[0];
				if (seriesNode.Name == ResourceStringTable.GetResourceString(21866))
				{
					string seriesName = seriesNode.Text;
					MarkupNode arguments = (MarkupNode)node.Children[1];
					if (arguments.Name == ResourceStringTable.GetResourceString(21784) && arguments.Children.Count == 1)
					{
						MarkupNode member = (MarkupNode)arguments.Children[0];
						if (member.Name == ResourceStringTable.GetResourceString(21632) && member.Children.Count == 3)
						{
							MarkupNode memberName = (MarkupNode)member.Children[1];
							if (memberName.Name == ResourceStringTable.GetResourceString(21866) && memberName.Text == ResourceStringTable.GetResourceString(21650))
							{
								MarkupNode memberArguments = (MarkupNode)member.Children[2];
								if (memberArguments.Name == ResourceStringTable.GetResourceString(21784) && memberArguments.Children.Count == 1)
								{
									MarkupNode indexer = (MarkupNode)memberArguments.Children[0];
									if (indexer.Name == ResourceStringTable.GetResourceString(21648) && indexer.Children.Count == 3)
									{
										MarkupNode indexNode = (MarkupNode)indexer.Children[1];
										if (indexNode.Name == ResourceStringTable.GetResourceString(21667))
										{
											int index = int.Parse(indexNode.Text, CultureInfo.InvariantCulture);
											return new SeriesYValueSource(FindSeries(seriesName, seriesCollection), index);
										}
									}
								}
							}
						}
					}
				}
			}
			// Last pattern: a call with one child that names a field. The child's node kind picks
			// a DataViewProvider or an XmlDataProvider; a null dataSource or any other kind yields
			// null.
			if (node.Name != ResourceStringTable.GetResourceString(21841) || node.Children.Count != 1)
			{
				return null;
			}
			MarkupNode field = (MarkupNode)node.Children[0];
			string fieldName = field.Text;
			if (field.Name == ResourceStringTable.GetResourceString(21866))
			{
				if (dataSource == null)
				{
					return null;
				}
				return new DataViewProvider(dataSource, fieldName);
			}
			if (field.Name == ResourceStringTable.GetResourceString(21683))
			{
				if (dataSource == null)
				{
					return null;
				}
				return new XmlDataProvider(dataSource, fieldName);
			}
			return null;
		}

		private static Series FindSeries(string name, SeriesCollection seriesCollection)
		{
			Series series = seriesCollection[name];
			if (series == null)
			{
				throw new InvalidOperationException(ResourceStringTable.GetResourceString(21618) + name + ResourceStringTable.GetResourceString(21528));
			}
			return series;
		}

		/// <summary>
		/// Walks the list chain the same way ResolveValueSource walks the y members. Each item must
		/// wrap exactly one expression that holds exactly one number node; any other shape returns
		/// null for the whole list rather than a partial one.
		/// </summary>
		private static double[] ParseNumberList(MarkupNode node)
		{
			MarkupNode current = node;
			ArrayList numbers = new ArrayList();
			while (current != null)
			{
				MarkupNode item;
				int index = 0;
				do
				{
					item = (MarkupNode)current.Children[index];
					index++;
				}
				while (item.Name != ResourceStringTable.GetResourceString(21554));
				if (item.Children.Count != 1)
				{
					return null;
				}
				MarkupNode expression = (MarkupNode)item.Children[0];
				if (expression.Name != ResourceStringTable.GetResourceString(21449) || expression.Children.Count != 1)
				{
					return null;
				}
				MarkupNode number = (MarkupNode)expression.Children[0];
				if (number.Name != ResourceStringTable.GetResourceString(21442))
				{
					return null;
				}
				numbers.Add(double.Parse(number.Text, CultureInfo.InvariantCulture));
				if (index < current.Children.Count)
				{
					current = (MarkupNode)current.Children[index];
				}
				else
				{
					current = null;
				}
			}
			return (double[])numbers.ToArray(typeof(double));
		}

		/// <summary>
		/// Gets the data members of the specified data source.
		/// </summary>
		/// <param name="dataSource">The data source.</param>
		/// <param name="forYValue">If set to <c>true</c>, string columns are skipped.</param>
		/// <returns>The list of data members.</returns>
		public static ArrayList GetDataMembers(object dataSource, bool forYValue)
		{
			// A null data source yields an empty list, never null.
			ArrayList members = new ArrayList();
			if (dataSource == null)
			{
				return members;
			}
			DataTable table = null;
			DataTable dataTable = dataSource as DataTable;
			if (dataTable != null)
			{
				table = dataTable;
			}
			else if (dataSource is DataView)
			{
				table = ((DataView)dataSource).Table;
			}
			else if (dataSource is DataSet && ((DataSet)dataSource).Tables.Count > 0)
			{
				// Only the first table of a DataSet is used; a DataSet with no tables yields no
				// members.
				table = ((DataSet)dataSource).Tables[0];
			}
			else if (dataSource is DbDataAdapter)
			{
				table = new DataTable();
				table.Locale = CultureInfo.InvariantCulture;
				// FillSchema with SchemaType.Mapped loads column definitions without rows, and the
				// table it returns replaces the empty one.
				table = ((DbDataAdapter)dataSource).FillSchema(table, SchemaType.Mapped);
			}
			else if (dataSource is IDataReader)
			{
				RetrieveDataMembersRecursive(members, (IDataReader)dataSource, forYValue);
			}
			else if (dataSource is IDbCommand)
			{
				IDbCommand command = (IDbCommand)dataSource;
				if (command.Connection != null)
				{
					// Any exception while opening or reading is swallowed, leaving the members
					// gathered up to that point.
					try
					{
						// An open connection is reused, but CommandBehavior.CloseConnection closes
						// it when the reader is disposed, even if it was open on entry.
						if (command.Connection.State != ConnectionState.Open)
						{
							command.Connection.Open();
						}
						using (IDataReader reader = command.ExecuteReader(CommandBehavior.CloseConnection))
						{
							RetrieveDataMembersRecursive(members, reader, forYValue);
						}
					}
					catch
					{
					}
				}
			}
			if (table != null)
			{
				foreach (DataColumn column in table.Columns)
				{
					// With forYValue, string columns are left out: columns Name (string) and
					// Amount (decimal) give only Amount.
					if (!forYValue || column.DataType != typeof(string))
					{
						members.Add(column.ColumnName);
					}
				}
			}
			return members;
		}

		/// <summary>
		/// Adds each field's name, skipping string fields when forYValue is set; a record that
		/// implements IChartMemberNameProvider supplies the name for each index in place of
		/// GetName.
		/// </summary>
		private static void RetrieveDataMembersRecursive(IList ls, IDataRecord dt, bool forYValue)
		{
			if (dt == null)
			{
				throw new ArgumentNullException(ResourceStringTable.GetResourceString(21480));
			}
			for (int i = 0; i < dt.FieldCount; i++)
			{
				if (forYValue && dt.GetFieldType(i) == typeof(string))
				{
					continue;
				}
				string text = dt.GetName(i);
				if (dt is IChartMemberNameProvider)
				{
					text = ((IChartMemberNameProvider)dt).GetName(i);
				}
				ls.Add(text);
			}
		}

		/// <summary>
		/// Binds the series a source depends on: the source itself if it is a SeriesDataSource, or
		/// each SeriesDataSource child of a composite; other sources do nothing. Each bound series
		/// receives depth + 1, and a call where depth equals maxDepth throws before binding
		/// anything.
		/// </summary>
		internal static void NotifyGraphNodes(ISharpGraph graph, IItemCollection2 source, int maxDepth, int depth)
		{
			if (depth == maxDepth)
			{
				throw new ArgumentException(ResourceStringTable.GetResourceString(21475));
			}
			ArrayList sources = new ArrayList();
			CompositeDataSource composite = source as CompositeDataSource;
			if (composite != null)
			{
				sources.AddRange(composite.Children);
			}
			else if (source is SeriesDataSource)
			{
				sources.Add(source);
			}
			else
			{
				return;
			}
			foreach (object item in sources)
			{
				SeriesDataSource seriesSource = item as SeriesDataSource;
				if (seriesSource == null)
				{
					continue;
				}
				seriesSource.Series.BindData(graph, depth + 1);
			}
		}
	}
}
