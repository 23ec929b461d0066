using System.Collections.Generic;
using System.Collections.Specialized;

namespace GrapeCity.ActiveReports.SpreadBuilder.Internal
{
    /// <summary>
    /// The workbook's shared strings. A cell holds a code from Add; equal strings share one code
    /// and count their users, and Release drops a user. Values lists the strings still in use in
    /// code order, and StringCodes maps each code to its index in Values (-1 once released).
    /// </summary>
    internal sealed class SharedStringTable2
    {
        private readonly List<string> strings = new List<string>();
        private readonly List<int> users = new List<int>();
        private readonly Dictionary<string, int> codes = new Dictionary<string, int>();

        public int Add(string value)
        {
            value = value ?? string.Empty;
            int code;
            if (codes.TryGetValue(value, out code))
            {
                users[code]++;
                return code;
            }
            code = strings.Count;
            strings.Add(value);
            users.Add(1);
            codes.Add(value, code);
            return code;
        }

        /// <summary>The string a cell's code stands for.</summary>
        public string this[int code]
        {
            get { return strings[code]; }
        }

        public void Release(int code)
        {
            if (code < 0 || code >= users.Count || users[code] == 0)
                return;
            users[code]--;
        }

        public StringCollection Values
        {
            get
            {
                StringCollection values = new StringCollection();
                for (int i = 0; i < strings.Count; i++)
                {
                    if (users[i] > 0)
                        values.Add(strings[i]);
                }
                return values;
            }
        }

        public int[] StringCodes
        {
            get
            {
                int[] map = new int[strings.Count];
                int index = 0;
                for (int i = 0; i < strings.Count; i++)
                    map[i] = users[i] > 0 ? index++ : -1;
                return map;
            }
        }

        public int MapCodeToIndex(int code)
        {
            return StringCodes[code];
        }
    }
}
