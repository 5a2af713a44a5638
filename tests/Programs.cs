using System.Diagnostics;
using System.IO;
using Xunit;

static class Programs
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
}
