
/*
 * Names the two script languages, CSharp (0) and VbNet (1).
 */
namespace GrapeCity.ActiveReports.Design.ArDesigner.Editor
{ 
  internal enum ScriptEditorLanguage
  {
    CSharp,
    VbNet
  }
}
