/*
 * Declares a single hook that runs a shared command by CommandID with loosely typed arguments and
 * returns a bool.
 */
#nullable disable
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Design;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{

  internal interface ICommonCommandExecutor
  {
    bool ExecuteCommonCommand(CommandID commandID, IEnumerable arguments);
  }
}
