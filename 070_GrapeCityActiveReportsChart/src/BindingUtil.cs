/*
 * Turns a series' X and Y member strings into data providers and evaluates them row by row into
 * PointData arrays; it also lists the members available in a data source. Each Y expression, and X
 * if given, is parsed by ExpressionParser into one IIndexedList: a constant, a sequence, a
 * reference to the point being built or to another series, a column or XML path, or a
 * FormulaDataProvider whose text has simple terms rewritten as internal provider references. The
 * providers are stored on the series, and CheckFormulaProviderRecursion later follows them to
 * detect reference cycles.
 */
using System;
using System.Collections;
using System.Data;
using GrapeCity.ActiveReports.Chart.Axes;
using System.Globalization;
using System.Data.Common;

namespace GrapeCity.ActiveReports.Chart {
    /// <summary>
    /// Represents a binding utility class.
    /// </summary>
    public static class BindingUtil {

        /// <summary>
        /// Checks the provided data source. Every object is accepted.
        /// </summary>
        /// <param name="dataSource">Data source for checking.</param>
        public static void CheckDataSource(Object dataSource) {
            return;
        }

        /// <summary>
        /// Initaializes Formula parser object and returns it.
        /// </summary>
        private static ExpressionParser NewFormulaParser {
            get {
                // A new parser is created on every access, so no parser state carries from one
                // parse to the next.
                return new ExpressionParser();
            }
        }
        /// <summary>
        /// Matched by TrySequence in terms such as sequence(0, 10, 2); the X and Y names are
        /// matched by the self and foreign point reference checks.
        /// </summary>
        private const string SequenceFunctionName = "sequence";
        private const string XMemberName = "X";
        private const string YMemberName = "Y";

        internal static PointData[] CalculateSeriesData(Series series, Object dataSource) {
            // The same data source serves both the X member and the Y members.
            return CalculateSeriesData(series, dataSource, series.ValueMemberX, dataSource,
                                                             series.ValueMembersY);
        }

        internal static PointData[] CalculateSeriesData(Series series, Object xDataSource, string valueMemberX, Object yDataSource, string valueMembersY) {
            // Foreign series references are resolved by name through the parent collection, so a
            // series outside a SeriesCollection yields null.
            SeriesCollection seriesCollection = ((IGraphItem)series).Parent as SeriesCollection;
            if (seriesCollection == null) {
                return null;
            }

            return CalculateSeriesData(series, seriesCollection, xDataSource, valueMemberX, yDataSource, valueMembersY);
        }

        internal static IIndexedList SingleFormula2DataProvider(string formula, Object dataSource, SeriesCollection series) {
            // The root node must hold exactly one child, and that child must be an expression
            // node, otherwise ExpressionElement2DataProvider throws.
            ParseNode parsedValue = NewFormulaParser.Parse(formula);

            if (parsedValue.Childs.Count != 1) {
                throw new ArgumentException(String.Format(CultureInfo.CurrentCulture, "Value should have exactly one expression, but was {0}", parsedValue.Childs.Count), "formula");
            }

            return ExpressionElement2DataProvider((ParseNode)parsedValue.Childs[0], dataSource, series);
        }

        internal static PointData[] CalculateSeriesData(Series theSeries, SeriesCollection seriesCollection, Object xDataSource, string valueMemberX, Object yDataSource, string valueMembersY) {
            // Clearing first means a call that returns early leaves the series with no providers
            // from an earlier binding.
            theSeries.DataProviders.Clear();

            if (String.IsNullOrEmpty(valueMembersY)) {
                return null;
            }

            IIndexedList xDataProvider = null;
            ArrayList allDataProviders = new ArrayList();
            ArrayList yDataProviders;

            // yDataProviders comes back in the order the Y expressions appear; allDataProviders
            // receives the Y providers followed by X.
            xDataProvider = ParseDataProviders(valueMemberX, xDataSource, seriesCollection, valueMembersY,
                                      yDataSource, out yDataProviders, allDataProviders);

            theSeries.DataProviders.AddRange(allDataProviders);

            // The largest Count wins: a constant (Count 1) beside a 10-row column gives 10 rows,
            // with the constant repeated on each; sequence(0, 1, 0.25) beside it keeps extending,
            // so row 9 reads 2.25.
            int rowsCount = CalcRowsCountForProviders(allDataProviders);
            int yValueCount = yDataProviders.Count;

            FormulaEvaluator formulaEngine = InitFormulaDataProviders(allDataProviders);

            PointData[] result = new PointData[rowsCount];

            // Each row is built in two passes: providers indexed by row are read first, then
            // providers that read the new PointData itself.
            for (int i = 0; i < rowsCount; i++) {
                object xValue = null;
                // A point-based X provider cannot be read before the PointData exists, so X stays
                // null here and is filled in by ResolveReferenceValues.
                if (xDataProvider != null && !(xDataProvider is PointDataProvider)) {
                    xValue = xDataProvider[i];
                }

                object[] yValues = CalcSimpleYValues(yDataProviders, yValueCount, i);

                PointData data = new PointData(xValue, yValues);
                ResolveReferenceValues(xDataProvider, yDataProviders, yValueCount, i, data, yValues);
                result[i] = data;
            }

            // The engine is released only after every row has been evaluated.
            if (formulaEngine != null) {
                formulaEngine.Unprepare();
                formulaEngine = null;
            }

            return result;
        }

        /// <summary>
        /// Slots for point-based providers stay null here and are filled after the PointData is
        /// created.
        /// </summary>
        private static object[] CalcSimpleYValues(ArrayList yDataProviders, int yValueCount, int row) {
            object[] yValues = new object[yValueCount];
            for (int y = 0; y < yValueCount; y++) {
                IIndexedList yDataProvider = (IIndexedList)yDataProviders[y];

                if (!(yDataProvider is PointDataProvider)) {
                    object value = yDataProvider[row];

                    yValues[y] = value;
                }
            }
            return yValues;
        }

        /// <summary>
        /// X is resolved before any Y, and the Y values in list order, with each point provider
        /// first given this row's PointData to read from.
        /// </summary>
        private static void ResolveReferenceValues(IIndexedList xDataProvider, ArrayList yDataProviders, int yValueCount, int row, PointData data, object[] yValues) {
            if (xDataProvider != null && xDataProvider is PointDataProvider) {
                ((PointDataProvider)xDataProvider).SetPointData(data);

                data.XValue = xDataProvider[row];
            }

            for (int y = 0; y < yValueCount; y++) {
                IIndexedList yDataProvider = (IIndexedList)yDataProviders[y];

                if (yDataProvider is PointDataProvider) {
                    ((PointDataProvider)yDataProvider).SetPointData(data);

                    object value = yDataProvider[row];

                    yValues[y] = value;
                }
            }
        }

        /// <summary>
        /// Collects the FormulaDataProvider instances, passes each the engine to InitEngine, and
        /// returns that engine so the caller can call Unprepare when it is non-null.
        /// </summary>
        internal static FormulaEvaluator InitFormulaDataProviders(ArrayList allDataProviders) {
            ArrayList formulaProviders = new ArrayList();
            foreach (IIndexedList provider in allDataProviders) {
                FormulaDataProvider prov = provider as FormulaDataProvider;
                if (prov != null) {
                    formulaProviders.Add(prov);
                }
            }

            FormulaEvaluator formulaEngine = null;

            foreach (FormulaDataProvider provider in formulaProviders) {
                provider.InitEngine(formulaEngine);
            }

            if (formulaEngine != null) {
                formulaEngine.Prepare();
            }
            return formulaEngine;
        }


        internal static IIndexedList ParseDataProviders(string valueMemberX, Object xDataSource, SeriesCollection series, string valueMembersY, Object yDataSource, out ArrayList yDataProviders, ArrayList allDataProviders) {
            IIndexedList xDataProvider = null;
            // An X member that is null or only whitespace yields no X provider, and every row's X
            // then comes only from the loop's null default.
            if (valueMemberX != null && valueMemberX.Trim().Length > 0) {
                xDataProvider = SingleFormula2DataProvider(valueMemberX, xDataSource, series);
            }

            yDataProviders = new ArrayList();

            ParseNode yExpression = null;
            if (valueMembersY != null && valueMembersY.Trim().Length > 0) {
                yExpression = NewFormulaParser.Parse(valueMembersY);
            }

            // The Y list is scanned as a chain: the first expression child of the current node is
            // one Y item, and the child after it, if any, becomes the next node to scan.
            while (yExpression != null) {
                ParseNode yElement;
                int count = 0;
                do {
                    yElement = (ParseNode)yExpression.Childs[count];
                    count++;
                } while (yElement.Type != "expression");

                if (count < yExpression.Childs.Count) {
                    yExpression = (ParseNode)yExpression.Childs[count];
                }
                else {
                    yExpression = null;
                }

                yDataProviders.Add(ExpressionElement2DataProvider(yElement, yDataSource, series));
            }

            allDataProviders.AddRange(yDataProviders);

            if (xDataProvider != null) {
                allDataProviders.Add(xDataProvider);
            }

            return xDataProvider;
        }

        internal static int CalcRowsCountForProviders(ArrayList dataProviders) {
            int rowsCount = 0;
            foreach (IIndexedList dataProvider in dataProviders) {
                int rows = dataProvider.Count;
                if (rows > rowsCount) {
                    rowsCount = rows;
                }
            }
            return rowsCount;
        }

        /// <summary>
        /// Returns the cheapest provider that fits: a literal constant, then a simple term
        /// provider, and only then a formula.
        /// </summary>
        private static IIndexedList ExpressionElement2DataProvider(ParseNode expressionElement, Object dataSource, SeriesCollection series) {
            if (expressionElement.Type != "expression") {
                throw new ArgumentException("expressionElement should be of Type expression",
                                            "expressionElement");
            }

            if (expressionElement.Childs.Count == 1) {
                ParseNode t = (ParseNode)expressionElement.Childs[0];

                if (t.Type == "term" && t.Childs.Count == 1) {
                    ParseNode term = (ParseNode)t.Childs[0];
                    if (term.Type == "str_const") {
                        return new ConstantDataProvider(term.Value);
                    }
                    else if (term.Type == "numerical") {
                        // The number is parsed with the invariant culture, so "1.5" means one and
                        // a half whatever the current culture is.
                        return new ConstantDataProvider(Double.Parse(term.Value, CultureInfo.InvariantCulture));
                    }
                }

                IIndexedList dataEngineProvider = TryToGetSimpleDataProvider(t, dataSource, series);
                if (dataEngineProvider != null) {
                    return dataEngineProvider;
                }
            }

            // The walk rewrites the parse tree in place before ToString, so Expression contains
            // the internalProviders references rather than the original terms.
            FormulaDataProvider formulaDataProvider = new FormulaDataProvider();
            RecursiveWalkFormula(formulaDataProvider, expressionElement, dataSource, series);
            formulaDataProvider.Expression = expressionElement.ToString();

            return formulaDataProvider;
        }

        /// <summary>
        /// Replaces each term that a simple provider can serve with a text node indexing that
        /// provider, and does not descend into replaced terms.
        /// </summary>
        private static void RecursiveWalkFormula(FormulaDataProvider formulaDataProvider, ParseNode formulaElement, Object dataSource, SeriesCollection series) {
            bool needToWalkFurther = true;

            if (formulaElement.Type == "term") {
                IIndexedList dataEngineProvider = TryToGetSimpleDataProvider(formulaElement, dataSource, series);

                if (dataEngineProvider != null) {
                    needToWalkFurther = false;

                    int providerIndex = formulaDataProvider.AddInternalDataProvider(dataEngineProvider);

                    formulaElement.Type = "regenerated";
                    formulaElement.Childs.Clear();
                    // For example, the third registered provider, index 2, becomes
                    // internalProviders(2)(i).
                    formulaElement.Value = String.Format(CultureInfo.InvariantCulture, 
                        "internalProviders({0})(i)", providerIndex);
                }
            }

            if (needToWalkFurther) {
                foreach (ParseNode child in formulaElement.Childs) {
                    RecursiveWalkFormula(formulaDataProvider, child, dataSource, series);
                }
            }
        }

        private static ParseNode Child(ParseNode element, int index) {
            return (ParseNode)element.Childs[index];
        }

        private static bool IsNode(ParseNode element, String type, int childCount) {
            return element.Type == type && element.Childs.Count == childCount;
        }

        private static bool IsId(ParseNode element, String value) {
            return element.Type == "id" && element.Value == value;
        }

        /// <summary>
        /// The first non-null result wins, so a bare X is always the current point's X and never a
        /// column named X; only TryForeignX and TryForeignY can throw, when the named series is
        /// missing.
        /// </summary>
        private static IIndexedList TryToGetSimpleDataProvider(ParseNode termElement, Object dataSource, SeriesCollection series) {
            return
                TrySequence(termElement) ??
                TrySelfX(termElement) ??
                TryForeignX(termElement, series) ??
                TrySelfY(termElement) ??
                TryForeignY(termElement, series) ??
                TryColumn(termElement, dataSource);
        }

        /// <summary>
        /// Matches sequence(a, b, c); any other argument shape returns null, and the call is then
        /// handled as a general formula.
        /// </summary>
        private static IIndexedList TrySequence(ParseNode termElement) {
            if (!IsNode(termElement, "term", 2))
                return null;
            if (!IsId(Child(termElement, 0), SequenceFunctionName))
                return null;

            ParseNode sufixElement = Child(termElement, 1);
            if (!IsNode(sufixElement, "addition_id_mod", 1))
                return null;

            ParseNode funcCall = Child(sufixElement, 0);
            if (!IsNode(funcCall, "func_call_mod", 3))
                return null;

            ParseNode paramsList = Child(funcCall, 1);
            if (paramsList.Type != "params_list")
                return null;

            double[] paramArray = ParseSequenceParams(paramsList);
            // Exactly three numeric literals are required; sequence(0, 10, 2) yields 0, 2, ..., 10
            // with Count 6, and a zero step makes the constructor throw ArgumentException.
            if (paramArray == null || paramArray.Length != 3)
                return null;

            return new SequenceDataProvider(paramArray[0], paramArray[1], paramArray[2]);
        }

        /// <summary>
        /// Matches a term that is only the identifier X.
        /// </summary>
        private static IIndexedList TrySelfX(ParseNode termElement) {
            if (!IsNode(termElement, "term", 1))
                return null;
            if (!IsId(Child(termElement, 0), XMemberName))
                return null;

            return new XValueDataProvider();
        }

        /// <summary>
        /// Matches Name.X: a series name id followed by a double_id_mod whose second child is the
        /// identifier X.
        /// </summary>
        private static IIndexedList TryForeignX(ParseNode termElement, SeriesCollection series) {
            if (!IsNode(termElement, "term", 2))
                return null;

            ParseNode seriesNameElement = Child(termElement, 0);
            if (seriesNameElement.Type != "id")
                return null;

            ParseNode memberExprElement = Child(termElement, 1);
            if (!IsNode(memberExprElement, "addition_id_mod", 1))
                return null;

            ParseNode memberMod = Child(memberExprElement, 0);
            if (!IsNode(memberMod, "double_id_mod", 2))
                return null;

            ParseNode memberNameElement = Child(memberMod, 1);
            if (!IsId(memberNameElement, XMemberName))
                return null;

            return new ForeignXDataProvider(lookupSeriesByName(seriesNameElement.Value, series));
        }

        /// <summary>
        /// Matches Y(n) with a numeric literal index; a non-integer numeral makes Int32.Parse throw
        /// FormatException rather than return null.
        /// </summary>
        private static IIndexedList TrySelfY(ParseNode termElement) {
            if (!IsNode(termElement, "term", 2))
                return null;
            if (!IsId(Child(termElement, 0), YMemberName))
                return null;

            ParseNode indexExprElement = Child(termElement, 1);
            if (!IsNode(indexExprElement, "addition_id_mod", 1))
                return null;

            ParseNode indexMod = Child(indexExprElement, 0);
            if (!IsNode(indexMod, "indexed_id_mod", 3))
                return null;

            ParseNode indexElement = Child(indexMod, 1);
            if (indexElement.Type != "numerical")
                return null;

            return new YValueDataProvider(Int32.Parse(indexElement.Value, CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Matches Name.Y(n): the double_id_mod has three children, the second is Y and the third
        /// holds the indexed_id_mod with a numeric index.
        /// </summary>
        private static IIndexedList TryForeignY(ParseNode termElement, SeriesCollection series) {
            if (!IsNode(termElement, "term", 2))
                return null;

            ParseNode seriesNameElement = Child(termElement, 0);
            if (seriesNameElement.Type != "id")
                return null;

            ParseNode memberExprElement = Child(termElement, 1);
            if (!IsNode(memberExprElement, "addition_id_mod", 1))
                return null;

            ParseNode memberMod = Child(memberExprElement, 0);
            if (!IsNode(memberMod, "double_id_mod", 3))
                return null;

            if (!IsId(Child(memberMod, 1), YMemberName))
                return null;

            ParseNode indexExprElement = Child(memberMod, 2);
            if (!IsNode(indexExprElement, "addition_id_mod", 1))
                return null;

            ParseNode indexMod = Child(indexExprElement, 0);
            if (!IsNode(indexMod, "indexed_id_mod", 3))
                return null;

            ParseNode indexElement = Child(indexMod, 1);
            if (indexElement.Type != "numerical")
                return null;

            int index = Int32.Parse(indexElement.Value, CultureInfo.InvariantCulture);

            return new ForeignYDataProvider(lookupSeriesByName(seriesNameElement.Value, series), index);
        }

        /// <summary>
        /// Only single-child terms qualify, and without a data source the term is left to the
        /// formula path.
        /// </summary>
        private static IIndexedList TryColumn(ParseNode termElement, Object dataSource) {
            if (!IsNode(termElement, "term", 1))
                return null;

            ParseNode element = Child(termElement, 0);

            String columnName = element.Value;

            if (element.Type == "id") {
                if (dataSource == null) {
                    return null;
                }
                return new ColumnDataProvider( dataSource, columnName);
            }
            // either id as column name or xml as XPath
            else if (element.Type == "xml") {
                if ( dataSource == null )
                    return null;
                return new XmlDataProvider(dataSource, columnName);
            }

            return null;
        }

        /// <summary>
        /// Looks the series up by name in the collection and throws InvalidOperationException when
        /// the name is not found.
        /// </summary>
        private static Series lookupSeriesByName(String seriesName, SeriesCollection seriesCollection) {
            Series series = seriesCollection[seriesName];
            if (series == null) {
                throw new InvalidOperationException("Can't find series named '" + seriesName + "'");
            }

            return series;
        }
        /// <summary>
        /// Walks the parameter chain the same way ParseDataProviders walks the Y list; any
        /// parameter that is not a single numeric literal makes the whole result null.
        /// </summary>
        private static double[] ParseSequenceParams(ParseNode paramsListElement) {
            ParseNode el = paramsListElement;
            ArrayList arrayList = new ArrayList();

            while (el != null) {
                int index = 0;
                ParseNode expression;
                do {
                    expression = (ParseNode)el.Childs[index];
                    index++;
                } while (expression.Type != "expression");

                if (expression.Childs.Count == 1) {
                    ParseNode term = (ParseNode)expression.Childs[0];
                    if (term.Type == "term" && term.Childs.Count == 1) {
                        ParseNode number = (ParseNode)term.Childs[0];
                        if (number.Type == "numerical") {
                            arrayList.Add(Double.Parse(number.Value, CultureInfo.InvariantCulture));
                        }
                        else {
                            return null;
                        }
                    }
                    else {
                        return null;
                    }

                }
                else {
                    return null;
                }

                if (index < el.Childs.Count) {
                    el = (ParseNode)el.Childs[index];
                }
                else {
                    el = null;
                }
            }

            return (double[])arrayList.ToArray(typeof(double));
        }

        /// <summary>
        /// Retrives all data members for the given data source.
        /// </summary>
        /// <param name="dataSource">Data source to retrive data from.</param>
        /// <param name="forYValue">Determines whether to return only numeric data members(<c>true</c>) or all available data members(<c>false</c>).</param>
        /// <returns>A list of data members found in the data source.</returns>
        public static ArrayList GetDataMembers(Object dataSource,bool forYValue) {
            // A null source yields an empty list, as does a source of any type the switch does not
            // match.
            ArrayList members = new ArrayList();

           if (dataSource == null) {
                return members;
            }

            DataTable table = null;
            // Cases are tried in order, so the first matching type decides how members are read.
            switch (dataSource) {
                case DataTable dttable:
                    table = dttable;
                    break;
                case DataView view:
                    table = view.Table;
                    break;
                case DataSet set:
                    // Only the first table of a DataSet is examined; a DataSet with no tables
                    // yields no members.
                    if (set.Tables.Count > 0) {
                        table = set.Tables[0];
                    }
                    break;
                case DbDataAdapter adapter:
                    table = new DataTable();
                    table.Locale = CultureInfo.InvariantCulture;
                    // FillSchema loads the column schema without reading data rows.
                    table = adapter.FillSchema(table, SchemaType.Mapped);
                    break;
                case IDataReader reader:
                    FillMembersFromReader(members, reader, forYValue);
                    break;
                case IDbCommand command:
                    FillMembersFromCommand(members, command, forYValue);
                    break;
            }

            if (table != null) {
                foreach (DataColumn column in table.Columns) {
                    if (forYValue) {
                        // For Y values only String columns are excluded; numeric, date and other
                        // types are all listed.
                        if (column.DataType != typeof(String)) {
                            members.Add(column.ColumnName);
                        }
                    }
                    else {
                        members.Add(column.ColumnName);
                    }
                }
            }

            return members;
        }

        private static void FillMembersFromCommand(IList members, IDbCommand command, bool forYValue) {
            // Without a connection nothing is listed.
            if (command.Connection == null) {
                return;
            }
            // Locking the connection object keeps concurrent callers that share it from opening
            // and closing it underneath each other.
            lock (command.Connection) {
                // Any failure is swallowed, so members can end up empty or partly filled.
                try {
                    if (command.Connection.State != ConnectionState.Open) {
                        command.Connection.Open();
                    }

                    // CommandBehavior.CloseConnection closes the connection when the reader is
                    // disposed.
                    using (IDataReader reader = command.ExecuteReader(CommandBehavior.CloseConnection)) {
                        FillMembersFromReader(members, reader, forYValue);
                    }
                }
                catch {
                    // do nothing
                }
                finally {
                    // The connection is left closed in every case, including when it was already
                    // open on entry.
                    try {
                        command.Connection?.Close();
                    }
                    catch {
                        // do nothing
                    }                    
                }
            }
        }

        private static void FillMembersFromReader(IList members, IDataRecord reader, bool forYValue) {
            // Throws ArgumentNullException for a null reader.
            if (reader == null) {
                throw new ArgumentNullException("reader");
            }

            for (int i = 0; i < reader.FieldCount; i++) {
                if (forYValue) {
                    if (reader.GetFieldType(i) != typeof(String)) {
                        string fieldName = reader.GetName(i);

                        // A reader implementing IChartMemberNameProvider supplies its own display
                        // name in place of GetName.
                        if (reader is IChartMemberNameProvider) {
                            fieldName = ((IChartMemberNameProvider)reader).GetName(i);
                        }


                        members.Add(fieldName);
                    }
                }
                else {
                    string fieldName = reader.GetName(i);
                    if (reader is IChartMemberNameProvider) {
                        fieldName = ((IChartMemberNameProvider)reader).GetName(i);
                    }
                    members.Add(fieldName);
                }
            }
        }

        internal static void CheckFormulaProviderRecursion(ISharpGraph control, IIndexedList dataProvider, int maxDepth, int currentDepth) {
            // The depth check runs before the provider is inspected, so reaching maxDepth throws
            // even for a provider that references no series.
            if (currentDepth == maxDepth) {
                throw new ArgumentException("Series can't have recursive references");
            }

            ArrayList providersToCheck = new ArrayList();

            FormulaDataProvider formulaProvider = dataProvider as FormulaDataProvider;
            if (formulaProvider != null) {
                // A formula is checked through its internal providers, a series provider directly,
                // and any other provider ends the check.
                providersToCheck.AddRange(formulaProvider.InternalDataProviders);
            }
            else if (dataProvider is SeriesDataProvider) {
                providersToCheck.Add(dataProvider);
            }
            else {
                return;
            }

            foreach (IIndexedList provider in providersToCheck) {
                SeriesDataProvider seriesProvider = provider as SeriesDataProvider;
                if (seriesProvider != null) {
                    // Each referenced series is checked one level deeper, so depth grows along
                    // every chain of series references.
                    seriesProvider.ReferencedSeries.checkDataBinding(control, currentDepth + 1);
                }
            }
        }
    }
}
