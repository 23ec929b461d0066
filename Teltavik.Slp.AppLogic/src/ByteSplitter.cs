/*
 * Splits data into pieces: an ArrayList into consecutive fixed-size chunks, or a byte array into
 * the segments between occurrences of a delimiter sequence. The delimiter split finds each match
 * and passes inclusive start and end indexes to GenerateByteArray, which copies that range into a
 * new array.
 */
namespace Teltavik.Slp.AppLogic
{
    using System.Collections;

    public class ByteSplitter
    {
        /// <summary>
        /// 璁欺に分割する
        /// </summary>
        /// <param name="aSource">jg</param>
        public static ArrayList[] Split(ArrayList aSource, int nEachLength)
        {
            // A nEachLength of zero throws DivideByZeroException in this division.
            int nCount = aSource.Count / nEachLength;
            // One extra slot holds the partial tail. For example, 10 items with nEachLength 4 give
            // slots [0-3], [4-7] and [8-9]. With 8 items the last slot stays null.
            ArrayList[] FileDatas = new ArrayList[(nCount + 1)];
            for (int i = 0; i < nCount; i++)
            {
                ArrayList tmp = new ArrayList();
                for (int j = 0; j < nEachLength; j++)
                {
                    tmp.Add(aSource[(i * nEachLength) + j]);
                }
                FileDatas[i] = tmp;
            }
            int nRest = aSource.Count - (nCount * nEachLength);
            if (nRest > 0)
            {
                ArrayList tmpEnd = new ArrayList();
                for (int i = 0; i < nRest; i++)
                {
                    tmpEnd.Add(aSource[(nCount * nEachLength) + i]);
                }
                FileDatas[nCount] = tmpEnd;
            }
            return FileDatas;
        }

        /// <summary>
        /// 璁欺に分割する
        /// </summary>
        /// <param name="source">jgなbyte m</param>
        /// <param name="split">切りじる ^</param>
        /// <returns>arraylist </returns>
        public static ArrayList Split(byte[] source, byte[] split)
        {
            ArrayList arrayList = new ArrayList();

            int fpSplit = 0;
            for (int i = 0; i < source.Length; i++)
            {
                bool isMatched = true;
                // 切じるB消匹かてきるかを調べる
                if ((i + split.Length) > source.Length)
                {
                    // Too few bytes remain for a whole delimiter, so scanning stops and everything
                    // from fpSplit on becomes the final segment.
                    break;
                }
                for (int j = 0; j < split.Length; j++)
                {
                    if (source[i + j] != split[j])
                    {
                        isMatched = false;
                        break;
                    }
                }
                // 切じる ^
                if (isMatched)
                {
                    // Only non-empty segments are kept, so a leading delimiter or two adjacent
                    // ones add no entry.
                    if (fpSplit <= (i - 1))
                    {
                        byte[] data = GenerateByteArray(source, fpSplit, i - 1);
                        arrayList.Add(data);
                    }

                    fpSplit = (i + split.Length);
                    // Resumes just past the delimiter, so its bytes are never rescanned and
                    // overlapping matches are not found. For example, {1,2,0,0,3} split by {0,0}
                    // emits {1,2}, resumes at 4, breaks and leaves {3}.
                    i = fpSplit - 1;
                }
            }

            // 残りをプッシュ
            if (fpSplit <= (source.Length - 1))
            {
                byte[] data = GenerateByteArray(source, fpSplit, source.Length - 1);
                arrayList.Add(data);
            }

            return arrayList;
        }

        /// <summary>
        /// byteい列を作る
        /// </summary>
        /// <param name="source">jgなbyte m</param>
        /// <param name="nStart">_sg置</param>
        /// <param name="nEnd">I了g置</param>
        /// <returns>byteい列</returns>
        private static byte[] GenerateByteArray(byte[] source, int nStart, int nEnd)
        {
            // nEnd is inclusive, so indexes 2..4 copy three bytes.
            int nTargetLength = nEnd - nStart + 1;
            byte[] target = new byte[nTargetLength];
            int iTarget = 0;
            for (int i = nStart; i <= nEnd; i++)
            {
                target[iTarget] = source[i];
                iTarget++;
            }
            return target;
        }
    }
}
