/*
 * Reports whether an operation succeeded and, on failure, why; Success returns one shared
 * instance, while Error builds a new one carrying its message.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal;

internal class OperationResult
{
    public bool IsSuccess { get; private set; }
    public string? ErrorMessage { get; private set; }

    private static OperationResult _successInstance = new OperationResult { IsSuccess = true };

    public static OperationResult Success() => _successInstance;
    public static OperationResult Error(string message) =>
        new OperationResult { IsSuccess = false, ErrorMessage = message };
}
