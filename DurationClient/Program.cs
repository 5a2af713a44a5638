/*
 * Reads each Duration value from the Durations table in the local test1 database and prints it
 * through TimeDuration. It does this first by feeding the value's bytes to TimeDuration.Read, then
 * by casting the column value directly, and finally by casting alone. A static constructor hooks
 * assembly resolution, so a request for the Duration assembly loads its image from the same
 * database.
 */
using System;
using System.Linq;
using System.Text;
using System.Data.SqlClient;
using System.IO;
using System.Reflection;

namespace DurationClient
{
    class Program
    {
        static Program()
        {
            // Registered in the static constructor so the handler is already in place before any
            // code in Main needs the Duration assembly.
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(ResolveDuration);
        }

        private static Assembly ResolveDuration(object sender, ResolveEventArgs args)
        {
            const string DurationAssemblyName = "Duration, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null";

            // Only this exact full name is handled; any other name, version or key token gets
            // null, leaving that load unresolved by this handler.
            if (args.Name == DurationAssemblyName)
            {
                using (var con = new SqlConnection("server=localhost;database=test1;integrated security=true"))
                using (var cmd = new SqlCommand("select dbo.GetTimeDurationAssembly()", con))
                {
                    con.Open();

                    var assemblyImage = (byte[])cmd.ExecuteScalar();

                    return Assembly.Load(assemblyImage);
                }
            }

            return null;
        }



        static void Main(string[] args)
        {
            using (var con = new SqlConnection("server=localhost;database=test1;integrated security=true"))
            using (var cmd = new SqlCommand("select Duration from Durations", con))
            {
                con.Open();

                var r = cmd.ExecuteReader();
                // One 100-byte buffer is reused for every row, and GetBytes copies at most that
                // many bytes of the value into it.
                var bytes = new byte[100];
                var stream = new System.IO.MemoryStream(bytes);
                var binaryReader = new System.IO.BinaryReader(stream);

                var tmp = new TimeDuration();
                while (r.Read())
                {
                    if (r.IsDBNull(0) == false)
                    {
                        r.GetBytes(0, 0, bytes, 0, bytes.Length);

                        // Rewinds the stream to the start of the buffer; without it, Read would
                        // continue from where the previous row's read stopped.
                        stream.Position = 0;
                        tmp.Read(binaryReader);

                        Console.WriteLine(tmp);
                    }
                }
                binaryReader.Close();
            }

            System.Console.WriteLine("}}}}}}}}}");

            using (var con = new SqlConnection("server=localhost;database=test1;integrated security=true"))
            using (var cmd = new SqlCommand("select Duration from Durations", con))
            {
                con.Open();

                var r = cmd.ExecuteReader();
                var bytes = new byte[100];
                var stream = new System.IO.MemoryStream(bytes);
                var binaryReader = new System.IO.BinaryReader(stream);

                var tmp = new TimeDuration();
                while (r.Read())
                {
                    if (r.IsDBNull(0) == false)
                    {
                        // This cast works only because the reader returns the column value as a
                        // TimeDuration object; the byte-level read below prints the same row a
                        // second way.
                        var d = (TimeDuration)r[0];
                        Console.WriteLine(d.ToString());

                        var ts = (TimeSpan)d;
                        Console.WriteLine(ts);

                        r.GetBytes(0, 0, bytes, 0, bytes.Length);

                        stream.Position = 0;
                        tmp.Read(binaryReader);

                        Console.WriteLine(tmp);
                    }
                }
                binaryReader.Close();


                Console.WriteLine("~~~~~~~~~~~~~~~~~");

                // "5.6:7:8" parses as 5 days, 6 hours, 7 minutes and 8 seconds, and "1" as one
                // day; their sum is printed as both TimeDuration and TimeSpan.
                var dtmp = (TimeDuration)TimeSpan.Parse("5.6:7:8");
                Console.WriteLine(dtmp);

                var sum = (TimeDuration)(dtmp + TimeSpan.Parse("1"));
                Console.WriteLine(sum);
                
                var sumSpan = (TimeSpan)sum;
                Console.WriteLine(sumSpan);
            }


            System.Console.WriteLine("[~~~~~~~~~~~~~~~~~~~~~~~");
            using (var con = new SqlConnection("server=localhost;database=test1;integrated security=true"))
            using (var cmd = new SqlCommand("select Duration from Durations", con))
            {
                con.Open();

                var r = cmd.ExecuteReader();
                while (r.Read())
                {
                    if (r.IsDBNull(0) == false)
                    {
                        var d = (TimeDuration)r[0];
                        Console.WriteLine(d.ToString());
                    }
                }
            }



        }
    }
}
