// Stand-in for Visual Studio's NuGet API (see the project file): the descriptor under which Visual Studio's service
// broker offers the NuGet project service.
using System;
using Microsoft.ServiceHub.Framework;

namespace NuGet.VisualStudio.Contracts
{
    public static class NuGetServices
    {
        public static readonly ServiceRpcDescriptor NuGetProjectServiceV1 = new ServiceJsonRpcDescriptor(
            new ServiceMoniker("NuGet.VisualStudio.Contracts.INuGetProjectService", new Version(1, 0)),
            ServiceJsonRpcDescriptor.Formatters.UTF8,
            ServiceJsonRpcDescriptor.MessageDelimiters.HttpLikeHeaders);
    }
}
