/*
 * Exposes print-aborted and print-progress events, along with a way to collect a set of delegates.
 */
using GrapeCity.ActiveReports.Printing;
using System;

#nullable disable
namespace GrapeCity.ActiveReports.Win.Internal
{
  internal interface IDelegateSource
  {
    event PrintAbortedEventHandler PrintAborted;

    event PrintProgressEventHandler PrintingProgress;

    System.Delegate[] GetDelegates();
  }
}
