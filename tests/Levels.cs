using System;
using System.Diagnostics;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Test helpers: the checkout's files, the level server stand-in, and runs of the built player.
/// </summary>
static class Levels
{
    public static string Root
    {
        get
        {
            string dir = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, ".ci", "run")))
                dir = Path.GetDirectoryName(dir);
            return dir;
        }
    }

    public static string SeedText { get { return File.ReadAllText(Path.Combine(Root, "stubs", "levels", "seed", "261201-120000__Seed.xml")); } }

    static string Run(string inFile, string inArgs, string inInput)
    {
        ProcessStartInfo start = new ProcessStartInfo(inFile, inArgs) { RedirectStandardInput = true, RedirectStandardOutput = true, WorkingDirectory = Root };
        using (Process process = Process.Start(start))
        {
            process.StandardInput.Write(inInput);
            process.StandardInput.Close();
            string output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            Assert.True(process.ExitCode == 0, output);
            return output;
        }
    }

    /// <summary>
    /// Starts the level server afresh on the seed level, so an upload does not change what the
    /// next test loads.
    /// </summary>
    public static void Reset()
    {
        Run("bash", "stubs/levels/serve", string.Empty);
    }

    /// <summary>
    /// Runs the built player on a scenario of tests/scenarios and returns what it printed.
    /// </summary>
    public static string Play(string inScenario, string inArgs = "")
    {
        string script = File.ReadAllText(Path.Combine(Root, "tests", "scenarios", inScenario));
        return Run("dotnet", Path.Combine(AppContext.BaseDirectory, "Player.dll") + " " + inArgs, script);
    }
}
