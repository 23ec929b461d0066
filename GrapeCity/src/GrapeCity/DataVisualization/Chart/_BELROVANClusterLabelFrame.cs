/*
 * Backs a data label with fixed text, its label option and an optional image shape. Shape names
 * are turned into image info through the plot definition's image provider and passed to the label
 * content. After the base layout, the option's connecting line type decides whether the connecting
 * line stays shown.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Represents a data label frame for the Radialbar gauge.
    /// </summary>
    public class _BELROVANClusterLabelFrame : _BaseDataLabelFrame<IGCESLabelShapePrototype>
    {
        /// <summary>
        /// Name of the current image shape; null means the content has no image shape.
        /// </summary>
        private string _image = null;
        private readonly IPlotView plotview;

        /// <summary>
        /// A cluster label belongs to the plot and shows the given text.
        /// </summary>
        public _BELROVANClusterLabelFrame(IPlotView plotView, string text, IGCESDataLabelOption option)
            : base(plotView, () => text, option.connectingLine)
        {
            this.plotview = plotView;
            // The option is also kept here, while the base receives only its connectingLine value
            // and a function that always returns the given text.
            this._option = option;
        }
        public IGCESDataLabelOption option
        {
            get
            {
                return this._option;
            }
            set
            {
                this._option = value;
            }
        }
        private IGCESDataLabelOption _option = null;
        /// <summary>
        /// Represents a shape of the _BaseLabelDataFrame.
        /// </summary>
        public string shape
        {
            get
            {
                return this._image;
            }
            set
            {
                // Null always clears the content's image shape. A non-null name is looked up and
                // applied only when it differs from the stored one, so setting "star" twice
                // queries the image provider once.
                switch (value)
                {
                    case null:
                        this._image = value;
                        this._getContent()._setImageShape(null);
                        break;
                    default:
                        switch (value != this._image)
                        {
                            case true:
                                this._image = value;
                                this._getContent()._setImageShape(this.plotview._getDefinition()._imageProvider.getImageInfo(value));
                                break;
                        }
                        break;
                }
            }
        }

        public override void _layoutLabel(IRender render, IRenderContext context)
        {
            base._layoutLabel(render, context);
            // Auto turns the connecting line off after base layout; any other type leaves the flag
            // as it was.
            switch (option.connectingLineType)
            {
                case ConnectingLineType.Auto:
                    this.showConnectingLine = false;
                    break;
            }
        }
    }
}
