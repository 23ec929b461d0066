using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;

namespace GrapeCity.ActiveReports.Aspnetcore.Designer.Serialization
{
    /// <summary>
    /// ApiResult written to an ASP.NET Core response (ApiResult itself is in the report library, which the OWIN designer
    /// shares).
    /// </summary>
    internal static class ApiResultHttp
    {
        public static Task WriteTo(this ApiResult result, HttpResponse response) =>
            result.WriteTo((status, contentType) =>
            {
                response.StatusCode = status;
                if (contentType != null) response.ContentType = contentType;
            }, response.Body);
    }
}
