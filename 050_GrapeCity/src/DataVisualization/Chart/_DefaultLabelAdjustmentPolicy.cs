/*
 * Shifts a label back inside a limit rectangle by translating it on each side that overflows. A
 * single shared instance is handed out lazily.
 */
using System.Runtime.CompilerServices;

namespace GrapeCity.DataVisualization.Chart
{
    public class _DefaultLabelAdjustmentPolicy : ILabelAdjustmentPolicy
    {
        private static _DefaultLabelAdjustmentPolicy m_defaultLabelAdjustmentPolicy;

        /// <summary>
        /// Synchronized so concurrent first calls cannot create two instances.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static _DefaultLabelAdjustmentPolicy _defaultLabelAdjustmentPolicy()
        {
            if (m_defaultLabelAdjustmentPolicy == null) m_defaultLabelAdjustmentPolicy = new _DefaultLabelAdjustmentPolicy();
            return m_defaultLabelAdjustmentPolicy;
        }
        /// <summary>
        /// Every check reads labelRectangle as passed in, so when a label overflows both left and
        /// right, both opposite translations are issued.
        /// </summary>
        public void adjustLabel(ILabelView label, IRectangle labelRectangle, IRectangle limitRectangle)
        {
            if (labelRectangle.left < limitRectangle.left)
            {
                // Positive shift: for a label at left -10 against a limit at 0, the label moves 10
                // to the right.
                label._translate(limitRectangle.left - labelRectangle.left, 0);
            }

            if (labelRectangle.top < limitRectangle.top)
            {
                label._translate(0, limitRectangle.top - labelRectangle.top);
            }

            if (labelRectangle.right > limitRectangle.right)
            {
                // Negative shift: for a label whose right edge is 110 against a limit of 100, it
                // moves -10, to the left.
                label._translate(limitRectangle.right - labelRectangle.right, 0);
            }

            if (labelRectangle.bottom > limitRectangle.bottom)
            {
                label._translate(0, limitRectangle.bottom - labelRectangle.bottom);
            }
        }
    }
}
