using System;
using System.IO;
using wisc_V_convert_lib;

namespace ConvertExample
{
    /// <summary>
    /// Writes two small score tables with ConvertMgr.ObjectWrite, reads the table folders back with
    /// AllDataRead and prints a scaled score and a composite score.
    /// </summary>
    internal static class Program
    {
        // The table folders AllDataRead reads; an empty folder holds no table.
        private static readonly string[] Folders =
        {
            "LowTest", "Synth", "IndicatorJudge", "IndicatorAppearRate", "LowTestJudge", "LowTestAppearRate",
            "ComIndiJudge", "ComIndiAppearRate", "ComLowJudge", "ComLowAppearRate", "SubComIndiJudge",
            "SubComIndiAppearRate", "ProcScore", "ComProcJudge", "ComProcAppearRate", "ProcAppearRateC12",
            "ProcAppearRateC13", "FSIQProportion", "Discrepancy", "RoughAge"
        };

        private static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: mono ConvertExample.exe <table folder>");
                return 2;
            }
            string sFolder = Path.GetFullPath(args[0]);
            foreach (string sName in Folders)
                Directory.CreateDirectory(Path.Combine(sFolder, sName));

            ConvertMgr oMgr = new ConvertMgr();

            // Block design, ages 8:0 to 8:11: raw 0-10 scales to 7, raw 11-20 to 10.
            ConvertLowTestScore oLowTest = new ConvertLowTestScore { iLowAgeYear = 8, iLowAgeMonth = 0, iHighAgeYear = 8, iHighAgeMonth = 11 };
            oLowTest.oListBD.Add(new ConvertRoughScorePart { iRowRoughScore = 0, iHighRoughScore = 10, iScore = 7 });
            oLowTest.oListBD.Add(new ConvertRoughScorePart { iRowRoughScore = 11, iHighRoughScore = 20, iScore = 10 });
            oMgr.ObjectWrite(oLowTest, Path.Combine(sFolder, "LowTest", "8.obj"));

            // FSIQ: a sum of 100 scaled scores is a composite of 104.
            ConvertSynth oSynth = new ConvertSynth { enIndicatorType = ConvertDefine.EN_IndicatorType.FSIQ };
            oSynth.oListData.Add(new ConvertSynthPart { iScore = 100, iSynthScore = 104, sPercentile = "61", iConfLow90 = 98, iConfHigh90 = 109 });
            oMgr.ObjectWrite(oSynth, Path.Combine(sFolder, "Synth", "FSIQ.obj"));

            oMgr.AllDataRead(sFolder);

            Console.WriteLine("BD raw 15 at 8:6 -> scaled " + oMgr.GetLowTestScore(ConvertDefine.EN_RoughDataType.BD, 8, 6, 15));
            ConvertSynthPart oPart = oMgr.GetSynth(ConvertDefine.EN_IndicatorType.FSIQ, 100);
            Console.WriteLine("FSIQ sum 100 -> " + oPart.iSynthScore + " (percentile " + oPart.sPercentile
                + ", 90% " + oPart.iConfLow90 + "-" + oPart.iConfHigh90 + ")");
            return 0;
        }
    }
}
