/*
 * Tells whether a member descriptor is for design time only.
 */
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure
{
    internal interface IDesignTimeComponentDescriptor
    {
        bool IsDesignTimeOnly(MemberDescriptor memberInfo);
    }
}
