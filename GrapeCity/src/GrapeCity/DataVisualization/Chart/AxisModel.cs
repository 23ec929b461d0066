/*
 * Wraps lists of axis view objects so they can be read as model interfaces. Category values are
 * filtered by type on each read, labels are converted through asArray, and the title is looked up
 * by name through the view's queryInterface. Each wrapper stores the list or view it is given, and
 * each answers null to every queryInterface request.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart {

    public class _AxisCategoryModel : IAxisCategoryModel, IQueryInterface {
        /// <summary>
        /// This is the caller's own list, so later changes to it show up in every categoryValues
        /// read.
        /// </summary>
        readonly List<ICategoryValueView> _categoryValueViews;

        public _AxisCategoryModel(List<ICategoryValueView> categoryValues) {
            this._categoryValueViews = categoryValues;
        }

        /// <summary>
        /// Builds a new list on every read; the list keeps the same length as the views, with null
        /// in each slot where the view is not an ICategoryValueModel.
        /// </summary>
        public List<ICategoryValueModel> categoryValues {
            get {
                return this._categoryValueViews.map<ICategoryValueModel, ICategoryValueView>(value => {
                    if (value is ICategoryValueModel) {
                        return value as ICategoryValueModel;
                    }

                    return null;
                });
            }
        }

        public IQueryInterface queryInterface(string name) {
            return null;
        }
    }

    public class _AxisLabel : IAxisLabel, IQueryInterface {
        private readonly List<IAxisLabelView> _axisLabelViews;

        public _AxisLabel(List<IAxisLabelView> axisLabelViews) {
            this._axisLabelViews = axisLabelViews;
        }

        public List<IAxisLabelModel> labels() {
            // Each call converts the whole view list again, because no field keeps the converted
            // result.
            return this._axisLabelViews.asArray<IAxisLabelModel>();
        }

        public IQueryInterface queryInterface(string name) {
            return null;
        }
    }

    public class _AxisTitle : IAxisTitle, IQueryInterface {
        private readonly IAxisTitleView _axisTitleView;

        public _AxisTitle(IAxisTitleView axisTitleView) {
            this._axisTitleView = axisTitleView;
        }

        public IAxisTitleModel title() {
            // Asks the view for its model side by interface name. A view that offers none leads to
            // the error below rather than a null title.
            var result = this._axisTitleView.queryInterface("IAxisTitleModel");
            if (result != null) {
                return result as IAxisTitleModel;
            }

            throw new RuntimeError(ErrorCode.UnexpectedValue);
        }

        public IQueryInterface queryInterface(string name) {
            return null;
        }
    }
}
