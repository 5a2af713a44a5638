/*
 * Runs the built TimeSpanTest program under mono with no options and compares its printed spans
 * and TimeDuration's assembly-qualified name with fixed lines.
 */
using Xunit;

public class TimeSpanTestProgramTests
{
    [Fact]
    public void PrintsSpansAndTheTimeDurationRoundTrip()
    {
        var lines = Programs.Run("TimeSpanTest/bin/Debug/net48/TimeSpanTest.exe").Split('\n');
        Assert.Equal(new[]
        {
            "8", "00:00:00", "01:01:00", "01:02:59", "2.03:04:05", "2.03:04:05", "00:00:00",
            "TimeDuration, Duration, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "",
        }, lines);
    }
}
