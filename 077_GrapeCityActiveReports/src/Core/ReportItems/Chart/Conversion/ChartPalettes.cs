/*
 * Maps a palette type string to an ordered list of color strings by testing the argument against a
 * fixed chain of keys and returning the list tied to the first key that matches. Both the keys and
 * every list entry come from ResourceStrings.j at call time, so the actual text lives outside this
 * code and only numeric lookup ids appear here. Sixteen keys yield nine-entry lists and
 * twenty-three yield six-entry lists. An unrecognized type yields an empty list rather than null
 * or an exception.
 */
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Core.ReportItems.Chart.Conversion
{
    /// <summary>
    /// Holds no state. Its single static member can be called without an instance, and it builds
    /// each result fresh, so a caller may add, remove or reorder entries without affecting later
    /// calls.
    /// </summary>
    internal class ChartPalettes
    {
        /// <summary>
        /// Walks the if chain top to bottom using string ==, which compares content ordinally, so a
        /// match is exact and case-sensitive. The first equal key wins, even if a later key
        /// resolves to the same text. Nothing is cached: each call resolves every tested key again
        /// and, on a match, that branch's nine or six entries. A type that matches nothing
        /// therefore costs 39 key lookups before the empty result is returned.
        /// </summary>
        public static List<string> getPaletteColors(string paletteType)
        {
            // Entries stay in the order written, so moving an id within any list changes which
            // string sits at each index of the returned list. Inserting a new branch anywhere
            // ahead of an existing key only matters if its key resolves to the same text, since
            // the earlier branch would then take over.
            if (paletteType == ResourceStrings.j("", 61502))
            {
                return new List<string> { ResourceStrings.j("", 59915), ResourceStrings.j("", 58919), ResourceStrings.j("", 59398), ResourceStrings.j("", 58708), ResourceStrings.j("", 60674), ResourceStrings.j("", 61105), ResourceStrings.j("", 63565), ResourceStrings.j("", 62674), ResourceStrings.j("", 58213) };
            }

            // Id 58103 in this list also appears in a later nine-entry list. Both palettes
            // therefore share that entry, and changing the resource behind the id changes both.
            if (paletteType == ResourceStrings.j("", 58347))
            {
                return new List<string> { ResourceStrings.j("", 59816), ResourceStrings.j("", 59595), ResourceStrings.j("", 58103), ResourceStrings.j("", 60370), ResourceStrings.j("", 62672), ResourceStrings.j("", 57940), ResourceStrings.j("", 63520), ResourceStrings.j("", 63266), ResourceStrings.j("", 58618) };
            }

            if (paletteType == ResourceStrings.j("", 63098))
            {
                return new List<string> { ResourceStrings.j("", 59265), ResourceStrings.j("", 62118), ResourceStrings.j("", 63578), ResourceStrings.j("", 63439), ResourceStrings.j("", 59038), ResourceStrings.j("", 57777), ResourceStrings.j("", 63363), ResourceStrings.j("", 59157), ResourceStrings.j("", 59362) };
            }

            // This list ends with id 59823, which is also the last entry of three later nine-entry
            // lists. All four palettes therefore close on an identical string.
            if (paletteType == ResourceStrings.j("", 63143))
            {
                return new List<string> { ResourceStrings.j("", 61926), ResourceStrings.j("", 62758), ResourceStrings.j("", 61756), ResourceStrings.j("", 60800), ResourceStrings.j("", 62923), ResourceStrings.j("", 60615), ResourceStrings.j("", 59615), ResourceStrings.j("", 60975), ResourceStrings.j("", 59823) };
            }

            // Apart from its shared last id, this list repeats 62457 from a later six-entry list.
            // Ids are reused freely across palettes and are not unique to one list.
            if (paletteType == ResourceStrings.j("", 62497))
            {
                return new List<string> { ResourceStrings.j("", 62394), ResourceStrings.j("", 59572), ResourceStrings.j("", 63385), ResourceStrings.j("", 59527), ResourceStrings.j("", 59063), ResourceStrings.j("", 61799), ResourceStrings.j("", 62457), ResourceStrings.j("", 59043), ResourceStrings.j("", 59823) };
            }

            if (paletteType == ResourceStrings.j("", 59708))
            {
                return new List<string> { ResourceStrings.j("", 63454), ResourceStrings.j("", 59904), ResourceStrings.j("", 61907), ResourceStrings.j("", 59031), ResourceStrings.j("", 62383), ResourceStrings.j("", 59445), ResourceStrings.j("", 59840), ResourceStrings.j("", 62393), ResourceStrings.j("", 58196) };
            }

            if (paletteType == ResourceStrings.j("", 58970))
            {
                return new List<string> { ResourceStrings.j("", 59813), ResourceStrings.j("", 59078), ResourceStrings.j("", 60385), ResourceStrings.j("", 61231), ResourceStrings.j("", 60126), ResourceStrings.j("", 57799), ResourceStrings.j("", 59537), ResourceStrings.j("", 60967), ResourceStrings.j("", 60100) };
            }

            if (paletteType == ResourceStrings.j("", 61748))
            {
                return new List<string> { ResourceStrings.j("", 59554), ResourceStrings.j("", 59496), ResourceStrings.j("", 57934), ResourceStrings.j("", 58283), ResourceStrings.j("", 59763), ResourceStrings.j("", 60588), ResourceStrings.j("", 62403), ResourceStrings.j("", 59236), ResourceStrings.j("", 57942) };
            }

            if (paletteType == ResourceStrings.j("", 63058))
            {
                return new List<string> { ResourceStrings.j("", 61745), ResourceStrings.j("", 58103), ResourceStrings.j("", 58356), ResourceStrings.j("", 59197), ResourceStrings.j("", 62010), ResourceStrings.j("", 60487), ResourceStrings.j("", 60464), ResourceStrings.j("", 63187), ResourceStrings.j("", 62756) };
            }

            if (paletteType == ResourceStrings.j("", 61429))
            {
                return new List<string> { ResourceStrings.j("", 58434), ResourceStrings.j("", 60577), ResourceStrings.j("", 58097), ResourceStrings.j("", 57803), ResourceStrings.j("", 59599), ResourceStrings.j("", 60304), ResourceStrings.j("", 59785), ResourceStrings.j("", 59461), ResourceStrings.j("", 58870) };
            }

            if (paletteType == ResourceStrings.j("", 62822))
            {
                return new List<string> { ResourceStrings.j("", 62771), ResourceStrings.j("", 61866), ResourceStrings.j("", 58257), ResourceStrings.j("", 61061), ResourceStrings.j("", 60388), ResourceStrings.j("", 60834), ResourceStrings.j("", 60082), ResourceStrings.j("", 58259), ResourceStrings.j("", 61692) };
            }

            if (paletteType == ResourceStrings.j("", 63490))
            {
                return new List<string> { ResourceStrings.j("", 59960), ResourceStrings.j("", 60303), ResourceStrings.j("", 58425), ResourceStrings.j("", 58095), ResourceStrings.j("", 60297), ResourceStrings.j("", 57956), ResourceStrings.j("", 62471), ResourceStrings.j("", 58214), ResourceStrings.j("", 59823) };
            }

            if (paletteType == ResourceStrings.j("", 58107))
            {
                return new List<string> { ResourceStrings.j("", 62982), ResourceStrings.j("", 58862), ResourceStrings.j("", 59998), ResourceStrings.j("", 59848), ResourceStrings.j("", 59868), ResourceStrings.j("", 62276), ResourceStrings.j("", 59609), ResourceStrings.j("", 61706), ResourceStrings.j("", 63169) };
            }

            if (paletteType == ResourceStrings.j("", 57779))
            {
                return new List<string> { ResourceStrings.j("", 57820), ResourceStrings.j("", 63456), ResourceStrings.j("", 61167), ResourceStrings.j("", 59020), ResourceStrings.j("", 62535), ResourceStrings.j("", 58961), ResourceStrings.j("", 58943), ResourceStrings.j("", 58831), ResourceStrings.j("", 63095) };
            }

            // This list shares ids 63456, 61167 and 58943 with the list just above. Those entries
            // resolve to the same strings in both palettes, though at different indexes: the ids
            // sit at indexes 1, 2 and 6 above and at 2, 3 and 4 here.
            if (paletteType == ResourceStrings.j("", 57973))
            {
                return new List<string> { ResourceStrings.j("", 60020), ResourceStrings.j("", 63261), ResourceStrings.j("", 63456), ResourceStrings.j("", 61167), ResourceStrings.j("", 58943), ResourceStrings.j("", 58421), ResourceStrings.j("", 60493), ResourceStrings.j("", 62542), ResourceStrings.j("", 59823) };
            }

            // This is the last branch with a nine-entry list. Every type tested after it returns
            // exactly six entries, so positional access beyond index 5 is valid only for the types
            // above.
            if (paletteType == ResourceStrings.j("", 63610))
            {
                return new List<string> { ResourceStrings.j("", 63629), ResourceStrings.j("", 60639), ResourceStrings.j("", 61825), ResourceStrings.j("", 58743), ResourceStrings.j("", 60758), ResourceStrings.j("", 58773), ResourceStrings.j("", 62479), ResourceStrings.j("", 63674), ResourceStrings.j("", 63466) };
            }

            // From here to the end of the chain every list has six entries, so Count is 6 for any
            // of these types versus 9 for the types above.
            if (paletteType == ResourceStrings.j("", 63066))
            {
                return new List<string> { ResourceStrings.j("", 60406), ResourceStrings.j("", 57829), ResourceStrings.j("", 59527), ResourceStrings.j("", 59983), ResourceStrings.j("", 61061), ResourceStrings.j("", 60684) };
            }

            if (paletteType == ResourceStrings.j("", 61198))
            {
                return new List<string> { ResourceStrings.j("", 60648), ResourceStrings.j("", 62778), ResourceStrings.j("", 58488), ResourceStrings.j("", 58921), ResourceStrings.j("", 62111), ResourceStrings.j("", 61507) };
            }

            if (paletteType == ResourceStrings.j("", 63667))
            {
                return new List<string> { ResourceStrings.j("", 62883), ResourceStrings.j("", 57789), ResourceStrings.j("", 61065), ResourceStrings.j("", 58508), ResourceStrings.j("", 58161), ResourceStrings.j("", 63155) };
            }

            if (paletteType == ResourceStrings.j("", 58474))
            {
                return new List<string> { ResourceStrings.j("", 57553), ResourceStrings.j("", 63514), ResourceStrings.j("", 61792), ResourceStrings.j("", 58170), ResourceStrings.j("", 57987), ResourceStrings.j("", 60099) };
            }

            if (paletteType == ResourceStrings.j("", 57923))
            {
                return new List<string> { ResourceStrings.j("", 63151), ResourceStrings.j("", 63521), ResourceStrings.j("", 62670), ResourceStrings.j("", 59328), ResourceStrings.j("", 60964), ResourceStrings.j("", 61336) };
            }

            if (paletteType == ResourceStrings.j("", 63291))
            {
                return new List<string> { ResourceStrings.j("", 62184), ResourceStrings.j("", 58472), ResourceStrings.j("", 62043), ResourceStrings.j("", 58553), ResourceStrings.j("", 58925), ResourceStrings.j("", 62122) };
            }

            // The id tested as a key here also appears as an entry in an earlier nine-entry list.
            // One resolved string therefore serves both as a palette type and as a color value,
            // and editing that resource alters both the matching and the earlier palette.
            if (paletteType == ResourceStrings.j("", 59904))
            {
                return new List<string> { ResourceStrings.j("", 63221), ResourceStrings.j("", 63440), ResourceStrings.j("", 63644), ResourceStrings.j("", 63735), ResourceStrings.j("", 60467), ResourceStrings.j("", 58472) };
            }

            // As with the key above, id 60297 is also an entry of an earlier nine-entry list.
            // Because the chain stops at the first match, this branch is reached only when no
            // earlier key equals the argument.
            if (paletteType == ResourceStrings.j("", 60297))
            {
                return new List<string> { ResourceStrings.j("", 62040), ResourceStrings.j("", 59158), ResourceStrings.j("", 60163), ResourceStrings.j("", 59565), ResourceStrings.j("", 61903), ResourceStrings.j("", 59786) };
            }

            if (paletteType == ResourceStrings.j("", 63294))
            {
                return new List<string> { ResourceStrings.j("", 58382), ResourceStrings.j("", 62884), ResourceStrings.j("", 61313), ResourceStrings.j("", 62559), ResourceStrings.j("", 61670), ResourceStrings.j("", 62309) };
            }

            if (paletteType == ResourceStrings.j("", 60109))
            {
                return new List<string> { ResourceStrings.j("", 59102), ResourceStrings.j("", 63299), ResourceStrings.j("", 60993), ResourceStrings.j("", 59725), ResourceStrings.j("", 63147), ResourceStrings.j("", 61276) };
            }

            if (paletteType == ResourceStrings.j("", 60300))
            {
                return new List<string> { ResourceStrings.j("", 62007), ResourceStrings.j("", 62080), ResourceStrings.j("", 59633), ResourceStrings.j("", 63536), ResourceStrings.j("", 57998), ResourceStrings.j("", 63288) };
            }

            // Id 63656 tested here is also the first entry of the list returned two branches
            // below. The same resolved string is both this palette's key and that palette's
            // leading color.
            if (paletteType == ResourceStrings.j("", 63656))
            {
                return new List<string> { ResourceStrings.j("", 61195), ResourceStrings.j("", 63522), ResourceStrings.j("", 57423), ResourceStrings.j("", 62568), ResourceStrings.j("", 62457), ResourceStrings.j("", 60835) };
            }

            if (paletteType == ResourceStrings.j("", 57542))
            {
                return new List<string> { ResourceStrings.j("", 61726), ResourceStrings.j("", 61880), ResourceStrings.j("", 60781), ResourceStrings.j("", 58242), ResourceStrings.j("", 57675), ResourceStrings.j("", 61657) };
            }

            if (paletteType == ResourceStrings.j("", 57702))
            {
                return new List<string> { ResourceStrings.j("", 63656), ResourceStrings.j("", 63022), ResourceStrings.j("", 61956), ResourceStrings.j("", 58655), ResourceStrings.j("", 59707), ResourceStrings.j("", 60687) };
            }

            if (paletteType == ResourceStrings.j("", 61601))
            {
                return new List<string> { ResourceStrings.j("", 60398), ResourceStrings.j("", 59609), ResourceStrings.j("", 58168), ResourceStrings.j("", 60064), ResourceStrings.j("", 62221), ResourceStrings.j("", 60107) };
            }

            if (paletteType == ResourceStrings.j("", 61378))
            {
                return new List<string> { ResourceStrings.j("", 57732), ResourceStrings.j("", 61352), ResourceStrings.j("", 61801), ResourceStrings.j("", 58382), ResourceStrings.j("", 62698), ResourceStrings.j("", 59397) };
            }

            // Id 60467 in this list also appears in an earlier six-entry list, so both palettes
            // share that entry.
            if (paletteType == ResourceStrings.j("", 62384))
            {
                return new List<string> { ResourceStrings.j("", 57988), ResourceStrings.j("", 61691), ResourceStrings.j("", 59899), ResourceStrings.j("", 58358), ResourceStrings.j("", 60467), ResourceStrings.j("", 61945) };
            }

            if (paletteType == ResourceStrings.j("", 60824))
            {
                return new List<string> { ResourceStrings.j("", 63212), ResourceStrings.j("", 62462), ResourceStrings.j("", 60787), ResourceStrings.j("", 60571), ResourceStrings.j("", 59924), ResourceStrings.j("", 58722) };
            }

            if (paletteType == ResourceStrings.j("", 61144))
            {
                return new List<string> { ResourceStrings.j("", 63363), ResourceStrings.j("", 61536), ResourceStrings.j("", 60304), ResourceStrings.j("", 63244), ResourceStrings.j("", 61615), ResourceStrings.j("", 57563) };
            }

            if (paletteType == ResourceStrings.j("", 60458))
            {
                return new List<string> { ResourceStrings.j("", 62173), ResourceStrings.j("", 62210), ResourceStrings.j("", 62502), ResourceStrings.j("", 62106), ResourceStrings.j("", 57913), ResourceStrings.j("", 60245) };
            }

            if (paletteType == ResourceStrings.j("", 60630))
            {
                return new List<string> { ResourceStrings.j("", 60299), ResourceStrings.j("", 63497), ResourceStrings.j("", 60080), ResourceStrings.j("", 60012), ResourceStrings.j("", 60040), ResourceStrings.j("", 63180) };
            }

            if (paletteType == ResourceStrings.j("", 58840))
            {
                return new List<string> { ResourceStrings.j("", 61475), ResourceStrings.j("", 58850), ResourceStrings.j("", 63625), ResourceStrings.j("", 57454), ResourceStrings.j("", 63650), ResourceStrings.j("", 57965) };
            }

            // This is the final key in the chain. Its list has six entries like the other branches
            // in this group; a type that matches none of the 39 keys falls through to the empty
            // result below.
            if (paletteType == ResourceStrings.j("", 60570))
            {
                return new List<string> { ResourceStrings.j("", 62885), ResourceStrings.j("", 59694), ResourceStrings.j("", 57781), ResourceStrings.j("", 58763), ResourceStrings.j("", 58763), ResourceStrings.j("", 57387) };
            }

            // Reached only when no key matched, which includes any unknown, misspelled or
            // differently cased type. Returning a new empty list lets callers iterate it or read
            // Count without a null check. An empty list is the only sign that the type was not
            // found; the method throws nothing.
            return new List<string>();
        }
    }
}
