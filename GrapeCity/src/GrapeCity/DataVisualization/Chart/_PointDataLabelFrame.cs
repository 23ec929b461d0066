/*
 * Base for data labels tied to one chart point. The label text, stroke colour, parent and
 * visibility all come from that point's view. The id is built from the point's id and a fixed
 * hashed suffix.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public abstract class _PointDataLabelFrame<T> : _BaseDataLabelFrame<T>, IPointDataLabelFrame
        where T : ILabelShapePrototype
    {
        private string _identityOfDataLabel;

        protected IPointView ___pointView;

        /// <summary>
        /// The label shows the text of the point's data label content.
        /// </summary>
        protected _PointDataLabelFrame(IPointView pointView, GrapeCity.DataVisualization.Options.ILineStyleOption lineOption)
            : base(pointView, () => pointView._dataLabel()?.text, lineOption)
        {
            this.___pointView = pointView;
        }

        public string _id()
        {
            // Computed once and cached, so a later change to the point's id does not change this
            // label's id.
            if (_identityOfDataLabel == null)
                _identityOfDataLabel = _pointView()._id() + "-" + _createIdentityContent();

            return _identityOfDataLabel;
        }

        protected string _createIdentityContent()
        {
            return _Util.HashCode("data-label");
        }

        public IPointView _pointView()
        {
            return this.___pointView;
        }

        public override IViewModel parent
        {
            get { return this.___pointView; }
        }

        protected override IColor _defaultStrokeColor()
        {
            // The default stroke takes the owning point's colour.
            return this.___pointView._getPointColor();
        }

        public override bool _isVisible()
        {
            // A hidden point hides its label even when the label's own flag is set.
            if (!_pointView()._isVisible())
                return false;

            return this._visible;
        }

        private sealed class LabelTextSource
        {
            public IPointView PointView;

            internal string GetText()
            {
                return this.PointView._dataLabel().text;
            }
        }
    }
}
