/*
 * The lexer contract. A scheme holds descriptive text properties plus lists of styles and states,
 * and loads and saves through IImport and IExport. A lexer parses text against a scheme, exposes a
 * Parse event and a default state, and can strip plain text given per-character states. The style
 * and state lists extend IList with helpers that add, insert at a position, and find by name. Both
 * the scheme and the lexer carry serialization information.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Design.Win.Internal;
using VelneNo.Common;
//---
namespace VelneNo.Syntax.Lexer
  {
  #region enum LexToken
  //===================
  internal enum LexToken {Identifier,Number,Resword,Comment,XmlComment,Symbol,Whitespace,String,Directive,Include}

  #endregion
  #region interface ILexScheme
  //======================
  internal interface ILexScheme:IImport, IExport
    {
     bool IsEmpty();
     void Clear();
     void Update();
     bool IsPlainText(int i);
     string Author {get; set;}
     string Name {get; set;}
     string Desc {get; set;}
     string Copyright {get; set;}
     string FileExtension {get; set;}
     string FileType {get; set;}
     string Version {get; set;}

     ILexStyles Styles {get; set;}
     ILexStates States {get; set;}
     ISerializationInfo SerializationInfo {get; set;}
    }

  #endregion
  #region interface ILexStyles
  //==========================
  internal interface ILexStyles:IList<ILexStyle>
    {
     ILexStyle AddLexStyle();
     ILexStyle InsertLexStyle(int pos);
     ILexStyle FindLexStyle(string lexName);
    }

  #endregion
  #region interface ILexStates
  //==========================
  internal interface ILexStates:IList<SyntaxState>
    {
     SyntaxState AddLexState();
     SyntaxState InsertLexState(int pos);
     SyntaxState FindLexState(string lexName);
    }

  #endregion
  #region interface ILexer
  //======================
  internal interface ILexer:INotify, IUpdate
    {
     event LexParseHandler Parse;
     /// <summary>
     /// The states array is passed by ref, so an implementation may replace the array rather than
     /// only fill it in.
     /// </summary>
     int ParseText(int line,int wordNumber,string text,ref short[] states);
     int ParseText(int line,int wordNumber,string text,ref int newLine,ref int newWordNumber,ref int newWordLen);
     string RemovePlainText(string text,short[] states);
     void ResetDefaultState();
     int DefaultState {get; set;}
     ILexScheme Scheme {get; set;}
     ISerializationInfo SerializationInfo {get; set;}
    }

  #endregion
  }
