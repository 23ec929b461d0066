/*
 * Turns a series of chart points into a step-shaped line, exposes axis views through model
 * interfaces, and applies conditional formatting rules to axis labels. The step builder makes one
 * small segment per pair of neighbouring points, inserting corner points between them, and also
 * joins those segments into a single polyline that repeats no shared points. The three axis
 * wrappers keep what they are given at construction and convert it to model types on each request;
 * their queryInterface returns null for every name. The rule runner first builds rules from the
 * axis definition's options and then applies only label rules to each label view of the axis.
 */
namespace GrapeCity.DataVisualization.Chart {
    public class _StepLineShapeBuilder {
        /// <summary>
        /// Shared instance; the class has no instance fields, so one builder can serve every call.
        /// </summary>
        public static readonly _StepLineShapeBuilder _defaultBuilder = new _StepLineShapeBuilder();
        /// <summary>
        /// Returns both the per-pair segments and the joined polyline. When swapAxes is set,
        /// StepLeft and StepRight swap meanings, and StepCenter splits along y instead of x.
        /// </summary>
        public IPolylineShape _buildStepLineShape(System.Collections.Generic.List<IPoint> points, GrapeCity.DataVisualization.Options.LineAspect lineAspect, bool swapAxes) {
            int count = points.Count;
            System.Collections.Generic.List<System.Collections.Generic.List<IPoint>> segments = new System.Collections.Generic.List<System.Collections.Generic.List<IPoint>>();
            System.Collections.Generic.List<IPoint> polylinePoints = new System.Collections.Generic.List<IPoint>();
            // With fewer than two points there is no pair to step between, so the input list
            // itself becomes the only segment and its points are copied into the polyline; an
            // empty input gives one empty segment and an empty polyline.
            if (count < 2) {
                GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<System.Collections.Generic.List<IPoint>>(segments, new System.Collections.Generic.List<IPoint>[]{points});
                GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<IPoint>(polylinePoints, GrapeCity.DataVisualization.TypeScript.ArrayExtension.toArray<IPoint>(points));
            } else if (swapAxes ? lineAspect == GrapeCity.DataVisualization.Options.LineAspect.StepLeft : lineAspect == GrapeCity.DataVisualization.Options.LineAspect.StepRight) {
                for (int i = 0; i < count - 1; i++) {
                    System.Collections.Generic.List<IPoint> segment = new System.Collections.Generic.List<IPoint>();
                    GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<IPoint>(segment, new IPoint[]{GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get<IPoint>(points, i)});
                    GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<IPoint>(segment, new IPoint[]{new Point(GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get<IPoint>(points, i + 1).x, GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get<IPoint>(points, i).y)});
                    GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<IPoint>(segment, new IPoint[]{GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get<IPoint>(points, i + 1)});
                    GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<System.Collections.Generic.List<IPoint>>(segments, new System.Collections.Generic.List<IPoint>[]{segment});
                    // The index lets the helper tell the first segment from later ones when it
                    // joins them.
                    this._appendSegmentPoints(polylinePoints, segment, i);
                }
            } else if (swapAxes ? lineAspect == GrapeCity.DataVisualization.Options.LineAspect.StepRight : lineAspect == GrapeCity.DataVisualization.Options.LineAspect.StepLeft) {
                for (int i = 0; i < count - 1; i++) {
                    System.Collections.Generic.List<IPoint> segment = new System.Collections.Generic.List<IPoint>();
                    GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<IPoint>(segment, new IPoint[]{GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get<IPoint>(points, i)});
                    GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<IPoint>(segment, new IPoint[]{new Point(GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get<IPoint>(points, i).x, GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get<IPoint>(points, i + 1).y)});
                    GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<IPoint>(segment, new IPoint[]{GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get<IPoint>(points, i + 1)});
                    GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<System.Collections.Generic.List<IPoint>>(segments, new System.Collections.Generic.List<IPoint>[]{segment});
                    this._appendSegmentPoints(polylinePoints, segment, i);
                }
            } else if (lineAspect == GrapeCity.DataVisualization.Options.LineAspect.StepCenter) {
                // When swapped, the step is split halfway along y, so it moves vertically, then
                // horizontally, then vertically again.
                if (swapAxes) {
                    for (int i = 0; i < count - 1; i++) {
                        System.Collections.Generic.List<IPoint> segment = new System.Collections.Generic.List<IPoint>();
                        GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<IPoint>(segment, new IPoint[]{GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get<IPoint>(points, i)});
                        // Written as start plus half the difference. Example: y values 1 and 5
                        // give 1 + 4/2 = 3.
                        double middleY = GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get<IPoint>(points, i).y + (GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get<IPoint>(points, i + 1).y - GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get<IPoint>(points, i).y) / 2d;
                        GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<IPoint>(segment, new IPoint[]{new Point(GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get<IPoint>(points, i).x, middleY)});
                        GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<IPoint>(segment, new IPoint[]{new Point(GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get<IPoint>(points, i + 1).x, middleY)});
                        GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<IPoint>(segment, new IPoint[]{GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get<IPoint>(points, i + 1)});
                        GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<System.Collections.Generic.List<IPoint>>(segments, new System.Collections.Generic.List<IPoint>[]{segment});
                        this._appendSegmentPoints(polylinePoints, segment, i);
                    }
                } else {
                    for (int i = 0; i < count - 1; i++) {
                        System.Collections.Generic.List<IPoint> segment = new System.Collections.Generic.List<IPoint>();
                        GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<IPoint>(segment, new IPoint[]{GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get<IPoint>(points, i)});
                        // Example: (0,1) and (4,3) give middleX 2, so the segment is (0,1), (2,1),
                        // (2,3), (4,3).
                        double middleX = GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get<IPoint>(points, i).x + (GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get<IPoint>(points, i + 1).x - GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get<IPoint>(points, i).x) / 2d;
                        GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<IPoint>(segment, new IPoint[]{new Point(middleX, GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get<IPoint>(points, i).y)});
                        GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<IPoint>(segment, new IPoint[]{new Point(middleX, GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get<IPoint>(points, i + 1).y)});
                        GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<IPoint>(segment, new IPoint[]{GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get<IPoint>(points, i + 1)});
                        GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<System.Collections.Generic.List<IPoint>>(segments, new System.Collections.Generic.List<IPoint>[]{segment});
                        this._appendSegmentPoints(polylinePoints, segment, i);
                    }
                }
            }
            // The third constructor argument is left null.
            return new _StepLineShape(polylinePoints, segments, default(System.Nullable<double>));
        }
        /// <summary>
        /// Adds a segment's points to the joined polyline. Each segment after the first starts on
        /// the point the previous segment ended on, so only its points after the first are added.
        /// Example: three points with StepRight make two three-point segments and a polyline of 3 +
        /// 2 = 5 points.
        /// </summary>
        private void _appendSegmentPoints(System.Collections.Generic.List<IPoint> target, System.Collections.Generic.List<IPoint> segment, int index) {
            if (index != 0) {
                GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<IPoint>(target, GrapeCity.DataVisualization.TypeScript.ArrayExtension.toArray<IPoint>(GrapeCity.DataVisualization.TypeScript.ArrayExtension.slice<IPoint>(segment, 1)));
                return;
            }
            GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<IPoint>(target, GrapeCity.DataVisualization.TypeScript.ArrayExtension.toArray<IPoint>(segment));
        }
    }
}
namespace GrapeCity.DataVisualization.Chart {
    /// <summary>
    /// Presents a list of category value views as category value models.
    /// </summary>
    public class _AxisCategoryModel : IAxisCategoryModel, IQueryInterface {
        private readonly System.Collections.Generic.List<ICategoryValueView> _categoryValues;
        public _AxisCategoryModel(System.Collections.Generic.List<ICategoryValueView> categoryValues) {
            this._categoryValues = categoryValues;
        }
        public System.Collections.Generic.List<ICategoryValueModel> categoryValues {
            get {
                // A new list is built on every read. Views that are not ICategoryValueModel become
                // null entries, so the result has the same length and order as the views, possibly
                // with nulls in it.
                return GrapeCity.DataVisualization.TypeScript.ArrayExtension.map<ICategoryValueModel, ICategoryValueView>(this._categoryValues, value => value is ICategoryValueModel ? value as ICategoryValueModel : null);
            }
        }
        /// <summary>
        /// Exposes no further interfaces; every name gives null.
        /// </summary>
        public IQueryInterface queryInterface(string name) {
            return null;
        }
    }
}
namespace GrapeCity.DataVisualization.Chart {
    /// <summary>
    /// Presents the axis label views given at construction as label models.
    /// </summary>
    public class _AxisLabel : IAxisLabel, IQueryInterface {
        private readonly System.Collections.Generic.List<IAxisLabelView> _axisLabelViews;
        public _AxisLabel(System.Collections.Generic.List<IAxisLabelView> axisLabelViews) {
            this._axisLabelViews = axisLabelViews;
        }
        public System.Collections.Generic.List<IAxisLabelModel> labels() {
            // Returns the stored views as a list typed as IAxisLabelModel.
            return GrapeCity.DataVisualization.TypeScript.ArrayExtension.asArray<IAxisLabelModel>(this._axisLabelViews);
        }
        public IQueryInterface queryInterface(string name) {
            return null;
        }
    }
}
namespace GrapeCity.DataVisualization.Chart {
    /// <summary>
    /// Gets the title model from the single title view given at construction.
    /// </summary>
    public class _AxisTitle : IAxisTitle, IQueryInterface {
        private readonly IAxisTitleView _axisTitleView;
        public _AxisTitle(IAxisTitleView axisTitleView) {
            this._axisTitleView = axisTitleView;
        }
        public IAxisTitleModel title() {
            // The model is looked up on the view by interface name; if the view does not provide
            // one, an UnexpectedValue error is thrown instead of returning null.
            IQueryInterface model = this._axisTitleView.queryInterface("IAxisTitleModel");
            if (model == null) {
                throw new RuntimeError(ErrorCode.UnexpectedValue, System.Array.Empty<object>());
            }
            return model as IAxisTitleModel;
        }
        public IQueryInterface queryInterface(string name) {
            return null;
        }
    }
}
namespace GrapeCity.DataVisualization.Chart {
    public class _AxisConditionalFormattingRuleRunner {
        /// <summary>
        /// Rules are built from the options on the axis definition before any are applied, so every
        /// label sees the full set of rules built from those options.
        /// </summary>
        public void _apply(IAxisView axisView) {
            _applyAxisLabelConditionFormattingRules(axisView, _createAxisLabelConditionalFormattingRules(axisView, axisView._getDefinition()._option.rules));
        }
        /// <summary>
        /// Applies each rule in list order to every label view of the axis, so a later rule reaches
        /// a label after the earlier rules have.
        /// </summary>
        protected void _applyAxisLabelConditionFormattingRules(IAxisView axisView, System.Collections.Generic.List<IConditionalFormattingRule> rules) {
            foreach (IConditionalFormattingRule rule in rules) {
                // Only rules whose option type is exactly "Label" are applied; the others are
                // skipped.
                if (!(rule._option.type == "Label")) {
                    continue;
                }
                foreach (IAxisLabelView labelView in axisView._labelViews()) {
                    labelView._applyConditionFormattingRule(rule);
                }
            }
        }
        /// <summary>
        /// Builds one rule per usable option, keeping the options' order.
        /// </summary>
        protected System.Collections.Generic.List<IConditionalFormattingRule> _createAxisLabelConditionalFormattingRules(IAxisView axisView, System.Collections.Generic.List<GrapeCity.DataVisualization.Options.IRuleOption> ruleOptions) {
            System.Collections.Generic.List<IConditionalFormattingRule> rules = new System.Collections.Generic.List<IConditionalFormattingRule>();
            foreach (GrapeCity.DataVisualization.Options.IRuleOption ruleOption in ruleOptions) {
                // Null entries in the option list are skipped instead of being passed to the
                // builder.
                if (ruleOption == null) {
                    continue;
                }
                // Each option gets its own new, empty plugin option list.
                System.Collections.Generic.List<GrapeCity.DataVisualization.Options.IConfigPluginOption> pluginOptions = new System.Collections.Generic.List<GrapeCity.DataVisualization.Options.IConfigPluginOption>();
                // Plugins come from the definition of the axis's coordinate system.
                PluginCollection pluginCollection = axisView._getCoordinateSystemView()._getDefinition()._pluginCollection;
                IConditionalFormattingRule rule = _BuildInConditionalFormattingRuleBuilderCollection._defaultBuildInConditionalFormattingRuleBuilders()._conditionalFormattingRule(ruleOption, pluginOptions, pluginCollection);
                // Options that the built-in builders return null for are dropped, so the rule list
                // can be shorter than the option list.
                if (rule == null) {
                    continue;
                }
                GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<IConditionalFormattingRule>(rules, new IConditionalFormattingRule[]{rule});
            }
            return rules;
        }
    }
}
