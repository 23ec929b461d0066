/*
 * Enumerations for code completion. XML documentation tag kinds are numbered 0 to 16 in listed
 * order, parameter modifiers and member attributes each take one bit, and there are snippet kinds.
 */
using System;
using System.Collections.Generic;
using VelneNo.Common;
//---
namespace VelneNo.Syntax.CodeCompletion
  {
  #region enum XmlCommentType
  //=========================
  internal enum XmlCommentType
    {
     C,Para,See,Code,Param,Seealso,Example,Paramref,Summary,Exception,Permission,Name,Value,Include,Remarks,
     List,Returns
    }
  #endregion
  #region enum ParameterModifer
  //===========================
  internal enum ParameterModifer {None,Optional=0x01,In=0x02,Out=0x04,Retval=0x08}

  #endregion
  #region enum SnippetType
  //======================
  internal enum SnippetType {None,SurroundsWith,Expansion,Refactoring}

  #endregion
  #region enum MemberAttribute
  //==========================
  [Flags] internal enum MemberAttribute
    {
     /// <summary>
     /// Bits combine, so a member that is both readable and writable carries CanRead|CanWrite =
     /// 0x03.
     /// </summary>
     None=0,CanRead=0x01,CanWrite=0x02,NoDescription=0x04,NoIntellisense=0x08
    }

  #endregion
  }
