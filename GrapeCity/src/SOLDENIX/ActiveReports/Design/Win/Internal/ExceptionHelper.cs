/*
 * Holds one static method that throws a new InvalidOperationException with no message.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal sealed class ExceptionHelper
    {
        internal static void ThrowInvalidOperationException()
        {
            throw new System.InvalidOperationException();
        }
    }
}
