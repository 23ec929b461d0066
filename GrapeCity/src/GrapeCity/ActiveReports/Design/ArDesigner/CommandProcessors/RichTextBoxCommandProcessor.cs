/*
 * Routes designer menu commands, UI state queries and arrow keys to the DesignTime object of a
 * rich-edit report control designer. The constructor fills the handler map once. Each command
 * calls into DesignTime, and each state entry pairs the command with two functions that are read
 * when the UI asks. The dialog color path wraps its change in a designer-host transaction and
 * marks the report dirty. The host and report designer are found lazily through the parent
 * component's site and then cached. While the edit box is null, the commands this processor
 * handles report as disabled.
 */
namespace GrapeCity.ActiveReports.Design.ArDesigner.CommandProcessors
{
  using System.ComponentModel;
  using System.ComponentModel.Design;
  using System.Drawing;
  using System.Windows.Forms;
  using System.Windows.Forms.Design;
  using Behaviors;
  using Designers;
  using GrapeCity.ActiveReports.Controls.Design;
  using GrapeCity.ActiveReports.Design.ArDesigner.Dialogs;
  using GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner;
  using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
  using GrapeCity.ActiveReports.Design.Resources;
  using GrapeCity.ActiveReports.Document.Section;

  internal sealed class RichTextBoxCommandProcessor : StandardCommandProcessor
  {
    /// <summary>
    /// Component whose site supplies the IUIService and the designer host (its site's container),
    /// and whose designer is taken as the ReportDesigner.
    /// </summary>
    private readonly IComponent _parent;
    private readonly ReportRichEditDesigner _designer;
    /// <summary>
    /// Caches filled on first use by the ReportDesigner and DesignerHost properties; null until
    /// then.
    /// </summary>
    private ReportDesigner _reportDesigner;
    private IDesignerHost _designerHost;

    public RichTextBoxCommandProcessor(ReportRichEditDesigner designer, IComponent parent)
    {
      _designer = designer;
      _parent = parent;
      // Runs last in the constructor because the registrations read _designer and, through
      // ReportDesigner, _parent.
      InitializeHandlersMap();
    }

    /// <summary>
    /// Sends an arrow key plus modifiers to the matching KeyPress call on DesignTime. Only the
    /// listed combinations act: the bare arrow, the arrow with Control, the arrow with Shift and
    /// Space, and all four together. For example Keys.Down | Keys.Shift matches no case and is
    /// ignored, as is Keys.Down | Keys.Alt.
    /// </summary>
    private void ArrowKeyDown(Keys k)
    {
      switch (k)
      {
        case Keys.Down:
        case Keys.Down | Keys.Shift | Keys.Space:
        case Keys.Down | Keys.Control:
        case Keys.Down | Keys.Shift | Keys.Control | Keys.Space:
          this._designer.DesignTime.KeyPressDown();
          break;
        case Keys.Up:
        case Keys.Up | Keys.Shift | Keys.Space:
        case Keys.Up | Keys.Control:
        case Keys.Up | Keys.Shift | Keys.Control | Keys.Space:
          this._designer.DesignTime.KeyPressUp();
          break;
        case Keys.Left:
        case Keys.Left | Keys.Shift | Keys.Space:
        case Keys.Left | Keys.Control:
        case Keys.Left | Keys.Shift | Keys.Control | Keys.Space:
          this._designer.DesignTime.KeyPressLeft();
          break;
        case Keys.Right:
        case Keys.Right | Keys.Shift | Keys.Space:
        case Keys.Right | Keys.Control:
        case Keys.Right | Keys.Shift | Keys.Control | Keys.Space:
          this._designer.DesignTime.KeyPressRight();
          break;
      }
    }

    /// <summary>
    /// Asks for a field name through the host's IUIService dialog and inserts it into the text.
    /// Nothing happens when there is no parent, when the site offers no IUIService, or when the
    /// dialog ends with anything but OK.
    /// </summary>
    private void InsertNewField()
    {
      if (this._parent != null)
      {
        IUIService uiserv = this._parent.Site.GetService(typeof(IUIService)) as IUIService;
        if (uiserv == null)
          return;
        RichEditInsertFieldDlg dlg = new RichEditInsertFieldDlg();
        if (uiserv.ShowDialog(dlg) == DialogResult.OK)
        {
          this._designer.DesignTime.InsertField(dlg.FieldName);
        }
      }
    }

    private void InitializeHandlersMap()
    {
#region MenuCommandHandlers

      // Formatting and editing commands forward straight to DesignTime. The command argument p is
      // ignored except for font size, font name, the colors and the arrow key.
      AddMenuCommandHandler(ARMenuCommands.Bold, p => this._designer.DesignTime.ToggleSelBold());
      AddMenuCommandHandler(ARMenuCommands.Italic, p => this._designer.DesignTime.ToggleSelItalic());
      AddMenuCommandHandler(ARMenuCommands.Underline, p => this._designer.DesignTime.ToggleSelUnderline());
      AddMenuCommandHandler(ARMenuCommands.LeftJustify, p => this._designer.DesignTime.SetSelAlignment(TextAlignment.Left));
      AddMenuCommandHandler(ARMenuCommands.RightJustify, p => this._designer.DesignTime.SetSelAlignment(TextAlignment.Right));
      AddMenuCommandHandler(ARMenuCommands.CenterJustify, p => this._designer.DesignTime.SetSelAlignment(TextAlignment.Center));
      AddMenuCommandHandler(ARMenuCommands.FullJustify, p => this._designer.DesignTime.SetSelAlignment(TextAlignment.Justify));

      AddMenuCommandHandler(StandardCommands.Delete, p => this._designer.DesignTime.EditDelete());
      AddMenuCommandHandler(StandardCommands.Copy, p => this._designer.DesignTime.EditCopy());
      AddMenuCommandHandler(StandardCommands.Cut, p => this._designer.DesignTime.EditCut());
      AddMenuCommandHandler(StandardCommands.Paste, p => this._designer.DesignTime.EditPaste());
      AddMenuCommandHandler(StandardCommands.Undo, p => this._designer.DesignTime.EditUndo());
      AddMenuCommandHandler(StandardCommands.Redo, p => this._designer.DesignTime.EditRedo());
      AddMenuCommandHandler(ARMenuCommands.Bullets, p => this._designer.DesignTime.ToggleBullet());
      AddMenuCommandHandler(ARMenuCommands.Indent, p => this._designer.DesignTime.Indent());
      AddMenuCommandHandler(ARMenuCommands.Outdent, p => this._designer.DesignTime.Outdent());
      AddMenuCommandHandler(ARMenuCommands.InsertField, p => this.InsertNewField());
      AddMenuCommandHandler(StandardCommands.SelectAll, p => this._designer.DesignTime.SelectAll());
      // Font size and name arrive as the command argument; a non-string argument becomes null
      // through the as cast.
      AddMenuCommandHandler(ARMenuCommands.FontSize, p => this._designer.DesignTime.SetSelFontSize(p as string));
      AddMenuCommandHandler(ARMenuCommands.FontName, p => this._designer.DesignTime.SetSelFontName(p as string));

      // Colors are unboxed directly, so the argument must be a Color. ForeColor sets the fore
      // color, while BackColor sets the selection's back color. These paths skip the transaction
      // and dirty marking used by the dialog handlers below.
      AddMenuCommandHandler(ARMenuCommands.ForeColor, p => ((IRichEditDesignTarget)this._designer.DesignTime).ForeColor = (Color)p);
      AddMenuCommandHandler(ARMenuCommands.BackColor, p => ((IRichEditDesignTarget)this._designer.DesignTime).SelectionBackColor = (Color)p);
      // Toggling edit mode and selecting the parent both leave the editor, through CloseDesigner
      // and CloseImmediate respectively.
      AddMenuCommandHandler(ARMenuCommands.ToggleEditMode, p => ((ISupportsActivation)this._designer).CloseDesigner());
      AddMenuCommandHandler(ARMenuCommands.ParentSelection, p => ((ISupportsActivation)this._designer).CloseImmediate());
      // The argument is a boxed Keys value; see ArrowKeyDown for which combinations act.
      AddMenuCommandHandler(ARMenuCommands.ArrowKey, p => this.ArrowKeyDown((Keys)((object)p)));
#endregion
#region StateHandlers
      // Cut is tested with CanEditCopy, the same check as Copy. Select All and Insert Field get a
      // constant true first function and a constant false second one.
      this.AddStateHandler(StandardCommands.Delete, () => this._designer.DesignTime.CanEditDelete(), ConstantFunc(false));
      this.AddStateHandler(StandardCommands.Cut, () => this._designer.DesignTime.CanEditCopy(), ConstantFunc(false));
      this.AddStateHandler(StandardCommands.Copy, () => this._designer.DesignTime.CanEditCopy(), ConstantFunc(false));
      this.AddStateHandler(StandardCommands.Paste, () => this._designer.DesignTime.CanEditPaste(), ConstantFunc(false));
      this.AddStateHandler(StandardCommands.SelectAll, ConstantFunc(true), ConstantFunc(false));
      this.AddStateHandler(ARMenuCommands.InsertField, ConstantFunc(true), ConstantFunc(false));
      // IsHtml is read once, here at registration, because its value is passed to ConstantFunc
      // rather than wrapped in a lambda. A later change of IsHtml is therefore not seen by these
      // formatting entries. The second functions read the live selection on each query.
      this.AddStateHandler(ARMenuCommands.Bold, ConstantFunc(!this._designer.DesignTime.IsHtml), () => _designer.DesignTime.FontBold);
      this.AddStateHandler(ARMenuCommands.Italic, ConstantFunc(!this._designer.DesignTime.IsHtml), () => _designer.DesignTime.FontItalic);
      this.AddStateHandler(ARMenuCommands.Underline, ConstantFunc(!this._designer.DesignTime.IsHtml), () => _designer.DesignTime.FontUnderline);
      // The selection alignment code is compared with 0, 1 and 2 for left, right and center. Full
      // justify, indent and outdent have a constant false second function.
      this.AddStateHandler(ARMenuCommands.LeftJustify, ConstantFunc(!this._designer.DesignTime.IsHtml), () => this._designer.DesignTime.GetSelAlignment() == 0);
      this.AddStateHandler(ARMenuCommands.RightJustify, ConstantFunc(!this._designer.DesignTime.IsHtml), () => this._designer.DesignTime.GetSelAlignment() == 1);
      this.AddStateHandler(ARMenuCommands.CenterJustify, ConstantFunc(!this._designer.DesignTime.IsHtml), () => this._designer.DesignTime.GetSelAlignment() == 2);
      this.AddStateHandler(ARMenuCommands.FullJustify, ConstantFunc(!this._designer.DesignTime.IsHtml), ConstantFunc(false));
      this.AddStateHandler(ARMenuCommands.Bullets, ConstantFunc(!this._designer.DesignTime.IsHtml), () => this._designer.DesignTime.ParagraphBullet);
      this.AddStateHandler(ARMenuCommands.Indent, ConstantFunc(!this._designer.DesignTime.IsHtml), ConstantFunc(false));
      this.AddStateHandler(ARMenuCommands.Outdent, ConstantFunc(!this._designer.DesignTime.IsHtml), ConstantFunc(false));
      this.AddStateHandler(ARMenuCommands.FontSize, ConstantFunc(!this._designer.DesignTime.IsHtml), () => this._designer.DesignTime.GetSelFontSize());
      this.AddStateHandler(ARMenuCommands.FontName, ConstantFunc(!this._designer.DesignTime.IsHtml), () => this._designer.DesignTime.GetSelFontName());
      this.AddStateHandler(ARMenuCommands.ForeColor, ConstantFunc(!this._designer.DesignTime.IsHtml), () => ((IRichEditDesignTarget)this._designer.DesignTime).ForeColor);
      this.AddStateHandler(ARMenuCommands.BackColor, ConstantFunc(!this._designer.DesignTime.IsHtml), () => ((IRichEditDesignTarget)this._designer.DesignTime).BackColor);

      // The color-dialog commands get handlers only when the report designer is found and reports
      // VSHosted at construction time.
      if (this.ReportDesigner != null && this.ReportDesigner.VSHosted)
      {
        AddMenuCommandHandler(ARMenuCommands.ForeColorDlg, this.ShowForeColorDlg);
        AddMenuCommandHandler(ARMenuCommands.BackColorDlg, this.ShowBackColorDlg);

        this.AddStateHandler(ARMenuCommands.ForeColorDlg, ConstantFunc(!this._designer.DesignTime.IsHtml), () => ((IRichEditDesignTarget)this._designer.DesignTime).ForeColor);
        this.AddStateHandler(ARMenuCommands.BackColorDlg, ConstantFunc(!this._designer.DesignTime.IsHtml), () => ((IRichEditDesignTarget)this._designer.DesignTime).BackColor);
      }
#endregion
    }

    /// <summary>
    /// Builds a ColorChooser on the designer host, seeded with the current fore color, and reads
    /// its Color back. An empty color leaves the text unchanged; any other color goes to
    /// SetForeColor.
    /// </summary>
    private void ShowForeColorDlg(object obj)
    {
      Color color = new ColorChooser(this.DesignerHost) { Color = ((IRichEditDesignTarget)this._designer.DesignTime).ForeColor }.Color;
      if (color != Color.Empty)
      {
        SetForeColor(color);
      }
    }

    /// <summary>
    /// Same flow as ShowForeColorDlg, seeded with BackColor and applied through SetBackColor.
    /// </summary>
    private void ShowBackColorDlg(object obj)
    {
      Color color = new ColorChooser(this.DesignerHost) { Color = ((IRichEditDesignTarget)this._designer.DesignTime).BackColor }.Color;
      if (color != Color.Empty)
      {
        SetBackColor(color);
      }
    }

    /// <summary>
    /// Applies a fore color inside a designer-host transaction named by the resource string, then
    /// marks the report dirty. A null value, or one whose ARGB equals the current color, returns
    /// before any transaction. Because ARGB values are compared, Color.Red and Color.FromArgb(255,
    /// 255, 0, 0) count as equal, although Color's == operator tells them apart.
    /// </summary>
    private void SetForeColor(Color? foreColor)
    {
      var newForeColor = foreColor;
      if (!newForeColor.HasValue)
        return;
      if ((((IRichEditDesignTarget)this._designer.DesignTime).ForeColor).ToArgb() == newForeColor.Value.ToArgb())
        return;
      BehaviorsImpl.DoTransaction(this.DesignerHost,
        CommonResources.Transaction_ForeColorChange,
        (obj) =>
          ((IRichEditDesignTarget)this._designer.DesignTime).ForeColor = newForeColor.Value);

      // The report is flagged dirty only when the designer has one.
      if (this.ReportDesigner.Report != null)
      {
        this.ReportDesigner.Report.IsDirty = true;
      }
    }

    /// <summary>
    /// Mirrors SetForeColor, but compares against BackColor and assigns SelectionBackColor inside
    /// the transaction.
    /// </summary>
    private void SetBackColor(Color? backColor)
    {
      Color? newBackColor = backColor;
      if (!newBackColor.HasValue)
        return;
      if ((((IRichEditDesignTarget)this._designer.DesignTime).BackColor).ToArgb() == newBackColor.Value.ToArgb())
        return;
      BehaviorsImpl.DoTransaction(this.DesignerHost,
        CommonResources.Transaction_BackColorChange,
        (obj) =>
          ((IRichEditDesignTarget)this._designer.DesignTime).SelectionBackColor = newBackColor.Value);

      if (this.ReportDesigner.Report != null)
      {
        this.ReportDesigner.Report.IsDirty = true;
      }
    }

    /// <summary>
    /// Resolved once as the designer of the parent component and cached. Debug.Assert only fires in
    /// debug builds, so a release build can return null.
    /// </summary>
    private ReportDesigner ReportDesigner
    {
      get
      {
        if (this._reportDesigner == null)
        {
          this._reportDesigner = this.DesignerHost.GetDesigner(this._parent) as ReportDesigner;
          System.Diagnostics.Debug.Assert(this._reportDesigner != null);
        }

        return this._reportDesigner;
      }
    }

    /// <summary>
    /// Taken from the parent site's container when both exist, then cached. While the parent has no
    /// site, the field stays null and the lookup is tried again on the next call.
    /// </summary>
    private IDesignerHost DesignerHost
    {
      get
      {
        if (this._designerHost == null && this._parent != null && this._parent.Site != null)
        {
          this._designerHost = this._parent.Site.Container as IDesignerHost;
        }

        System.Diagnostics.Debug.Assert(this._designerHost != null);
        return this._designerHost;
      }
    }

    /// <summary>
    /// For commands this processor handles, returns a disabled state with no value while the edit
    /// box is null. All other commands, and handled commands once the edit box exists, go to the
    /// base lookup.
    /// </summary>
    public override CommandState GetCommandState(CommandID id)
    {
      if (this.CanProcessCommand(id))
      {
        if (this._designer.DesignTime.EditBox == null)
        {
          return new CommandState(false, null);
        }
      }

      return base.GetCommandState(id);
    }
  }
}
