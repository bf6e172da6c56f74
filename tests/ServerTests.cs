/*
 * Uploads two minimal levels and checks that the newest one is served under a timestamped,
 * sanitised file name, which is read from the console output of XMLDownloader. It then stops the
 * web server to see the download fail. The finally block restores the console and restarts the
 * server through Levels.Reset.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml;
using Xunit;

/// <summary>
/// Uploads and downloads against the level server stand-in.
/// </summary>
public class ServerTests
{
    static void Upload(string inName)
    {
        XmlDocument level = new XmlDocument();
        level.LoadXml(string.Format("<CurveObject><User name=\"{0}\" /></CurveObject>", inName));
        XMLUploader uploader = new XMLUploader(inName, level);
        Assert.True(uploader.UploadLevelCR(), uploader.mLog);
    }

    [Fact]
    public void UploadsLandUnderTimestampedNamesAndTheNewestIsDownloaded()
    {
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter();
        try
        {
            Upload("First Level");
            // File names carry a timestamp in whole seconds, so this wait puts the second upload
            // in a later second, and it becomes the newest.
            Thread.Sleep(1100);
            // One second of slack covers the timestamp being cut to whole seconds.
            DateTime before = DateTime.UtcNow.AddSeconds(-1);
            // Uploaded where the calendar is another, with a name a file name can't hold whole.
            CultureInfo.CurrentCulture = new CultureInfo("th-TH");
            Upload("Second Level? Zoë #2");
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;

            XMLDownloader downloader = new XMLDownloader();
            Console.SetOut(output);
            Assert.True(downloader.DownloadData(), downloader.Log);
            Assert.Contains("Second Level? Zoë #2", downloader.mXMLAsText);
            // The expected name turns each space into an underscore and drops "?", "ë" and "#":
            // "Second Level? Zoë #2" becomes "Second_Level_Zo_2".
            Match name = Regex.Match(output.ToString(), @"/xml/(\d{6}-\d{6})__Second_Level_Zo_2\.xml");
            Assert.True(name.Success, output.ToString());
            // Even after an upload under the Thai calendar, the stamp must read as a Gregorian UTC
            // time within the test's window.
            Assert.InRange(DateTime.ParseExact(name.Groups[1].Value, "yyMMdd-HHmmss", CultureInfo.InvariantCulture), before, DateTime.UtcNow);

            // With the web server down the download fails and says so.
            Process.Start("pkill", "-f \"php -S 127.0.0.1:80\"").WaitForExit();
            // With the server stopped, the download must report failure rather than throw.
            Assert.False(new XMLDownloader().DownloadData());
        }
        finally
        {
            Console.SetOut(console);
            // Restarts the server that was stopped above and restores the seed level.
            Levels.Reset();
        }
    }
}
