/*
 * Picture data, its type and size mode, shared by IReport and IImageControl.
 */
namespace GrapeCity.ActiveReports.Imports.Access.Internal
{
    internal interface IPictureProperties
    {
        byte SizeMode { get; }

        object Picture { get; }

        byte PictureType { get; }
    }
}
