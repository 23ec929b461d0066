/*
 * Implements IChartTranslator as a no-op. Each Translate overload returns its argument unchanged
 * whatever relative is, ResetMap does nothing, and callers share the single Instance.
 */
using System; using System.Collections.Generic; using System.Text;
namespace GrapeCity.ActiveReports.Core.Rendering.Internal {internal sealed class IdentityTranslator:IChartTranslator{IdentityTranslator(){}
public BackdropFill Translate(BackdropFill point,bool relative){return point;}public Pen2 Translate(Pen2
sz,bool relative){return sz;}public TextFont Translate
(TextFont font,bool relative){return font;}public void
ResetMap(){}
public static readonly IChartTranslator Instance=new IdentityTranslator();}}
