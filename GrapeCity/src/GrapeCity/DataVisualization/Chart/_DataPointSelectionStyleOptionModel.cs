/*
 * Holds a data point's selection style: the inherited style values plus an adorners flag, copied
 * from a source option when one is given.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using GrapeCity.DataVisualization.Options;

    public class _DataPointSelectionStyleOptionModel : _DataPointStyleOptionModel, ISelectionStyleOption, IInternalSelectionStyleOption
    {
        public static _DataPointSelectionStyleOptionModel _buildEmptySelectionStyleOption()
        {
            return new _DataPointSelectionStyleOptionModel(null);
        }

        private bool __adorners;
        /// <summary>
        /// Raises the adorners change notification only when the new value differs from the stored
        /// one.
        /// </summary>
        public bool adorners
        {
            get
            {
                return this.__adorners;
            }
            set
            {
                if (this.__adorners == value)
                {
                    return;
                }

                this.__adorners = value;
                this._onPropertyChanged("adorners");
            }
        }

        public bool _getAdorners()
        {
            return this.__adorners;
        }

        /// <summary>
        /// Unlike the property setter, this writes the field without raising a change notification.
        /// </summary>
        public void _setAdorners(bool value)
        {
            this.__adorners = value;
        }

        /// <summary>
        /// A null option leaves adorners at its default of false, which is what the empty builder
        /// above relies on.
        /// </summary>
        public _DataPointSelectionStyleOptionModel(ISelectionStyleOption option) : base(option)
        {
            if (option == null)
            {
                return;
            }

            this.__adorners = option.adorners;
        }
    }
}
