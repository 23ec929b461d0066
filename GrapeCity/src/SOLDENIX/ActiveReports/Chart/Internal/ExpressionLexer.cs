/*
 * Turns an expression string into tokens, one per call. The constructor wraps the input in a
 * Tokenizer. Each ReadToken call skips spaces, classifies the next character, and stores a new
 * TokenInfo that Token returns until the next call. Callers should call ReadToken first, then
 * check IsEndOfInput or a null Token before using Token. Every lexical failure throws an
 * XmlSerializationException carrying a FormulaError whose message ends with the tokenizer
 * position.
 */
using System;
using System.Globalization;

namespace GrapeCity.ActiveReports.Chart.Internal
{
  /// <summary>
  /// Simple lexer that splits an expression string into tokens.
  /// <para>Supports operators and delimiters: (,),*,/,+,-,comma,.,[,]</para>
  /// <para>Supports operands: number, identifier, string and chart variable.
  /// Strings are enclosed in ". Variables are enclosed in {}</para>
  /// </summary>
  internal class ExpressionLexer
  {
    private const string MULTOPERS = "*/%\\";
    private const string ADDOPERS = "+-";
    private const string UNARYOPS = "+-";
    
    /// <summary>
    /// Holds the read cursor for the whole lexer; all reads in ReadToken advance this one instance.
    /// </summary>
    private Tokenizer tokenizer;
    private TokenInfo currentToken;
    /// <summary>
    /// Set only to true, never back to false, so once the end is reached every later ReadToken
    /// keeps Token null and this flag true.
    /// </summary>
    private bool endOfInput;

    /// <summary>
    /// Initializes a new instance of the ExpressionLexer class.
    /// </summary>
    /// <param name="inputExpression">The string representing the input expression.</param>
    public ExpressionLexer(string inputExpression)
    {
      tokenizer = new Tokenizer(inputExpression);
    }

    /// <summary>
    /// Gets the found operator or operand in the last call of ReadToken method.
    /// </summary>
    public TokenInfo Token
    {
      get
      {
        return currentToken;
      }
    }

    /// <summary>
    /// Retrieves the next token in the expression. If this token is an operand, its
    /// normalized representation is stored.
    /// </summary>
    public void ReadToken()
    {
      char ch;
      // When nothing but whitespace remains, the previous token is dropped rather than kept, so a
      // stale Token is never mistaken for new input.
      if(!tokenizer.ReadSkippingSpace(out ch))
      {
        currentToken = null;

        endOfInput = true;
        
        return;
      }
    
      TokenInfo tok = new TokenInfo();

      
      // Starts with the single character as the text; the operand branches below replace it with
      // the full operand they read.
      tok.Text = ch.ToString();
      // Taken right after the first character is read and before any Unread, so multi-character
      // operands report where their first character was consumed.
      tok.Position = tokenizer.Position;

      // Each single-character delimiter or operator gets a fixed name from the resource table and
      // keeps its one-character text.
      switch(ch)
      {
        case '[':
          tok.Name = ResourceStringTable.GetResourceString(1835);
          break;
        case ']':
          tok.Name = ResourceStringTable.GetResourceString(1825);
          break;
        case '(':
          tok.Name = ResourceStringTable.GetResourceString(1913);
          break;
        case ')':
          tok.Name = ResourceStringTable.GetResourceString(1904);
          break;
        case '*':
          tok.Name = ResourceStringTable.GetResourceString(1798);
          break;
        case '/':
          tok.Name = ResourceStringTable.GetResourceString(1823);
          break;
        case '+':
          tok.Name = ResourceStringTable.GetResourceString(1803);
          break;
        case '-':
          tok.Name = ResourceStringTable.GetResourceString(1804);
          break;
        case '.':
          tok.Name = ResourceStringTable.GetResourceString(1855);
          break;
        case ',':
          tok.Name = ResourceStringTable.GetResourceString(1809);
          break;
        default:
          if(char.IsDigit(ch))
          {
            // The digit is pushed back so ReadRealNumber sees the whole number from its first
            // character; the other operand branches do the same for their first character.
            tokenizer.Unread();
            double d;
            if(!tokenizer.ReadRealNumber(out d))
            {
              var exceptionMessage = new FormulaError();
              exceptionMessage.Message = ResourceStringTable.GetResourceString(1843) + tokenizer.Position;
              throw new XmlSerializationException(exceptionMessage);
            }
            tok.Name = ResourceStringTable.GetResourceString(1747);
            // Re-formatted with the invariant culture, so if ReadRealNumber yields 3.5 the text is
            // "3.5" with a dot whatever the current culture.
            tok.Text = d.ToString(CultureInfo.InvariantCulture);
          }
          else if(Tokenizer.IsIdentifierStart(ch))
          {
            tokenizer.Unread();
            string word;
            if(!tokenizer.ReadIdentifier(out word))
            {
              var exceptionMessage = new FormulaError();
              exceptionMessage.Message = ResourceStringTable.GetResourceString(1769) + tokenizer.Position;
              throw new XmlSerializationException(exceptionMessage);
            }
            // When the identifier equals resource string 1780, ignoring case, the name that
            // follows is read. Its normalized form becomes the text, and the token gets the same
            // name the '#' branch uses. Any other identifier becomes a plain identifier token.
            if(!string.IsNullOrEmpty(word) && word.Equals(ResourceStringTable.GetResourceString(1780), StringComparison.InvariantCultureIgnoreCase))
            {
              string date;
              if(!tokenizer.ReadName(out date))
              {
                var exceptionMessage = new FormulaError();
                exceptionMessage.Message = ResourceStringTable.GetResourceString(1678) + tokenizer.Position;
                throw new XmlSerializationException(exceptionMessage);
              }
              tok.Name = ResourceStringTable.GetResourceString(1681);
              tok.Text = Tokenizer.NormalizeName(date);
            }
            else
            {
              tok.Name = ResourceStringTable.GetResourceString(1685);
              tok.Text = word;
            }
          }
          else if(ch == '{')
          {
            // A braced operand gets the same token name as a plain identifier, so later stages see
            // both kinds alike.
            tokenizer.Unread();
            string letterToken;
            if(!tokenizer.ReadBracedName(out letterToken))
            {
              var exceptionMessage = new FormulaError();
              exceptionMessage.Message = ResourceStringTable.GetResourceString(1769) + tokenizer.Position;
              throw new XmlSerializationException(exceptionMessage);
            }
            tok.Name = ResourceStringTable.GetResourceString(1685);
            tok.Text = letterToken;
          }
          else if(ch == '"')
          {
            tokenizer.Unread();
            string valueForToken;
            if(!tokenizer.ReadQuotedString(out valueForToken))
            {
              var exceptionMessage = new FormulaError();
              exceptionMessage.Message = ResourceStringTable.GetResourceString(1704) + tokenizer.Position;
              throw new XmlSerializationException(exceptionMessage);
            }
            tok.Name = ResourceStringTable.GetResourceString(1608);
            tok.Text = valueForToken;
          }
          else if(ch == '#')
          {
            // This operand is read with ReadQuotedString starting at '#', and the result shares
            // its token name with the branch at 847.
            tokenizer.Unread();
            string str;
            if(!tokenizer.ReadQuotedString(out str))
            {
              var exceptionMessage = new FormulaError();
              exceptionMessage.Message = ResourceStringTable.GetResourceString(1678) + tokenizer.Position;
              throw new XmlSerializationException(exceptionMessage);
            }
            tok.Name = ResourceStringTable.GetResourceString(1681);
            tok.Text = str;
          }
          else
          {
            // Any other character ends lexing with an error naming that character and its
            // position.
            throw
              new XmlSerializationException(new FormulaError(){ Message = string.Format(CultureInfo.CurrentCulture, ResourceStringTable.GetResourceString(1606), ch, tokenizer.Position)});
          }
          break;
      }

      // Published only after the token is fully built, so an exception leaves Token at the
      // previous value.
      currentToken = tok;
    }


    /// <summary>
    /// Gets the value defining whether the end of the expression is reached.
    /// </summary>
    public bool IsEndOfInput
    {
      get
      {
        return endOfInput;
      }
    }
  }
}
