namespace GrapeCity.DataVisualization.Chart
{
    ///<summary>
    ///IGradientLegendView.
    ///</summary>
    public class _GradientLegendView : _LegendView, ILinearLegendView
    {
        private readonly ILinearLegendDataModel _dataModel;

        ///<summary>
        ///_title().
        ///</summary>
        public override string _title()
        {
            string result = null;
            if (_option != null)
            {
                result = _AnyTypeUtility._toStringOrNull(_option.title);
            }
            if (result != null)
            {
                return result;
            }
            return _data()._labelBuilder._build();
        }

        ///<summary>
        ///Constructor.
        ///</summary>
        public _GradientLegendView(IPlotAreaView plotAreaView, ILinearLegendDataModel data) : base(plotAreaView, data, data._option, data._kind())
        {
            if (!data._getAvailable())
            {
                throw new AssertError(ErrorCode.UnexpectedValue, data);
            }
            this._dataModel = data;
        }

        ///<summary>
        ///{ILegendDataModel}.
        ///</summary>
        public ILinearLegendDataModel _data() { return _dataModel; }

        public bool _hasTittle()
        {
            if (title != null && title.Length > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        protected override ILegendContentView _createContentView()
        {
            return new _GradientLegendContentView(this, _data());
        }

        protected override void _renderLegendContent(IRender render, IRenderContext context)
        {
            _contentView()._render(render, context);
        }
    }
}
