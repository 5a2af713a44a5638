/*
 * Console demo that prints TimeSpan values: its marshalled size, the default and parsed values, a
 * round trip through TimeDuration, and that type's assembly-qualified name.
 */
namespace TimeSpanTest
{
    using System;
    using System.Runtime.InteropServices;

    class Program
    {
        static void Main(string[] args)
        {
            
            // Prints the unmanaged size of TimeSpan, which wraps a single 64-bit tick count.
            Console.WriteLine(Marshal.SizeOf(typeof(TimeSpan)));

            TimeSpan ts = new TimeSpan();
            Console.WriteLine(ts);

            // Two colon-separated parts parse as hours:minutes, so "1:1" prints 01:01:00 and
            // "1:2:59" prints 01:02:59.
            ts = TimeSpan.Parse("1:1");
            Console.WriteLine(ts);

            ts = TimeSpan.Parse("1:2:59");
            Console.WriteLine(ts);

            TimeDuration td = new TimeDuration();
            // Round-trips through TimeDuration's implicit conversions; 2 days 3:04:05 should print
            // back unchanged if they keep full precision.
            td = new TimeSpan(2, 3, 4, 5);
            Console.WriteLine(td);

            ts = td;
            Console.WriteLine(ts);

            Console.WriteLine(new TimeSpan());
            
            Console.WriteLine(typeof(TimeDuration).AssemblyQualifiedName);

            return;
        }
    }
}
