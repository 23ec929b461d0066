/*
 * Holds the English captions, labels and message texts for the syntax scheme builder and editor
 * dialogs as public static strings, so UI code reads each text by field name. The fields are not
 * readonly, so any code can replace a text at run time, and every field that reads the text
 * afterwards sees the new value.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
  internal class SyntaxBuilderText
  {
    /// <summary>
    /// DlgSyntaxBuilderCaption and SyntaxFormCaption hold the same text, as do several General,
    /// Styles and States pairs below. They are separate fields, so changing one leaves the other as
    /// it was.
    /// </summary>
    public static string DlgSyntaxBuilderCaption = "Syntax Scheme Builder";

    public static string SyntaxSchemeEditorCaption = "Syntax Scheme Editor";

    public static string SyntaxSchemeGeneralCaption = "General";

    public static string SyntaxSchemeStylesCaption = "Styles";

    public static string SyntaxSchemeStatesCaption = "States";

    public static string GeneralCaption_SyntaxBuilderDlg = "General";

    public static string StylesCaption = "Styles";

    public static string StatesCaption = "States";

    public static string AuthorCaption = "Author:";

    public static string SchemeNameCaption = "Scheme Name:";

    public static string DescriptionCaption_SyntaxBuilderDlg = "Description";

    public static string CopyrightCaption = "Copyright:";

    public static string StylePropertiesCaption = "Style Properties";

    public static string StyleNameCaption = "Name:";

    public static string StyleDescriptionCaption = "Description:";

    public static string StyleForeColorCaption = "Fore Color:";

    public static string StyleBackColorCaption = "Back Color:";

    public static string FontStylesCaption = "Font Styles";

    public static string BoldCaption_SyntaxBuilderDlg = "Bold";

    public static string ItalicCaption_SyntaxBuilderDlg = "Italic";

    public static string UnderlineCaption_SyntaxBuilderDlg = "Underline";

    public static string StrikeOutCaption_SyntaxBuilderDlg = "StrikeOut";

    public static string PlainTextCaption = "Plain Text";

    /// <summary>
    /// A sample string shown as text, not a label for a control.
    /// </summary>
    public static string SampleCaption_SyntaxBuilderDlg = "AaBbYyZz";

    public static string StatePropertiesCaption = "State Properties";

    public static string StateNameCaption = "Name:";

    public static string StateDescriptionCaption = "Description:";

    public static string CaseSensitiveCaption = "Case Sensitive";

    public static string BlockPropertiesCaption = "Block Properties";

    public static string BlockNameCaption = "Name:";

    public static string BlockDescriptionCaption = "Description";

    public static string LeaveStateCaption = "Leave State:";

    public static string BlockStyleCaption = "Style:";

    public static string BlockExpressionCaption = "Expressions:";

    public static string ReswordSetPropertiesCaption = "Resword Set Properties";

    public static string ReswordSetNameCaption = "Name:";

    public static string ReswordStyleCaption = "Resword Style:";

    public static string ReswordsCaption = "Reswords";

    public static string LoadCaption = "Load";

    public static string SaveCaption = "Save";

    public static string ClearCaption = "Clear";

    /// <summary>
    /// In Windows Forms the ampersand marks O as the access key, so Alt+O activates the control,
    /// and the ampersand itself is not drawn.
    /// </summary>
    public static string OKCaption_SyntaxBuilderDlg = "&OK";

    public static string CancelCaption_SyntaxBuilderDlg = "Cancel";

    public static string SyntaxFormCaption = "Syntax Scheme Builder";

    public static string ReswordText = "Resword";

    public static string StyleText = "Style";

    public static string StateText = "State";

    public static string BlockText = "Syntax Block";

    public static string ReswordSetText = "Resword Set";

    public static string AddText = "Add";

    public static string EditText = "Edit";

    public static string DeleteText = "Delete";

    /// <summary>
    /// These two texts are written without spaces, unlike the other texts here.
    /// </summary>
    public static string NewReswordText = "NewResword";

    public static string NewExprText = "NewExpression";

    /// <summary>
    /// A composite format string: {0} is the state and {1} the syntax block. string.Format throws
    /// FormatException if fewer than two arguments are supplied.
    /// </summary>
    public static string IncompleteLeaveState = "State {0}, Syntax block {1} : LeaveState is empty";

    public static string IncompleteLeaveStyle = "State {0}, Syntax block {1} : Style is empty";

    /// <summary>
    /// Adds {2} for the resword set, so this text needs three format arguments, one more than the
    /// two messages above.
    /// </summary>
    public static string IncompleteReswordStyle = "State {0}, Syntax block {1}, ReswordSet {2} : ReswordStyle is empty";

    /// <summary>
    /// CancelText is the prompt and CancelCaption the title of a confirmation message. They are not
    /// the same field as CancelCaption_SyntaxBuilderDlg, which holds the button label.
    /// </summary>
    public static string CancelText = "Exit without changes?";

    public static string CancelCaption = "Confirmation";

    /// <summary>
    /// Has one placeholder, {0}, so it takes a single format argument.
    /// </summary>
    public static string RemoveText = "Are you shure you want to delete {0}?";

    /// <summary>
    /// InvalidScheme only states the problem. QueryInvalidScheme adds a question, so it fits a
    /// message box with buttons that let the user choose whether to save.
    /// </summary>
    public static string InvalidScheme = "Scheme is incomplete";

    public static string QueryInvalidScheme = "Scheme is incomplete. Save changes?";
  }
}
