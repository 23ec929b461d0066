/*
 * Enumerations and interfaces for syntax services. Completion scopes, syntax options, text styles,
 * node options and item state are bit masks, and there are completion kinds, HTML and XML markup
 * token kinds, and XML node kinds. IImport and IExport declare loading and saving of files and
 * streams, each reporting success as a bool. IStringList joins both with a list of strings and a
 * Text property. Each Flags enum gives every member other than None its own bit, so values combine
 * with | and are tested with &.
 */
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
//---
namespace VelneNo.Syntax
  {
  #region enum CodeCompletionScope
  //==============================
  [Flags] internal enum CodeCompletionScope
    {
     /// <summary>
     /// The fourteen bits, 0x01 through 0x2000, fit in the default int base; a scope such as
     /// Static|Method is 0x41.
     /// </summary>
     None=0,Static=0x01,Instance=0x02,Global=0x04,Protected=0x08,TypeName=0x10,Delegate=0x20,Method=0x40,
     Property=0x80,Field=0x100,ShortType=0x200,Private=0x400,Overrides=0x800,BaseType=0x1000,Friend=0x2000
    }

  #endregion
  #region enum CodeCompletionType
  //=============================
  internal enum CodeCompletionType {None,CompleteWord,ListMembers,ParameterInfo,QuickInfo,CodeSnippets,SpecialListMembers,CompleteComment}

  #endregion
  #region interface IStringList
  //===========================
  internal interface IStringList:  IList<string>,IImport,IExport
    {
     string Text {get; set;}
    }

  #endregion
  #region enum parameter
  //===================
  [Flags] internal enum SyntaxOptions
    {
     None=0,Outline=0x01,SmartIndent=0x02,CodeCompletion=0x04,SyntaxErrors=0x08,ReparseOnLineChange=0x10,
     QuickInfoTips=0x20,AutoComplete=0x40,FormatCase=0x80,FormatSpaces=0x100,CodeCompletionTabs=0x200
    }

  #endregion
  #region interface IImport
  //======================
  internal interface IImport
    {
     bool LoadFile(string file);
     bool LoadFile(string file,Encoding encoding);
     bool LoadStream(System.IO.TextReader stream);
     bool LoadStream(System.IO.Stream stream);
     bool LoadStream(System.IO.Stream stream,Encoding encoding);
    }

  internal interface IExport
    {
     bool SaveFile(string file);
     bool SaveFile(string file,Encoding encoding);
     bool SaveStream(System.IO.TextWriter stream);
     bool SaveStream(System.IO.Stream stream);
     bool SaveStream(System.IO.Stream stream,Encoding encoding);
    }
  //---
  [Flags] internal enum TextStyle
    {
     None=0,WhiteSpace=0x01,Tabulation=0x02,OutlineSection=0x04,MisSpelledWord=0x08,HyperText=0x10,Brace=0x20,
     WaveLine=0x40,CodeSnippet=0x80
    }
  //---
  [Flags] internal enum SyntaxNodeOptions
    {
     None=0,Indentation=0x01,BackIndentation=0x02,KeepIndentation=0x04,Outlining=0x08,CodeCompletion=0x10,
     IsGenerated=0x20,HasOnlyDeclaration=0x40,Strict=0x80,Visibility=0x100,Collapsed=0x200
    }
  //---
  [Flags] internal enum ItemState:byte {None,Parsed=0x01,ReadOnly=0x02}

  #endregion
  #region enum HtmlLexerToken
  //=========================
  internal enum HtmlLexerToken
    {
     None,WhiteSpace,Body,OpenTag,CloseTag,OpenEndTag,CloseEndTag,Equal,TagName,ParamName,
     ParamValue,Comment
    }

  #endregion
  #region enum XmlLexerToken
  //=========================
  internal enum XmlLexerToken {None,WhiteSpace,Body,OpenTag,CloseTag,OpenEndTag,CloseEndTag,Equal,TagName,ParamName,ParamValue,Comment,Interr,CDATA,CDATABody}

  #endregion
  #region enum NodeType
  //==================
  internal enum XmlNodeType
    {
     None,XmlUnit,XmlOpenTag,XmlCloseTag,XmlParameter,XmlParameters,XmlBody,XmlComment
    }

  #endregion

  }
//---
