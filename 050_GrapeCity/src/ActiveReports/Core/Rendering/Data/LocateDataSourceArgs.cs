using System.Collections.Generic;
using System.Data.Common;

namespace GrapeCity.ActiveReports.Core.Rendering.Data
{
    /// <summary>
    /// A handler receives the name and parameters here and hands the result back through SetData.
    /// </summary>
    public sealed class LocateDataSourceArgs
    {
        #region Init

        /// <summary>
        /// Initializes a new instance of the <see cref="LocateDataSourceArgs"/> class.
        /// </summary>
        /// <param name="name">The name that allows you to find the desired connection.</param>
        /// <param name="parameters">The parameters describing desired connection in a specified way.</param>
        public LocateDataSourceArgs(string name, IReadOnlyList<DbParameter> parameters)
        {
            Name = name;
            Parameters = parameters;
        }

        #endregion

        #region Public

        /// <summary>
        /// Gets the name that allows you to find the desired connection.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Gets parameters describing desired connection in a specified way.
        /// </summary>
        public IReadOnlyList<DbParameter> Parameters { get; }

        /// <summary>
        /// Sets the data.
        /// </summary>
        public void SetData(object data)
        {
            Data = data;
            // The flag separates "set to null" from "never set". Data alone cannot tell those
            // apart.
            HasTheDataBeenSet = true;
        }

        public bool HasTheDataBeenSet { get; private set; }

        public object Data { get; private set; }

        #endregion
    }
}
