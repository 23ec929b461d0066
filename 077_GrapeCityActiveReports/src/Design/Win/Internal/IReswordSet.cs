using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    /// <summary>
    /// Collection of the reswords.
    /// </summary>
    internal interface IReswordSet
    {
        /// <summary>
        /// AddResword returns an int, while FindResword returns only a bool.
        /// </summary>
        int AddResword(string resword);

        bool FindResword(string resword);

        /// <summary>
        /// Clears the resword collection.        
        /// </summary>
        void Clear();

        /// <summary>
        /// Gets or sets the name of the set.
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// Gets or sets the style which will be applied to the resword.
        /// </summary>
        ReswordStyleKind ReswordStyle { get; set; }

        /// <summary>
        /// Gets or sets collection of the reswords.
        /// </summary>
        IList<string> Reswords { get; set; }

        /// <summary>
        /// Index has no setter, so it cannot be assigned through this interface.
        /// </summary>
        int Index { get; }

        ReswordBlock Block { get; set; }

        bool CaseSensitive { get; set; }

        VelneNo.Common.ISerializationInfo SerializationInfo { get; set; }
    };
}
