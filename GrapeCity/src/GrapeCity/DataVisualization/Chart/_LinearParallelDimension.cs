/*
 * Adapts linear and ordinal dimensions for use as parallel-coordinate axes. Each wrapper pairs a
 * data field definition and a parallel category value with an inner dimension, and forwards every
 * value, range and count query to that inner dimension unchanged. The wrappers keep no state
 * beyond the three references fixed at construction. Setting min, max or the value list through a
 * wrapper therefore changes the inner dimension itself.
 */
namespace GrapeCity.DataVisualization.Chart {
    using GrapeCity.DataVisualization.Options;
    using GrapeCity.DataVisualization.TypeScript;
    using System.CodeDom;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    
    
    /// <summary>
    /// The linear wrapper exposes IValueModifiableDimension, so its inner dimension must also
    /// accept added and removed values.
    /// </summary>
    public class _LinearParallelDimension : _Dimension, IParallelDimension, IDimension, ILinearDimension, IDataFieldDimension, IValueModifiableDimension {
        
        private readonly IDataFieldDefinition dataFieldDefinition;
        
        private readonly IParallelCategoryValueModel categoryValue;
        
        private readonly ILinearDimension linearDimension;
        
        /// <summary>
        /// Same object as linearDimension, held under the modifiable interface so that _addValue
        /// and _removeValue need no cast on each call.
        /// </summary>
        private readonly IValueModifiableDimension modifiableDimension;
        
        public _LinearParallelDimension(IDataFieldDefinition dataFieldDefinition, IParallelCategoryValueModel categoryValue, ILinearDimension linearDimensionProxy) {
            this.dataFieldDefinition = dataFieldDefinition;
            this.categoryValue = categoryValue;
            this.linearDimension = linearDimensionProxy;
            // A proxy without IValueModifiableDimension is rejected here with InvalidArgument, so
            // every constructed instance has a non-null modifiableDimension.
            if ((this.linearDimension is IValueModifiableDimension)) {
                this.modifiableDimension = ((IValueModifiableDimension)(this.linearDimension));
            }
            else {
                throw new RuntimeError(ErrorCode.InvalidArgument, new object[0]);
            }
        }
        
        public override IDimensionValue[] _dimensionValues() {
            return this.linearDimension._dimensionValues();
        }
        
        public System.Nullable<double> _min() {
            return this.linearDimension._min();
        }
        
        public System.Nullable<double> _max() {
            return this.linearDimension._max();
        }
        
        /// <summary>
        /// Writes go straight to the inner dimension, and a null value is passed through as is.
        /// </summary>
        public void _setMin(System.Nullable<double> value) {
            this.linearDimension._setMin(value);
        }
        
        public void _setMax(System.Nullable<double> value) {
            this.linearDimension._setMax(value);
        }
        
        public GrapeCity.DataVisualization.Options.ValueScaleType _scaleType() {
            return this.linearDimension._scaleType();
        }
        
        public void _addValue(IDimensionValue value) {
            this.modifiableDimension._addValue(value);
        }
        
        /// <summary>
        /// The result comes unchanged from the inner dimension.
        /// </summary>
        public bool _removeValue(IDimensionValue dimensionValue) {
            return this.modifiableDimension._removeValue(dimensionValue);
        }
        
        public IParallelCategoryValueModel _getCategoryValue() {
            return this.categoryValue;
        }
        
        public IDataFieldDefinition _getDataFieldDefinition() {
            return this.dataFieldDefinition;
        }
    }
    
    /// <summary>
    /// The ordinal wrapper accepts any IOrdinalDimension without a type check and, unlike the
    /// linear one, offers no way to add or remove values.
    /// </summary>
    public class _OrdinalParallelDimension : _Dimension, IParallelDimension, IDimension, IDataFieldDimension, IOrdinalDimension {
        
        private readonly IDataFieldDefinition dataFieldDefinition;
        
        private readonly IParallelCategoryValueModel categoryValue;
        
        private readonly IOrdinalDimension ordinalDimension;
        
        public _OrdinalParallelDimension(IDataFieldDefinition dataFieldDefinition, IParallelCategoryValueModel categoryValue, IOrdinalDimension ordinalDimensionProxy) {
            this.dataFieldDefinition = dataFieldDefinition;
            this.categoryValue = categoryValue;
            this.ordinalDimension = ordinalDimensionProxy;
        }
        
        public override IDimensionValue[] _dimensionValues() {
            return this.ordinalDimension._dimensionValues();
        }
        
        /// <summary>
        /// No copy is made here; callers receive whatever list the inner dimension returns.
        /// </summary>
        public System.Collections.Generic.List<IDimensionValueGroup> _dimensionValueGroups1() {
            return this.ordinalDimension._dimensionValueGroups1();
        }
        
        public double _indexBase() {
            return this.ordinalDimension._indexBase();
        }
        
        public double _count() {
            return this.ordinalDimension._count();
        }
        
        public IParallelCategoryValueModel _getCategoryValue() {
            return this.categoryValue;
        }
        
        public IDataFieldDefinition _getDataFieldDefinition() {
            return this.dataFieldDefinition;
        }
    }
}
