using System;
using System.ComponentModel.Design;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace GrapeCity.ActiveReports.VisualStudio.Tools
{
    /// <summary>
    /// Provides a set of extension methods for <see cref="System.Exception" /> class.
    /// </summary>
    public static class ExceptionExtensions
    {
        /// <summary>
        /// Gets the original <see cref="System.Exception" /> instance, unwrapping all
        /// declarative-invocation layers.
        /// </summary>
        /// <param name="ex">The exception.</param>
        /// <returns>Actual <see cref="System.Exception" /> instance.</returns>
        /// <example>
        /// <code>
        /// public class BadCommand : ICommand {
        ///     public void Execute(object sender, EventArgs e) {
        ///         throw new InvalidOperationException();
        ///     }
        /// }
        /// 
        /// class Program
        /// {
        ///     static void Main(string[] args)
        ///     {
        ///         var command = (CommandId) Activator.CreateInstance(typeof(CommandId), new Guid(), 0);
        ///         var service = new OleMenuCommandService(new ServiceProvider());
        ///         service.AddCommand(new OleMenuCommand(new BadCommand().Execute, command));
        ///         try
        ///         {
        ///             service.GlobalInvoke(command);
        ///         }
        ///         catch (TargetInvocationException ex)
        ///         {
        ///             Console.WriteLine("Is TargetInvocationException? {0}", ex.GetType() == typeof(TargetInvocationException));
        ///             Console.WriteLine("Unwrapping exceptions:");
        ///             Exception exception = ex;
        ///             do
        ///             {
        ///                 Console.WriteLine("Exception: {0}", exception.GetType());
        ///                 exception = exception.InnerException;
        ///             } while (exception != null);
        ///         }
        ///     }
        /// }
        /// 
        /// // Output:
        /// // Is TargetInvocationException? True
        /// // Unwrapping exceptions:
        /// // Exception: System.Reflection.TargetInvocationException
        /// // Exception: System.InvalidOperationException
        /// </code>
        /// </example>
        public static Exception GetActualException(this Exception ex)
        {
            // This loop peels nested wrappers. For
            // TargetInvocationException(TargetInvocationException(InvalidOperationException)) it
            // yields the InvalidOperationException. Any other exception type is returned as is,
            // even if it has an InnerException. A wrapper with no InnerException is returned
            // itself, and a null argument returns null.
            while (true)
            {
                var tie = ex as TargetInvocationException;
                // Checking InnerException before moving on means a non-null input never produces a
                // null result.
                if (tie == null || ex.InnerException == null) return ex;
                ex = tie.InnerException;
            }
        }
    }
}
