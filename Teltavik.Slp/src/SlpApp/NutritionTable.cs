using System;
using System.Data;
using System.Text;

using Teltavik.Slp.ScaleDb;

namespace Teltavik.Slp.SlpApp
{
    /// <summary>
    /// Nutrition data of a PLU (SlpDataTableId.Nutrition), one record per PLU number, with the
    /// columns of NUTRITION_FIELDS: the serving texts, then four blocks of twenty values in the
    /// order of NutritionItems (per serve, per 100 g, and the unit of each, NutritionUnits).
    /// </summary>
    [Serializable()]
    public class NutritionTable : SlpDbTable
    {
        public const int nMaxNo = 999999;

        public NutritionTable()
            : base()
        {
        }

        public override int FieldCnt
        {
            get { return (int)NUTRITION_FIELDS.NUTRITION_FIELDS_END; }
        }

        public override long MaxRecNo
        {
            get { return nMaxNo; }
        }

        public override void AddTableFields()
        {
            AddField("Nutrition_No", dbType.dbInteger, (int)NUTRITION_FIELDS.NUTRITION_NO);
            AddField("ServeSize", dbType.dbText, (int)NUTRITION_FIELDS.SERVE_SIZE, 10);
            AddField("ServeCont", dbType.dbText, (int)NUTRITION_FIELDS.SERVE_CONT, 10);
            AddField("ServeGram", dbType.dbText, (int)NUTRITION_FIELDS.SERVE_GRAM, 10);
            AddField("ServeOz", dbType.dbText, (int)NUTRITION_FIELDS.SERVE_OZ, 10);
            AddField("Calories", dbType.dbText, (int)NUTRITION_FIELDS.CALORIES, 8);
            AddField("FatEnergy", dbType.dbText, (int)NUTRITION_FIELDS.FAT_ENERGY, 8);
            AddField("Extra1", dbType.dbText, (int)NUTRITION_FIELDS.EXTRA1, 15);
            AddField("Extra2", dbType.dbText, (int)NUTRITION_FIELDS.EXTRA2, 15);
            for (int i = 0; i < (int)NutritionItems.NutritionItems_End; i++)
            {
                AddField("PerServe" + i, dbType.dbText, (int)NUTRITION_FIELDS.PER_SERVE_0 + i, 8);
                AddField("Per100_" + i, dbType.dbText, (int)NUTRITION_FIELDS.PER_100_0 + i, 8);
                AddField("UnitsServe" + i, dbType.dbByte, (int)NUTRITION_FIELDS.UNITS_SERVE_0 + i);
                AddField("Units100_" + i, dbType.dbByte, (int)NUTRITION_FIELDS.UNITS_100_0 + i);
            }
        }

        /// <summary>
        /// The nutrition information panel of New Zealand as text lines: servings, serving size,
        /// then energy, protein, fat, saturated fat, carbohydrate, sugars, sodium and the two extra
        /// items, each with its value per serve and per 100 g. Items without a value are left out.
        /// </summary>
        public string GetNzNutrText(DataRow row)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("NUTRITION INFORMATION\r\n");
            sb.AppendFormat("Servings per package: {0}\r\n", GetStringValue(row, (int)NUTRITION_FIELDS.SERVE_CONT).Trim());
            sb.AppendFormat("Serving size: {0}\r\n", GetStringValue(row, (int)NUTRITION_FIELDS.SERVE_SIZE).Trim());
            sb.Append("Per serve / Per 100g\r\n");

            AppendNzNutrLine(sb, row, NutritionItems.Energy, "Energy");
            AppendNzNutrLine(sb, row, NutritionItems.Protein, "Protein");
            AppendNzNutrLine(sb, row, NutritionItems.Fat, "Fat, total");
            AppendNzNutrLine(sb, row, NutritionItems.SaturatedFat, "- saturated");
            AppendNzNutrLine(sb, row, NutritionItems.Carbohydrate, "Carbohydrate");
            AppendNzNutrLine(sb, row, NutritionItems.Sugars, "- sugars");
            AppendNzNutrLine(sb, row, NutritionItems.Na, "Sodium");
            AppendNzNutrLine(sb, row, NutritionItems.Extra1, GetStringValue(row, (int)NUTRITION_FIELDS.EXTRA1).Trim());
            AppendNzNutrLine(sb, row, NutritionItems.Extra2, GetStringValue(row, (int)NUTRITION_FIELDS.EXTRA2).Trim());

            return sb.ToString();
        }

        private void AppendNzNutrLine(StringBuilder sb, DataRow row, NutritionItems nItem, string sName)
        {
            int i = (int)nItem;
            string sServe = GetStringValue(row, (int)NUTRITION_FIELDS.PER_SERVE_0 + i).Trim();
            string s100 = GetStringValue(row, (int)NUTRITION_FIELDS.PER_100_0 + i).Trim();
            if (sServe.Length == 0 && s100.Length == 0)
                return;

            sb.AppendFormat("{0} {1}{2} / {3}{4}\r\n", sName,
                sServe, GetNzUnit(nItem, GetNumericValue(row, (int)NUTRITION_FIELDS.UNITS_SERVE_0 + i)),
                s100, GetNzUnit(nItem, GetNumericValue(row, (int)NUTRITION_FIELDS.UNITS_100_0 + i)));
        }

        private static string GetNzUnit(NutritionItems nItem, int nUnit)
        {
            if (nItem == NutritionItems.Energy)
                return "kJ";
            return nUnit == (int)NutritionUnits.grams ? "g" : "mg";
        }
    }
}
