/*
 * Runs the built DurationClient program under mono with the --interpreter option and checks every
 * line it prints against fixed expected text.
 */
using Xunit;

public class DurationClientTests
{
    // Needs the SQL Server stand-in and the Kerberos realm: run under stubs/with-sqlserver.sh.
    [Fact]
    public void PrintsTheNonNullRowsOfTest1ThreeWays()
    {
        // Splitting on a newline leaves an empty string after the final newline, so the expected
        // array ends with an empty entry.
        var lines = Programs.Run("DurationClient/bin/Debug/net48/DurationClient.exe", "--interpreter").Split('\n');
        Assert.Equal(new[]
        {
            "1.02:03:04", "-00:10:30",
            "}}}}}}}}}",
            "1.02:03:04", "1.02:03:04", "1.02:03:04", "-00:10:30", "-00:10:30", "-00:10:30",
            "~~~~~~~~~~~~~~~~~", "5.06:07:08", "6.06:07:08", "6.06:07:08",
            "[~~~~~~~~~~~~~~~~~~~~~~~",
            "1.02:03:04", "-00:10:30", "",
        }, lines);
    }
}
