/*
 * Models one node of a hierarchical plot as a point view that builds its whole subtree of child
 * point views when it is constructed, and exposes hierarchy data (depth, path, key, value,
 * percentages) read from its data model. Data labels and tooltips follow one path: take a custom
 * template from the point's option or build a default one from the detail fields and aggregate
 * encodings, parse it with the default template syntax engine, and evaluate it with a token proxy
 * and proxy agent that are handed this view. getTokenValue and _getDefaultFormat are the members
 * here that answer template tokens and their formats. Label and tooltip options are resolved from
 * the owning plot view on first read and cached, while traversal and selection queries recurse
 * through _children.
 */
using System;
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// _BaseHierarchicalPointView&lt;TOwnerView, TParentView&gt;
    /// </summary>
    public abstract class _BaseHierarchicalPointView<TOwnerView, TParentView> : _BasePointView<TOwnerView>
        , IHierarchicalPointView where TOwnerView : IHierarchicalPlotView where TParentView : IHierarchicalPointView
    {
        /// <summary>
        /// Cache behind the text property; it stays null until text is first read, and after that
        /// every read returns the same instance.
        /// </summary>
        private IDataLabelOption dataLabelOption;

        /// <summary>
        /// _parentPointView
        /// </summary>
        protected readonly TParentView _parentPointView;

        /// <summary>
        /// _BaseHierarchicalPointView constructor
        /// </summary>
        public _BaseHierarchicalPointView(TOwnerView ownerView, TParentView parentPointView, IBaseHierarchicalPointDataModel dataModel, IPointStyleBuilder pointStyleBuilder) : 
            base(ownerView, dataModel, pointStyleBuilder) {
            // The parent is stored before the children are built, so it is already set when
            // _createChildView runs for each child model.
            this._parentPointView = parentPointView;
            // Builds the subtree eagerly: each child view's own constructor builds its children in
            // turn, so the whole hierarchy under this node exists once the root is constructed.
            // _createChildView is called from this base constructor, before the derived class's
            // constructor body runs, so an override can rely only on its argument and on state set
            // by base constructors.
            this._children = this.__createChildrenView(dataModel);
        }

        /// <summary>
        /// _createChildView
        /// </summary>
        protected abstract IHierarchicalPointView _createChildView(IBaseHierarchicalPointDataModel dataModel);

        /// <summary>
        /// _createIdentityContent
        /// </summary>
        protected override string _createIdentityContent() {
            // Identity text is the detail field names down to this node's depth joined by ">", a
            // space, then the path joined by "/". For example, detail fields Region and City,
            // depth 2 and path East, Boston give "Region>City East/Boston", which is prefixed with
            // "point" and hashed. With no detail definition the text starts with the space.
            string content = this.__getDetailFields() + " " + this._getHierarchicalPointDataModel()._path().join("/");
            return _Util.HashCode("point" + content);
        }

        /// <summary>
        /// Creates one child view per child data model, in the model's order; a model with no
        /// children gives an empty list, not null.
        /// </summary>
        private List<IHierarchicalPointView> __createChildrenView(IBaseHierarchicalPointDataModel dataModel) {
            List<IHierarchicalPointView> views = new List<IHierarchicalPointView>();
            foreach (var x in dataModel.children) {
                views.push(this._createChildView(x));
            }
            return views;
        }

        private string __getDetailFields() {
            // Takes the first depth detail field names, so a depth 0 node gives an empty string,
            // and a depth 1 node gives only the first field's name.
            var detailDefinition = this._ownerView._getHierarchicalPlotDefinition()._detailDefinition();
            if (detailDefinition != null) {
                return detailDefinition._dataFieldDefinitions.slice(0, this._getHierarchicalPointDataModel()._depth()).map(x => x._dataField._name).join(">");
            }
            return "";
        }

        /// <summary>
        /// _getHierarchicalPointDataModel
        /// </summary>
        protected IBaseHierarchicalPointDataModel _getHierarchicalPointDataModel() {
            // Uses an "as" cast, so the result is null instead of an exception when the stored
            // data is not a hierarchical point model; the accessors below dereference it directly.
            return this._data() as IBaseHierarchicalPointDataModel;
        }

        /// <summary>
        /// _value
        /// </summary>
        public double? _value() {
            // Nullable, so a node whose model has no value passes null through unchanged.
            return this._getHierarchicalPointDataModel()._value();
        }

        /// <summary>
        /// text
        /// </summary>
        public override IDataLabelOption text {
            get {
                if (this.dataLabelOption == null) {
                    // Built once from the plot view's data point label option through the text
                    // definition's clone marker, then kept in dataLabelOption for later reads.
                    this.dataLabelOption = this._getPlotView()._textDefinition().dataLabelCloneMarker._cloneOf(
                        this._getPlotView()._dataPointDataLabelOption()
                        );
                }
                return this.dataLabelOption;
            }
        }

        /// <summary>
        /// tooltip
        /// </summary>
        public override IPlotConfigTooltipOption tooltip {
            get {
                if (this.___tooltipOption == null) {
                    // Same lazy pattern as text, using the shared tooltip clone marker over the
                    // plot view's data point tooltip option and caching the result in the
                    // inherited tooltip field.
                    this.___tooltipOption = _PlotConfigTooltipOptionCloneMarker._plotConfigTooltipOptionCloneMarker._cloneOf(
                        this._getPlotView()._dataPointTooltipOption());
                }
                return this.___tooltipOption;
            }
        }

        /// <summary>
        /// _createDataLabelContent
        /// </summary>
        protected override IDataLabelContent _createDataLabelContent() {
            var ownerView = this._ownerView;
            // Label content is driven by the plot's text encodings; when there are none, no
            // template is chosen and the point gets no label.
            var contentDefinitions = ownerView._getHierarchicalPlotDefinition()._encodingsDefinition._textEncodingDefinitions;
            string template = null;
            if (contentDefinitions != null && contentDefinitions.Count > 0)
            {
                // A custom template on the point's text option takes precedence; the default
                // template is built only when no custom one is set.
                template = this._customDataLabelTemplate();
                if (template == null)
                {
                    template = this._defaultDataLabelTemplate(contentDefinitions);
                }
            }
            // Covers both no template and an empty custom template, since an empty string is a
            // non-null template and stops the default from being built.
            if (string.IsNullOrEmpty(template))
            {
                return null;
            }

            var tokenSyntaxEngine = _TemplateSyntaxEngine._defaultSyntaxEngine();
            var templateSyntaxExpression = tokenSyntaxEngine.parse(template);
            var plugins = this._getDefinition()._plotConfigOption.plugins;
            var pluginCollection = this._getDefinition()._pluginCollection;
            // The token proxy gets this view, the text encodings and the owner's string
            // formatting, and the proxy agent also receives this view.
            var tokenProxy = new _HierarchicalPointViewTokenProxy(this, contentDefinitions, ownerView._stringFormatting(), this);
            var result = tokenSyntaxEngine.evaluate(templateSyntaxExpression, new _TemplateProxyAgent(tokenProxy, this, this), plugins, pluginCollection);
            // Evaluation output is split into label lines; empty output yields no label content,
            // matching the no-template case above.
            var lines = this._toLines(result);
            if (lines == null || lines.Count <= 0)
            {
                return null;
            }
            var content1 = new _DataLabelContent(lines, this);
            return content1;
        }

        /// <summary>
        /// _customDataLabelTemplate
        /// </summary>
        protected override string _customDataLabelTemplate() {
            var option = this.text;
            switch (option)
            {
                // The property pattern matches only when the option is non-null and its template
                // is non-null, so an empty string template is still returned.
                case {template: {}} textOption:
                    return textOption.template;
                default:
                    return null;
            }
        }

        /// <summary>
        /// _defaultDataLabelTemplate
        /// </summary> 
        protected override string _defaultDataLabelTemplate(List<IContentEncodingDefinition> contentDefinitions) {
            // Builds the label template from two parts: one token for this node's own detail
            // level, then one value section per aggregate text encoding whose field is not a
            // detail field. The parts are joined with "; ".
            var values = new List<string>();
            var keys = new List<string>();
            var plotDefinition = this._ownerView._getHierarchicalPlotDefinition();
            var detailDefinition = plotDefinition._detailDefinition();
            if (detailDefinition != null) {
                var detailDataFields = detailDefinition._dataFieldDefinitions;
                if (detailDataFields != null && detailDataFields.Count > 0) {
                    // Only levels above this node's depth have a value to show, because deeper
                    // detail fields belong to its descendants.
                    var level = this._getHierarchicalPointDataModel()._depth();
                    for (var index = 0; index < detailDataFields.Count; index++) {
                        var detailDataField = detailDataFields.get(index);
                        var token = "detailFields[" + index.ToString() + "]";
                        if (index < level) {
                            // Assigns a new list instead of appending, so when the loop ends only
                            // the deepest level below the depth remains. With three detail fields
                            // and depth 2, values holds only "{detailFields[1].value}".
                            values = new List<string>() { "{" + token + ".value}" };
                        }
                        // Every detail field name is recorded, even those deeper than this node,
                        // so an aggregate encoding on any detail field is left out below.
                        keys.push(detailDataField._dataField._name);
                    }
                }
            }
            foreach (var encodingDefinition in contentDefinitions) {
                if (encodingDefinition is IAggregateContentEncodingDefinition aggregateContentDefinition) {
                    var name = aggregateContentDefinition._dataFieldDefinition._dataField._name;
                    // Skips fields already shown or already added, which also stops the same
                    // aggregate field from appearing twice.
                    if (keys.some(x => x == name)) {
                        continue;
                    }
                    var format = aggregateContentDefinition._dataFieldDefinition._format;
                    // Passes false here, while the tooltip builder passes true for the same call.
                    values.push(_EscapedCharacterStringUtility.getTemplateValueSection(name, format, false));
                    keys.push(name);
                }
            }
            // Example: depth 1 with a Sales aggregate encoding gives "{detailFields[0].value}" and
            // the Sales section joined by "; ". An empty list gives an empty string, which
            // _createDataLabelContent treats as no label.
            return values.join("; ");
        }

        /// <summary>
        /// _createTooltipHtmlContent
        /// </summary>
        public override string _createTooltipHtmlContent(IPlotConfigTooltipOption option) {
            var plotDefinition = this._ownerView;
            // Tooltip content is driven by the tooltip encodings, not the text encodings used for
            // labels.
            var contentDefinitions = plotDefinition._getHierarchicalPlotDefinition()._encodingsDefinition._tooltipEncodingDefinitions;
            string template = null;
            if (contentDefinitions != null && contentDefinitions.Count > 0)
            {
                // The option passed in by the caller is the source of the custom template, not the
                // cached tooltip property.
                template = this._customTooltipTemplate(option);
                if (template == null)
                {
                    template = this._defaultTooltipTemplate(contentDefinitions);
                }
            }

            var tokenSyntaxEngine = _TemplateSyntaxEngine._defaultSyntaxEngine();
            // This path has no empty-template check and no null return, unlike the label path; the
            // template goes to parse as it is.
            var templateSyntaxExpression = tokenSyntaxEngine.parse(template);
            var plugins = this._getDefinition()._plotConfigOption.plugins;
            var pluginCollection = this._getDefinition()._pluginCollection;
            var tokenProxy = new _HierarchicalPointViewTokenProxy(this, contentDefinitions, this._ownerView._stringFormatting(), this);
            var result = tokenSyntaxEngine.evaluate(templateSyntaxExpression, new _TemplateProxyAgent(tokenProxy, this, this), plugins, pluginCollection);
            // Evaluation output is turned into HTML, where the label path turns it into lines.
            var htmlContent = this._toHtml(result);
            return htmlContent;
        }

        /// <summary>
        /// _defaultTooltipTemplate
        /// </summary>
        protected override string _defaultTooltipTemplate(List<IContentEncodingDefinition> contentDefinitions) {
            // Builds the tooltip template with one "name: value" entry per detail level above this
            // node's depth, then one value section per aggregate tooltip encoding whose field is
            // not a detail field. Entries are joined with newlines.
            var values = new List<string>();
            var keys = new List<string>();
            var plotDefinition = this._ownerView._getHierarchicalPlotDefinition();
            var detailDefinition = plotDefinition._detailDefinition();
            if (detailDefinition != null) {
                var detailDataFields = detailDefinition._dataFieldDefinitions;
                if (detailDataFields != null && detailDataFields.Count > 0) {
                    var level = this._getHierarchicalPointDataModel()._depth();
                    for (var index = 0; index < detailDataFields.Count; index++) {
                        var detailDataField = detailDataFields.get(index);
                        var token = "detailFields[" + index.ToString() + "]";
                        if (index < level) {
                            // Appends, so every ancestor level is listed. At depth 2 the entries
                            // are "{detailFields[0].name}: {detailFields[0].value}" and the same
                            // for index 1.
                            values.push("{" + token + ".name}: {" + token + ".value}");
                        }
                        keys.push(detailDataField._dataField._name);
                    }
                }
            }
            foreach (var encodingDefinition in contentDefinitions) {
                if (encodingDefinition is IAggregateContentEncodingDefinition aggregateContentDefinition) {
                    var name = aggregateContentDefinition._dataFieldDefinition._dataField._name;
                    // All detail field names were recorded above, even those deeper than this
                    // node, so an aggregate encoding on any detail field is skipped, as are
                    // repeats.
                    if (keys.some(x => x == name)) {
                        continue;
                    }
                    var format = aggregateContentDefinition._dataFieldDefinition._format;
                    values.push(_EscapedCharacterStringUtility.getTemplateValueSection(name, format, true));
                    keys.push(name);
                }
            }
            return values.join("\n");
        }

        /// <summary>
        /// parent
        /// </summary>
        public override IViewModel parent {
            get {
                // A top-level point has no parent point view and reports its plot view as its
                // parent.
                return this._parentPointView == null ? this._getPlotView() : this._parentPointView as IViewModel;
            }
        }

        /// <summary>
        /// valueDefinition
        /// </summary>
        public string valueDefinition {
            get {
                // Reads the value definition from this node's data model, not from the plot's
                // value definition used by the valueField token.
                return this._getHierarchicalPointDataModel()._valueDefinition();
            }
        }

        /// <summary>
        /// detail
        /// </summary>
        public DataValueType detail {
            get {
                // Same key as _key(), exposed as the public detail property.
                return this._getHierarchicalPointDataModel().key;
            }
        }

        /// <summary>
        /// name
        /// </summary>
        public string name {
            get {
                return this._getName();
            }
        }

        /// <summary>
        /// depth
        /// </summary>
        public int depth {
            get {
                return this._getHierarchicalPointDataModel()._depth();
            }
        }

        /// <summary>
        /// value
        /// </summary>
        public double? value {
            get {
                return this._value();
            }
        }

        /// <summary>
        /// children
        /// </summary>
        public List<IHierarchicalPointModel> children {
            get {
                // Converts each child view to its point model and drops children with no model, so
                // this list can be shorter than _children.
                return this._children.map(_HierarchicalViewModelUtility._toHierarchicalPointModel).filter(x => x != null);
            }
        }

        /// <summary>
        /// _getHierarchicalPlotView
        /// </summary>
        public IHierarchicalPlotView _getHierarchicalPlotView() {
            // The owner view already is the hierarchical plot view, so it is returned without a
            // cast; _getPlotView returns the same object.
            return this._ownerView;
        }

        /// <summary>
        /// _getName
        /// </summary>
        public string _getName() {
            return this._getHierarchicalPointDataModel()._name();
        }

        /// <summary>
        /// _traverseHierarchicalChildView
        /// </summary>
        public void _traverseHierarchicalChildView<TContext>(ITraverseViewCallBack<IHierarchicalPointView, TContext> callback, TContext context) {
            // Visits only direct children, not this node or deeper descendants.
            foreach (var child in this._children) {
                callback(child, context);
            }
        }

        /// <summary>
        /// _traverseHierarchicalPointView
        /// </summary>
        public void _traverseHierarchicalPointView<TContext>(ITraverseViewCallBack<IHierarchicalPointView, TContext> callback, TContext context) {
            // Pre-order depth-first traversal: this node first, then each child's whole subtree in
            // list order, with the same context passed everywhere.
            callback(this, context);
            foreach (var child in this._children) {
                child._traverseHierarchicalPointView(callback, context);
            }
        }

        /// <summary>
        /// has selecting point in group
        /// </summary>
        public bool _hasSelectedPointView() {
            // Checks this node first and then children depth-first, returning at the first
            // selected node, so a selected leaf makes all its ancestors report true.
            if (this._isSelected()) {
                return true;
            }
            foreach (var child in this._children) {
                if (child._hasSelectedPointView()) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// _children
        /// </summary>
        public List<IHierarchicalPointView> _children { get; private set; }

        /// <summary>
        /// _depth
        /// </summary>
        public int _depth() {
            // Same value as the depth property, read from the data model on every call.
            return this._getHierarchicalPointDataModel()._depth();
        }
        /// <summary>
        /// _path
        /// </summary>
        public List<string> _path() {
            return this._getHierarchicalPointDataModel()._path();
        }

        /// <summary>
        /// _key
        /// </summary>
        public DataValueType _key() {
            return this._getHierarchicalPointDataModel().key;
        }

        /// <summary>
        /// _percentageDetail
        /// </summary>
        public double _percentageDetail() {
            // The percentage accessors pass through the data model's values; they are what the
            // PercentageDetail, PercentageLevel and PercentagePlot tokens show.
            return this._getHierarchicalPointDataModel()._percentageDetail();
        }

        /// <summary>
        /// _percentageLevel
        /// </summary>
        public double _percentageLevel() {
            return this._getHierarchicalPointDataModel()._percentageLevel();
        }

        /// <summary>
        /// _percentagePlot
        /// </summary>
        public double _percentagePlot() {
            return this._getHierarchicalPointDataModel()._percentagePlot();
        }

        /// <summary>
        /// _getPlotView
        /// </summary>
        public override IPlotView _getPlotView() {
            return this._ownerView;
        }

        /// <summary>
        /// _getDefaultFormat
        /// </summary>
        public string _getDefaultFormat(ISyntaxExpression syntaxExpression) {
            string token;
            // A token expression gives its token name; any other expression is matched by its raw
            // syntax text.
            if (syntaxExpression is ITokenSyntaxExpression tokenExpression) {
                token = tokenExpression.token;
            } else {
                token = syntaxExpression.syntaxExpression;
            }
            // Only the three percentage tokens get a default format, the number default from the
            // owner's string formatting with true as its second argument; every other token gets
            // null here.
            switch (token){
                case "PercentageDetail":
                case "PercentageLevel":
                case "PercentagePlot":
                    var ownerView = this._ownerView;
                    var x = ownerView._stringFormatting().defaultFormat(DataType.Number, true);
                    return x;
            }
            return null;
        }

        /// <summary>
        /// _getDefaultFormatType
        /// </summary>
        public string _getDefaultFormatType() {
            // Always null for this view.
            return null;
        }

        /// <summary>
        /// _getStringFormatting
        /// </summary>
        public IStringFormatting _getStringFormatting() {
            var ownerView = this._ownerView;
            return ownerView._stringFormatting();
        }

        /// <summary>
        /// "value" gives this node's detail percentage and "name" gives the literal token name; any
        /// other path gives null. The two sibling methods below follow the same scheme for level
        /// and plot percentages.
        /// </summary>
        private IValue _getPercentageDetailValue(string path) {
            switch (path) {
                case "value":
                    var detailValue = (DataValueType)this._percentageDetail();
                    var ownerView2 = this._ownerView;
                    return new _DataValueInfo(detailValue, ownerView2._stringFormatting());
                case "name":
                    var plagValue = (DataValueType)"PercentageDetail";
                    var ownerView = this._ownerView;
                    return new _DataValueInfo(plagValue, ownerView._stringFormatting());
                default:
                    return null;
            }
        }

        private IValue _getPercentageLevelValue(string path) {
            switch (path) {
                case "value":
                    var detailValue = (DataValueType)this._percentageLevel();
                    var ownerView2 = this._ownerView;
                    return new _DataValueInfo(detailValue, ownerView2._stringFormatting());
                case "name":
                    var plagValue = (DataValueType)"PercentageLevel";
                    var ownerView = this._ownerView;
                    return new _DataValueInfo(plagValue, ownerView._stringFormatting());
                default:
                    return null;
            }
        }

        private IValue _getPercentagePlotValue(string path) {
            switch (path) {
                case "value":
                    var detailValue = (DataValueType)this._percentagePlot();
                    var ownerView2 = this._ownerView;
                    return new _DataValueInfo(detailValue, ownerView2._stringFormatting());
                case "name":
                    var plagValue = (DataValueType)"PercentagePlot";
                    var ownerView = this._ownerView;
                    return new _DataValueInfo(plagValue, ownerView._stringFormatting());
                default:
                    return null;
            }
        }

        private IValue _getValueFieldValue(string path) {
            // The plot-level value definition is read before the path is known, so every path of
            // the valueField token goes through it.
            var valueDefinition = this._ownerView._getHierarchicalPlotDefinition()._valueDefinition();
            switch (path)
            {
                case "name":
                    var fieldName = valueDefinition._getDataFieldDefinition()._dataField._name;
                    if (fieldName == null) {
                        return null;
                    }
                    return new _DataValueInfo((DataValueType)fieldName, this._ownerView._stringFormatting());
                case "value":
                    // The value is computed by aggregating the value field with the plot's
                    // aggregate; a null result means no token value, not a zero.
                    DataValueType aggregateValue = this._getAggregateValue(valueDefinition._getDataFieldDefinition()._dataField, valueDefinition._getAggregate(), null);
                    if (aggregateValue == null) {
                        return null;
                    }
                    return new _DataValueInfo(aggregateValue, this._ownerView._stringFormatting());
                case "aggregate":
                    Aggregate? aggregate = valueDefinition._getAggregate();
                    if (!aggregate.HasValue) {
                        return null;
                    }
                    // Turns the aggregate enum into its template string; no aggregate or no string
                    // form gives null.
                    string templateTokenValue = _CastExtension.toAggregateString(aggregate.Value);
                    if (templateTokenValue == null) {
                        return null;
                    }
                    return new _DataValueInfo((DataValueType)templateTokenValue, this._ownerView._stringFormatting());
            }
            return null;
        }

        /// <summary>
        /// Answers detailFields tokens. With an index, only levels above this node's depth are
        /// allowed; without one, the node's own deepest level is used.
        /// </summary>
        private IValue _getDetailValue(string path, double? index) {
            var hierarchicalDetailDefinition = this._ownerView._getHierarchicalPlotDefinition()._detailDefinition();
            if (hierarchicalDetailDefinition == null) {
                return null;
            }
            var detailDataFields = hierarchicalDetailDefinition._dataFieldDefinitions;
            if (detailDataFields == null || detailDataFields.Count <= 0) {
                return null;
            }
            var level = this._depth();
            // A depth 0 node has no detail level of its own, so every detailFields token is null
            // for it.
            if (level <= 0) {
                return null;
            }
            IDataFieldDefinition definition = null;
            if (index.HasValue) {
                // Example: depth 2 with index 1 uses the second detail field, index 2 or more
                // gives null, and no index also picks the field at depth - 1 = 1.
                if (index < level) {
                    definition = detailDataFields.get(index);
                }
            } else {
                definition = detailDataFields.get(level - 1);
            }
            if (definition == null) {
                return null;
            }
            switch (path) {
                case "name":
                    // The name comes from the field definition's label, not the data field name
                    // used in the default templates' key lists.
                    string templateTokenValue = definition._label;
                    if (templateTokenValue == null) {
                        return null;
                    }
                    return new _DataValueInfo((DataValueType)templateTokenValue, this._ownerView._stringFormatting());
                case "value":
                    // The detail value is read with the List aggregate, not with the plot's value
                    // aggregate.
                    DataValueType detailValue = this._getAggregateValue(definition._dataField, Aggregate.List, null);
                    if (detailValue == null) {
                        return null;
                    }
                    return new _DataValueInfo(detailValue, this._ownerView._stringFormatting());
            }
            return null;
        }

        /// <summary>
        /// getTokenValue
        /// </summary>
        public IValue getTokenValue(string token, string path, double? index) {
            // Dispatches on the token name and hands the path, and for detailFields the index, to
            // a helper. A null or unknown token gives null.
            switch (token) {
                case null:
                    return null;
                case "PercentageDetail":
                    return this._getPercentageDetailValue(path);
                case "PercentageLevel":
                    return this._getPercentageLevelValue(path);
                case "PercentagePlot":
                    return this._getPercentagePlotValue(path);
                case "valueField":
                    return this._getValueFieldValue(path);
                case "detailFields":
                    return this._getDetailValue(path, index);
            }
            return null;
        }

        /// <summary>
        /// getIdentifierValue
        /// </summary>
        public object getIdentifierValue(string identifier) {
            // Identifier lookup is handled by the shared point view identifier proxy utility,
            // passing this view.
            return _PointViewIdentifierProxyUtility.getIdentifierValue(this, identifier);
        }

        /// <summary>
        /// queryInterface
        /// </summary>
        public override IQueryInterface queryInterface(string name) {
            // Both hierarchical interface names resolve to this instance; any other name falls
            // through to the base point view.
            switch (name) {
                case "IHierarchicalPointView":
                case "IHierarchicalPointModel":
                    return this;
            }
            return base.queryInterface(name);
        }
    }
}
