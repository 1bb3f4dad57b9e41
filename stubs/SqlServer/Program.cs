// Stand-in for SQL Server, not SQL Server: a small TDS server on 127.0.0.1 that keeps each
// database named at login as one SQLite file and runs on it what the client sends. It answers
// only what the migration program's System.Data.SqlClient (Mono's, under Dapper) sends and reads:
// PRELOGIN without TLS, LOGIN7, SQL batches and sp_executesql calls. No transactions, no attention.
// Usage: SqlServer [port, default 1433] [folder for the databases, default ./data]
using System.Buffers.Binary;
using System.Net;
using System.Net.Sockets;
using System.Numerics;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

int port = args.Length > 0 ? int.Parse(args[0]) : 1433;
string folder = Path.GetFullPath(args.Length > 1 ? args[1] : "data");
Directory.CreateDirectory(folder);
var listener = new TcpListener(IPAddress.Loopback, port);
listener.Start();
Console.WriteLine($"SQL Server stand-in on 127.0.0.1:{port}, databases in {folder}");
while (true)
{
    var client = listener.AcceptTcpClient();
    new Thread(() => new Session(client, folder).Run()) { IsBackground = true }.Start();
}

class Session
{
    // Statements of all sessions run one at a time, so that no SQLite file is ever busy.
    static readonly object Gate = new object();
    static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
    readonly TcpClient client;
    readonly NetworkStream stream;
    readonly string folder;
    SqliteConnection db;
    int packetSize = 4096;

    public Session(TcpClient client, string folder)
    {
        this.client = client;
        stream = client.GetStream();
        this.folder = folder;
    }

    public void Run()
    {
        try
        {
            while (true)
            {
                var (type, data) = ReadMessage();
                if (data == null) return;
                switch (type)
                {
                    case 0x12: Send(Prelogin()); break;
                    case 0x10: Send(Login(data)); break;
                    case 0x01: Send(Execute(Encoding.Unicode.GetString(data, HeadersLength(data), data.Length - HeadersLength(data)), new List<(string, object)>())); break;
                    case 0x03: Send(Rpc(data)); break;
                }
            }
        }
        catch (IOException) { }
        finally
        {
            db?.Dispose();
            client.Dispose();
        }
    }

    // A request is gathered from its packets until the one whose status has bit 0x01 set.
    (byte, byte[]) ReadMessage()
    {
        var message = new MemoryStream();
        var header = new byte[8];
        while (true)
        {
            if (!ReadExactly(header)) return (0, null);
            var body = new byte[BinaryPrimitives.ReadUInt16BigEndian(header.AsSpan(2)) - 8];
            if (!ReadExactly(body)) return (0, null);
            message.Write(body);
            if ((header[1] & 0x01) != 0) return (header[0], message.ToArray());
        }
    }

    bool ReadExactly(byte[] buffer)
    {
        int read = 0;
        while (read < buffer.Length)
        {
            int n = stream.Read(buffer, read, buffer.Length - read);
            if (n == 0) return false;
            read += n;
        }
        return true;
    }

    void Send(byte[] payload)
    {
        int room = packetSize - 8;
        byte id = 1;
        for (int offset = 0; ; offset += room)
        {
            int length = Math.Min(room, payload.Length - offset);
            bool last = offset + length >= payload.Length;
            var packet = new byte[length + 8];
            packet[0] = 0x04;
            packet[1] = (byte)(last ? 0x01 : 0x00);
            BinaryPrimitives.WriteUInt16BigEndian(packet.AsSpan(2), (ushort)packet.Length);
            packet[6] = id++;
            Array.Copy(payload, offset, packet, 8, length);
            stream.Write(packet);
            if (last) break;
        }
    }

    static int HeadersLength(byte[] data) => BinaryPrimitives.ReadInt32LittleEndian(data);

    static byte[] Prelogin()
    {
        // VERSION at 11 (6 bytes), ENCRYPTION at 17 (1 byte: 0x02, not supported), terminator.
        return new byte[] { 0x00, 0, 11, 0, 6, 0x01, 0, 17, 0, 1, 0xFF, 16, 0, 0, 0, 0, 0, 0x02 };
    }

    byte[] Login(byte[] data)
    {
        // The user name and password in LOGIN7 are never read. A database file is opened, or
        // created, for any name given. SQL Server would refuse a wrong password or a database that
        // does not exist, but here every login succeeds.
        packetSize = BinaryPrimitives.ReadInt32LittleEndian(data.AsSpan(8));
        int offset = BinaryPrimitives.ReadUInt16LittleEndian(data.AsSpan(68));
        int length = BinaryPrimitives.ReadUInt16LittleEndian(data.AsSpan(70));
        string name = Encoding.Unicode.GetString(data, offset, length * 2);
        db = new SqliteConnection($"Data Source={Path.Combine(folder, name + ".db")}");
        db.Open();

        var w = new BinaryWriter(new MemoryStream());
        w.Write((byte)0xE3); // ENVCHANGE: collation
        w.Write((ushort)8);
        w.Write((byte)7);
        w.Write((byte)5);
        w.Write(Collation);
        w.Write((byte)0);
        string program = "stand-in";
        w.Write((byte)0xAD); // LOGINACK
        w.Write((ushort)(1 + 4 + 1 + program.Length * 2 + 4));
        w.Write((byte)1);
        w.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 });
        w.Write((byte)program.Length);
        w.Write(Encoding.Unicode.GetBytes(program));
        w.Write(new byte[] { 15, 0, 0, 0 });
        Done(w, 0, 0, 0);
        return ((MemoryStream)w.BaseStream).ToArray();
    }

    // sp_executesql: the statement, the parameter declarations, then the parameters themselves.
    byte[] Rpc(byte[] data)
    {
        // The procedure name or ID at the start of the request is read past and never compared.
        // Every RPC is therefore run as sp_executesql, with the first parameter as the statement
        // and the second, the declarations, dropped. SQL Server, by contrast, runs the procedure
        // the request names.
        var r = new BinaryReader(new MemoryStream(data));
        r.BaseStream.Position = HeadersLength(data);
        if (r.ReadUInt16() == 0xFFFF) r.ReadUInt16();
        r.ReadUInt16();
        var parameters = new List<(string, object)>();
        while (r.BaseStream.Position < r.BaseStream.Length)
        {
            string name = Encoding.Unicode.GetString(r.ReadBytes(r.ReadByte() * 2));
            r.ReadByte();
            parameters.Add((name, ReadValue(r)));
        }
        return Execute((string)parameters[0].Item2, parameters.Skip(2).ToList());
    }

    static object ReadValue(BinaryReader r)
    {
        byte type = r.ReadByte();
        switch (type)
        {
            case 0x26: // INTN
            case 0x68: // BITN
            case 0x6D: // FLTN
                {
                    r.ReadByte();
                    int length = r.ReadByte();
                    if (length == 0) return null;
                    var bytes = r.ReadBytes(length);
                    if (type == 0x68) return bytes[0] != 0;
                    if (type == 0x6D) return length == 8 ? BitConverter.ToDouble(bytes) : BitConverter.ToSingle(bytes);
                    return length switch { 1 => bytes[0], 2 => BitConverter.ToInt16(bytes), 4 => BitConverter.ToInt32(bytes), _ => BitConverter.ToInt64(bytes) };
                }
            case 0xE7: // NVARCHAR
            case 0xEF: // NCHAR
                {
                    int max = r.ReadUInt16();
                    r.ReadBytes(5);
                    var bytes = max == 0xFFFF ? ReadPlp(r) : ReadShort(r);
                    return bytes == null ? null : Encoding.Unicode.GetString(bytes);
                }
            case 0x63: // NTEXT
                {
                    r.ReadInt32();
                    r.ReadBytes(5);
                    int length = r.ReadInt32();
                    return length == -1 ? null : Encoding.Unicode.GetString(r.ReadBytes(length));
                }
            case 0xA5: // BIGVARBINARY
                return r.ReadUInt16() == 0xFFFF ? ReadPlp(r) : ReadShort(r);
            default:
                throw new NotSupportedException($"parameter type 0x{type:X2}");
        }
    }

    static byte[] ReadShort(BinaryReader r)
    {
        int length = r.ReadUInt16();
        return length == 0xFFFF ? null : r.ReadBytes(length);
    }

    static byte[] ReadPlp(BinaryReader r)
    {
        if (r.ReadUInt64() == ulong.MaxValue) return null;
        var value = new MemoryStream();
        for (int chunk = r.ReadInt32(); chunk != 0; chunk = r.ReadInt32())
            value.Write(r.ReadBytes(chunk));
        return value.ToArray();
    }

    byte[] Execute(string sql, List<(string Name, object Value)> parameters)
    {
        var w = new BinaryWriter(new MemoryStream());
        var statements = Split(Translate(sql));
        // Statements from all sessions queue on this one lock, whereas SQL Server runs sessions
        // side by side. Blocking, deadlocks and timing seen here therefore say nothing of a real
        // server.
        lock (Gate)
        {
            for (int i = 0; i < statements.Count; i++)
            {
                ushort more = (ushort)(i < statements.Count - 1 ? 0x01 : 0x00);
                try
                {
                    using var command = db.CreateCommand();
                    command.CommandText = statements[i];
                    foreach (var p in parameters)
                        command.Parameters.AddWithValue(p.Name, p.Value ?? DBNull.Value);
                    using var reader = command.ExecuteReader();
                    if (reader.FieldCount > 0)
                        Done(w, (ushort)(0x10 | more), 0xC1, WriteResult(w, reader));
                    else
                        Done(w, (ushort)(0x10 | more), CommandCode(statements[i]), Math.Max(reader.RecordsAffected, 0));
                }
                catch (Exception ex) when (ex is SqliteException || ex is InvalidOperationException || ex is FormatException)
                {
                    Error(w, ex.Message);
                    Done(w, 0x02, 0, 0);
                    break;
                }
            }
        }
        return ((MemoryStream)w.BaseStream).ToArray();
    }

    static ushort CommandCode(string statement)
    {
        string verb = statement.TrimStart().Split(' ', '\t', '\r', '\n', '(')[0].ToLowerInvariant();
        return verb switch { "insert" => 0xC3, "update" => 0xC5, "delete" => 0xC4, "select" => 0xC1, _ => 0 };
    }

    // What the program's T-SQL spells otherwise in SQLite: the dbo schema, SCOPE_IDENTITY(), and
    // the strings 'True' and 'False', which SQL Server takes as 1 and 0 for BIT columns.
    static string Translate(string sql)
    {
        // The 'True' and 'False' rewrite below covers every quoted literal, not only those bound
        // for BIT columns. A text value 'True' is therefore stored as 1 here, where SQL Server
        // would keep the string as written.
        sql = Regex.Replace(sql, @"\[dbo\]\.|\bdbo\.", "", RegexOptions.IgnoreCase);
        sql = Regex.Replace(sql, @"\bSCOPE_IDENTITY\(\)", "last_insert_rowid()", RegexOptions.IgnoreCase);
        return Regex.Replace(sql, @"'(?:[^']|'')*'", m =>
            m.Value.Equals("'True'", StringComparison.OrdinalIgnoreCase) ? "1" :
            m.Value.Equals("'False'", StringComparison.OrdinalIgnoreCase) ? "0" : m.Value);
    }

    // Splits a batch at the semicolons that stand outside strings, brackets and comments.
    static List<string> Split(string sql)
    {
        var statements = new List<string>();
        int start = 0;
        for (int i = 0; i < sql.Length; i++)
        {
            char c = sql[i];
            if (c == '\'' || c == '"' || c == '[')
            {
                char close = c == '[' ? ']' : c;
                i = sql.IndexOf(close, i + 1);
                if (i < 0) break;
            }
            else if (c == '-' && i + 1 < sql.Length && sql[i + 1] == '-')
            {
                i = sql.IndexOf('\n', i);
                if (i < 0) break;
            }
            else if (c == ';')
            {
                statements.Add(sql.Substring(start, i - start));
                start = i + 1;
            }
        }
        statements.Add(sql.Substring(start));
        return statements.Where(s => Regex.IsMatch(s, @"^\s*[^\s-]|\n\s*[^\s-]")).ToList();
    }

    // Column types: INTN, FLTN, BITN, DECIMALN, DATETIME2N, NVARCHAR or BIGVARBINARY, from the
    // declared SQLite type where there is one, else from the values; all-null goes as NVARCHAR.
    static long WriteResult(BinaryWriter w, SqliteDataReader reader)
    {
        int count = reader.FieldCount;
        var declared = new string[count];
        for (int c = 0; c < count; c++)
            declared[c] = Declared(reader, c);
        var rows = new List<object[]>();
        while (reader.Read())
        {
            var row = new object[count];
            reader.GetValues(row);
            rows.Add(row);
        }

        var kinds = new char[count];
        var sizes = new int[count];
        w.Write((byte)0x81);
        w.Write((ushort)count);
        // Result column types come from SQLite's declared type and from the values returned, not
        // from a table schema as in SQL Server. One column can therefore arrive with a different
        // type from one query to the next. For example, an INT column holding only values within
        // int range goes out as a 4-byte INTN, and one holding any larger value goes out as an
        // 8-byte INTN.
        for (int c = 0; c < count; c++)
        {
            var values = rows.Select(row => row[c]).Where(v => v is not DBNull).ToList();
            kinds[c] = Kind(declared[c], values);
            w.Write(0);
            w.Write((ushort)0x0001);
            switch (kinds[c])
            {
                case 'i':
                    sizes[c] = values.All(v => (long)v >= int.MinValue && (long)v <= int.MaxValue) ? 4 : 8;
                    w.Write((byte)0x26); w.Write((byte)sizes[c]);
                    break;
                case 'f': w.Write((byte)0x6D); w.Write((byte)8); break;
                case 'b': w.Write((byte)0x68); w.Write((byte)1); break;
                case 'd':
                    sizes[c] = values.Select(v => (decimal.GetBits(ToDecimal(v))[3] >> 16) & 0xFF).DefaultIfEmpty(0).Max();
                    // Precision is always reported as 38 and the scale is the largest scale among
                    // the values. A table's declared DECIMAL(p,s) is never passed on, unlike in
                    // SQL Server.
                    w.Write((byte)0x6A); w.Write((byte)17); w.Write((byte)38); w.Write((byte)sizes[c]);
                    break;
                case 't': w.Write((byte)0x2A); w.Write((byte)7); break;
                case 'x': w.Write((byte)0xA5); w.Write((ushort)0xFFFF); break;
                default:
                    sizes[c] = values.Any(v => Text(v).Length > 4000) ? 0xFFFF : 8000;
                    w.Write((byte)0xE7); w.Write((ushort)sizes[c]); w.Write(Collation);
                    break;
            }
            string name = reader.GetName(c);
            // Names longer than 128 characters are cut to 128 so that their length fits the
            // one-byte count that follows.
            if (name.Length > 128) name = name.Substring(0, 128);
            w.Write((byte)name.Length);
            w.Write(Encoding.Unicode.GetBytes(name));
        }

        foreach (var row in rows)
        {
            w.Write((byte)0xD1);
            for (int c = 0; c < count; c++)
                WriteValue(w, kinds[c], sizes[c], row[c] is DBNull ? null : row[c]);
        }
        return rows.Count;
    }

    static string Declared(SqliteDataReader reader, int column)
    {
        try { return reader.GetDataTypeName(column).ToUpperInvariant(); }
        catch (InvalidOperationException) { return ""; }
    }

    // SQLite reports a column without a declared type by its first value, and a null as BLOB: such
    // columns, and values that do not fit the declared type, are typed by all their values.
    static char Kind(string declared, List<object> values)
    {
        char kind =
            declared.Contains("BIT") || declared.Contains("BOOL") ? 'b' :
            declared.Contains("DEC") || declared.Contains("NUMERIC") || declared.Contains("MONEY") ? 'd' :
            declared.Contains("DATE") || declared.Contains("TIME") ? 't' :
            declared.Contains("INT") ? 'i' :
            declared.Contains("REAL") || declared.Contains("FLOA") || declared.Contains("DOUB") ? 'f' :
            declared.Contains("CHAR") || declared.Contains("TEXT") || declared.Contains("CLOB") ? 's' :
            declared.Contains("BINARY") ? 'x' : ' ';
        if (kind != ' ' && values.All(v => Fits(kind, v))) return kind;
        return values.Count == 0 ? 's' :
            values.All(v => v is long) ? 'i' :
            values.All(v => v is long || v is double) ? 'f' :
            values.All(v => v is byte[]) ? 'x' : 's';
    }

    static bool Fits(char kind, object v)
    {
        try
        {
            switch (kind)
            {
                case 'i': return v is long;
                case 'f': return v is long || v is double;
                case 'b': ToBit(v); return true;
                case 'd': ToDecimal(v); return true;
                case 't': ToDate(v); return true;
                case 'x': return v is byte[];
                default: return true;
            }
        }
        catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException)
        {
            return false;
        }
    }

    static bool ToBit(object v) => v is string s ? s == "1" || s != "0" && bool.Parse(s) : Convert.ToDouble(v) != 0;

    static decimal ToDecimal(object v) => Convert.ToDecimal(v, System.Globalization.CultureInfo.InvariantCulture);

    static DateTime ToDate(object v) => v is string s ? DateTime.Parse(s, System.Globalization.CultureInfo.InvariantCulture) : throw new FormatException();

    static string Text(object v) => v is byte[] bytes ? Convert.ToBase64String(bytes) : Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture);

    static void WriteValue(BinaryWriter w, char kind, int size, object v)
    {
        switch (kind)
        {
            case 'i':
                if (v == null) { w.Write((byte)0); break; }
                w.Write((byte)size);
                if (size == 4) w.Write((int)(long)v); else w.Write((long)v);
                break;
            case 'f':
                if (v == null) { w.Write((byte)0); break; }
                w.Write((byte)8); w.Write(Convert.ToDouble(v, System.Globalization.CultureInfo.InvariantCulture));
                break;
            case 'b':
                if (v == null) { w.Write((byte)0); break; }
                w.Write((byte)1); w.Write((byte)(ToBit(v) ? 1 : 0));
                break;
            case 'd':
                {
                    if (v == null) { w.Write((byte)0); break; }
                    decimal d = ToDecimal(v);
                    int[] bits = decimal.GetBits(d);
                    var magnitude = new BigInteger((uint)bits[0]) | new BigInteger((uint)bits[1]) << 32 | new BigInteger((uint)bits[2]) << 64;
                    magnitude *= BigInteger.Pow(10, size - ((bits[3] >> 16) & 0xFF));
                    var bytes = new byte[16];
                    magnitude.TryWriteBytes(bytes, out _, isUnsigned: true);
                    w.Write((byte)17); w.Write((byte)(d < 0 ? 0 : 1)); w.Write(bytes);
                    break;
                }
            case 't':
                {
                    if (v == null) { w.Write((byte)0); break; }
                    DateTime t = ToDate(v);
                    w.Write((byte)8);
                    w.Write(BitConverter.GetBytes(t.TimeOfDay.Ticks), 0, 5);
                    w.Write(BitConverter.GetBytes((t.Date - DateTime.MinValue).Days), 0, 3);
                    break;
                }
            case 'x':
                WritePlp(w, (byte[])v);
                break;
            default:
                {
                    var bytes = v == null ? null : Encoding.Unicode.GetBytes(Text(v));
                    if (size == 0xFFFF) WritePlp(w, bytes);
                    else if (bytes == null) w.Write((ushort)0xFFFF);
                    else { w.Write((ushort)bytes.Length); w.Write(bytes); }
                    break;
                }
        }
    }

    static void WritePlp(BinaryWriter w, byte[] bytes)
    {
        if (bytes == null) { w.Write(ulong.MaxValue); return; }
        w.Write((ulong)bytes.Length);
        if (bytes.Length > 0) { w.Write(bytes.Length); w.Write(bytes); }
        w.Write(0);
    }

    static void Done(BinaryWriter w, ushort status, ushort command, long count)
    {
        w.Write((byte)0xFD);
        w.Write(status);
        w.Write(command);
        w.Write(count);
    }

    static void Error(BinaryWriter w, string message)
    {
        string server = "stand-in";
        w.Write((byte)0xAA);
        w.Write((ushort)(4 + 1 + 1 + 2 + message.Length * 2 + 1 + server.Length * 2 + 1 + 4));
        // Every error reaches the client as number 50000, state 1, severity 16, carrying the
        // SQLite message text. SQL Server sends its own error numbers, so code that branches on
        // SqlException.Number sees only 50000 here.
        w.Write(50000);
        w.Write((byte)1);
        w.Write((byte)16);
        w.Write((ushort)message.Length);
        w.Write(Encoding.Unicode.GetBytes(message));
        w.Write((byte)server.Length);
        w.Write(Encoding.Unicode.GetBytes(server));
        w.Write((byte)0);
        w.Write(1);
    }
}
