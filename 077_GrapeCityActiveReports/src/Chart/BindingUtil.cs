/*
 * Turns the text bindings of a chart series into data providers and evaluates them into one
 * PointData per row. The X binding and the comma-separated Y bindings are parsed into expression
 * trees. Each expression becomes a constant, sequence, column, XML, series-reference or
 * current-point provider, or else a compiled formula that wraps such providers.
 * CalculateSeriesData then reads every provider row by row. Providers that depend on the current
 * point are filled only after that point has its column values. GetDataMembers separately lists
 * the column names a tabular source offers, and CheckFormulaProviderRecursion follows series
 * references to stop endless cycles.
 */
using System;
using System.Globalization;
using System.Collections;
using System.Data;
using System.Data.Common;
using GrapeCity.ActiveReports.Chart.Internal;

namespace GrapeCity.ActiveReports.Chart
{
	/// <summary>
	/// Rows of data to send to or receive from Series.Calculate(PointData[])
	/// </summary>
	[Serializable]
	sealed class PointData
	{
		object _xValue;
		/// <summary>
		/// The array reference is fixed, but its elements are written after construction:
		/// CalculateSeriesData keeps filling this same array once the PointData exists.
		/// </summary>
		readonly object[] _yValues;
		bool _isEmpty;

		public PointData(object xValue, object[] yValues)
		{
			this._xValue = xValue;
			this._yValues = yValues;
		}
		
		/// <summary>
		/// Calculated value for X axis
		/// </summary>
		public object XValue
		{
			get
			{
				return _xValue;
			}
			set
			{
				_xValue = value;
			}
		}

		/// <summary>
		/// Calculated values for Y axis
		/// </summary>
		public object[] YValues
		{
			get
			{
				return _yValues;
			}
		}

		/// <summary>
		/// Indicates if the point is empty or not
		/// </summary>
		public bool IsEmpty
		{
			get
			{
				return _isEmpty;
			}
			set
			{
				_isEmpty = value;
			}
		}
	}

	/// <summary>
	/// Helper class for manipulation with data bindings
	/// </summary>
	public static class BindingUtil
	{
		/// <summary>
		/// Each access creates a new parser, so parses never share parser state.
		/// </summary>
		private static ExpressionParser NewFormulaParser => new ExpressionParser();

		/// <summary>
		/// Checks data source for supporting
		/// </summary>
		/// <param name="dataSource">data source</param>
		public static void CheckDataSource(object dataSource)
		{
		}
		
		internal static PointData[] CalculateSeriesData(Series series, object dataSource)
		{
			// Uses the same source for both X and Y and takes the member strings from the series
			// itself.
			return CalculateSeriesData(series, dataSource, series.ValueMemberX, dataSource, series.ValueMembersY);
		}

		internal static PointData[] CalculateSeriesData(Series series, object xDataSource, string valueMemberX, object yDataSource, string valueMembersY)
		{
			// Series references are looked up by name in the parent collection, so a series that
			// has no SeriesCollection parent yields null instead of data.
			if (((IGraphItem)series).Parent as SeriesCollection == null)
			{
				return null;
			}

			var seriesCollection = (SeriesCollection)((IGraphItem)series).Parent;

			return CalculateSeriesData(series, seriesCollection, xDataSource, valueMemberX, yDataSource, valueMembersY);
		}
		
		/// <summary>
		/// Accepts exactly one top-level expression. A list such as "a, b" has two children and
		/// throws.
		/// </summary>
		internal static IDataCollection SingleFormula2DataProvider(string formula, object dataSource, SeriesCollection series)
		{
			ParseNode result = NewFormulaParser.Parse(formula);

			if (result.Childs.Count != 1)
			{
				throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, "Value should have exactly one expression, but was {0}", result.Childs.Count), "formula");
			}

			return ExpressionElement2DataProvider((ParseNode)result.Childs[0], dataSource, series);
		}
		
		/// <summary>
		/// The X provider may be null, in which case every XValue stays null unless no rows are
		/// produced at all.
		/// </summary>
		internal static PointData[] CalculateSeriesData(Series theSeries, SeriesCollection seriesCollection, object xDataSource, string valueMemberX, object yDataSource, string valueMembersY)
		{
			// Cleared before the empty-Y check, so a series with no Y members ends up with no
			// providers as well as null data.
			theSeries.DataProviders.Clear();
			if (string.IsNullOrEmpty(valueMembersY))
			{
				return null;
			}
			
			IDataCollection xDataProvider = null;
			ArrayList yDataProviders = new ArrayList();
			// Note the names cross over here: the out list allYDataProviders receives only the Y
			// providers in binding order, while yDataProviders receives those Y providers plus the
			// X provider at the end.
			xDataProvider = ParseDataProviders(valueMemberX, xDataSource, seriesCollection, valueMembersY, yDataSource, out var allYDataProviders, yDataProviders);
			theSeries.DataProviders.AddRange(yDataProviders);

			// The row count is the largest Count among all providers, X included. For example, a
			// 10-row column combined with a constant (Count 1) gives 10 rows, and the constant
			// repeats the same value for every index.
			int rowsCount = CalcRowsCountForProviders(yDataProviders);
			
			int yDataLength = allYDataProviders.Count;
			
			// Returns null when no formula providers exist. Otherwise one compiled engine serves
			// all of them and must be released after the loop.
			FormulaEngine formulaEvaluator = InitFormulaDataProviders(yDataProviders);

			PointData[] data = new PointData[rowsCount];
			for (int i = 0; i < rowsCount; i++)
			{
				// First pass: read only providers that do not depend on the current point, so the
				// point holds its plain column values before any point-based provider looks at it.
				object x = null;
				if (xDataProvider != null && !(xDataProvider is PointDataProvider))
				{
					x = xDataProvider[i];
				}
				object[] y = new object[yDataLength];
				for (int yIndex = 0; yIndex < yDataLength; yIndex++)
				{
					IDataCollection tmp = (IDataCollection)allYDataProviders[yIndex];
					if (!(tmp is PointDataProvider))
					{
						object tmpY = tmp[i];
						y[yIndex] = tmpY;
					}
				}
				// The same y array becomes the point's YValues, so later writes into y show up in
				// pData.
				var pData = new PointData(x, y);
				
				
				// Second pass for X: a point-based X binding such as "Y[0]" reads the Y value
				// stored in the first pass.
				if (xDataProvider != null && xDataProvider is PointDataProvider)
				{
					((PointDataProvider)xDataProvider).SetPointData(pData);
					pData.XValue = xDataProvider[i];
				}

				// Point-based Y providers run in index order. One that reads Y[k] sees the value
				// already replaced for k when k is a lower point-based index.
				for (int yIndex = 0; yIndex < yDataLength; yIndex++)
				{
					IDataCollection dataProv = (IDataCollection)allYDataProviders[yIndex];
					if (dataProv is PointDataProvider)
					{
						((PointDataProvider)dataProv).SetPointData(pData);
						object tmp = dataProv[i];
						y[yIndex] = tmp;
					}
				}
				data[i] = pData;
			}
			// Unprepare disposes the code provider created in Prepare.
			if (formulaEvaluator != null)
			{
				formulaEvaluator.Unprepare();
				formulaEvaluator =  null;
			}
			return data;
		}

		/// <summary>
		/// Collects only FormulaDataProvider entries. Prepare is called once, after every one of
		/// them has been bound to the shared engine.
		/// </summary>
		internal static FormulaEngine InitFormulaDataProviders(ArrayList allDataProviders)
		{
			ArrayList formulaDataProviders = new ArrayList();
			foreach (IDataCollection prov in allDataProviders){
				if (prov is FormulaDataProvider)
				{
					formulaDataProviders.Add(prov);
				}
			}

			FormulaEngine calcEngine = null;
			if (formulaDataProviders.Count > 0)
			{
				calcEngine = new CodeDomFormulaEngine(CalcEngines.VB);
			}

			foreach (FormulaDataProvider f in formulaDataProviders)
			{
				f.BindEvaluator(calcEngine);
			}

			if (calcEngine != null)
				calcEngine.Prepare();

			return calcEngine;
		}
		
		/// <summary>
		/// Y providers come out in the order the expressions appear in valueMembersY. Blank or
		/// whitespace-only members give no provider.
		/// </summary>
		internal static IDataCollection ParseDataProviders(string valueMemberX, object xDataSource, SeriesCollection series, string valueMembersY, object yDataSource, out ArrayList yDataProviders, ArrayList allDataProviders)
		{
			IDataCollection xDataProvider = null;
			if (valueMemberX != null && valueMemberX.Trim().Length > 0)
			{
				xDataProvider = SingleFormula2DataProvider(valueMemberX, xDataSource, series);
			}

			yDataProviders = new ArrayList();

			ParseNode yParseResult = null;
			if (valueMembersY != null && valueMembersY.Trim().Length > 0)
			{
				yParseResult = NewFormulaParser.Parse(valueMembersY);
			}

			// The parsed list is a chain: each node holds an expression, and the child right after
			// that expression, if any, holds the rest of the list.
			while (yParseResult != null)
			{
				ParseNode expression;
				int i = 0;
				do
				{
					// Skips leading children until the first node of type expression.
					expression = (ParseNode)yParseResult.Childs[i];
					i++;
				} while (expression.Type != "expression");
				if (i < yParseResult.Childs.Count)
				{
					yParseResult = (ParseNode)yParseResult.Childs[i];
				}
				else
				{
					yParseResult = null;
				}

				yDataProviders.Add(ExpressionElement2DataProvider(expression, yDataSource, series));
			}
			
			// The caller's list receives all Y providers first and the X provider last.
			allDataProviders.AddRange(yDataProviders);
			if (xDataProvider != null)
			{
				allDataProviders.Add(xDataProvider);
			}
			return xDataProvider;
		}
		
		/// <summary>
		/// Returns 0 for an empty list, giving an empty PointData array.
		/// </summary>
		internal static int CalcRowsCountForProviders(ArrayList dataProviders)
		{
			int rowsCount = 0;
			foreach (IDataCollection provider in dataProviders)
			{
				int providerCount = provider.Count;
				if (providerCount > rowsCount)
				{
					rowsCount = providerCount;
				}
			}
			return rowsCount;
		}

		/// <summary>
		/// Tries the cheapest form first. A single literal becomes a constant, a single recognised
		/// term becomes a direct provider, and anything else is compiled as a formula.
		/// </summary>
		static IDataCollection ExpressionElement2DataProvider(ParseNode expressionElement, object dataSource, SeriesCollection series)
		{
			if (expressionElement.Type != "expression")
			{
				throw new ArgumentException("expressionElement should be of Type expression", "expressionElement");
			}

			if (expressionElement.Childs.Count == 1)
			{
				var firstLevelTermElement = (ParseNode)expressionElement.Childs[0];
				IDataCollection simpleResult;
				if (firstLevelTermElement.Type == "term" && firstLevelTermElement.Childs.Count == 1)
				{
					var termElement = (ParseNode)firstLevelTermElement.Childs[0];
					if (termElement.Type == "str_const")
					{
						return new ConstantDataProvider(termElement.Value);
					}
					if (termElement.Type == "numerical")
					{
						// Numbers are parsed with the invariant culture, so "2.5" means two and a
						// half in any locale.
						return new ConstantDataProvider(double.Parse(termElement.Value, CultureInfo.InvariantCulture));
					}
				}
				// A single term that fails the direct-provider checks, such as a column name when
				// dataSource is null, falls through to the formula path.
				simpleResult = TryToGetSimpleDataProvider(firstLevelTermElement, dataSource, series);
				if (simpleResult != null)
				{
					return simpleResult;
				}
			}

			var formulaResult = new FormulaDataProvider();
			RecursiveWalkFormula(formulaResult, expressionElement, dataSource, series);
			// ToString runs after the walk has rewritten the tree, so the stored expression
			// contains the internalProviders(n)(i) references instead of the original terms.
			formulaResult.Expression = expressionElement.ToString();
			return formulaResult;
		}

		/// <summary>
		/// Mutates the parse tree in place. Each term that maps to a direct provider is registered
		/// with the formula and replaced by a leaf, and its children are not visited.
		/// </summary>
		static void RecursiveWalkFormula(FormulaDataProvider formulaDataProvider, ParseNode formulaElement, object dataSource, SeriesCollection series)
		{
			bool goFurther = true;
			if (formulaElement.Type == "term")
			{
				IDataCollection simpleDataProvider = TryToGetSimpleDataProvider(formulaElement, dataSource, series);
				if (simpleDataProvider != null)
				{
					goFurther = false;

					int providerId = formulaDataProvider.AddInternalDataProvider(simpleDataProvider);
					formulaElement.Type = "regenerated";
					formulaElement.Childs.Clear();
					// The text matches the parameters of the generated VB function
					// (internalProviders As ArrayList, i As Integer), so the compiled formula
					// indexes the registered provider at row i.
					formulaElement.Value = string.Format(CultureInfo.InvariantCulture, "internalProviders({0})(i)", providerId);
				}
			}

			if (goFurther)
			{
				foreach (ParseNode child in formulaElement.Childs)
				{
					RecursiveWalkFormula(formulaDataProvider, child, dataSource, series);
				}
			}
		}

		/// <summary>
		/// Patterns are tried in a fixed order, and names are compared exactly as written:
		/// sequence(a, b, c), X, name.X, Y[n], name.Y[n], then a plain id or xml element bound to
		/// the data source. Returns null when nothing matches.
		/// </summary>
		static IDataCollection TryToGetSimpleDataProvider(ParseNode termElement, object dataSource, SeriesCollection series)
		{
			//syntax 1: SEQUENCE(numStart, numEnd ,numStep) //numerical formula
			//simplification for X values
			if (termElement.Type == "term" && termElement.Childs.Count == 2)
			{
				var idElement = (ParseNode)termElement.Childs[0];
				if (idElement.Type == "id" && idElement.Value == "sequence")
				{
					var restElement = (ParseNode)termElement.Childs[1];
					if (restElement.Type == "addition_id_mod" && restElement.Childs.Count == 1)
					{
						var funcCallElement = (ParseNode)restElement.Childs[0];
						if (funcCallElement.Type == "func_call_mod" && funcCallElement.Childs.Count == 3)
						{
							var paramsListElement = (ParseNode)funcCallElement.Childs[1];
							if (paramsListElement.Type == "params_list")
							{
								//numerical
								double[] sequenceParams = ParseSequenceParams(paramsListElement);
								{
									// Only three numeric literals qualify. For example sequence(1,
									// 10, 1) gives 10 values 1..10, while sequence(1, n, 1)
									// returns null here and is handled as a formula instead.
									if (sequenceParams != null && sequenceParams.Length == 3)
									{
										return new SequenceDataProvider(sequenceParams[0], sequenceParams[1], sequenceParams[2]);
									}
								}
							}
						}
					}
				}
			}

			//Single X: "X"
			if (termElement.Type == "term" && termElement.Childs.Count == 1)
			{
				// A bare X is claimed here before the plain-list check, so it never binds to a
				// column named X.
				var idElement = (ParseNode)termElement.Childs[0];
				if (idElement.Type == "id" && idElement.Value == "X")
				{
					return new XValueDataProvider();
				}
			}

			//Series reference: series.X
			if (termElement.Type == "term" && termElement.Childs.Count == 2)
			{
				var seriesIdElement = (ParseNode)termElement.Childs[0];
				if (seriesIdElement.Type == "id")
				{
					string seriesName = seriesIdElement.Value;
					var restElement = (ParseNode)termElement.Childs[1];
					if (restElement.Type == "addition_id_mod" && restElement.Childs.Count == 1)
					{
						var restdelem = (ParseNode)restElement.Childs[0];
						if (restdelem.Type == "double_id_mod" && restdelem.Childs.Count == 2)
						{
							var xRef = (ParseNode)restdelem.Childs[1];
							if (xRef.Type == "id" && xRef.Value == "X")
							{
								// The lookup throws if no series with that name exists in the
								// collection.
								return new XSeriesDataProvider(lookupSeriesByName(seriesName, series));
							}
						}
					}
				}
			}

			//Current point's Y value at some index: "Y[0]"
			if (termElement.Type == "term" && termElement.Childs.Count == 2)
			{
				var seriesIdElement = (ParseNode)termElement.Childs[0];
				if (seriesIdElement.Type == "id" && seriesIdElement.Value == "Y")
				{
					var restElement = (ParseNode)termElement.Childs[1];
					if (restElement.Type == "addition_id_mod" && restElement.Childs.Count == 1)
					{
						var arrElement = (ParseNode)restElement.Childs[0];
						if (arrElement.Type == "indexed_id_mod" && arrElement.Childs.Count == 3)
						{
							var numericalElement = (ParseNode)arrElement.Childs[1];
							//numerical
							if (numericalElement.Type == "numerical")
							{
								// The index is taken as written and is not checked against the
								// number of Y values.
								int i = int.Parse(numericalElement.Value, CultureInfo.InvariantCulture);
								return new YValueDataProvider(i);
							}
						}
					}
				}
			}

			//Series' Y values at some index: series.Y[0]
			if (termElement.Type == "term" && termElement.Childs.Count == 2)
			{
				var seriesIdElement = (ParseNode)termElement.Childs[0];
				if (seriesIdElement.Type == "id")
				{
					string seriesName = seriesIdElement.Value;
					var restElement = (ParseNode)termElement.Childs[1];
					if (restElement.Type == "addition_id_mod" && restElement.Childs.Count == 1)
					{
						var restdElement = (ParseNode)restElement.Childs[0];
						if (restdElement.Type == "double_id_mod" && restdElement.Childs.Count == 3)
						{
							var yRef = (ParseNode)restdElement.Childs[1];
							if (yRef.Type == "id" && yRef.Value == "Y")
							{
								var arrElement = (ParseNode)restdElement.Childs[2];
								if (arrElement.Type == "addition_id_mod" && arrElement.Childs.Count == 1)
								{
									var arelem = (ParseNode)arrElement.Childs[0];
									if (arelem.Type == "indexed_id_mod" && arelem.Childs.Count == 3)
									{
										var numericalElement = (ParseNode)arelem.Childs[1];
										//numerical
										if (numericalElement.Type == "numerical")
										{
											int i = int.Parse(numericalElement.Value, CultureInfo.InvariantCulture);
											return new YSeriesDataProvider(lookupSeriesByName(seriesName, series), i);
										}
									}
								}
							}
						}
					}
				}
			}

			//Plain list
			if (termElement.Type == "term" && termElement.Childs.Count == 1)
			{
				var idElement = (ParseNode)termElement.Childs[0];
				string value = idElement.Value;
				if (idElement.Type == "id")
				{
					// With no data source, a plain name gives null instead of a column provider.
					if (dataSource == null)
					{
						return null;
					}
					return new ColumnDataProvider(dataSource, value);
				}
				if (idElement.Type == "xml")
				{
					if (dataSource == null)
					{
						return null;
					}
					return new XmlDataProvider(dataSource, value);
				}
			}

			return null;
		}

		private static Series lookupSeriesByName(string seriesName, SeriesCollection seriesCollection)
		{
			var s = seriesCollection[seriesName];
			if (s == null)
			{
				throw new InvalidOperationException("Can't find series named '" + seriesName + "'");
			}

			return s;
		}

		/// <summary>
		/// Returns null as soon as any parameter is not a single numeric literal, so a partly
		/// numeric list never becomes a sequence.
		/// </summary>
		static double[] ParseSequenceParams(ParseNode paramsListElement)
		{
			//numerical
			var result = paramsListElement;
			var valuesList = new ArrayList();
			while (result != null)
			{
				ParseNode expression;
				int i = 0;
				do
				{
					expression = (ParseNode)result.Childs[i];
					i++;
				} while (expression.Type != "expression");
				if (expression.Childs.Count == 1)
				{
					var term = (ParseNode)expression.Childs[0];
					if (term.Type == "term" && term.Childs.Count == 1)
					{
						var dataValue = (ParseNode)term.Childs[0];
						//numerical
						if (dataValue.Type == "numerical")
						{
							valuesList.Add(double.Parse(dataValue.Value, CultureInfo.InvariantCulture));
						}
						else
						{
							return null;
						}
					}
					else
					{
						return null;
					}
				}
				else
				{
					return null;
				}
				if (i < result.Childs.Count)
				{
					result = (ParseNode)result.Childs[i];
				}
				else
				{
					result = null;
				}
			}
			// ArrayList.ToArray with typeof(double) gives a double[] of all parsed values, in
			// order.
			return (double[])valuesList.ToArray(typeof(double));
		}

		/// <summary>
		/// Gets a collection of memebers for an tabular datasource
		/// </summary>
		/// <param name="dataSource">dataSource</param>
		/// <param name="forYValue"></param>
		/// <returns></returns>
		public static ArrayList GetDataMembers(object dataSource, bool forYValue)
		{
			// Unrecognised source types, and a DataSet with no tables, return this empty list.
			ArrayList memebers = new ArrayList();

			if (dataSource == null)
			{
				return memebers;
			}
			DataTable dataTable = null;
			if (dataSource is DataTable)
				dataTable = (DataTable)dataSource;
			else if (dataSource is DataView)
				dataTable = ((DataView)dataSource).Table;
			else if (dataSource is DataSet && ((DataSet)dataSource).Tables.Count > 0)
				dataTable = ((DataSet)dataSource).Tables[0];
			else if (dataSource is DbDataAdapter)
			{
				// FillSchema loads only the column schema, not rows, into a table that uses the
				// invariant locale.
				dataTable = new DataTable();
				// avoid CultureNotSupportedException
				dataTable.Locale = CultureInfo.InvariantCulture;
		
				dataTable = ((DbDataAdapter)dataSource).FillSchema(dataTable, SchemaType.Mapped);
			}
			else if (dataSource is IDataReader)
			{
				FillMembersFromReader(memebers, dataSource as IDataReader, forYValue);
			}
			else if (dataSource is IDbCommand)
			{
				// A command with no connection adds nothing. Any exception while opening or
				// reading is caught and discarded, and the list keeps what was added before it.
				IDbCommand cmd = (IDbCommand)dataSource;
				if (cmd.Connection != null)
				{
					try
					{
						if (cmd.Connection.State != ConnectionState.Open) 
						{
							cmd.Connection.Open();
						}
						// CommandBehavior.CloseConnection makes disposing the reader also close
						// the connection, including one this method just opened.
						using (IDataReader reader = cmd.ExecuteReader(CommandBehavior.CloseConnection))
						{
							FillMembersFromReader(memebers, reader, forYValue);
						}
					}
					catch
					{ }
				}
			}
			if (dataTable != null)
			{
				foreach (DataColumn column in dataTable.Columns)
				{
					// For Y bindings, string columns are left out. All other column types are
					// listed.
					if (forYValue)
					{
						if (column.DataType == typeof(string))
							continue;
					}
					memebers.Add(column.ColumnName);
				}
			}

			return memebers;
		}

		private static void FillMembersFromReader(IList members, IDataRecord reader, bool forYValue)
		{
			if (reader == null)
			{
				throw new ArgumentNullException("reader");
			}

			for (int i = 0; i < reader.FieldCount; i++)
			{
				if (forYValue)
				{
					if (reader.GetFieldType(i) == typeof(string)) continue;
				}
				string name = reader.GetName(i);
				// A reader that also implements IChartMemberNameProvider supplies its own display
				// name in place of the field name.
				if (reader is IChartMemberNameProvider)
					name = ((IChartMemberNameProvider)reader).GetName(i);
				members.Add(name);
			}
		}

		/// <summary>
		/// Throws once currentDepth equals maxDepth. Each hop into a referenced series passes
		/// currentDepth + 1, so nesting that keeps returning here ends in an exception.
		/// </summary>
		internal static void CheckFormulaProviderRecursion(ISharpGraph control, IDataCollection dataProvider, int maxDepth, int currentDepth)
		{
			if (currentDepth == maxDepth)
			{
				throw new ArgumentException("Series can't have recursive references");
			}
			ArrayList yDataProviders = new ArrayList();

			// A formula is checked through the providers it wraps. A direct series reference is
			// checked as itself, and any other provider has nothing to follow.
			if (dataProvider as FormulaDataProvider != null)
			{
				yDataProviders.AddRange(((FormulaDataProvider)dataProvider).InternalDataProviders);
			}
			else
			{
				if (!(dataProvider is SeriesDataProvider)) return;
				yDataProviders.Add(dataProvider);
			}

			foreach (IDataCollection tmp in yDataProviders)
			{
				var prov = tmp as SeriesDataProvider;
				if (prov != null)
				{
					prov.ReferencedSeries.checkDataBinding(control, currentDepth + 1);
				}
			}
		}
	}
}
