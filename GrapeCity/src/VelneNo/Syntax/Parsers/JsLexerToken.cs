/*
 * Extends the C# token numbering with names CsLexerToken lacks, starting at
 * CsLexerToken.Whitespace_Literal + 1 = 164 and ending with Long_Literal at 181, so both sets
 * share one int range without collision.
 */
using System;
using System.Drawing.Design;
using GrapeCity.ActiveReports.Design.Win.Internal;
using Geometry= System.Drawing;
//---
namespace VelneNo.Syntax.Parsers
  {
  #region enum JsLexerToken
  //=======================
  internal enum JsLexerToken
    {
     Boolean=CsLexerToken.Whitespace_Literal+1,Assert,Extends,Final,Implements,Import,Instanceof,
     Native,Package,Super,Synchronized,Throws,Strictfp,Transient,
     Op_unsigned_shift_right_assign,Op_unsigned_shift_right,Annotation,Long_Literal
    }
  #endregion
  }
//---
