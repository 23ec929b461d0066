/*
 * Normalizes a list of names by trimming each string and dropping null or empty results. A null
 * list yields an empty one.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    //这个主要是验证名字的正确性的，这个属性排除掉为空或者空字符
    public class _NameArrayOptionValidator : _BaseValidator<List<string>>
    {
        //构造函数 验证参数
        public _NameArrayOptionValidator(bool strictMode = true) : base(strictMode)
        {
        }
        //进行名称数组验证
        public override List<string> validate(List<string> names, string propName, object instance)
        {
            if (names == null)
                return new List<string>();
            // Trimming comes before filtering, so "  a " becomes "a", and a whitespace-only name
            // becomes empty and is then removed.
            names = ArrayExtension.map<string, string>(names, s => s == null ? null : StringExtension.trim(s));
            return ArrayExtension.filter<string>(names, a => a != null && a != "");
        }
    }
}
