/*
 * Wraps an int-to-int Dictionary whose keys are FSIQ values, created empty in the constructor.
 * Calling Add with a key that is already present throws ArgumentException, while the indexer
 * overwrites the old value.
 */
using System;
using System.Collections.Generic;

namespace wisc_V_convert_lib
{
    /// <summary>
    /// IQに対応する割合コンバートクラス
    /// </summary>
    [Serializable()]
    public class ConvertFSIQProportion
    {
        public ConvertFSIQProportion()
        {
            this.oMap = new Dictionary<int, int>();
        }

        /// <summary>
        /// Key:FSIQ
        /// Value:iQ割合
        /// </summary>
        public Dictionary<int, int> oMap { get; set;}
    }
}
