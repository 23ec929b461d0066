using System;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    /// <summary>
    /// This interface provides a way for a user interface system to represent
    /// a single user interface context in a meaningful manner.  For example, at
    /// design time this context may be defined as "Code" to provide a context where
    /// all code-based views and tools are visible and all other views and tools are
    /// hidden.  The context specifically is a set of visibility/activation rules that
    /// define how a user interface is to behave in a given condition.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    internal interface IServiceContext
    {

        /// <summary>
        /// returns the GUID that represents the UIContext.
        /// </summary>
        Guid ContextID { get; }

        /// <summary>
        /// returns the sub contexts that are defined for the UIContext.
        /// </summary>
        HelpSubcontextCollection Subcontexts { get; }

        /// <summary>
        /// returns the attributes that are defined for the UIContext.
        /// </summary>
        HelpContextAttributeCollection Attributes { get; }
        /// <summary>
        /// Relative weight of this context compared with others; the ordering it drives is decided
        /// by the consumer.
        /// </summary>
        int Priority { get; }
    }
}
