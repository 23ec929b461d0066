/*
 * Labels each overlay in the collection editor with its component's Name.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
  internal sealed class OverlayCollectionEditor : SubclassCollectionEditor
  {
    public OverlayCollectionEditor(Type type)
      : base(type)
    {
    }

    protected override string GetDisplayText(object value)
    {
      // A value that is not an OverlayDesigner shows as null text instead of throwing.
      return (value as OverlayDesigner)?.Component.Name;
    }
  }
}
