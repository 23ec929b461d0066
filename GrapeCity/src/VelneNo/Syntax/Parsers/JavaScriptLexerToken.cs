/*
 * Token enumerations for three lexers. Each lists reserved words first, then punctuation and
 * operators, then the literal, comment, directive and whitespace kinds. JavaScriptLexerToken and
 * CLexerToken start at 0, so their numbers overlap CsLexerToken's, and a bare int does not tell
 * which enum it came from. The last member of CsLexerToken sets where JsLexerToken begins, so its
 * order matters outside this enum too.
 */
using System;
using System.Drawing.Design;
using System.Text.RegularExpressions;
using GrapeCity.ActiveReports.Design.Win.Internal;
using Geometry= System.Drawing;
//---
namespace VelneNo.Syntax.Parsers
  {
  #region enum JavaScriptLexerToken
  //===============================
  internal enum JavaScriptLexerToken
    {
     Abstract,Array,Assert,Boolean,Break,Byte,Case,Catch,Char,Class,Const,Continue,Debugger,Default,
     Delegate,Delete,Do,Double,Else,Enum,Export,Extends,False,Final,Finally,Float,For,Function,Goto,If,Implements,
     Import,In,Instanceof,Int,Interface,Long,Multicast,Native,New,Null,Number,Object,Package,Private,Protected,Public,
     Return,Short,Static,Strictfp,String,Super,Switch,Synchronized,This,Throw,Throws,Transient,True,Try,
     Typeof,Using,Var,Void,Volatile,While,With,Internal,Infinity,Override,Hide,Expando,Get,Set,Undefined,
     Decimal,Sbyte,Uint,Ulong,Ushort,
     /// <summary>
     /// Punctuation starts after the 81 keyword names above, so Open_brace is 81 and each later
     /// value follows its position.
     /// </summary>
     Open_brace,Close_brace,Open_parens,Close_parens,Open_bracket,Close_bracket,Dot,Comma,Colon,Semicolon,
     Interr,Op_inc,Op_add_assign,Plus,Op_dec,Op_sub_assign,Minus,Op_le,Op_lt,Op_ge,Op_gt,Op_op_eq,Op_op_ne,Op_eq,Assign,Op_ne,
     Bang,Op_and,Op_or,Op_mult_assign,Star,Op_div_assign,Div,Op_mod_assign,
     Percent,Bitwise_or,Bitwise_xor,Bitwise_and,Op_or_assign,Op_and_assign,Op_xor_assign,Op_shift_left,Op_shift_right,
     Op_shift_left_assign,Op_shift_right_assign,Op_unsigned_shift_right,Op_unsigned_shift_right_assign,
     Integer_Literal,Float_Literal,Double_Literal,Character_Literal,String_Literal,Identifier_Literal,
     Comment_Literal,Directive_Literal,Whitespace_Literal
    }

  #endregion
  #region enum CsLexerToken
  //=======================
  internal enum CsLexerToken
    {
     /// <summary>
     /// Unit takes 0, so Abstract is 1 and every keyword sits one above its place among the
     /// keywords alone.
     /// </summary>
     Unit,Abstract,As,Add,Assembly,Base,Bool,Break,Byte,Case,Catch,Char,Checked,Class,Consts,Continue,
     Decimal,Default,Delegate,Do,Double,Else,Enum,Event,Explicit,Extern,False,Finally,Fixed,Float,For,Foreach,
     Goto,If,Implicit,In,Int,Interface,Internal,Is,Lock,Long,Namespace,New,Null,Object,Operator,Out,
     Override,Params,Private,Protected,Public,Readonly,Ref,Return,Remove,Sbyte,Sealed,Short,Sizeof,Stackalloc,Static,String,
     Struct,Switch,This,Throw,True,Try,Typeof,Uint,Ulong,Unchecked,Unsafe,Ushort,Using,Virtual,Void,Volatile,While,
     ArgList,Partial,Where,Yield,Value,
     Alias,Global,Var,Select,From,Join,Group,By,OrderBy,On,Equals,Into,Let,Ascending,Descending,Get,Set,
     //---
     Open_brace,Close_brace,Open_bracket,Close_bracket,Open_parens,Close_parens,Dot,Comma,Colon,
     DblColon,Semicolon,Tilde,Plus,Minus,Bang,Assign,Op_lt,Op_gt,
     Bitwise_and,Bitwise_or,Star,Percent,Div,Carret,Interr,DblInterr,Op_inc,Op_dec,Op_shift_left,Op_shift_right,
     Op_le,Op_ge,Op_eq,Op_ne,Op_and,Op_or,Op_mult_assign,Op_div_assign,Op_mod_assign,Op_add_assign,
     Op_sub_assign,Op_shift_left_assign,Op_shift_right_assign,Op_and_assign,Op_xor_assign,Op_or_assign,Op_ptr,Lambda,
     //---
     XmlComment,
     /// <summary>
     /// XmlComment, just above, is 151 and sits between the operators and the literals, which run
     /// from Integer_Literal at 152 to Whitespace_Literal at 163.
     /// </summary>
     Integer_Literal,Float_Literal,Double_Literal,Decimal_Literal,Character_Literal,String_Literal,
     /// <summary>
     /// Whitespace_Literal must stay last. JsLexerToken starts at its value plus one, 163 + 1 =
     /// 164, so a member added after it would share a number with JsLexerToken.Boolean.
     /// </summary>
     Identifier_Literal,Comment_Literal,XmlComment_Literal,XmlInnerComment_Literal,Directive_Literal,Whitespace_Literal
    }

  #endregion
  #region enum CLexerToken
  //======================
  internal enum CLexerToken
    {
     Auto,Break,Case,Class,Char,Const,Continue,Default,Do,Double,Else,Enum,Extern,Float,For,Goto,If,
     Inline,Int,Long,Register,Restrict,Return,Short,Signed,Sizeof,Static,Struct,Switch,Typedef,Union,Unsigned,
     Void,Volatile,While,Attribute,Bool,Complex,Imaginary,
     //---
     Open_brace,Close_brace,Open_bracket,Close_bracket,Open_parens,Close_parens,Ellipsis,Tilda,Dot,
     /// <summary>
     /// Punctuation and operators follow the keywords, so inserting a keyword earlier shifts every
     /// value below it and changes any number already stored for these tokens.
     /// </summary>
     Comma,Colon_shift_right,Colon,LineContinuation,DblColon,Semicolon,Plus,Minus,Bang,Assign,Op_evro_assign,Evro,Op_lt,Op_gt,Bitwise_and,Bitwise_or,
     Sharp,DblSharp,Star,
     Percent,Exponent,Div,Interr,DblInterr,Op_percent_shift_right,Op_Dbl_persent_colon,Op_persent_colon,Op_lt_persent,Op_lt_colon,Op_inc,
     Op_dec,Op_shift_left,Op_shift_right,Op_le,Op_ge,Op_eq,Op_ne,Op_and,Op_or,Op_mult_assign,Op_exp_assign,Op_div_assign,
     Op_mod_assign,Op_add_assign,Op_sub_assign,Op_shift_left_assign,Op_shift_right_assign,Op_and_assign,Op_xor_assign,Op_or_assign,Op_ptr,
     //---
     Integer_Literal,Float_Literal,Double_Literal,Character_Literal,String_Literal,
     Identifier_Literal,Comment_Literal,XmlComment_Literal,XmlInnerComment_Literal,Directive_Literal,Whitespace_Literal,
     /// <summary>
     /// H_Char_Literal and Q_Char_Literal come after Whitespace_Literal, so here the literal block
     /// ends with them rather than with whitespace as in the other two enums.
     /// </summary>
     H_Char_Literal,Q_Char_Literal
    }
  #endregion
  }
//---
