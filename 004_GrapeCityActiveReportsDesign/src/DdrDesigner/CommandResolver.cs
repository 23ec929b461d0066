using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Linq;
using System.Reflection;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner
{
    /// <summary>
    /// Maps the command table's "guid:id" names (its guid and id symbols) to the CommandIDs the designer's command
    /// handlers know: a command is the CommandID member of the same name in ReportDesignerCommands, ARMenuCommands,
    /// StandardCommands or MenuCommands, a context menu one of UIContexts' menu ids (in ReportsMenuGroup); the id's
    /// symbol prefix (icmd, cmdid, cmd, mnuid, IDM_) and underscores aside, case ignored. Where the guid symbol names a
    /// group the tree holds, the command must be in that group. A name that none of these holds resolves to null.
    /// </summary>
    internal sealed class CommandResolver : ICommandResolver
    {
        private static readonly Dictionary<string, Guid> Groups = new Dictionary<string, Guid>(StringComparer.OrdinalIgnoreCase)
        {
            { "guidReportsCmdSet", UIContexts.ReportsUICommandsGroup },
            { "guidReportsGroup", UIContexts.ReportsMenuGroup },
            { "guidARCmdSet", Guids.guidARCmdSet },
            { "guidVSStd97", Guids.guidVSStandardCommandSet97 },
        };

        private static readonly string[] Prefixes = { "icmd", "cmdid", "cmd", "mnuid", "idm" };

        private static readonly Lazy<ILookup<string, CommandID>> Commands = new Lazy<ILookup<string, CommandID>>(() =>
        {
            const BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static;
            var commands = new[] { typeof(ReportDesignerCommands), typeof(ARMenuCommands), typeof(StandardCommands), typeof(MenuCommands) }
                .SelectMany(type => type.GetFields(flags).Where(f => f.FieldType == typeof(CommandID)).Select(f => (f.Name, (CommandID)f.GetValue(null)))
                    .Concat(type.GetProperties(flags).Where(p => p.PropertyType == typeof(CommandID)).Select(p => (p.Name, (CommandID)p.GetValue(null)))));
            var menus = typeof(UIContexts).GetFields(flags).Where(f => f.IsLiteral && f.FieldType == typeof(int) && f.Name.EndsWith("ContextMenu", StringComparison.Ordinal))
                .Select(f => (f.Name, new CommandID(UIContexts.ReportsMenuGroup, (int)f.GetValue(null))));
            return commands.Concat(menus).Where(c => c.Item2 != null).ToLookup(c => Normalize(c.Item1), c => c.Item2);
        });

        public CommandID GenerateCommandId(string id)
        {
            var parts = id?.Split(':');
            if (parts == null || parts.Length != 2)
            {
                return null;
            }
            var candidates = Commands.Value[Normalize(parts[1])];
            return Groups.TryGetValue(parts[0], out var group)
                ? candidates.FirstOrDefault(command => command.Guid == group)
                : candidates.FirstOrDefault();
        }

        private static string Normalize(string name)
        {
            var key = name.Replace("_", string.Empty).ToLowerInvariant();
            var prefix = Prefixes.FirstOrDefault(p => key.StartsWith(p, StringComparison.Ordinal) && key.Length > p.Length);
            return prefix == null ? key : key.Substring(prefix.Length);
        }
    }
}
