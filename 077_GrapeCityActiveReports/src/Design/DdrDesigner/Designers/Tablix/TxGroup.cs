using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix.Operations;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix
{
    /// <summary>
    /// Структура представляющая собой описание иерархии visualElement-выхода.
    /// </summary>
    internal class TxGroup
    {
        /// <summary>
        /// Позиция первой ячейки иерархии.
        /// </summary>
        public int Start { get;  set; }

        /// <summary>
        /// Позиция последней ячейки иерархии.
        /// </summary>
        public int End { get; set; }

        /// <summary>
        /// Уровень иерархии (На каком слое/группировке находится иерархия).
        /// </summary>
        public int Level { get;  set; }

        /// <summary>
        /// Глубина иерархии (Количество ячеек итерархии в порядке иерархии).
        /// </summary>
        public int Depth { get; set; }

        /// <summary>
        /// Член иерархии.
        /// </summary>
        public TxMemberDesigner Member { get; set; }

        public GroupDesigner Group { get; set; }

        /// <summary>
        /// Returns the groups from lookupArea whose member is among this member's descendants, the
        /// member itself included; the traversal is cut off below any member other than the root
        /// whose Color is not null.
        /// </summary>
        public List<TxGroup> SubGroups(IEnumerable<TxGroup> lookupArea)
        {
            // The member component is adapted so that it can be walked through its Children.
            var root = Member.Component.Adapt();
            var subMembers = new[] { root }.Traverse(c => c.Children, true, d => !d.Equals(root) && d.Color != null).ToList();

            return lookupArea.Where(e =>
            {
                var group = e;
                return subMembers.Any(b => b.Item == group.Member.Component);
            }).ToList();
        }
    }
}
