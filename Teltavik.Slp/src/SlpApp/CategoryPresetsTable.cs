// Written for the build: the category preset keyboard table, which SlpMain's Category Presets screen opens in place
// of the index presets when a UNI-7 scale is set up (SlpUtils.IsUseCategoryKeys), but the first commit does not hold.
// Its records are laid out as the index presets' (IndexPresetsTable).
using System;

namespace Teltavik.Slp.SlpApp
{
    /// <summary>
    /// Category preset keyboard table (SlpDataTableId.CategoryPresets), keyed by its keyboard number; columns follow
    /// CATEGORY_KBD_FIELDS, which has the layout of INDEX_KBD_FIELDS.
    /// </summary>
    [Serializable]
    public class CategoryPresetsTable : IndexPresetsTable
    {
    }
}
