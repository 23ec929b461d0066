/*
 * Default values for the code editor: highlighting colours per token kind, a completion delay,
 * marker names, snippet delimiters and HTML tags. Every field is static or const, so the instance
 * constructor makes an object with no state of its own. ItemCollection2.PositionChanged compares
 * each marker's name with DefinitionScopeEnd to decide whether that marker shifts as a range end.
 */
using VelneNo.Syntax;
using System.Drawing;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class Defaults
	{
		public Defaults()
		{
		}

        /// <summary>
        /// These are plain static fields, not readonly, so assigning one at runtime changes the
        /// value for every later reader in the process.
        /// </summary>
        public static string DefaultLexSchemeVersion = "1.5";
		public const string DefaultAuthor = @"Quantum Whale, LLC.";
		public const string DefaultCopyright = @"Copyright (c) 2004 - 2009 Quantum Whale LLC.";

		public static Color DefaultSymbolForeColor = System.Drawing.SystemColors.WindowText;
		public static Color DefaultIndentsForeColor = System.Drawing.SystemColors.ControlText;
		public static Color DefaultReswordForeColor = Color.Blue;
		public static Color DefaultNumbersForeColor = System.Drawing.SystemColors.ControlText;
		public static Color DefaultCommentsForeColor = Color.Green;
		public static Color DefaultStringsForeColor = Color.Maroon;
		public static Color DefaultDirectivesForeColor = Color.Blue;
		public static Color DefaultXmlCommentsForeColor = Color.Gray;
		public static Color DefaultHtmlParamsForeColor = Color.Red;
		public static Color DefaultCodeSnippetForeColor = Color.Black;
		public static Color DefaultSyntaxErrorsForeColor = Color.Red;
		/// <summary>
		/// The three-argument FromArgb gives an opaque colour with alpha 255.
		/// </summary>
		public static Color DefaultCodeSnippetBackColor = Color.FromArgb(180,228,180);
		public static Color DefaultTransparentColor = Color.Magenta;

		public static int DefaultCompletionDelay = 100;

		public static string OutlineText = "Outline_Text";
		public static string DeclarationScope = "Declaration_Scope";
		public static string DefinitionScope = "Definition_Scope";
		public static string DefinitionScopeEndExpected = "Definition_Scope_End_Expected";
		/// <summary>
		/// ItemCollection2 matches marker names against this field with string equality, so
		/// renaming it changes which markers shift as range ends.
		/// </summary>
		public static string DefinitionScopeEnd = "Definition_Scope_End";
		public static string BlockScope = "Block_Scope";
		public static string SuppressReparsingScope = "SuppressReparsing_Scope";

		public static char DefaultCaretSymbol = '|';
		public static string DefaultHtmlAutoIndentChars = "\r\n";
		public static string DefaultSnippetDelimiter = "$";
		public static string DefaultSnippetPathSeparator = @">";
		public static string DefaultBoldTag = @"<b>";
		public static string DefaultBoldEndTag = @"</b>";
		public static string DefaultBrTag = @"<br>";

		public static string SummaryDescription = "Summary";
	}
}
