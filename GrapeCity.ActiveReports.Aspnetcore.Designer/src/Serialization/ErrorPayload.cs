namespace GrapeCity.ActiveReports.Aspnetcore.Designer.Serialization
{
	/// <summary>
	/// The JSON body ErrorHandlingMiddleware answers a failed request with: the exception's message and the error code's
	/// name (declared nowhere: written from its caller, with the Error/ErrorCode names of the AI endpoints' error body).
	/// </summary>
	internal sealed record ErrorPayload<TError, TCode>(TError Error, TCode ErrorCode);
}
