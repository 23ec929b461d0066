/*
 * Typed list of TextElement items that DockPanel uses for its components. Add returns the index
 * DockPanel uses as each component's placement key, and IndexOf returns -1 for items not present.
 */
using System.Collections;

namespace GrapeCity.ActiveReports.Chart.Internal
{
    /// <summary>
    /// A strong-typed collection of <see cref="TextElement"/> objects.
    /// </summary>
    internal class TextElementCollection : CollectionBase
    {
        public int Add(TextElement anObject)
        {
            return List.Add(anObject);
        }

        public void Remove(TextElement anObject)
        {
            List.Remove(anObject);
        }

        public TextElement Item(int index)
        {
            return (TextElement)List[index];
        }

        public int IndexOf(TextElement value)
        {
            return List.IndexOf(value);
        }
    }
}
