/*
 * Runs the built player as a separate process on scripted scenarios and checks what it prints.
 * Shown filters the printed lines by prefix, At picks a screen position out of one line and
 * Numbers pulls every number from it. Tests that upload a level restore the seed level through
 * Levels.Reset in a finally block, so later tests still load the seed. Some tests then read the
 * saved level back in-process through XMLDownloader and CurveLoader.
 */
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using Xunit;

/// <summary>
/// The jobs of the game and the lines example, each played by the built player on a scenario.
/// </summary>
public class PlayerTests
{
    static string[] Shown(string inOutput, string inPrefix)
    {
        // The output is split on '\n' alone, so a line ending in "\r\n" keeps its '\r'; that is
        // why exact comparisons below call Trim first.
        return inOutput.Split('\n').Where(line => line.StartsWith(inPrefix)).ToArray();
    }

    /// <summary>The screen position of a shown object.</summary>
    static string At(string inLine)
    {
        // Skips the first two words and joins the next two: "object Selector(Clone) 312 184 ..."
        // gives "312 184". An object name containing a space would shift the result.
        return string.Join(" ", inLine.Split(' ').Skip(2).Take(2));
    }

    static float[] Numbers(string inLine)
    {
        // Matches digits in any word, including names such as "curve_0", so an index into the
        // result depends on the shape of the line. Parsing uses the invariant culture, so "1.000"
        // reads as 1 under any locale.
        return Regex.Matches(inLine, @"-?\d+(\.\d+)?").Select(number => float.Parse(number.Value, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
    }

    [Fact]
    public void TheStartLoadsTheNewestLevelAndMovesThePulses()
    {
        string output = Levels.Play("start.txt");

        Assert.DoesNotContain("[Exception]", output);
        Assert.Contains("Downloading file: http://levels.example/xml/261201-120000__Seed.xml", output);
        Assert.Contains("Creating: 4 selector objects...", output);
        Assert.Equal(new[] { "line curve_0 312 384 512 384", "line curve_1 512 384 712 384", "line curve_2 512 384 712 584" }, Shown(output, "line").Take(3));
        Assert.Equal(new[] { "312 184", "312 384", "512 384", "712 384", "712 584" }, Shown(output, "object Junction").Take(5).Select(At));
        // The six pulse lines are read as three pulses printed twice, so entry i is paired with
        // entry i+3.
        string[] pulses = Shown(output, "object Pulse");
        Assert.Equal(6, pulses.Length);
        Assert.Contains("_TintColor RGBA(1.000, 0.000, 0.000, 1.000)", pulses[0]);
        // The first two numbers are the pulse's position; the two printings must differ for the
        // pulse to have moved.
        for (int i = 0; i < 3; i++)
            Assert.NotEqual(Numbers(pulses[i]).Take(2), Numbers(pulses[i + 3]).Take(2));
    }

    [Fact]
    public void ALevelThatDoesNotLoadLeavesTheGameEmpty()
    {
        try
        {
            XmlDocument level = new XmlDocument();
            level.LoadXml("<level></level>");
            XMLUploader uploader = new XMLUploader("Broken", level);
            // Uploads an empty level, which becomes the newest on the server; the uploader's log
            // is the failure message.
            Assert.True(uploader.UploadLevelCR(), uploader.mLog);
            string output = Levels.Play("start.txt");

            Assert.Contains("[Error] Unable to load level", output);
            Assert.Empty(Shown(output, "object Junction"));
            Assert.Empty(Shown(output, "line"));
        }
        finally
        {
            // Restores the seed level so the broken upload is not what later tests load.
            Levels.Reset();
        }
    }

    [Fact]
    public void APulseIsSizedByTheScaleCurveOnce()
    {
        // After 15 frames the beat is at 0.25, after 30 at 0.5, where the curve (0, 0.5, 1 to
        // 0, 1, 0) is at its top.
        string[] pulses = Shown(Levels.Play("start.txt"), "object Pulse");

        // The third number is the pulse's size; the later printing must be twice the earlier one,
        // to within 0.005.
        for (int i = 0; i < 3; i++)
            Assert.Equal(2 * Numbers(pulses[i])[2], Numbers(pulses[i + 3])[2], 0.005);
    }

    [Fact]
    public void AnEditedCurveReconnectsToTheJunctionItIsDroppedOnAndIsSaved()
    {
        try
        {
            string output = Levels.Play("edit.txt");

            string[] selectors = Shown(output, "object Selector");
            // The first four selectors sit on the points of curve_0.
            Assert.Equal(new[] { "312 384", "379 484", "445 484", "512 384" }, selectors.Take(4).Select(At));
            // While it is dragged over the junction of point 10, the first selector is red.
            Assert.StartsWith("object Selector(Clone) 312 184", selectors[4]);
            Assert.EndsWith("_Color RGBA(1.000, 0.000, 0.000, 1.000)", selectors[4].Trim());
            // The last printing of curve_0 must now start at the junction it was dropped on, at
            // 312 184.
            Assert.Equal("line curve_0 312 184 512 384", Shown(output, "line curve_0").Last().Trim());
            Assert.Contains("Successfully saved game for: Edit Tester", output);

            XMLDownloader downloader = new XMLDownloader();
            Assert.True(downloader.DownloadData(), downloader.Log);
            CurveLoader loader = new CurveLoader(downloader.mXMLAsText);
            Assert.True(loader.LoadDataFromXML());
            Assert.Equal("Edit Tester", loader.mPreviousUserName);
            // In the seed, curve_0 runs over points 0,1,2,3; after the drop, point 10 replaces
            // point 0.
            Assert.Equal(new uint[] { 10, 1, 2, 3 }, loader.mLineToPoints[loader.mVectorCurves[0]].Select(point => point.mNumber));
            // An inner point keeps where it was dragged to.
            Assert.InRange(loader.mWorldPoints[1].mPosition.y, 240, 260);
        }
        finally
        {
            Levels.Reset();
        }
    }

    [Fact]
    public void SaveIsRefusedWhileAFieldHoldsItsPrompt()
    {
        string output = Levels.Play("save-refused.txt");

        Assert.Contains("[Error] Unable to save game: no username specified", output);
        Assert.Contains("[Error] Unable to save game: no mail address specified", output);
        // Neither refusal may reach the upload.
        Assert.DoesNotContain("Commencing Upload", output);
    }

    [Fact]
    public void QuitEndsTheRun()
    {
        // Passes only if no printed line contains "screen at".
        Assert.DoesNotContain("screen at", Levels.Play("quit.txt"));
    }

    [Fact]
    public void WebWriteCurvesUploadsAPlaceholderAndReadsItBack()
    {
        string output = Levels.Play("webwrite.txt");

        Assert.Contains("Finished Uploading Level", output);
        // The placeholder level is printed back after the upload.
        Assert.Contains("<level></level>", output);
    }

    [Fact]
    public void TheLinesExampleDrawsItsThreeLines()
    {
        // The "lines" argument makes the player run the lines example instead of the game.
        string[] lines = Shown(Levels.Play("lines.txt", "lines"), "line");

        Assert.Equal(3, lines.Length);
        // Only the start is compared, because the name "Custom Line" contains a space and the rest
        // of the line holds its coordinates.
        Assert.StartsWith("line Custom Line ", lines[0]);
        Assert.Equal("line Square 300 200 500 400", lines[1].Trim());
    }

    [Fact]
    public void TheSecondPartOfTheExampleCurveEndsWhereItsAnchorIs()
    {
        // Single also checks that exactly one line starts with "line Curve".
        Assert.Equal("line Curve 300 200 600 500", Shown(Levels.Play("lines.txt", "lines"), "line Curve").Single().Trim());
    }
}
