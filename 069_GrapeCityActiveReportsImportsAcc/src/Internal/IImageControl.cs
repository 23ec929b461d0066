/*
 * Image control contract that combines background and picture properties with alignment and with
 * parent and application handles.
 */
namespace GrapeCity.ActiveReports.Imports.Access.Internal
{
    internal interface IImageControl : IBackgroundControl, IPictureProperties
    {
        byte PictureAlignment { get; }

        // ReSharper disable InconsistentNaming

        object Application { get; }
        // ReSharper restore InconsistentNaming

        object Parent { get; }

        /// <summary>
        /// Write-only; ImageControl passes the value to the COM InSelection property.
        /// </summary>
        bool InSelection { set; }
    }
}
