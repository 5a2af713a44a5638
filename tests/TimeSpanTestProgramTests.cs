using System.Diagnostics;
using System.IO;
using Xunit;

public class TimeSpanTestProgramTests
{
    // Runs a built program of this solution under mono, as the README starts it, and returns what it prints.
    internal static string Run(string program, string monoOptions = "")
    {
        var exe = Path.GetFullPath(Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory,
            "../../../../" + program));
        var info = new ProcessStartInfo("mono", monoOptions + " \"" + exe + "\"")
        {
            UseShellExecute = false,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
        };
        using (var process = Process.Start(info))
        {
            var output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            Assert.True(process.ExitCode == 0, process.StandardError.ReadToEnd());
            return output;
        }
    }

    [Fact]
    public void PrintsSpansAndTheTimeDurationRoundTrip()
    {
        var lines = Run("003_TimeSpanTest/bin/Debug/net48/TimeSpanTest.exe").Split('\n');
        Assert.Equal(new[]
        {
            "8", "00:00:00", "01:01:00", "01:02:59", "2.03:04:05", "2.03:04:05", "00:00:00",
            "TimeDuration, Duration, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "",
        }, lines);
    }
}
