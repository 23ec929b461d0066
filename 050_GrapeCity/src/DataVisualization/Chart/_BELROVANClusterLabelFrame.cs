/*
 * Holds the data label for cluster charts. It maps a shape name to an image shape on the label
 * content and, after the base layout, hides the connecting line when the option asks for automatic
 * lines.
 */
namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// BELROVAN Style of Data label of cluster charts<br />
    /// 聚类图表数据标签的GCES风格
    /// </summary>
    public class _BELROVANClusterLabelFrame : _BaseDataLabelFrame<IGCESLabelShapePrototype>
    {
        private string _shape;
        /// <summary>
        /// The data label shape.<br />
        /// 数据标签形状。
        /// </summary>
        public string shape
        {
            get { return this._shape; }
            set
            {
                // A null value always passes this test, so setting null again still clears the
                // image, while a repeated non-null name is skipped.
                if (null == value || value != this._shape)
                {
                    this._shape = value;
                    if (null == value)
                    {
                        this._getContent()._setImageShape(null);
                    }
                    else
                    {
                        // Resolves the shape name to image info through the plot view's
                        // definition.
                        var imageBoxProvider = this._plotView._getDefinition()._imageProvider;
                        this._getContent()._setImageShape(imageBoxProvider.getImageInfo(value));
                    }
                }
            }
        }

        private readonly IPlotView _plotView;
        private GrapeCity.DataVisualization.Options.IGCESDataLabelOption _option;
        /// <summary>
        /// Option
        /// </summary>
        public GrapeCity.DataVisualization.Options.IGCESDataLabelOption option
        {
            get { return this._option; }
            set { this._option = value; }
        }

        /// <summary>
        /// Function to Layout DataLabel
        /// </summary>
        /// <param name="render"></param>
        /// <param name="context"></param>
        public override void _layoutLabel(IRender render, IRenderContext context)
        {
            base._layoutLabel(render, context);
            // The option must be set before layout, since it is read here without a null check;
            // only Auto turns the line off, and other types keep the base result.
            if (this.option.connectingLineType == GrapeCity.DataVisualization.Options.ConnectingLineType.Auto)
            {
                showConnectingLine = false;
            }
        }

    }
}
