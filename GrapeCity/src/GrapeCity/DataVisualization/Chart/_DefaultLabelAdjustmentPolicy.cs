/*
 * Keeps a chart label inside a limit rectangle by translating it back across any edge it overruns.
 * One shared instance is handed out lazily.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _DefaultLabelAdjustmentPolicy : ILabelAdjustmentPolicy
    {
        /// <summary>
        /// Shared instance, created on first request.
        /// </summary>
        static _DefaultLabelAdjustmentPolicy _intance;

        /// <summary>
        /// Synchronized so that concurrent first calls create only one instance.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public static _DefaultLabelAdjustmentPolicy _defaultLabelAdjustmentPolicy()
        {
            if (_intance == null)
            {
                _intance = new _DefaultLabelAdjustmentPolicy();
            }
            return _intance;
        }

        /// <summary>
        /// Each edge is compared with the rectangles as passed in. A label 5 units left of the
        /// limit moves +5 in x.
        /// </summary>
        public void adjustLabel(ILabelView label, IRectangle labelRectangle, IRectangle limitRectangle)
        {
            if (labelRectangle.left < limitRectangle.left)
            {
                label._translate(limitRectangle.left - labelRectangle.left, 0);
            }

            if (labelRectangle.top < limitRectangle.top)
            {
                label._translate(0, limitRectangle.top - labelRectangle.top);
            }

            // The four checks are independent, so a label that overruns both the left and the
            // right edge receives both translations.
            if (labelRectangle.right > limitRectangle.right)
            {
                label._translate(limitRectangle.right - labelRectangle.right, 0);
            }

            if (labelRectangle.bottom > limitRectangle.bottom)
            {
                label._translate(0, limitRectangle.bottom - labelRectangle.bottom);
            }
        }
    }
}
