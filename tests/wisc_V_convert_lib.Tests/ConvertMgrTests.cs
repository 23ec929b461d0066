using System;
using System.IO;
using wisc_V_convert_lib;
using Xunit;
using static wisc_V_convert_lib.ConvertDefine;

namespace wisc_V_convert_lib.Tests
{
	/// <summary>
	/// Small score tables written with ConvertMgr.ObjectWrite into the folders AllDataRead reads,
	/// then read back by one ConvertMgr that the tests convert through.
	/// </summary>
	public class TableFolder : IDisposable
	{
		public static readonly string[] Folders =
		{
			"LowTest", "Synth", "IndicatorJudge", "IndicatorAppearRate", "LowTestJudge", "LowTestAppearRate",
			"ComIndiJudge", "ComIndiAppearRate", "ComLowJudge", "ComLowAppearRate", "SubComIndiJudge",
			"SubComIndiAppearRate", "ProcScore", "ComProcJudge", "ComProcAppearRate", "ProcAppearRateC12",
			"ProcAppearRateC13", "FSIQProportion", "Discrepancy", "RoughAge"
		};

		public readonly string Dir = Path.Combine(Path.GetTempPath(), "ConvertTests" + Guid.NewGuid().ToString("N"));
		public readonly ConvertMgr Mgr = new ConvertMgr();

		public TableFolder()
		{
			foreach (string sName in Folders)
				Directory.CreateDirectory(Path.Combine(Dir, sName));
			ConvertMgr w = new ConvertMgr();
			void Write(string sFolder, string sFile, object o) => w.ObjectWrite(o, Path.Combine(Dir, sFolder, sFile));

			ConvertLowTestScore young = new ConvertLowTestScore { iLowAgeYear = 6, iHighAgeYear = 7, iHighAgeMonth = 11 };
			young.oListBD.Add(new ConvertRoughScorePart { iRowRoughScore = 0, iHighRoughScore = 10, iScore = 5 });
			ConvertLowTestScore eight = new ConvertLowTestScore { iLowAgeYear = 8, iHighAgeYear = 8, iHighAgeMonth = 11 };
			eight.oListBD.Add(new ConvertRoughScorePart { iRowRoughScore = 0, iHighRoughScore = 10, iScore = 9 });
			eight.oListBD.Add(new ConvertRoughScorePart { iRowRoughScore = 11, iHighRoughScore = 20, iScore = 12 });
			eight.oListSI.Add(new ConvertRoughScorePart { iRowRoughScore = 0, iHighRoughScore = 10, iScore = 3 });
			Write("LowTest", "6.obj", young);
			Write("LowTest", "8.obj", eight);
			ConvertProcScore proc = new ConvertProcScore { iLowAgeYear = 8, iHighAgeYear = 8, iHighAgeMonth = 11 };
			proc.oListDSb.Add(new ConvertRoughScorePart { iRowRoughScore = 0, iHighRoughScore = 5, iScore = 8 });
			proc.oListDSs.Add(new ConvertRoughScorePart { iRowRoughScore = 0, iHighRoughScore = 5, iScore = 11 });
			Write("ProcScore", "8.obj", proc);
			ConvertSynth fsiq = new ConvertSynth { enIndicatorType = EN_IndicatorType.FSIQ };
			fsiq.oListData.Add(new ConvertSynthPart { iScore = 100, iSynthScore = 104 });
			ConvertSynth vci = new ConvertSynth { enIndicatorType = EN_IndicatorType.VCI };
			vci.oListData.Add(new ConvertSynthPart { iScore = 100, iSynthScore = 95 });
			Write("Synth", "FSIQ.obj", fsiq);
			Write("Synth", "VCI.obj", vci);
			ConvertFSIQProportion proportion = new ConvertFSIQProportion();
			proportion.oMap.Add(104, 61);
			Write("FSIQProportion", "p.obj", proportion);

			ConvertIndicatorJudgeAge indicator = new ConvertIndicatorJudgeAge { iAge = 8 };
			indicator.oSigLevel05Data.dMIS_VCI = 3.1;
			indicator.oSigLevel05Data.dFSIQ_VCI = 3.4;
			ConvertIndicatorJudge indicatorJudge = new ConvertIndicatorJudge();
			indicatorJudge.oListData.Add(indicator);
			Write("IndicatorJudge", "j.obj", indicatorJudge);
			ConvertLowTestJudgeAge low = new ConvertLowTestJudgeAge { iAge = 8 };
			low.oSigLevel01Data.dMIS_CD = 2.2;
			ConvertLowTestJudge lowJudge = new ConvertLowTestJudge();
			lowJudge.oListData.Add(low);
			Write("LowTestJudge", "j.obj", lowJudge);
			ConvertComIndiJudgeAge pair = new ConvertComIndiJudgeAge { iAge = 8 };
			pair.oSigLevel05Data.dVCI_FRI = 11.5;
			pair.oSigLevel15Data.dVCI_FRI = 8.0;
			ConvertComIndiJudge pairJudge = new ConvertComIndiJudge();
			pairJudge.oListData.Add(pair);
			Write("ComIndiJudge", "j.obj", pairJudge);
			ConvertComLowJudge comLow = new ConvertComLowJudge();
			comLow.oSigLevel01_05DataList.Add(Rough(EN_RoughDataType.SI, EN_RoughDataType.VC, 3.0));
			comLow.oSigLevel01_05DataList.Add(Rough(EN_RoughDataType.VC, EN_RoughDataType.SI, 2.5));
			comLow.oSigLevel10_15DataList.Add(Rough(EN_RoughDataType.SI, EN_RoughDataType.VC, 2.0));
			comLow.oSigLevel10_15DataList.Add(Rough(EN_RoughDataType.VC, EN_RoughDataType.SI, 1.5));
			Write("ComLowJudge", "j.obj", comLow);
			ConvertComProcJudge comProc = new ConvertComProcJudge();
			comProc.oSigLevel05DataList.Add(Rough(EN_RoughDataType.DSf, EN_RoughDataType.DSb, 2.7));
			Write("ComProcJudge", "j.obj", comProc);
			ConvertSubComIndiJudgeAge sub = new ConvertSubComIndiJudgeAge { iAge = 8 };
			sub.oSigLevel01Data.GaiFsiq = 4.5;
			sub.oSigLevel01Data.WmiAwmi = 6.0;
			ConvertSubComIndiJudge subJudge = new ConvertSubComIndiJudge();
			subJudge.oListData.Add(sub);
			Write("SubComIndiJudge", "j.obj", subJudge);

			ConvertLowTestAppearRate lowRate = new ConvertLowTestAppearRate();
			lowRate.oListData.Add(new ConvertLowTestAppearRatePart { sBaseRate = "25", dBD_MIS_Minus = 2.0, dBD_MIS_Plus = 2.5 });
			lowRate.oListData.Add(new ConvertLowTestAppearRatePart { sBaseRate = "10", dBD_MIS_Minus = 3.0, dBD_MIS_Plus = 3.5 });
			lowRate.oListData.Add(new ConvertLowTestAppearRatePart { sBaseRate = "≤5", dBD_MIS_Minus = 4.0, dBD_MIS_Plus = 4.5 });
			Write("LowTestAppearRate", "r.obj", lowRate);
			ConvertIndicatorAppearRate indicatorAll = new ConvertIndicatorAppearRate();
			indicatorAll.oListData.Add(new ConvertIndicatorAppearRatePart { sBaseRate = "15", dVCI_MIS_Minus = 4 });
			ConvertIndicatorAppearRate indicator110 = new ConvertIndicatorAppearRate { iFSIQLowSynthScore = 110, iFSIQHighSynthScore = 119 };
			indicator110.oListData.Add(new ConvertIndicatorAppearRatePart { sBaseRate = "5", dVCI_MIS_Minus = 4 });
			Write("IndicatorAppearRate", "Fsiq110.obj", indicator110);
			Write("IndicatorAppearRate", "All.obj", indicatorAll);
			AppearRateAgeGroupDetailed detail = new AppearRateAgeGroupDetailed { iAge = 8 };
			detail.oListData.Add(new RoughScoreAppearRateDetail { sBaseRate = "≥25", BdDeRate = 0 });
			detail.oListData.Add(new RoughScoreAppearRateDetail { sBaseRate = "10", BdDeRate = 2 });
			Write("ProcAppearRateC13", "8.obj", detail);

			ConvertComIndiAppearRate pairAll = new ConvertComIndiAppearRate();
			pairAll.oListData.Add(new ConvertComIndiAppearRatePart { iDiff = 20, dVCI_VSI_Minus = 1, dVCI_VSI_Plus = 2 });
			pairAll.oListData.Add(new ConvertComIndiAppearRatePart { iDiff = 19, dVCI_VSI_Minus = 1.5, dVCI_VSI_Plus = 2.4 });
			ConvertComIndiAppearRate pair110 = new ConvertComIndiAppearRate { iFSIQLowSynthScore = 110, iFSIQHighSynthScore = 119 };
			pair110.oListData.Add(new ConvertComIndiAppearRatePart { iDiff = 10, dVCI_VSI_Minus = 7.5 });
			Write("ComIndiAppearRate", "Fsiq110.obj", pair110);
			Write("ComIndiAppearRate", "All.obj", pairAll);
			ConvertSubComIndiAppearRate gai = new ConvertSubComIndiAppearRate { isAll = true, IsGeneralAbilityIndex = true };
			gai.oListData.Add(new ConvertSubComIndiAppearRatePart { iDiff = 15, dGAI_FSIQ_Minus = 2 });
			ConvertSubComIndiAppearRate wmi = new ConvertSubComIndiAppearRate { isAll = true };
			wmi.oListData.Add(new ConvertSubComIndiAppearRatePart { iDiff = 15, dWMI_AWMI_Plus = 3.5 });
			Write("SubComIndiAppearRate", "gai.obj", gai);
			Write("SubComIndiAppearRate", "wmi.obj", wmi);
			ConvertComLowAppearRate comLowRate = new ConvertComLowAppearRate();
			comLowRate.oListData.Add(new ConvertComLowAppearRatePart { iDiff = 6, dDS_LN_Plus = 4.5 });
			Write("ComLowAppearRate", "r.obj", comLowRate);
			ConvertComProcAppearRate comProcRate = new ConvertComProcAppearRate();
			comProcRate.oListData.Add(new ConvertComProcAppearRatePart { iDiff = 5, dCAr_CAs_Minus = 9 });
			Write("ComProcAppearRate", "r.obj", comProcRate);
			AppearRateAgeGroup c12All = new AppearRateAgeGroup { iAge = 0 };
			c12All.oListData.Add(new RoughScoreAppearRate { iRoughScore = 3, enRoughDataType = EN_RoughDataType.BDn, dAppearRate = 12.5, isValidity = true });
			c12All.oListData.Add(new RoughScoreAppearRate { iRoughScore = 4, enRoughDataType = EN_RoughDataType.BDn, dAppearRate = 7 });
			AppearRateAgeGroup c12Eight = new AppearRateAgeGroup { iAge = 8 };
			c12Eight.oListData.Add(new RoughScoreAppearRate { iRoughScore = 3, enRoughDataType = EN_RoughDataType.BDn, dAppearRate = 20, isValidity = true });
			Write("ProcAppearRateC12", "0.obj", c12All);
			Write("ProcAppearRateC12", "8.obj", c12Eight);
			ConvertDiscrepancyAppearRate discAll = new ConvertDiscrepancyAppearRate { sSheet = "VCI", isAll = true };
			discAll.oListData.Add(new ConvertDiscrepancyAppearRatePart { iDiff = 3, sValue = "≥10" });
			ConvertDiscrepancyAppearRate discEight = new ConvertDiscrepancyAppearRate { sSheet = "VCI", iAge = 8 };
			discEight.oListData.Add(new ConvertDiscrepancyAppearRatePart { iDiff = 3, sValue = "4" });
			Write("Discrepancy", "all.obj", discAll);
			Write("Discrepancy", "8.obj", discEight);

			// CD: the rows for ages under 8, then from the second row starting at raw 0 those for 8 and over
			ConvertRoughAge rough = new ConvertRoughAge();
			rough.oListCD.Add(new ConvertRoughAgePart { sAge = "6:0", iRowRoughScore = 0, iHighRoughScore = 10 });
			rough.oListCD.Add(new ConvertRoughAgePart { sAge = "7:0", iRowRoughScore = 11, iHighRoughScore = 20 });
			rough.oListCD.Add(new ConvertRoughAgePart { sAge = "8:0", iRowRoughScore = 0, iHighRoughScore = 15 });
			rough.oListCD.Add(new ConvertRoughAgePart { sAge = "9:0", iRowRoughScore = 16, iHighRoughScore = 30 });
			rough.oListBD.Add(new ConvertRoughAgePart { sAge = "10:0", iRowRoughScore = 5, iHighRoughScore = 9 });
			Write("RoughAge", "r.obj", rough);

			Mgr.AllDataRead(Dir);
		}

		private static ConvertComRoughJudgePart Rough(EN_RoughDataType en1, EN_RoughDataType en2, double d) =>
			new ConvertComRoughJudgePart { enRoughDataType1 = en1, enRoughDataType2 = en2, dData = d };

		public void Dispose() => Directory.Delete(Dir, true);
	}

	public class ConvertMgrTests : IClassFixture<TableFolder>
	{
		private readonly ConvertMgr m;

		public ConvertMgrTests(TableFolder tables) => m = tables.Mgr;

		[Fact]
		public void RawScoresConvertByAgeBandAndRawRange()
		{
			Assert.Equal(9, m.GetLowTestScore(EN_RoughDataType.BD, 8, 0, 10));
			Assert.Equal(5, m.GetLowTestScore(EN_RoughDataType.BD, 7, 11, 10));
			Assert.Equal(12, m.GetLowTestScore(EN_RoughDataType.BD, 8, 11, 11));
			Assert.Equal(3, m.GetLowTestScore(EN_RoughDataType.SI, 8, 6, 5));
			Assert.Equal(0, m.GetLowTestScore(EN_RoughDataType.BD, 8, 6, 21));
			Assert.Equal(0, m.GetLowTestScore(EN_RoughDataType.BD, 9, 0, 5));
			Assert.Equal(8, m.GetProcScore(EN_RoughDataType.DSb, 8, 6, 5));
			Assert.Equal(11, m.GetProcScore(EN_RoughDataType.DSs, 8, 6, 5));
			Assert.Equal(104, m.GetSynth(EN_IndicatorType.FSIQ, 100).iSynthScore);
			Assert.Equal(95, m.GetSynth(EN_IndicatorType.VCI, 100).iSynthScore);
			Assert.Null(m.GetSynth(EN_IndicatorType.FSIQ, 99));
			Assert.Equal(61, m.GetFSIQProportion(104));
		}

		[Fact]
		public void JudgementsComeFromTheAgeLevelAndPair()
		{
			Assert.Equal(3.1, m.GetIndicatorJudge(8, EN_IndicatorType.VCI, EN_ComparisonScore.MIS, EN_SignificanceLevel.SigLevel_05));
			Assert.Equal(3.4, m.GetIndicatorJudge(8, EN_IndicatorType.VCI, EN_ComparisonScore.FSIQ, EN_SignificanceLevel.SigLevel_05));
			Assert.Equal(2.2, m.GetLowTestJudge(8, EN_RoughDataType.CD, EN_ComparisonScore.MIS, EN_SignificanceLevel.SigLevel_01));
			Assert.Equal(11.5, m.GetComIndiJudge(8, EN_IndicatorType.VCI, EN_IndicatorType.FRI, EN_SignificanceLevel.SigLevel_05));
			Assert.Equal(8.0, m.GetComIndiJudge(8, EN_IndicatorType.VCI, EN_IndicatorType.FRI, EN_SignificanceLevel.SigLevel_15));
			Assert.Equal(0.0, m.GetComIndiJudge(9, EN_IndicatorType.VCI, EN_IndicatorType.FRI, EN_SignificanceLevel.SigLevel_05));
			Assert.Equal(4.5, m.GetSubComIndiJudge(8, EN_IndicatorType.GAI, EN_IndicatorType.FSIQ, EN_SignificanceLevel.SigLevel_01));
			Assert.Equal(6.0, m.GetSubComIndiJudge(8, EN_IndicatorType.WMI, EN_IndicatorType.AWMI, EN_SignificanceLevel.SigLevel_01));
			// .01 and .10 read the pair as given, .05 and .15 the swapped pair of the shared list
			Assert.Equal(3.0, m.GetComLowJudge(EN_RoughDataType.SI, EN_RoughDataType.VC, EN_SignificanceLevel.SigLevel_01));
			Assert.Equal(2.5, m.GetComLowJudge(EN_RoughDataType.SI, EN_RoughDataType.VC, EN_SignificanceLevel.SigLevel_05));
			Assert.Equal(2.0, m.GetComLowJudge(EN_RoughDataType.SI, EN_RoughDataType.VC, EN_SignificanceLevel.SigLevel_10));
			Assert.Equal(1.5, m.GetComLowJudge(EN_RoughDataType.SI, EN_RoughDataType.VC, EN_SignificanceLevel.SigLevel_15));
			Assert.Equal(2.7, m.GetComProcJudge(EN_RoughDataType.DSf, EN_RoughDataType.DSb, EN_SignificanceLevel.SigLevel_05));
			Assert.Equal(0.0, m.GetComProcJudge(EN_RoughDataType.DSb, EN_RoughDataType.DSf, EN_SignificanceLevel.SigLevel_05));
		}

		[Fact]
		public void BaseRateIsTheRowWhoseBandHoldsTheDifference()
		{
			Assert.Equal("25", m.GetLowTestAppearRate(-2.5, EN_RoughDataType.BD, EN_ComparisonScore.MIS));
			Assert.Equal("10", m.GetLowTestAppearRate(-3.0, EN_RoughDataType.BD, EN_ComparisonScore.MIS));
			Assert.Equal("25", m.GetLowTestAppearRate(3.0, EN_RoughDataType.BD, EN_ComparisonScore.MIS));
			Assert.Equal("≦5", m.GetLowTestAppearRate(-9, EN_RoughDataType.BD, EN_ComparisonScore.MIS));
			Assert.Equal("", m.GetLowTestAppearRate(-1, EN_RoughDataType.BD, EN_ComparisonScore.MIS));
			// the whole-sample table is the first one by name, a level table is found by the FSIQ score
			Assert.Equal("15", m.GetIndicatorAppearRate(115, -5, EN_IndicatorType.VCI, EN_ComparisonScore.MIS, EN_StandardType.All));
			Assert.Equal("5", m.GetIndicatorAppearRate(115, -5, EN_IndicatorType.VCI, EN_ComparisonScore.MIS, EN_StandardType.Level));
			Assert.Equal("≧25", m.GetProcAppearRateC13(8, 1, EN_RoughDataType.BDde));
			Assert.Equal("10", m.GetProcAppearRateC13(8, 2, EN_RoughDataType.BDde));
		}

		[Fact]
		public void RateIsTheRowOfTheDifferenceOrTheTopRowAtAndAbove()
		{
			Assert.Equal("1.0", m.GetComIndiAppearRate(0, -25, EN_IndicatorType.VCI, EN_IndicatorType.VSI, EN_StandardType.All));
			Assert.Equal("2.4", m.GetComIndiAppearRate(0, 19, EN_IndicatorType.VCI, EN_IndicatorType.VSI, EN_StandardType.All));
			Assert.Equal("", m.GetComIndiAppearRate(0, 5, EN_IndicatorType.VCI, EN_IndicatorType.VSI, EN_StandardType.All));
			Assert.Equal("7.5", m.GetComIndiAppearRate(115, -10, EN_IndicatorType.VCI, EN_IndicatorType.VSI, EN_StandardType.Level));
			Assert.Equal("2.0", m.GetSubComIndiAppearRate(100, -15, EN_IndicatorType.GAI, EN_IndicatorType.FSIQ, EN_StandardType.All));
			Assert.Equal("3.5", m.GetSubComIndiAppearRate(100, 16, EN_IndicatorType.WMI, EN_IndicatorType.AWMI, EN_StandardType.All));
			Assert.Equal("4.5", m.GetComLowAppearRate(7, EN_RoughDataType.DS, EN_RoughDataType.LN));
			Assert.Equal("9.0", m.GetComProcAppearRate(-5, EN_RoughDataType.CAr, EN_RoughDataType.CAs));
			Assert.Equal("12.5", m.GetProcAppearRateC12(8, 3, EN_RoughDataType.BDn, EN_StandardType.All));
			Assert.Equal("20.0", m.GetProcAppearRateC12(8, 3, EN_RoughDataType.BDn, EN_StandardType.Level));
			Assert.Equal("", m.GetProcAppearRateC12(8, 4, EN_RoughDataType.BDn, EN_StandardType.All));
			Assert.Equal("≧10", m.GetDiscrepancyAppearRate("VCI", 8, 3, EN_StandardType.All));
			Assert.Equal("4", m.GetDiscrepancyAppearRate("VCI", 8, 3, EN_StandardType.Level));
		}

		[Fact]
		public void CodingAgeRowsDependOnAgeEight()
		{
			Assert.Equal("7:0", m.GetAgeFromRoughScore(EN_RoughDataType.CD, 12, 7));
			Assert.Equal("8:0", m.GetAgeFromRoughScore(EN_RoughDataType.CD, 12, 10));
			Assert.Equal("10:0", m.GetAgeFromRoughScore(EN_RoughDataType.BD, 5, 10));
		}

		[Fact]
		public void MissingTableFolderIsTheReadersError()
		{
			string sDir = Path.Combine(Path.GetTempPath(), "ConvertTests" + Guid.NewGuid().ToString("N"));
			try
			{
				foreach (string sName in TableFolder.Folders)
					if (sName != "RoughAge")
						Directory.CreateDirectory(Path.Combine(sDir, sName));
				Assert.Throws<DirectoryNotFoundException>(() => new ConvertMgr().AllDataRead(sDir));
			}
			finally
			{
				Directory.Delete(sDir, true);
			}
		}
	}
}
