/*
 * Lets a property grid edit an ILexScheme value in a modal SyntaxSchemeEditorForm. GetEditStyle
 * asks for a modal editor when there is a component instance. EditValue shows the form through the
 * host's editor service and returns the edited scheme only when the dialog ends with OK.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using VelneNo.Syntax.Lexer;
using VelneNo.Editor;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
  internal class LexSchemeEditor : UITypeEditor
  {
    /// <summary>
    /// Set only during one EditValue call, and cleared on every exit after it is assigned.
    /// </summary>
    private IWindowsFormsEditorService service;

    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
    {
      if (context == null || context.Instance == null || provider == null)
      {
        return value;
      }
      service = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
      if (service == null)
      {
        return value;
      }
      SyntaxSchemeEditorForm form = new SyntaxSchemeEditorForm(this);
      try
      {
        // A value that is not an ILexScheme throws here and is handled like a load failure: the
        // form is disposed and the original value is returned.
        form.Scheme = (ILexScheme)value;
      }
      catch (Exception ex)
      {
        MessageBox.Show("Not implemented: Error loading scheme:" + ex.ToString());
        form.Dispose();
        service = null;
        return value;
      }
      // On OK, Update is called on the scheme taken from the form, and OnComponentChanged tells
      // the designer the property changed. Any other result keeps the original value.
      if (service.ShowDialog(form) == DialogResult.OK)
      {
        value = form.Scheme;
        ((ILexScheme)value).Update();
        context.OnComponentChanged();
      }
      form.Dispose();
      service = null;
      return value;
    }

    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
    {
      if (context != null && context.Instance != null)
      {
        return UITypeEditorEditStyle.Modal;
      }
      return base.GetEditStyle(context);
    }
  }
}
