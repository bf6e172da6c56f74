/*
 * Checks with xUnit the level loader, the heartbeat, the downloader's choice of file and the
 * logger's last line, calling each directly. The loader tests start from Levels.SeedText, either
 * whole or with one piece of text cut out, then look at what LoadDataFromXML returns and fills in.
 * The heartbeat test works on the shared PaceMaker.Instance, so it unhooks its handler and sets
 * the pace back to 60 BPM before it ends, pass or fail.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The parts that hold no scene: the loader, the downloader's choice of file, the logger.
/// </summary>
public class LevelTests
{
    /// <summary>
    /// Both rows load the same three curves and differ only in points per curve, 4 with LINE and 13
    /// with SPLINE; the second row also parses under German number formatting.
    /// </summary>
    [Theory]
    [InlineData(CurveLoader.LINE_STYLE.LINE, 4, "")]
    [InlineData(CurveLoader.LINE_STYLE.SPLINE, 13, "de-DE")]
    public void CurveLoaderReadsTheSeedLevel(CurveLoader.LINE_STYLE inStyle, int inPointsPerLine, string inCulture)
    {
        CurveLoader loader = new CurveLoader(Levels.SeedText) { mLineStyle = inStyle };

        // The file's numbers read the same where the decimal separator is a comma.
        CultureInfo.CurrentCulture = new CultureInfo(inCulture);
        Assert.True(loader.LoadDataFromXML());
        // Set back before the checks, so a failing check below does not leave the comma culture to
        // later tests.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Assert.Equal(new Color(1, 0.5f, 0), loader.mWorldPoints[1].mColor);
        Assert.Equal(11, loader.mNumberOfWorldPoints);
        Assert.Equal(new Vector3(-200, 150, 0), loader.mWorldPoints[1].mPosition);
        Assert.Equal(new[] { "curve_0", "curve_1", "curve_2" }, loader.mVectorCurves.Select(line => line.name));
        Assert.All(loader.mVectorCurves, line => Assert.Equal(inPointsPerLine, line.pointCount));
        // Sequence equality checks order too, so the junctions must come out as 10, 0, 3, 6, 9 and
        // not sorted.
        Assert.Equal(new uint[] { 3, 7, 8, 9 }, loader.mLineToPoints[loader.mVectorCurves[2]].Select(point => point.mNumber));
        Assert.Equal(new uint[] { 10, 0, 3, 6, 9 }, loader.mJunctions.Select(point => point.mNumber));
        Assert.Equal(new Vector3(0, 0, -1000), loader.CameraSettings.mPosition);
        Assert.Equal(new Vector2(5, 20000), loader.CameraSettings.mClippingPlanes);
        Assert.Equal(60, loader.CameraSettings.mFieldOfView);
        Assert.Equal("Seed", loader.mPreviousUserName);
    }

    /// <summary>
    /// The second row strips only the fov attribute, yet the whole camera is expected to fall back,
    /// position included, not just the field of view.
    /// </summary>
    [Theory]
    [InlineData("<Camera position=\"0, 0, -1000\" rotation=\"0, 0, 0\" clipping=\"5, 20000\" fov=\"60\" />")]
    [InlineData("fov=\"60\"")]
    public void CurveLoaderFallsBackToTheDefaultCameraWithoutAReadableOne(string inCut)
    {
        CurveLoader loader = new CurveLoader(Levels.SeedText.Replace(inCut, string.Empty));

        Assert.True(loader.LoadDataFromXML());
        Assert.Equal(Vector3.zero, loader.CameraSettings.mPosition);
        Assert.Equal(new Vector2(5, 20000), loader.CameraSettings.mClippingPlanes);
        Assert.Equal(95, loader.CameraSettings.mFieldOfView);
    }

    [Fact]
    public void CurveLoaderRefusesTextThatIsNoLevel()
    {
        Assert.False(new CurveLoader("<CurveObject><Points>").LoadDataFromXML());
        Assert.False(new CurveLoader("<CurveObject><Points /></CurveObject>").LoadDataFromXML());
        Assert.False(new CurveLoader(null).LoadDataFromXML());
        // A point without its width fails the load rather than throwing.
        Assert.False(new CurveLoader(Levels.SeedText.Replace("width=\"8\" number=\"1\"", "number=\"1\"")).LoadDataFromXML());
    }

    [Fact]
    public void TheHeartbeatBlendsToANewPaceAndKnocksEachBeat()
    {
        PaceMaker pace = PaceMaker.Instance;
        int knocks = 0;
        PaceMaker.HeartBeatDelegate knocked = () => knocks++;
        pace.HeartBeatKnocked += knocked;
        try
        {
            pace.SetBPM(120, 0.25f);
            pace.Update();
            // After one Update the pace lies strictly inside these bounds, so SetBPM blends toward
            // 120 instead of jumping there.
            Assert.InRange(pace.GetBPM(), 60.1f, 119.5f);
            for (int i = 0; i < 179; i++)
            {
                pace.Update();
                Assert.InRange(pace.GetBeatTime(), 0, 1);
            }
            Assert.Equal(120, pace.GetBPM(), 0.5);
            Assert.InRange(knocks, 4, 6);

            // SetSpeed(1) is expected to bring the pace back to 60 BPM within 60 frames.
            pace.SetSpeed(1);
            for (int i = 0; i < 60; i++)
                pace.Update();
            Assert.Equal(60, pace.GetBPM(), 0.5);
        }
        finally
        {
            pace.HeartBeatKnocked -= knocked;
            pace.SetBPM(60, 0);
        }
    }

    [Fact]
    public void SortDatesPicksTheNewestTimestampAndSkipsOtherNames()
    {
        XMLDownloader downloader = new XMLDownloader();

        // Only names with a digits-dash-digits stamp before the double underscore count, and the
        // 261202 one is the largest; notes.xml and the non-numeric yesterday__C.xml are passed
        // over.
        Assert.Equal("261202-080000__B.xml", downloader.sortDates(new List<string> { "261201-120000__A.xml", "notes.xml", "yesterday__C.xml", "261202-080000__B.xml", "251231-235959__D.xml" }));
        Assert.Equal(string.Empty, downloader.sortDates(new List<string> { "notes.xml", "level__x.xml" }));
    }

    [Fact]
    public void LastLogCarriesTheKindOfAllButMessages()
    {
        // A one-argument call logs with no prefix, while each other kind shown puts its name in
        // capitals and a colon in front.
        CustomLogger.LogToGame("plain");
        Assert.Equal("plain", CustomLogger.LastLog);
        CustomLogger.LogToGame("careful", CustomLogger.LOGTYPE.WARNING);
        Assert.Equal("WARNING: careful", CustomLogger.LastLog);
        CustomLogger.LogToGame("broken", CustomLogger.LOGTYPE.ERROR);
        Assert.Equal("ERROR: broken", CustomLogger.LastLog);
        CustomLogger.LogToGame("thrown", CustomLogger.LOGTYPE.EXCEPTION);
        Assert.Equal("EXCEPTION: thrown", CustomLogger.LastLog);
    }
}
