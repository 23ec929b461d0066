using System;

namespace GrapeCity.ActiveReports.Internal
{
    /// <summary>
    /// This is a compatible implementation of AR.System.ComponentModel.FieldData members 
    /// that can be used in a provider relevant to the IDesignTimeDataSource
    /// interface (that is specific to CBuilder environments but not XP mode CBuilder)
    /// </summary>
    /// <remarks>
    /// This is a supporting interface for some classes and not expected 
    /// by public report writers, so it is 
    /// not included in the SMDocs chms
    /// </remarks>
    internal interface IFieldInfo
    {
        /// <summary>
        /// Expected Name of a IDesignTimeDataSource provided item in System.ComponentModel.FieldData
        /// </summary>
        string Name { get; }
        /// <summary>Redundant declared DataType in supporting IDesignTimeDataSource presentations
        /// </summary>
        Type DataType { get; }
    }
}
