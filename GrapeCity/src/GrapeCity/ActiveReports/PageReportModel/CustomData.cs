using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Rdl.Validation;
using GrapeCity.ActiveReports.Core.Rdl.Serialization;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.PageReportModel
{
    /// <summary>
    /// Custom data is an definition within a <see cref="CustomReportItem"/> that describes 
    /// a single data set.
    /// </summary>
    public class CustomData : IValidateable
    {
        #region Fields 

        private string _dataSetName;
        private IList<Filter> _filters;
        private IList<Parameter> _parameters;

        #endregion Fields 

        #region Constructors 

        /// <summary>
        /// Initializes a new instance of the <see cref="CustomData"/> class.
        /// </summary>
        public CustomData()
        {
            // Filters and parameters stay null until their getters first run, which create empty
            // lists on demand.
            _dataSetName = "";
            _filters = null;
            _parameters = null;
            DataRowGroupings = new DataGroupingCollection();
            // Every row grouping added later gets Owner as its parent; groupings added while Owner
            // is still null get a null parent, and setting Owner afterwards does not update them.
            DataRowGroupings.ItemAdded += (index, item) =>
            {
                if(item?.Value != null)
                    item.Value.SetParent(Owner);
            };
            DataColumnGroupings = new DataGroupingCollection();
            DataRows = new DataRowCollection();
            // Owner stays null until it is set from inside the assembly.
            Owner = null;
        }

        #endregion Constructors 

        #region Properties 

        internal CustomReportItem Owner
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the name of the data set where the custom report item falls within.
        /// </summary>
        public string DataSetName
        {
            get
            {
                return _dataSetName;
            }
            set
            {
                // Null is stored as an empty string, so the getter never returns null.
                _dataSetName = value ?? string.Empty;
            }
        }

        /// <summary>
        /// Gets or sets the collection of filters used by the custom report item at run time.
        /// </summary>
        public IList<Filter> Filters {
            get
            {
                // Reading Filters creates the list, so even validation allocates it.
                return _filters ?? (_filters = new List<Filter>());
            }
        }

        /// <summary>
        /// Gets the collection of data set parameters to use when retrieving the underlying data for the custom report item.
        /// </summary>
        public IList<Parameter> DataSetParameters
        {
            get { return _parameters ?? (_parameters = new List<Parameter>()); }
        }

        /// <summary>
        /// Gets the collection of the custom report item's column group definitions.
        /// </summary>
        public DataGroupingCollection DataColumnGroupings
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the collection of the custom report item's row group definitions.
        /// </summary>
        public DataGroupingCollection DataRowGroupings
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the collection of custom report item's row definitions.
        /// </summary>
        public DataRowCollection DataRows
        {
            get;
            private set;
        }
        #endregion Properties 

        #region IValidationControl Members 

        /// <summary>
        /// Begins validation of object model.
        /// </summary>
        /// <param name="context">Information about the context for the object that is being validated.</param>
        /// <returns></returns>
        public ValidationEntry[] Validate(ValidationContext context)
        {
            if(context == null)
                throw new System.ArgumentNullException("context");

            // Union drops duplicate references, so an object found in more than one collection is
            // validated once; order is row groupings, column groupings, rows, then filters. Items
            // are cast to IValidateable, so any item that does not implement it throws here.
            // DataSetParameters are not validated.
            return Enumerable.ToArray(
                                      Enumerable.SelectMany(
                                                            Enumerable.Union(
                                                                             Enumerable.Union(
                                                                                              Enumerable.Union(
                                                                                                               Enumerable.Union<IValidateable>(
                                                                                                                                               Enumerable.Empty<IValidateable>(),
                                                                                                                                               Enumerable.Cast<IValidateable>(DataRowGroupings)),
                                                                                                               Enumerable.Cast<IValidateable>(DataColumnGroupings)),
                                                                                              Enumerable.Cast<IValidateable>(DataRows)),
                      Enumerable.Cast<IValidateable>(Filters)),
                                                            (validateable) => validateable.Validate(context),
                                                            (validateable, entry) => entry));
        }

        #endregion IValidationControl Members 
    }
}
