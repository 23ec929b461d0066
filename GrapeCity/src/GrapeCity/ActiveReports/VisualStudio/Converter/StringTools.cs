/*
 * Picks the higher of two dotted version strings, either given directly or taken from the Version
 * of two Specification objects. Only the first three segments are compared, as integers. A segment
 * that does not parse counts as 0. Comparison stops at the end of the shorter list, and a tie
 * returns the first argument.
 */
using System.Linq;

namespace GrapeCity.ActiveReports.VisualStudio.Converter
{
    internal static class StringTools
    {
        public static string TakeHighest(this string version1, string version2)
        {
            var packageVersionV1 = version1.Split('.').Take(3).Select(number => 
                { 
                    // TryParse leaves num at 0 on failure, so a segment like "3-beta" compares as
                    // 0.
                    int.TryParse(number, out var num);
                    return num;
                }).ToList();

            var packageVersionV2 = version2.Split('.').Take(3).Select(number =>
                {
                    int.TryParse(number, out var num);
                    return num;
                }).ToList();

            // The first differing segment decides. For 1.10.0 against 1.9.5, segment 0 ties at 1,
            // then segment 1 gives 10 > 9, so version1 is returned.
            for(int i = 0; i < packageVersionV1.Count() && i < packageVersionV2.Count(); i++)
            {
                if(packageVersionV1[i] < packageVersionV2[i])
                {
                    return version2;
                }
                else if (packageVersionV1[i] > packageVersionV2[i])
                {
                    return version1;
                }
            }

            // An equal prefix returns version1, so "2.0" against "2.0.1" returns "2.0", because
            // only two segments are compared.
            return version1;
        }

        /// <summary>
        /// The same algorithm applied to each Specification's Version; the winning Specification
        /// object itself is returned.
        /// </summary>
        public static Specification TakeHighest(this Specification version1, Specification version2)
        {
            var packageVersionV1 = version1.Version.Split('.').Take(3).Select(number =>
            {
                int.TryParse(number, out var num);
                return num;
            }).ToList();

            var packageVersionV2 = version2.Version.Split('.').Take(3).Select(number =>
            {
                int.TryParse(number, out var num);
                return num;
            }).ToList();

            for (int i = 0; i < packageVersionV1.Count() && i < packageVersionV2.Count(); i++)
            {
                if (packageVersionV1[i] < packageVersionV2[i])
                {
                    return version2;
                }
                else if (packageVersionV1[i] > packageVersionV2[i])
                {
                    return version1;
                }
            }
            return version1;
        }
    }
}
