/*
 * Builds a JapaneseCalendarEx from era settings that are already sorted by start date. Every era
 * except the last ends one tick before the next era starts. The last era's length is the longest
 * era's year span, rounded up to an all-nines number that is at least 99. That end is capped so it
 * never runs past DateTime.MaxValue.
 */
using System;
using GrapeCity.ActiveReports.Core.Rendering.JpCalendar;

namespace GrapeCity.ActiveReports.Internal;

internal static class JapaneseCalendarExtensions
{
    public static JapaneseCalendarEx ConfigureJpCalendar(this JapaneseEraSettings japaneseEras)
    {
        int count = japaneseEras.EraCount;
        // Starting at 99 means the last era always gets at least a two-digit year range, even when
        // every earlier era is shorter.
        int maxEraNumLength = 99;

        var eraInfo = new EraInfo[count];

        DateTime[] startDates = japaneseEras.StartDates;

        // 除最后一项以外
        for (int i = 0; i < count - 1; i++)
        {
            // Rebuilding the date from year, month and day drops any time-of-day part from the
            // configured start.
            var startDay = new DateTime(startDates[i].Year, startDates[i].Month, startDates[i].Day);
            var nextStartDay = new DateTime(startDates[i + 1].Year, startDates[i + 1].Month, startDates[i + 1].Day);
            // Ending one tick before the next start keeps adjacent eras from overlapping.
            var endDay = nextStartDay.AddTicks(-1);

            // Era numbers are 1-based positions in the sorted settings.
            var era = new EraInfo(i + 1, //see EraInfo.Era for more info
                                      startDay,
                                      endDay,
                                      japaneseEras.Names[i],
                                      japaneseEras.Abbreviations[i],
                                      japaneseEras.Symbols[i],
                                      japaneseEras.Symbols[i]);

            eraInfo[i] = era;

            // The span counts years inclusively, so an era from 1989 into 2019 counts 31.
            int eraNumLength = endDay.Year - startDay.Year + 1;

            // その時代の年数が
            if (eraNumLength > maxEraNumLength)
            {
                // 最大値を更新
                maxEraNumLength = eraNumLength;
            }
        }
        // normalize maxEraNum
        maxEraNumLength = Convert.ToInt32(new string('9', maxEraNumLength.ToString().Length));

        // 最後の時代の開始日を再取得
        DateTime lastEraStartDate = startDates[count - 1];

        // 最後の時代の終了日
        DateTime lastEraEndDate = DateTime.MaxValue;

        // 最後の時代の終了年(時代の長さの最大要素数を加算した年)
        var lastEraEndYear = maxEraNumLength + lastEraStartDate.Year - 1;
        // For example, a longest span of 120 is normalized to 999, so a last era starting in 9500
        // would reach past year 9999; the length is then cut to end at year 9999.
        if (lastEraEndYear > DateTime.MaxValue.Year)
        {
            // 計算結果がMaxValueを超えた場合
            // Eraの最大値を計算し直す

            lastEraEndDate = DateTime.MaxValue;
            maxEraNumLength = lastEraEndDate.Year - startDates[count - 1].Year + 1;
        }

        var eraTime = lastEraStartDate;

        lastEraEndDate = DateTime.MaxValue;

        // When the last era ends exactly in year 9999, building the first day of the following
        // year would overflow, so the end stays at MaxValue; otherwise a start of 2019 with length
        // 99 ends one tick before 2118-01-01.
        if (eraTime.Year + maxEraNumLength - 1 != DateTime.MaxValue.Year)
        {
            // 至少保留一个滴答，避免互相干扰
            lastEraEndDate = new DateTime(eraTime.Year + maxEraNumLength, DateTime.MinValue.Month, DateTime.MinValue.Day).AddTicks(-1);
        }

        // 最後の時代情報を生成
        var lastEra = new EraInfo(count,
                                      lastEraStartDate,
                                      lastEraEndDate,
                                      japaneseEras.Names[count - 1],
                                      japaneseEras.Abbreviations[count - 1],
                                      japaneseEras.Symbols[count - 1],
                                      japaneseEras.Symbols[count - 1]);

        // 時代情報を設定
        eraInfo[count - 1] = lastEra;

        return new JapaneseCalendarEx(eraInfo);
    }
}
