/*
 * Names new report items as the type name plus a per-type counter starting at 1. Successive
 * TextBox requests give TextBox1 and TextBox2, and a first Table request then gives Table1.
 * Counters live in one instance, so two instances can hand out the same name.
 */
using System;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Design.AI.Reporting.DataRegions.Converters.Services;

namespace GrapeCity.ActiveReports.Design.AI.Reporting.DataRegions.Converters.Services
{
    public sealed class DefaultNameCreationService : INameCreationService
    {
        private Dictionary<Type, int> _indexMap;

        public DefaultNameCreationService()
        {
            _indexMap = new Dictionary<Type, int>();
        }

        public string CreateName(Type type)
        {
            if (type == null)
            {
                throw new ArgumentNullException(nameof(type));
            }

            var index = 1;
            if (_indexMap.ContainsKey(type))
            {
                index = _indexMap[type] + 1;
                _indexMap[type] = index;
            }
            else
            {
                _indexMap.Add(type, index);
            }

            return type.Name + index.ToString();
        }
    }
}
