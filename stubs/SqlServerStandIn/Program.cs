// Stand-in for SQL Server, which can't be had on these machines: a console program that listens on
// 127.0.0.1 at the port its first argument names and speaks TDS 7.4 as the managed SqlClient
// expects (PRELOGIN answered with encryption not supported, LOGIN7 with LOGINACK and DONE, SQL
// batches, attention). Each statement of a batch runs on SQLite, over the database file of the
// second argument, and comes back as result sets, rows and row counts. SET STATISTICS IO and TIME
// switch on INFO messages in SQL Server's wording, with figures measured from each run: a table's
// scan count is the plan's steps on it, its logical reads the pages of the table or index those
// steps use (from dbstat), and the times a stopwatch and the thread's CPU clock.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Mono.Data.Sqlite;

namespace SqlServerStandIn
{
    static class Program
    {
        static void Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: SqlServerStandIn.exe PORT DATABASE_FILE");
                Environment.Exit(2);
            }
            TcpListener listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
            listener.Start();
            Console.WriteLine("listening on 127.0.0.1:" + args[0]);
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                Session session = new Session(client, args[1]);
                new Thread(session.Run) { IsBackground = true }.Start();
            }
        }
    }

    class Session
    {
        const int PACKET_SIZE = 4096;
        const byte TABULAR_RESULT = 0x04, SQL_BATCH = 0x01, LOGIN7 = 0x10, PRELOGIN = 0x12, ATTENTION = 0x06;
        const ushort DONE_MORE = 0x01, DONE_ERROR = 0x02, DONE_COUNT = 0x10, DONE_ATTN = 0x20;
        static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
        static readonly Regex Statistics = new Regex(@"^SET\s+STATISTICS\s+(IO|TIME)\s+(ON|OFF)$", RegexOptions.IgnoreCase);
        static readonly Regex PlanStep = new Regex(@"^(?:SCAN|SEARCH) (\w+)(?:.*INDEX (\w+))?");

        readonly TcpClient client;
        readonly NetworkStream stream;
        readonly SqliteConnection database;
        bool statisticsIo, statisticsTime;

        public Session(TcpClient client, string databaseFile)
        {
            this.client = client;
            stream = client.GetStream();
            database = new SqliteConnection("Data Source=" + databaseFile);
        }

        public void Run()
        {
            try
            {
                database.Open();
                new SqliteCommand("PRAGMA busy_timeout = 30000", database).ExecuteNonQuery();
                byte type, status;
                byte[] message;
                while ((message = ReadMessage(out type, out status)) != null)
                {
                    // A connection reused from the client's pool starts again with its defaults.
                    if ((status & 0x08) != 0)
                        statisticsIo = statisticsTime = false;
                    // Only SQL batches run here. SqlClient sends commands with parameters as RPC
                    // requests, which SQL Server runs and this stub answers with an error.
                    if (type == PRELOGIN)
                        Send(PreLoginResponse());
                    else if (type == LOGIN7)
                        Send(LoginResponse());
                    else if (type == SQL_BATCH)
                        Send(RunBatch(message));
                    else if (type == ATTENTION)
                        Send(Done(new Tokens(), DONE_ATTN, 0, 0));
                    else
                        Send(Done(Error(new Tokens(), "The stand-in takes SQL batches only."), DONE_ERROR, 0, 0));
                }
            }
            catch (IOException)
            {
            }
            finally
            {
                database.Close();
                client.Close();
            }
        }

        byte[] ReadMessage(out byte type, out byte status)
        {
            MemoryStream message = new MemoryStream();
            type = status = 0;
            do
            {
                byte[] header = ReadExactly(8);
                if (header == null)
                    return null;
                type = header[0];
                status = header[1];
                byte[] body = ReadExactly(((header[2] << 8) | header[3]) - 8);
                if (body == null)
                    return null;
                message.Write(body, 0, body.Length);
            } while ((status & 0x01) == 0);
            return message.ToArray();
        }

        byte[] ReadExactly(int count)
        {
            byte[] buffer = new byte[count];
            for (int read = 0, n; read < count; read += n)
                if ((n = stream.Read(buffer, read, count - read)) == 0)
                    return null;
            return buffer;
        }

        void Send(Tokens tokens)
        {
            byte[] data = tokens.ToArray();
            int offset = 0;
            do
            {
                int length = Math.Min(PACKET_SIZE - 8, data.Length - offset);
                bool last = offset + length == data.Length;
                byte[] header = { TABULAR_RESULT, (byte)(last ? 1 : 0), (byte)((length + 8) >> 8), (byte)(length + 8), 0, 0, 1, 0 };
                stream.Write(header, 0, 8);
                stream.Write(data, offset, length);
                offset += length;
            } while (offset < data.Length);
        }

        static Tokens PreLoginResponse()
        {
            // VERSION 11.0, ENCRYPTION not supported, INSTOPT, THREADID (empty), MARS off.
            byte[][] options = { new byte[] { 11, 0, 0, 0, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, new byte[0], new byte[] { 0 } };
            Tokens tokens = new Tokens();
            int offset = options.Length * 5 + 1;
            for (int i = 0; i < options.Length; i++)
            {
                tokens.Byte((byte)i).Byte((byte)(offset >> 8)).Byte((byte)offset).Byte(0).Byte((byte)options[i].Length);
                offset += options[i].Length;
            }
            tokens.Byte(0xFF);
            foreach (byte[] option in options)
                tokens.Bytes(option);
            return tokens;
        }

        /// <summary>
        /// Every LOGIN7 gets a LOGINACK whatever its user name and password, where SQL Server
        /// checks them.
        /// </summary>
        static Tokens LoginResponse()
        {
            Tokens tokens = new Tokens();
            EnvChange(tokens, 1, "master");
            tokens.Byte(0xE3).UShort(8).Byte(7).Byte(5).Bytes(Collation).Byte(0);
            EnvChange(tokens, 4, PACKET_SIZE.ToString());
            string name = "SQL Server stand-in";
            tokens.Byte(0xAD).UShort(1 + 4 + 1 + name.Length * 2 + 4).Byte(1).Bytes(new byte[] { 0x74, 0, 0, 4 })
                .BVarChar(name).Bytes(new byte[] { 11, 0, 0, 0 });
            return Done(tokens, 0, 0, 0);
        }

        static void EnvChange(Tokens tokens, byte type, string value)
        {
            tokens.Byte(0xE3).UShort(1 + 1 + value.Length * 2 + 1).Byte(type).BVarChar(value).Byte(0);
        }

        static Tokens Done(Tokens tokens, ushort status, ushort command, long rows)
        {
            return tokens.Byte(0xFD).UShort(status).UShort(command).Long(rows);
        }

        static Tokens Info(Tokens tokens, byte token, int number, byte severity, string text)
        {
            int length = 4 + 1 + 1 + 2 + text.Length * 2 + 1 + 2 * "STANDIN".Length + 1 + 4;
            return tokens.Byte(token).UShort(length).Int(number).Byte(1).Byte(severity)
                .UShort(text.Length).Bytes(Encoding.Unicode.GetBytes(text)).BVarChar("STANDIN").BVarChar("").Int(1);
        }

        static Tokens Error(Tokens tokens, string text)
        {
            // Every error, whatever SQLite reported, comes back as number 50000 at severity 16,
            // where SQL Server gives each kind of error its own number.
            return Info(tokens, 0xAA, 50000, 16, text);
        }

        Tokens RunBatch(byte[] message)
        {
            // The batch text follows the ALL_HEADERS block, whose first four bytes give its length.
            int headers = BitConverter.ToInt32(message, 0);
            string batch = Encoding.Unicode.GetString(message, headers, message.Length - headers);
            List<string> statements = Split(batch);
            Tokens tokens = new Tokens();
            for (int i = 0; i < statements.Count; i++)
            {
                ushort more = i < statements.Count - 1 ? DONE_MORE : (ushort)0;
                Match set = Statistics.Match(statements[i]);
                if (set.Success)
                {
                    bool on = set.Groups[2].Value.ToUpperInvariant() == "ON";
                    if (set.Groups[1].Value.ToUpperInvariant() == "IO")
                        statisticsIo = on;
                    else
                        statisticsTime = on;
                    Done(tokens, more, 0, 0);
                    continue;
                }
                try
                {
                    RunStatement(statements[i], tokens, more);
                }
                catch (SqliteException e)
                {
                    Done(Error(tokens, e.Message), (ushort)(more | DONE_ERROR), 0, 0);
                }
            }
            if (statements.Count == 0)
                Done(tokens, 0, 0, 0);
            return tokens;
        }

        void RunStatement(string sql, Tokens tokens, ushort more)
        {
            Dictionary<string, int[]> reads = statisticsIo ? PlanReads(sql) : null;
            Stopwatch elapsed = Stopwatch.StartNew();
            long cpuStart = ThreadCpuTime();
            List<object[]> rows = new List<object[]>();
            string[] names;
            int affected;
            using (SqliteCommand command = new SqliteCommand(sql, database))
            using (SqliteDataReader reader = command.ExecuteReader())
            {
                names = new string[reader.FieldCount];
                for (int i = 0; i < names.Length; i++)
                    names[i] = reader.GetName(i);
                while (reader.Read())
                {
                    object[] row = new object[names.Length];
                    reader.GetValues(row);
                    rows.Add(row);
                }
                affected = reader.RecordsAffected;
            }
            long cpu = (ThreadCpuTime() - cpuStart) / 1000000;
            long ms = elapsed.ElapsedMilliseconds;

            if (names.Length > 0)
                WriteRows(tokens, names, rows);
            // Physical, read-ahead and lob figures are always 0 in this stub, where SQL Server
            // reports what it measured.
            if (reads != null)
                foreach (KeyValuePair<string, int[]> table in reads)
                    Info(tokens, 0xAB, 3615, 0, string.Format("Table '{0}'. Scan count {1}, logical reads {2}, physical reads 0, read-ahead reads 0, lob logical reads 0, lob physical reads 0, lob read-ahead reads 0.",
                        table.Key, table.Value[0], table.Value[1]));
            if (statisticsTime)
                Info(tokens, 0xAB, 3612, 0, string.Format("\n SQL Server Execution Times:\n   CPU time = {0} ms,  elapsed time = {1} ms.", cpu, ms));
            if (names.Length > 0)
                Done(tokens, (ushort)(more | DONE_COUNT), 0xC1, rows.Count);
            else
                Done(tokens, (ushort)(more | (affected >= 0 ? DONE_COUNT : 0)), 0, Math.Max(affected, 0));
        }

        /// <summary>
        /// For each table the statement's plan reads: the number of plan steps on it, and the pages
        /// of the table or index that those steps go through.
        /// </summary>
        Dictionary<string, int[]> PlanReads(string sql)
        {
            Dictionary<string, int[]> reads = new Dictionary<string, int[]>();
            List<string[]> steps = new List<string[]>();
            using (SqliteCommand plan = new SqliteCommand("EXPLAIN QUERY PLAN " + sql, database))
            using (SqliteDataReader reader = plan.ExecuteReader())
                while (reader.Read())
                {
                    Match step = PlanStep.Match(reader.GetString(3));
                    if (step.Success)
                        steps.Add(new[] { step.Groups[1].Value, step.Groups[2].Value });
                }
            foreach (string[] step in steps)
            {
                string table = TableOf(step[0], sql);
                if (table == null)
                    continue;
                int[] figures;
                if (!reads.TryGetValue(table, out figures))
                    reads[table] = figures = new int[2];
                figures[0]++;
                figures[1] += Pages(step[1] != "" ? step[1] : table);
            }
            return reads;
        }

        string TableOf(string name, string sql)
        {
            if (Pages(name) > 0)
                return name;
            // The plan names a table by its alias.
            Match alias = Regex.Match(sql, @"(\w+)\s+(?:AS\s+)?" + name + @"\b", RegexOptions.IgnoreCase);
            return alias.Success && Pages(alias.Groups[1].Value) > 0 ? alias.Groups[1].Value : null;
        }

        int Pages(string name)
        {
            using (SqliteCommand pages = new SqliteCommand("SELECT count(*) FROM dbstat WHERE name = @name", database))
            {
                pages.Parameters.AddWithValue("@name", name);
                return Convert.ToInt32(pages.ExecuteScalar());
            }
        }

        static void WriteRows(Tokens tokens, string[] names, List<object[]> rows)
        {
            // A column's type is taken from its values: integers, reals, bytes, or text.
            byte[] types = new byte[names.Length];
            for (int i = 0; i < names.Length; i++)
            {
                types[i] = 0x26;
                foreach (object[] row in rows)
                    if (row[i] is byte[])
                        types[i] = 0xA5;
                    else if (row[i] is double && types[i] == 0x26)
                        types[i] = 0x6D;
                    else if (!(row[i] is long || row[i] is double || row[i] is DBNull))
                        types[i] = 0xE7;
            }
            tokens.Byte(0x81).UShort(names.Length);
            for (int i = 0; i < names.Length; i++)
            {
                tokens.Int(0).UShort(1).Byte(types[i]);
                if (types[i] == 0x26 || types[i] == 0x6D)
                    tokens.Byte(8);
                else
                    tokens.UShort(8000);
                if (types[i] == 0xE7)
                    tokens.Bytes(Collation);
                tokens.BVarChar(names[i]);
            }
            foreach (object[] row in rows)
            {
                tokens.Byte(0xD1);
                for (int i = 0; i < names.Length; i++)
                {
                    object value = row[i];
                    if (types[i] == 0x26 || types[i] == 0x6D)
                    {
                        if (value is DBNull)
                            tokens.Byte(0);
                        else if (types[i] == 0x26)
                            tokens.Byte(8).Long((long)value);
                        else
                            tokens.Byte(8).Bytes(BitConverter.GetBytes(Convert.ToDouble(value)));
                    }
                    else if (value is DBNull)
                        tokens.UShort(0xFFFF);
                    else
                    {
                        byte[] bytes = value as byte[] ?? Encoding.Unicode.GetBytes(Convert.ToString(value));
                        // Text and bytes past 8000 bytes are cut off in this stub, where SQL
                        // Server sends longer values whole.
                        tokens.UShort(Math.Min(bytes.Length, 8000)).Bytes(bytes, Math.Min(bytes.Length, 8000));
                    }
                }
            }
        }

        /// <summary>
        /// Splits a batch at the semicolons outside quotes.
        /// </summary>
        static List<string> Split(string batch)
        {
            List<string> statements = new List<string>();
            StringBuilder current = new StringBuilder();
            char quote = '\0';
            foreach (char c in batch + ";")
            {
                if (quote != '\0')
                {
                    if (c == quote)
                        quote = '\0';
                }
                else if (c == '\'' || c == '"' || c == '[')
                    quote = c == '[' ? ']' : c;
                else if (c == ';')
                {
                    if (current.ToString().Trim() != "")
                        statements.Add(current.ToString().Trim());
                    current.Clear();
                    continue;
                }
                current.Append(c);
            }
            return statements;
        }

        [StructLayout(LayoutKind.Sequential)]
        struct Timespec
        {
            public long Seconds;
            public long Nanoseconds;
        }

        [DllImport("libc")]
        static extern int clock_gettime(int clock, out Timespec time);

        static long ThreadCpuTime()
        {
            Timespec time;
            clock_gettime(3 /* CLOCK_THREAD_CPUTIME_ID */, out time);
            return time.Seconds * 1000000000 + time.Nanoseconds;
        }
    }

    /// <summary>
    /// A response being written: TDS's little-endian numbers and length-prefixed strings.
    /// </summary>
    class Tokens
    {
        readonly MemoryStream data = new MemoryStream();

        public Tokens Byte(byte value) { data.WriteByte(value); return this; }
        public Tokens Bytes(byte[] value) { return Bytes(value, value.Length); }
        public Tokens Bytes(byte[] value, int count) { data.Write(value, 0, count); return this; }
        public Tokens UShort(int value) { return Bytes(BitConverter.GetBytes((ushort)value)); }
        public Tokens Int(int value) { return Bytes(BitConverter.GetBytes(value)); }
        public Tokens Long(long value) { return Bytes(BitConverter.GetBytes(value)); }
        public Tokens BVarChar(string value) { return Byte((byte)value.Length).Bytes(Encoding.Unicode.GetBytes(value)); }
        public byte[] ToArray() { return data.ToArray(); }
    }
}
