/*
 * Builds a tree of point views for a hierarchical plot, one view per data-model node, and renders
 * each point's data label and tooltip through the template syntax engine. The constructor stores
 * the parent and then asks the subclass to create one child view per data-model child, so a
 * point's subtree is built while the point itself is constructed. Label and tooltip text come
 * either from a custom template on the cloned option or from a default template built from the
 * detail fields up to this point's depth plus the aggregate value encodings. While a template is
 * evaluated, the view resolves tokens such as valueField, detailFields and the three percentage
 * tokens through getTokenValue, reading values from the hierarchical data model and the owner
 * plot's definition.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using GrapeCity.DataVisualization.Options;
    using GrapeCity.DataVisualization.TypeScript;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Provide the view of a hierarchical point.
    /// </summary>
    public abstract class _BaseHierarchicalPointView<TOwnerView, TParentView> :
        _BasePointView<TOwnerView>,
        IHierarchicalPointView, ITemplateProxy, ITokenProxy, IIdentifierProxy, ITextFormatProxy
        where TOwnerView : IHierarchicalPlotView
        where TParentView : IHierarchicalPointView
    {
        /// <summary>
        /// Lazily filled cache for the text getter, so the plot's data-label option is cloned at
        /// most once per point view.
        /// </summary>
        private GrapeCity.DataVisualization.Options.IDataLabelOption _dataLabel;
        /// <summary>
        /// Provide the parent view.
        /// </summary>
        protected readonly TParentView _parentPointView;
        /// <summary>
        /// Backing store for _children; the constructor fills it once with the views built from the
        /// data model's children.
        /// </summary>
        private System.Collections.Generic.List<IHierarchicalPointView> _ChildrenField;

        /// <summary>
        /// Create the view of a child point.
        /// </summary>
        /// <param name="dataModel"></param>
        /// <returns></returns>
        protected abstract IHierarchicalPointView _createChildView(IBaseHierarchicalPointDataModel dataModel);
        
        /// <summary>
        /// Initialize an instance of <see cref="_BaseHierarchicalPointView{TOwnerView, TParentView}"/> with the specified parameters.
        /// </summary>
        /// <param name="ownerView"></param>
        /// <param name="parentPointView"></param>
        /// <param name="dataModel"></param>
        /// <param name="pointStyleBuilder"></param>
        public _BaseHierarchicalPointView(TOwnerView ownerView, TParentView parentPointView, IBaseHierarchicalPointDataModel dataModel, IPointStyleBuilder pointStyleBuilder)
            : base(ownerView, dataModel, pointStyleBuilder)
        {
            // The parent must be assigned before the children are created, because
            // _createChildView runs from this constructor and may read the parent chain of the new
            // children's parent.
            this._parentPointView = parentPointView;

            // _createChildView is an override called from this base constructor, so it runs before
            // the body of the derived constructor; overrides must not depend on state that the
            // derived constructor sets.
            this._children = this._createChildren(dataModel);

        }

        /// <summary>
        /// Create the identity content of this view.
        /// </summary>
        /// <returns></returns>
        protected override string _createIdentityContent()
        {
            // Combines the detail-field names up to this depth with the node's path values. For
            // example, detail fields Region, Country, City at depth 2 with path Europe, France
            // give "Region>Country Europe/France", so points at different levels or under
            // different branches get different content.
            var path = this._createPointIdentifier() + " " + this._getHierarchicalPointDataModel()._path().join("/");
            // The "point" prefix is hashed together with the path, so the identity is a hash of
            // the string and not the readable path.
            return _Util.HashCode("point" + path);
        }
        /// <summary>
        /// Creates one child view per data-model child, in the data model's order; a node with no
        /// children gets an empty list, not null.
        /// </summary>
        private System.Collections.Generic.List<IHierarchicalPointView> _createChildren(IBaseHierarchicalPointDataModel dataModel)
        {            
            System.Collections.Generic.List<IHierarchicalPointView> children = new System.Collections.Generic.List<IHierarchicalPointView>();
            foreach (var child in dataModel.children)
            {
                children.push(this._createChildView(child));
            }
            return children;

        }
        
        /// <summary>
        /// Returns the names of the detail fields that this point's depth covers, joined with
        /// "&gt;", or an empty string when the plot has no detail definition.
        /// </summary>
        private string _createPointIdentifier()
        {

            // The detail definition comes from the owner plot, so every point in the plot shares
            // the same list of detail fields.
            var detailDefinition = this._ownerView._getHierarchicalPlotDefinition()._detailDefinition();
            if (detailDefinition != null)
            {
                // slice(0, depth) keeps the first depth fields. Depth 0 gives an empty slice and
                // an empty string, and a depth larger than the field count keeps all fields.
                return detailDefinition._dataFieldDefinitions
                    .slice(0, _getHierarchicalPointDataModel()._depth())
                    .map(a => a._dataField._name)
                    .join(">");
            }
            return "";
        }
        /// <summary>
        /// Provide the typed-data model of <see cref="_DataModelBaseView{TDataModel}.dataModel"/>.
        /// </summary>
        /// <returns></returns>
        protected IBaseHierarchicalPointDataModel _getHierarchicalPointDataModel()
        {
            // The cast with as yields null if the stored data is not a hierarchical point model;
            // every hierarchical accessor below depends on this returning a model.
            return this._data() as IBaseHierarchicalPointDataModel;
        }
        /// <summary>
        /// Provide value of the current hierarchical point.
        /// </summary>
        /// <returns></returns>
        public double? _value()
        {
            // Passes the data model's value through unchanged; null means the node has no value.
            return _getHierarchicalPointDataModel()._value();
        }
        /// <summary>
        ///  Provide text option for the current hierarchical point.
        ///  It's the clone of _ownerView.plotDefinition.dataLabelOption, and add support for data point    
        /// </summary>
        public override GrapeCity.DataVisualization.Options.IDataLabelOption text
        {
            get
            {
                // The clone is made on first access and then reused, so changes to the plot's
                // data-label option after that access do not reach this point.
                if (this._dataLabel == null)
                {             
                    // Clones the plot view's per-data-point data-label option with the text
                    // definition's clone marker, giving each point its own option object.
                    this._dataLabel = this._getPlotView()._textDefinition().dataLabelCloneMarker._cloneOf(this._getPlotView()._dataPointDataLabelOption());
                }

                return this._dataLabel;
            }
        }
        /// <summary>
        /// Provide tooltip option for the current hierarchical point.
        /// It's the clone of _ownerView.plotDefinition.tooltipOption, and addthe support for data point.
        /// </summary>
        /// <returns></returns>
        public override GrapeCity.DataVisualization.Options.IPlotConfigTooltipOption tooltip
        {
            get
            {

                // Same lazy pattern as text: the per-point tooltip option is cloned from the
                // plot's data-point tooltip option on first access and then reused.
                if (this.___tooltipOption == null)
                {
                    this.___tooltipOption = _PlotConfigTooltipOptionCloneMarker._plotConfigTooltipOptionCloneMarker._cloneOf(this._getPlotView()._dataPointTooltipOption());
                }

                return this.___tooltipOption;

            }
        }
        /// <summary>
        /// Create the information of data label of the current hierarchical poin.
        /// </summary>
        /// <returns></returns>
        protected override IDataLabelContent _createDataLabelContent()
        {
            // Text encodings decide whether a label is produced at all: with a null or empty list
            // the template stays null and the method returns null.
            var plotDefinition = this._ownerView._getHierarchicalPlotDefinition();
            var contentDefinitions = plotDefinition._encodingsDefinition._textEncodingDefinitions;
            string template = null;

            if (contentDefinitions != null)
            {
                if (contentDefinitions.Count > 0)
                {
                    // A template set on this point's text option takes precedence; the default
                    // template is built only when none is set.
                    template = this._customDataLabelTemplate();
                    if (template == null)
                    {
                        template = this._defaultDataLabelTemplate(contentDefinitions);
                    }
                }
            }

            // An empty custom template counts as set, so it suppresses the default template and
            // results in no label.
            if (template != null && template != "")
            {
                var syntaxEngine = GrapeCity.DataVisualization.Chart._TemplateSyntaxEngine._defaultSyntaxEngine();
                var syntaxExpression = syntaxEngine.parse(template);
                var plugins = this._getDefinition()._plotConfigOption.plugins;
                var pluginCollection = this._getDefinition()._pluginCollection;
                // The token proxy receives this view as the token source and as the formatting
                // source, so template tokens resolve through getTokenValue and _getDefaultFormat
                // below.
                var tokenAgentProxy = new GrapeCity.DataVisualization.Chart._HierarchicalPointViewTokenProxy(this, contentDefinitions, this._ownerView._stringFormatting(), this);
                var txt = syntaxEngine.evaluate(syntaxExpression, new _TemplateProxyAgent(tokenAgentProxy, this, this), plugins, pluginCollection);
                // The evaluated text is split into lines; when no lines remain the point gets no
                // label content (null).
                var lines = this._toLines(txt);
                if (lines != null && lines.Count > 0)
                {
                    return new _DataLabelContent(lines, this);
                }
            }
            return null;
        }
        /// <summary>
        /// Provide data label template of this  this hierarchical point.
        /// </summary>
        /// <returns></returns>
        protected override string _customDataLabelTemplate()
        {
            // Reads through the text getter, so the first call here also triggers the cloning of
            // the option.
            var text = this.text;
            if (text != null)
            {
                if (text.template != null)
                {
                    return text.template;
                }
            }
            return null;
        }
        /// <summary>
        /// Provide default data label template of the current hierarchical point and its description.
        /// </summary>
        /// <returns></returns>
        protected override string _defaultDataLabelTemplate(System.Collections.Generic.List<IContentEncodingDefinition> contentDefinitions)
        {
            // Collects template sections for the label; encodings holds the field names already
            // covered, used to skip duplicate value sections.
            var contents = new List<string>();
            var encodings = new List<string>();
            var hierarchicalDetail = this._ownerView._getHierarchicalPlotDefinition()._detailDefinition();
            if (hierarchicalDetail != null)
            {
                var detailFields = hierarchicalDetail._dataFieldDefinitions;

                if (detailFields != null && detailFields.Count > 0)
                {
                    // Only detail fields with an index below this point's depth contribute a value
                    // section.
                    int count = this._getHierarchicalPointDataModel()._depth();
                    for (var i = 0; i < detailFields.Count; i++)
                    {
                        var fieldDefinition = detailFields.get(i);
                        var encoding = "detailFields[" + i.toString() + "]";
                        if (i < count)
                        {
                            // The list is replaced on each qualifying index, so only the deepest
                            // field within the depth remains. With three detail fields at depth 2,
                            // contents becomes just "{detailFields[1].value}".
                            contents = new List<string>() { "{" + encoding + ".value}" };
                        }
                        // Every detail field name is recorded, including those deeper than this
                        // point, so an aggregate encoding on any detail field is skipped below.
                        encodings.push(fieldDefinition._dataField._name);
                    }
                }
            }

            foreach (var content in contentDefinitions)
            {
                // Only aggregate encodings add a value section; other encoding kinds are ignored
                // here.
                if (content is IAggregateContentEncodingDefinition cde)
                {
                    var valueDefinition = cde._dataFieldDefinition._dataField._name;
                    var tempName = valueDefinition;

                    // Skips a field whose name is already recorded, which removes detail-field
                    // overlaps and repeated aggregate encodings of the same field.
                    if (encodings.some(a => a == tempName))
                    {
                        continue;
                    }

                    var format = cde._dataFieldDefinition._format;
                    // Adds a value section with the field's format, passing false where the
                    // tooltip version passes true.
                    contents.push(_EscapedCharacterStringUtility.getTemplateValueSection(valueDefinition, format, false));
                    encodings.push(tempName);
                }
            }
            // Sections are joined with "; " so the default label stays on one line.
            return contents.join("; ");
        }
        /// <summary>
        /// Create the information of tooltip of the current hierarchical point.
        /// </summary>
        /// <param name="option"></param>
        /// <returns></returns>
        public override string _createTooltipHtmlContent(GrapeCity.DataVisualization.Options.IPlotConfigTooltipOption option)
        {
            var plotDefinition = this._ownerView._getHierarchicalPlotDefinition();
            // Uses the tooltip encodings, not the text encodings, and otherwise picks the template
            // as the data-label method does: custom first, default second.
            var contentDefinitions = plotDefinition._encodingsDefinition._tooltipEncodingDefinitions;
            string template = null;
            
            if (contentDefinitions != null)
            {
                if (contentDefinitions.Count > 0)
                {
                    template = this._customTooltipTemplate(option);
                    if (template == null)
                    {
                        template = this._defaultTooltipTemplate(contentDefinitions);
                    }
                }
            }

            // Unlike the label path, this part runs even when the template is null, meaning the
            // tooltip encodings are null or empty.
            var syntaxEngine = GrapeCity.DataVisualization.Chart._TemplateSyntaxEngine._defaultSyntaxEngine();
            var syntaxExpression = syntaxEngine.parse(template);
            var plugins = this._getDefinition()._plotConfigOption.plugins;
            var pluginCollection = this._getDefinition()._pluginCollection;
            var tokenAgentProxy = new GrapeCity.DataVisualization.Chart._HierarchicalPointViewTokenProxy(this, contentDefinitions, this._ownerView._stringFormatting(),this);
            var txt = syntaxEngine.evaluate(syntaxExpression, new _TemplateProxyAgent(tokenAgentProxy, this, this), plugins, pluginCollection);
            // The evaluated text is turned into HTML for the tooltip.
            return this._toHtml(txt);
        }

        /// <summary>
        /// Provide default tooltip template of the current hierarchical point and its description.
        /// </summary>
        /// <returns></returns>
        protected override string _defaultTooltipTemplate(System.Collections.Generic.List<IContentEncodingDefinition> contentDefinitions)
        {
            // Same structure as the default label template, but every detail level up to this
            // depth is kept, each as a "name: value" fragment.
            var fragments = new List<string>();
            var encodings = new List<string>();
            var hierarchicalDetail = this._ownerView._getHierarchicalPlotDefinition()._detailDefinition();
            if (hierarchicalDetail != null)
            {
                var detailFields = hierarchicalDetail._dataFieldDefinitions;

                if (detailFields != null && detailFields.Count > 0)
                {
                    int count = this._getHierarchicalPointDataModel()._depth();
                    for (var i = 0; i < detailFields.Count; i++)
                    {
                        var fieldDefinition = detailFields.get(i);
                        var encoding = "detailFields[" + i.toString() + "]";
                        // With three detail fields at depth 2, this adds "{detailFields[0].name}:
                        // {detailFields[0].value}" and the same for index 1, while all three field
                        // names go into encodings.
                        if (i < count)
                        {
                            fragments.push("{" + encoding + ".name}: {" + encoding + ".value}");
                        }
                        encodings.push(fieldDefinition._dataField._name);
                    }
                }
            }
            foreach(var content in contentDefinitions)
            {
                if (content is IAggregateContentEncodingDefinition cde)
                {
                    var valueDefinition = cde._dataFieldDefinition._dataField._name;
                    var tempName = valueDefinition;
               
                    // As in the label template, an aggregate field that is also a detail field, or
                    // that was already added, produces no second fragment.
                    if (encodings.some(a => a == tempName))
                    {
                        continue;
                    }

                    var format = cde._dataFieldDefinition._format;
                    fragments.push(_EscapedCharacterStringUtility.getTemplateValueSection(valueDefinition, format, true));
                    encodings.push(tempName);
                }
            }
            // Fragments are joined with newlines, giving one tooltip line per detail level or
            // value.
            return fragments.join("\n");
        }
        /// <summary>
        /// Provide the parent view of the current hierarchical point.
        /// </summary>
        public override IViewModel parent
        {
            get
            {
                // Points without a parent point are top-level, so their parent in the view-model
                // tree is the plot view itself.
                if (this._parentPointView == null)
                {
                    return this._getPlotView();
                }
                else
                {
                    return this._parentPointView;
                }
            }
        }
        public string valueDefinition
        {
            get
            {
                // Reads the value definition from the data model.
                return this._getHierarchicalPointDataModel()._valueDefinition();
            }
        }
        public GrapeCity.DataVisualization.Options.DataValueType detail
        {
            get
            {
                // Returns the data model's key, the same value that _key returns.
                return this._getHierarchicalPointDataModel().key;
            }
        }
        /// <summary>
        /// Provide the name of the current hierarchical point.
        /// </summary>
        public string name
        {
            get
            {
                return this._getName();
            }
        }
        public int depth
        {
            get
            {
                // Same as _depth, exposed as a property.
                return this._getHierarchicalPointDataModel()._depth();
            }
        }
        public double? value
        {
            get
            {
                return this._value();
            }
        }

        /// <summary>
        /// Provide the children of the current hierarchical point.
        /// </summary>
        public System.Collections.Generic.List<IHierarchicalPointModel> children => this._children.map(a => _HierarchicalViewModelUtility._toHierarchicalPointModel(a)).filter(a => a != null);
        /// <summary>
        /// Provide the root view, the hierarchical plot view containing the current point view.
        /// </summary>
        /// <returns></returns>
        public IHierarchicalPlotView _getHierarchicalPlotView()
        {
            // The cast cannot fail, because the TOwnerView constraint already requires
            // IHierarchicalPlotView.
            return (IHierarchicalPlotView)this._ownerView;
        }
        /// <summary>
        /// Provide the name of the current hierarchical point.
        /// </summary>
        /// <returns></returns>
        public string _getName()
        {
            return this._getHierarchicalPointDataModel()._name();
        }
        /// <summary>
        /// Visits only the direct children, in order, and does not recurse; the callback is not
        /// called for this view.
        /// </summary>
        public void _traverseHierarchicalChildView<TContext>(ITraverseViewCallBack<IHierarchicalPointView, TContext> callback, TContext context)
        {
            if (this._children != null)
            {
                foreach (var childView in this._children)
                {
                    callback(childView, context);
                }
            }
        }
        /// <summary>
        /// Depth-first pre-order walk: the callback sees this view first and then each child's
        /// whole subtree before the next child.
        /// </summary>
        public void _traverseHierarchicalPointView<TContext>(ITraverseViewCallBack<IHierarchicalPointView, TContext> callback, TContext context)
        {
            callback(this, context);
            if (this._children != null)
            {
                foreach (var childView in this._children)
                {
                    childView._traverseHierarchicalPointView(callback, context);
                }
            }
        }
        /// <summary>
        /// Returns true as soon as this view or any descendant reports selected, stopping at the
        /// first match in depth-first order.
        /// </summary>
        public bool _hasSelectedPointView()
        {
            if (this._isSelected())
                return true;
            else if (this._children != null)
            {
                foreach (var childView in this._children)
                {
                    if (childView._hasSelectedPointView())
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        public System.Collections.Generic.List<IHierarchicalPointView> _children
        {
            // Public read, private write: only this class replaces the list, which the constructor
            // does once.
            get => this._ChildrenField;
            private set => this._ChildrenField = value;
        }

        public int _depth()
        {
            return this._getHierarchicalPointDataModel()._depth();
        }
        public List<string> _path()
        {
            return this._getHierarchicalPointDataModel()._path();
        }
        public DataValueType _key()
        {
            return this._getHierarchicalPointDataModel().key;
        }
        public double _percentageDetail()
        {
            // The three percentage getters pass values through from the data model; the percentage
            // tokens below format them.
            return this._getHierarchicalPointDataModel()._percentageDetail();
        }
        public double _percentageLevel()
        {
            return this._getHierarchicalPointDataModel()._percentageLevel();
        }
        public double _percentagePlot()
        {
            return this._getHierarchicalPointDataModel()._percentagePlot();
        }

        /// <summary>
        /// Provide the root view, the plot view containing the current point view.
        /// </summary>
        /// <returns></returns>
        public override IPlotView _getPlotView()
        {
            // The owner view is both the plot view and the hierarchical plot view, so _getPlotView
            // and _getHierarchicalPlotView return the same object.
            return this._ownerView;
        }

        //ITokenProxy
        public string _getDefaultFormat(ISyntaxExpression syntaxExpression)
        {
            // The field name comes from the token when the expression is a token, otherwise from
            // the raw expression text.
            var fieldName = "";
            if (syntaxExpression is ITokenSyntaxExpression tokenExpression)
            {
                fieldName = tokenExpression.token;
            }
            else
            {
                fieldName = syntaxExpression.syntaxExpression;
            }

            switch (fieldName)
            {
                case "PercentagePlot":
                case "PercentageLevel":
                case "PercentageDetail":
                    {
                        var ownerView = this._ownerView;
                        // The three percentage tokens get the owner's default number format with
                        // the flag set to true; every other token returns null and keeps the
                        // engine's usual formatting.
                        return ownerView._stringFormatting().defaultFormat(Options.DataType.Number, true);
                    }

                default:
                    return null;
            }
        }
        public string _getDefaultFormatType()
        {
            // No default format type is supplied for any token.
            return null;
        }
        public IStringFormatting _getStringFormatting()
        {
            var ownerView = this._ownerView;
            return ownerView._stringFormatting();
        }
        /// <summary>
        /// Resolves the PercentageDetail token: "value" gives the data model's detail percentage,
        /// "name" gives the literal token name, and any other path gives null.
        /// </summary>
        private IValue _getPointValueTokenValue(string a)
        {
            switch (a)
            {
                case "value":
                    {
                        {
                            var percentage = this._percentageDetail();
                         
                            var ownerView = this._ownerView;
                            return new _DataValueInfo((DataValueType)percentage, ownerView._stringFormatting());
                        }
                    }
                case "name":
                    {
                       
                        // The conditional always picks the string, so the name part is always
                        // "PercentageDetail".
                        var _value = false ? null : "PercentageDetail";
                        var ownerView = this._ownerView;
                        return new _DataValueInfo((DataValueType)_value, ownerView._stringFormatting());
                 
                    }

                default:
                    return null;

            }
        }
        /// <summary>
        /// Same pattern as the detail percentage, for the level percentage and the name
        /// "PercentageLevel".
        /// </summary>
        private IValue _getLevelValueTokenValue(string a)
        {
            switch (a)
            {
                case "value":
                    {
                        {
                            var percentage = this._percentageLevel();
                            var ownerView = this._ownerView;
                            return new _DataValueInfo((DataValueType)percentage, ownerView._stringFormatting());
                        }
                    }
                case "name":
                    {

                        var _value = false ? null : "PercentageLevel";
                        var ownerView = this._ownerView;
                        return new _DataValueInfo((DataValueType)_value, ownerView._stringFormatting());
                    }
                default:
                    return null;

            }
        }
        /// <summary>
        /// Same pattern again, for the plot percentage and the name "PercentagePlot".
        /// </summary>
        private IValue _getPlotValueTokenValue(string a)
        {
            switch (a)
            {
                case "value":
                    {
                        {
                            var percentage = this._percentagePlot();
               
                            var ownerView = this._ownerView;
                            return new _DataValueInfo((DataValueType)percentage, ownerView._stringFormatting());
                        }
                    }
                case "name":
                    {
                        var _value = false ? null : "PercentagePlot";
                        var ownerView = this._ownerView;
                        return new _DataValueInfo((DataValueType)_value, ownerView._stringFormatting());


                    }

                default:
                    return null;

            }
        }
        /// <summary>
        /// Resolves valueField paths from the plot's value definition: "aggregate" gives the
        /// aggregate's string form, "name" gives the data field name, and "value" gives the
        /// computed aggregate value.
        /// </summary>
        private IValue _getValueTokenValue(string a)
        {
            switch (a)
            {
                case "aggregate":
                    {
                        var tVDefinition = this._ownerView._getHierarchicalPlotDefinition()._valueDefinition();
                        var agg = tVDefinition._getAggregate();
                        // When no aggregate is set, value stays null and the token resolves to
                        // null.
                        var value = !agg.HasValue ? null : agg.Value.toAggregateString();

                        if (value != null)
                        {
                            var _value = (DataValueType)value;
                            var ownerView = this._ownerView;
                            return new _DataValueInfo(_value, ownerView._stringFormatting());
                        }
                        return null;
                    }
                case "name":
                    {
                        var tVDefinition = this._ownerView._getHierarchicalPlotDefinition()._valueDefinition();
                        var name = tVDefinition._getDataFieldDefinition()._dataField._name;

                        if (name != null)
                        {
                            var _value = (DataValueType)name;
                            var ownerView = this._ownerView;
                            return new _DataValueInfo(_value, ownerView._stringFormatting());
                        }
                        return null;
                    }
                case "value":
                    {
                        var tVDefinition = this._ownerView._getHierarchicalPlotDefinition()._valueDefinition();
                        var agg = tVDefinition._getAggregate();

                        // The value is computed from the value field with its aggregate, and a
                        // null result gives a null token value.
                        var _value = _getAggregateValue(tVDefinition._getDataFieldDefinition()._dataField, agg);
                        if (_value != null)
                        {
                            var ownerView = this._ownerView;
                            return new _DataValueInfo((DataValueType)_value, ownerView._stringFormatting());
                        }
                        return null;
                    }
                default:
                    return null;
            }

        }
        /// <summary>
        /// Resolves detailFields paths, where b is the optional index from the template; without an
        /// index the deepest field this point covers is used.
        /// </summary>
        private IValue _getDetailValueTokenValue(string a, double? b)
        {
            switch (a)
            {
                case "name":
                    {
                        var tVDefinition = this._ownerView._getHierarchicalPlotDefinition()._detailDefinition();

                        if (tVDefinition != null)
                        {
                            var count = this._depth();
                            var aggFieldDefinitions = tVDefinition._dataFieldDefinitions;
                            var filed = (IDataFieldDefinition)null;
                            // A point at depth 0, or a plot without detail fields, yields no field
                            // and a null result.
                            if (aggFieldDefinitions != null && aggFieldDefinitions.Count > 0 && count > 0)
                            {
                                if (b.HasValue)
                                {
                                    // An index at or beyond this point's depth gives null. At
                                    // depth 2, detailFields[1] resolves and detailFields[2] does
                                    // not.
                                    if (b < count)
                                    {
                                        filed = aggFieldDefinitions.get(b);
                                    }
                                }
                                else
                                {
                                    // Without an index, depth 2 selects field index 1, the field
                                    // for this point's own level.
                                    filed = aggFieldDefinitions.get(count - 1);
                                }
                            }
                            if (filed != null)
                            {
                                // The name part uses the field's label, and a null label gives a
                                // null token value.
                                var name = filed._label;
                                if (name != null)
                                {
                                    return new _DataValueInfo((DataValueType)name, this._ownerView._stringFormatting());
                                }
                            }
                        }

                        return null;
                    }
                case "value":
                    {
                        var tVDefinition = this._ownerView._getHierarchicalPlotDefinition()._detailDefinition();

                        if (tVDefinition != null)
                        {
                            var count = this._depth();
                            var aggFieldDefinitions = tVDefinition._dataFieldDefinitions;
                            var filed = (IDataFieldDefinition)null;
                            if (aggFieldDefinitions != null && aggFieldDefinitions.Count > 0 && count > 0)
                            {
                                if (b.HasValue)
                                {
                                    if (b < count)
                                    {
                                        filed = aggFieldDefinitions.get(b);
                                    }
                                }
                                else
                                {
                                    filed = aggFieldDefinitions.get(count - 1);
                                }
                            }
                            if (filed != null)
                            {
                                // The value part takes the field's value with the List aggregate,
                                // and a null result gives a null token value.
                                var agg = _getAggregateValue(filed._dataField, Aggregate.List);
                                if (agg != null)
                                {
                                    return new _DataValueInfo((DataValueType)agg, this._ownerView._stringFormatting());
                                }
                            }
                        }
                            
                        return null;
                    }

                default:

                    return null;
            }

        }
        /// <summary>
        /// Entry point for template tokens: the token picks the value group, path picks the part
        /// such as "name" or "value", and index is passed on only for detailFields. Unknown tokens
        /// give null.
        /// </summary>
        public IValue getTokenValue(string token, string path, double? index)
        {
            switch (token)
            {
                case "valueField":
                    return this._getValueTokenValue(path);
                case "detailFields":
                    return this._getDetailValueTokenValue(path, index);
                case "PercentagePlot":
                    return this._getPlotValueTokenValue(path);
                case "PercentageDetail":
                    return this._getPointValueTokenValue(path);
                case "PercentageLevel":
                    return this._getLevelValueTokenValue(path);
                default:
                    return null;
            }
        }

        //IIdentifierProxy
        //IPointView
        public object getIdentifierValue(string identifier)
        {

            // Identifier lookup is handed to the shared point-view utility with this view as the
            // source.
            return _PointViewIdentifierProxyUtility.getIdentifierValue(this, identifier);
        }
        
        public override IQueryInterface queryInterface(string name)
        {
            switch (name)
            {
                // Both hierarchical interface names resolve to this view; any other name falls
                // through to the base class.
                case "IHierarchicalPointView":
                case "IHierarchicalPointModel":
                    return this;
                default:
                    return base.queryInterface(name);
            }
        }
    }
}
