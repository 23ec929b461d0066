namespace GrapeCity.DataVisualization.Chart {
    /// <summary>
    /// Represents a clone marker for data label option. This class is used in any data label definition which has a configurable option object. 
    /// </summary>
    public class _BELROVANSwappedBarAlignmentDataLabelOptionCloneMarker : ICloneMaker<GrapeCity.DataVisualization.Options.IDataLabelOption> {
        /// <summary>
        /// Gets an unique _BELROVANSwappedBarAlignmentDataLabelOptionCloneMarker instance.
        /// </summary>
        public static readonly _BELROVANSwappedBarAlignmentDataLabelOptionCloneMarker _belroVanSwappedBarAlignmentDataLabelOptionCloneMarker = new _BELROVANSwappedBarAlignmentDataLabelOptionCloneMarker();

        /// <summary>
        /// Makes a clone of the specific data label option object.    
        /// </summary>
        /// <param name="other">Indicates the object which will be cloned.</param>
        public GrapeCity.DataVisualization.Options.IDataLabelOption _cloneOf(GrapeCity.DataVisualization.Options.IDataLabelOption other) {
            // The clone starts empty, then takes the source's parent option, then its field
            // values.
            var obj = new GrapeCity.DataVisualization.Options._BELROVANSwappedBarAlignmentDataLabelOverlayOption(null, false);
            obj._setOption(other.option());
            // The source must be a swapped bar alignment option, or this cast throws.
            this._copy((GrapeCity.DataVisualization.Options.IGCESSwappedBarAlignmentDataLabelOption)other, obj);
            return obj;
        }

        private void _copy(GrapeCity.DataVisualization.Options.IGCESSwappedBarAlignmentDataLabelOption src_dataLabelOption, GrapeCity.DataVisualization.Options.IGCESSwappedBarAlignmentDataLabelOption dst_dataLabelOption) {
            // Shared data label fields are copied first; the fields below exist only on the
            // swapped bar option.
            _DataLabelOptionCloneMaker._dataLabelOptionCloneMaker._copy(src_dataLabelOption, dst_dataLabelOption);

            dst_dataLabelOption.offset = src_dataLabelOption.offset;
            dst_dataLabelOption.hAlign = src_dataLabelOption.hAlign;
            dst_dataLabelOption.vAlign = src_dataLabelOption.vAlign;
            dst_dataLabelOption.angle = src_dataLabelOption.angle;
            dst_dataLabelOption.shape = src_dataLabelOption.shape;
            // The connecting line is deep cloned so edits to the copy don't reach the source; a
            // null line stays null.
            dst_dataLabelOption.connectingLine = src_dataLabelOption.connectingLine != null ? _LineStyleOptionCloneMarker._lineStyleOptionCloneMarker._cloneOf(src_dataLabelOption.connectingLine) : null;
        }
    }
}
