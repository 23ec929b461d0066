/*
 * Flag set of collection editor actions; combining Add (1) and Remove (2) gives 3, and None is 0.
 */
using GrapeCity.ActiveReports.Design.Data.Validation;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Common;
using System;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Utils;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels
{
  [Flags]
  internal enum CollectionEditorAction
  {
    None = 0,
    Add = 1,
    Remove = 2
  }
}
