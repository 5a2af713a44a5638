/*
 * Tests TimeDuration's parsing, its binary write-then-read round trip, and the order of its
 * written bytes. TimeSpan values convert implicitly to TimeDuration. Two helpers turn a value into
 * bytes and bytes back into a value, and the later tests go through them.
 */
using System;
using System.Data.SqlTypes;
using System.IO;
using Xunit;

public class TimeDurationTests
{
    /// <summary>
    /// Writes through a BinaryWriter into a new MemoryStream; ToArray then returns the bytes
    /// written.
    /// </summary>
    static byte[] Write(TimeDuration value)
    {
        var stream = new MemoryStream();
        value.Write(new BinaryWriter(stream));
        return stream.ToArray();
    }

    /// <summary>
    /// Read fills a default-constructed instance in place, reading from the bytes.
    /// </summary>
    static TimeDuration Read(byte[] bytes)
    {
        var value = new TimeDuration();
        value.Read(new BinaryReader(new MemoryStream(bytes)));
        return value;
    }

    [Fact]
    public void ParseGivesASpanANullOrAnError()
    {
        var parsed = TimeDuration.Parse("1.02:03:04");
        Assert.Equal(new TimeSpan(1, 2, 3, 4), (TimeSpan)parsed);
        Assert.Equal("1.02:03:04", parsed.ToString());

        // Lowercase null, uppercase NULL and SqlString.Null all parse to the null value, which
        // prints as lowercase null.
        foreach (var text in new[] { new SqlString("null"), new SqlString("NULL"), SqlString.Null })
        {
            Assert.True(TimeDuration.Parse(text).IsNull);
            Assert.Equal("null", TimeDuration.Parse(text).ToString());
        }

        Assert.Throws<ApplicationException>(() => TimeDuration.Parse("no span"));
    }

    [Fact]
    public void WriteThenReadGivesTheValueBack()
    {
        // Includes negative, zero and positive spans and both extremes, so the encoding must keep
        // any tick count of TimeSpan.
        foreach (var span in new[] { new TimeSpan(-1), TimeSpan.Zero, new TimeSpan(-3, -4, -5, -6),
            new TimeSpan(3, 4, 5, 6), TimeSpan.MinValue, TimeSpan.MaxValue })
        {
            var read = Read(Write(span));
            Assert.False(read.IsNull);
            Assert.Equal(span, (TimeSpan)read);
        }

        // The null value writes as nine zero bytes, and nine zero bytes read back as null.
        Assert.Equal(new byte[9], Write(TimeDuration.Null));
        Assert.True(Read(new byte[9]).IsNull);
    }

    [Fact]
    public void WrittenBytesSortAsTheValues()
    {
        // Null must sort below every span, negative spans included.
        var ordered = new TimeDuration[] { TimeDuration.Null, new TimeSpan(-3, -4, -5, -6), new TimeSpan(-1),
            TimeSpan.Zero, new TimeSpan(3, 4, 5, 6) };
        for (int i = 1; i < ordered.Length; i++)
        {
            // Hex strings of equal length compare ordinally as their bytes compare unsigned.
            Assert.True(string.CompareOrdinal(BitConverter.ToString(Write(ordered[i - 1])),
                BitConverter.ToString(Write(ordered[i]))) < 0, ordered[i].ToString());
        }
    }
}
