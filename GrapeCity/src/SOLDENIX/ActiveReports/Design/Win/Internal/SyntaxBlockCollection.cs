/*
 * A list of syntax blocks that all share the SyntaxState given to the constructor.
 * AddLexSyntaxBlock and InsertLexSyntaxBlock create each new SyntaxBlock with that state before
 * placing it in the list. FindSyntaxBlock looks blocks up by name.
 */
using VelneNo.Syntax.Lexer;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
  internal class SyntaxBlockCollection : System.Collections.Generic.List<ISyntaxBlock>, ISyntaxBlockCollection, System.Collections.Generic.IList<ISyntaxBlock>, System.Collections.Generic.ICollection<ISyntaxBlock>, System.Collections.Generic.IEnumerable<ISyntaxBlock>, System.Collections.IEnumerable
  {
    private SyntaxState state;

    public SyntaxBlockCollection(SyntaxState state)
    {
      this.state = state;
    }

    public virtual ISyntaxBlock AddLexSyntaxBlock()
    {
      ISyntaxBlock block = new SyntaxBlock(state);
      Add(block);
      return block;
    }

    public virtual ISyntaxBlock InsertLexSyntaxBlock(int index)
    {
      ISyntaxBlock block = new SyntaxBlock(state);
      Insert(index, block);
      return block;
    }

    public virtual ISyntaxBlock FindSyntaxBlock(string name)
    {
      // Does a linear, case-sensitive match. When names repeat, the first block found is returned;
      // null means no block matched.
      foreach (ISyntaxBlock block in this)
      {
        if (block.Name == name)
        {
          return block;
        }
      }
      return null;
    }
  }
}
