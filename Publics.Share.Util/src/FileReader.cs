using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Publics.Share.Util
{
    /// <summary>
    /// 1行ずつ読み、項目に分けるファイルリーダ(CSV、または FieldWidth の固定長)。
    /// Line は今読んだ行の行番号(1から)、Count と GetString はその行の項目です。
    /// </summary>
    public class FileReader
    {
        private TextReader m_Reader;
        private List<string> m_Fields = new List<string>();

        public FileReader(TextReader reader)
        {
            m_Reader = reader;
        }

        /// <summary>項目の区切り(空文字のときは FieldWidth の固定長)</summary>
        public string Separator { get; set; } = ",";

        /// <summary>固定長の項目: {開始位置, 長さ}</summary>
        public List<int[]> FieldWidth { get; set; }

        public int Line { get; private set; }

        public int Count => m_Fields.Count;

        public string GetString(int index) => m_Fields[index];

        public bool Read()
        {
            string text = m_Reader.ReadLine();
            if (text == null)
            {
                return false;
            }
            Line++;
            m_Fields.Clear();
            if (string.IsNullOrEmpty(Separator))
            {
                foreach (int[] width in FieldWidth)
                {
                    int start = System.Math.Min(width[0], text.Length);
                    m_Fields.Add(text.Substring(start, System.Math.Min(width[1], text.Length - start)));
                }
            }
            else
            {
                SplitCsv(text);
            }
            return true;
        }

        // 「"」で囲んだ項目の中の区切りと「""」を読む
        private void SplitCsv(string text)
        {
            var field = new StringBuilder();
            bool quoted = false;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (quoted)
                {
                    if (c == '"' && i + 1 < text.Length && text[i + 1] == '"') { field.Append('"'); i++; }
                    else if (c == '"') { quoted = false; }
                    else { field.Append(c); }
                }
                else if (c == '"') { quoted = true; }
                else if (string.CompareOrdinal(text, i, Separator, 0, Separator.Length) == 0)
                {
                    m_Fields.Add(field.ToString());
                    field.Clear();
                    i += Separator.Length - 1;
                }
                else { field.Append(c); }
            }
            m_Fields.Add(field.ToString());
        }

        public void close()
        {
            m_Reader.Close();
        }
    }
}
