/*
 * Normalizes SQL built from a multi-line template: it trims the string, removes spaces that run
 * together or touch a line break, and collapses consecutive line breaks into one.
 */
namespace GrapeCity.ActiveReports.QueryDesigner.Joins
{
    using System.Text;

    internal static class StringExtensions
    {
        /// <summary>
        /// 行頭、行末、および前後に複数存在する空白、改行を削除する.
        /// </summary>
        /// <param name="str">編集対象の文字列.</param>
        /// <returns>編集後の文字列.</returns>
        public static string CollapseWhiteSpaces(this string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                return str;
            }

            StringBuilder stringBuilder = new StringBuilder(str.Trim());
            for (int i = 0; i < stringBuilder.Length; i++)
            {
                if (stringBuilder[i] == ' ')
                {
                    // A space is dropped when another space or a line break follows it, or when a
                    // line break precedes it. Runs therefore shrink to one space and no line
                    // starts or ends with a space; i-- makes the loop recheck the same position.
                    if (stringBuilder[i + 1] == ' ' ||
                        stringBuilder[i + 1] == '\r' || stringBuilder[i + 1] == '\n' ||
                        stringBuilder[i - 1] == '\r' || stringBuilder[i - 1] == '\n')
                    {
                        stringBuilder.Remove(i, 1);
                        i--;
                        continue;
                    }
                }

                // A '\r' that starts a '\r\n' pair is left alone so the pair is not split. A
                // line-break character followed by another one is removed, and when it is the '\n'
                // of a '\r\n' the whole pair goes, so 'a\r\n\r\nb' becomes 'a\r\nb'.
                if (stringBuilder[i] != '\r' || stringBuilder[i + 1] != '\n')
                {
                    if (stringBuilder[i] == '\r' || stringBuilder[i] == '\n')
                    {
                        if (stringBuilder[i + 1] == '\r' || stringBuilder[i + 1] == '\n')
                        {
                            if (i - 1 >= 0 && stringBuilder[i - 1] == '\r' && stringBuilder[i] == '\n')
                            {
                                stringBuilder.Remove(i - 1, 2);
                                i -= 2;
                            }
                            else
                            {
                                stringBuilder.Remove(i, 1);
                                i--;
                            }
                        }
                    }
                }
            }

            return stringBuilder.ToString();
        }
    }
}
