// A stand-in for SQL Server, which can't be had here; not SQL Server itself. It runs a schema file
// such as DurationClient/test1.sql as SQL Server would for a user-defined type, then answers
// DurationClient's two queries over TDS on 127.0.0.1:1433. It does not check the sign-in token.
using System;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Microsoft.SqlServer.Server;

/// <summary>
/// Keeps a schema's assemblies, types, tables and functions in memory, fills them by running the
/// script once at start, then serves each TDS connection on its own thread. Unlike SQL Server,
/// nothing persists between runs, and only the two query shapes in Query are understood; any other
/// statement or query throws.
/// </summary>
class SqlServer
{
    class Table { public string Column, TypeName; public List<byte[]> Rows = new List<byte[]>(); }

    static string database;
    static readonly Dictionary<string, byte[]> assemblyImages = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);
    static readonly Dictionary<string, Assembly> assemblies = new Dictionary<string, Assembly>(StringComparer.OrdinalIgnoreCase);
    static readonly Dictionary<string, Type> types = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);
    static readonly Dictionary<string, Table> tables = new Dictionary<string, Table>(StringComparer.OrdinalIgnoreCase);
    // Function name to the name of the assembly whose content it returns.
    static readonly Dictionary<string, string> functions = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

    static void Main(string[] args)
    {
        // The database name comes from the script's file name, and the database named in the
        // connection string is ignored, unlike SQL Server.
        database = Path.GetFileNameWithoutExtension(args[0]);
        // One statement a piece: batches end at "go", and a statement starts at "create" or "insert".
        foreach (var statement in Regex.Split(File.ReadAllText(args[0]), @"^\s*(?:go\s*$|(?=create |insert ))",
            RegexOptions.Multiline | RegexOptions.IgnoreCase))
        {
            Run(Regex.Replace(statement, "--.*", "").Trim());
        }
        var listener = new TcpListener(IPAddress.Loopback, 1433);
        listener.Start();
        while (true)
        {
            var client = listener.AcceptTcpClient();
            new Thread(() => Serve(client)).Start();
        }
    }

    static Match Match(string sql, string pattern)
    {
        return Regex.Match(sql, pattern, RegexOptions.IgnoreCase | RegexOptions.Singleline);
    }

    static void Run(string sql)
    {
        Match m;
        if (sql == "")
            return;
        if ((m = Match(sql, @"^create assembly (\w+) from '([^']*)'")).Success)
        {
            assemblyImages[m.Groups[1].Value] = File.ReadAllBytes(m.Groups[2].Value);
            assemblies[m.Groups[1].Value] = Assembly.Load(assemblyImages[m.Groups[1].Value]);
        }
        else if ((m = Match(sql, @"^create type (\w+) external name (\w+)\.\[([^\]]+)\]")).Success)
            types[m.Groups[1].Value] = assemblies[m.Groups[2].Value].GetType(m.Groups[3].Value, true);
        else if ((m = Match(sql, @"^create table (\w+) \((\w+) (\w+)\)")).Success)
            tables[m.Groups[1].Value] = new Table { Column = m.Groups[2].Value, TypeName = m.Groups[3].Value };
        else if ((m = Match(sql, @"^create function ([\w.]+)\(\).* from sys\.assembly_files .* a\.name = '(\w+)'")).Success)
            functions[m.Groups[1].Value] = m.Groups[2].Value;
        else if ((m = Match(sql, @"^insert into (\w+) values (.*)")).Success)
        {
            var table = tables[m.Groups[1].Value];
            try
            {
                // Parsed in full first, so that a value that Parse refuses leaves the whole insert out.
                table.Rows.AddRange(Regex.Matches(m.Groups[2].Value, @"\('((?:[^']|'')*)'\)").Cast<Match>()
                    .Select(value => Store(types[table.TypeName], value.Groups[1].Value.Replace("''", "'"))).ToList());
            }
            catch (TargetInvocationException e)
            {
                Console.WriteLine(e.InnerException.Message);
            }
        }
        else
            throw new NotSupportedException(sql);
    }

    // What the server keeps for a text inserted into a user-defined type's column: NULL or the bytes of Write.
    static byte[] Store(Type type, string text)
    {
        var value = type.GetMethod("Parse").Invoke(null, new object[] { new SqlString(text) });
        if (((INullable)value).IsNull)
            return null;
        var stream = new MemoryStream();
        ((IBinarySerialize)value).Write(new BinaryWriter(stream));
        return stream.ToArray();
    }

    static void Serve(TcpClient client)
    {
        try
        {
            using (client)
            using (var stream = client.GetStream())
            {
                var reader = new BinaryReader(stream);
                byte type;
                byte[] message;
                while ((message = Receive(reader, out type)) != null)
                {
                    if (type == 0x12)
                        Send(stream, new byte[] { 0, 0, 11, 0, 6, 1, 0, 17, 0, 1, 0xFF, 15, 0, 7, 0xD0, 0, 0, 2 });
                    else if (type == 0x10)
                        Send(stream, Login());
                    else if (type == 0x01)
                    {
                        // The SQL text follows ALL_HEADERS, whose first 4 bytes are its length.
                        int headers = BitConverter.ToInt32(message, 0);
                        Send(stream, Query(Encoding.Unicode.GetString(message, headers, message.Length - headers)));
                    }
                    else
                        throw new NotSupportedException("TDS message type " + type);
                }
            }
        }
        catch (Exception e)
        {
            // An error is only printed here, and the connection is dropped; for a failing query
            // SQL Server would send the client an error message instead.
            Console.WriteLine(e.Message);
        }
    }

    // One client message, from its packets; null when the client has closed the connection.
    static byte[] Receive(BinaryReader reader, out byte type)
    {
        var message = new MemoryStream();
        byte[] header;
        do
        {
            header = reader.ReadBytes(8);
            if (header.Length < 8)
            {
                type = 0;
                return null;
            }
            var body = reader.ReadBytes((header[2] << 8 | header[3]) - 8);
            message.Write(body, 0, body.Length);
        } while ((header[1] & 1) == 0);
        type = header[0];
        return message.ToArray();
    }

    static void Send(Stream stream, byte[] payload)
    {
        const int PacketSize = 4096, HeaderSize = 8;
        for (int offset = 0, id = 1; ; offset += PacketSize - HeaderSize, id++)
        {
            int length = Math.Min(PacketSize - HeaderSize, payload.Length - offset);
            bool last = offset + length == payload.Length;
            stream.Write(new byte[] { 4, (byte)(last ? 1 : 0), (byte)((length + HeaderSize) >> 8),
                (byte)(length + HeaderSize), 0, 0, (byte)id, 0 }, 0, HeaderSize);
            stream.Write(payload, offset, length);
            if (last)
                return;
        }
    }

    static byte[] Login()
    {
        const string Name = "SqlServer stand-in";
        var payload = new MemoryStream();
        var w = new BinaryWriter(payload);
        w.Write((byte)0xAD);
        w.Write((short)(1 + 4 + 1 + 2 * Name.Length + 4));
        w.Write((byte)1);
        w.Write(new byte[] { 0x74, 0, 0, 4 });
        WriteBVarchar(w, Name);
        w.Write(new byte[] { 15, 0, 7, 0xD0 });
        w.Write((byte)0xE3);
        w.Write((short)19);
        w.Write((byte)4);
        WriteBVarchar(w, "4096");
        WriteBVarchar(w, "4096");
        WriteDone(w, 0, 0, 0);
        return payload.ToArray();
    }

    static byte[] Query(string sql)
    {
        var payload = new MemoryStream();
        var w = new BinaryWriter(payload);
        List<byte[]> rows;
        Match m;
        // COLMETADATA of one nullable column.
        w.Write((byte)0x81);
        w.Write((short)1);
        w.Write(0);
        w.Write((short)0x21);
        if ((m = Match(sql, @"^\s*select (\w+) from (\w+)\s*$")).Success)
        {
            var table = tables[m.Groups[2].Value];
            var type = types[table.TypeName];
            w.Write((byte)0xF0);
            w.Write((short)type.GetCustomAttribute<SqlUserDefinedTypeAttribute>().MaxByteSize);
            WriteBVarchar(w, database);
            WriteBVarchar(w, "dbo");
            WriteBVarchar(w, table.TypeName);
            w.Write((short)type.AssemblyQualifiedName.Length);
            w.Write(Encoding.Unicode.GetBytes(type.AssemblyQualifiedName));
            WriteBVarchar(w, table.Column);
            rows = table.Rows;
        }
        else if ((m = Match(sql, @"^\s*select ([\w.]+)\(\)\s*$")).Success)
        {
            w.Write((byte)0xA5);
            w.Write((short)-1);
            WriteBVarchar(w, "");
            // The function's SQL body is never run; the assembly image stored by create assembly
            // is returned directly.
            rows = new List<byte[]> { assemblyImages[functions[m.Groups[1].Value]] };
        }
        else
            throw new NotSupportedException(sql);
        foreach (var row in rows)
        {
            w.Write((byte)0xD1);
            if (row == null)
                w.Write(-1L);
            else
            {
                w.Write((long)row.Length);
                w.Write(row.Length);
                w.Write(row);
                w.Write(0);
            }
        }
        WriteDone(w, 0x10, 0xC1, rows.Count);
        return payload.ToArray();
    }

    static void WriteBVarchar(BinaryWriter w, string text)
    {
        w.Write((byte)text.Length);
        w.Write(Encoding.Unicode.GetBytes(text));
    }

    static void WriteDone(BinaryWriter w, short status, short command, long count)
    {
        w.Write((byte)0xFD);
        w.Write(status);
        w.Write(command);
        w.Write(count);
    }
}
