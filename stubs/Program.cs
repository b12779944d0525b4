// A stand-in for Microsoft SQL Server, which can't be had where Back end is built and tested.
// It speaks the part of TDS that Mono's System.Data.SqlClient uses for BrandDataHandle's
// parameterised commands (sp_executesql sent as RPC) and hands each statement to SQLite.
// Usage: SqlServerStandIn <database file> <schema file, run when the database has no table> [port, 1433 by default]
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string database = "Data Source=" + args[0];
            int port = args.Length > 2 ? int.Parse(args[2]) : 1433;
            using (var db = new SqliteConnection(database))
            {
                db.Open();
                var command = db.CreateCommand();
                command.CommandText = "select count(*) from sqlite_master where type = 'table'";
                if ((long)command.ExecuteScalar() == 0)
                {
                    command.CommandText = File.ReadAllText(args[1]);
                    command.ExecuteNonQuery();
                }
            }
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("SQL Server stand-in listening on 127.0.0.1:" + port);
            while (true)
            {
                var client = listener.AcceptTcpClient();
                Task.Run(() => Serve(client, database));
            }
        }

        static void Serve(TcpClient client, string database)
        {
            using (client)
            using (var stream = client.GetStream())
            using (var db = new SqliteConnection(database))
            {
                db.Open();
                try
                {
                    while (true)
                    {
                        var message = new MemoryStream();
                        var header = new byte[8];
                        do
                        {
                            // Packet header: type, status (bit 0x01 ends the message), big-endian length.
                            stream.ReadExactly(header);
                            var payload = new byte[(header[2] << 8 | header[3]) - 8];
                            stream.ReadExactly(payload);
                            message.Write(payload);
                        } while ((header[1] & 0x01) == 0);
                        if (header[0] == 0x12)
                        {
                            // PRELOGIN: VERSION 14.0, and ENCRYPTION 2: not supported.
                            Send(stream, new byte[] { 0x00, 0, 11, 0, 6, 0x01, 0, 17, 0, 1, 0xFF, 14, 0, 0, 0, 0, 0, 2 });
                        }
                        else if (header[0] == 0x10)
                        {
                            Send(stream, LoginReply());
                        }
                        else if (header[0] == 0x03)
                        {
                            Send(stream, Execute(db, message.ToArray()));
                        }
                    }
                }
                catch (IOException)
                {
                }
            }
        }

        /// <summary>
        /// Sends a reply as packets of type 0x04 of at most 4096 bytes, status 1 on the last.
        /// </summary>
        static void Send(Stream stream, byte[] reply)
        {
            int offset = 0;
            byte packet = 1;
            do
            {
                int length = Math.Min(4096 - 8, reply.Length - offset);
                byte status = (byte)(offset + length == reply.Length ? 1 : 0);
                stream.Write(new byte[] { 0x04, status, (byte)((length + 8) >> 8), (byte)(length + 8), 0, 0, packet++, 0 });
                stream.Write(reply, offset, length);
                offset += length;
            } while (offset < reply.Length);
        }

        static byte[] LoginReply()
        {
            var reply = new MemoryStream();
            var w = new BinaryWriter(reply);
            // ENVCHANGE 7, SQL collation: LCID 0x0409, sort id 52.
            w.Write((byte)0xE3);
            w.Write((ushort)8);
            w.Write(new byte[] { 7, 5, 0x09, 0x04, 0xD0, 0x00, 0x34, 0 });
            // LOGINACK: interface T-SQL, TDS 7.4 written big-endian, program name and version.
            string name = "SqlServerStandIn";
            w.Write((byte)0xAD);
            w.Write((ushort)(1 + 4 + 1 + name.Length * 2 + 4));
            w.Write((byte)1);
            w.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 });
            w.Write((byte)name.Length);
            w.Write(Encoding.Unicode.GetBytes(name));
            w.Write(new byte[] { 14, 0, 0, 0 });
            Done(w, 0, 0);
            return reply.ToArray();
        }

        static void Done(BinaryWriter w, ushort status, long rows)
        {
            w.Write((byte)0xFD);
            w.Write(status);
            w.Write((ushort)0);
            w.Write(rows);
        }

        /// <summary>
        /// Runs an sp_executesql RPC on SQLite: the statement, its declarations, then the named values.
        /// Columns go back as 4-byte ints (INTN), the type of SQL Server's count().
        /// </summary>
        static byte[] Execute(SqliteConnection db, byte[] message)
        {
            var reply = new MemoryStream();
            var w = new BinaryWriter(reply);
            try
            {
                var r = new BinaryReader(new MemoryStream(message));
                r.ReadBytes(r.ReadInt32() - 4);
                // 0xFFFF and procedure id 10 (sp_executesql), then the option flags.
                r.ReadBytes(6);
                var command = db.CreateCommand();
                // SQLite has no table hints: with(nolock) is taken out.
                command.CommandText = Regex.Replace((string)ReadParameter(r, out _), @"with\s*\(\s*nolock\s*\)", "", RegexOptions.IgnoreCase);
                ReadParameter(r, out _);
                while (r.BaseStream.Position < r.BaseStream.Length)
                {
                    object value = ReadParameter(r, out string name);
                    command.Parameters.AddWithValue(name, value);
                }
                using (var reader = command.ExecuteReader())
                {
                    if (reader.FieldCount == 0)
                    {
                        Done(w, 0x10, reader.RecordsAffected);
                        return reply.ToArray();
                    }
                    w.Write((byte)0x81);
                    w.Write((ushort)reader.FieldCount);
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        w.Write(0);
                        w.Write((ushort)1);
                        w.Write(new byte[] { 0x26, 4, (byte)reader.GetName(i).Length });
                        w.Write(Encoding.Unicode.GetBytes(reader.GetName(i)));
                    }
                    long rows = 0;
                    for (; reader.Read(); rows++)
                    {
                        w.Write((byte)0xD1);
                        for (int i = 0; i < reader.FieldCount; i++)
                        {
                            w.Write((byte)(reader.IsDBNull(i) ? 0 : 4));
                            if (!reader.IsDBNull(i))
                            {
                                w.Write(reader.GetInt32(i));
                            }
                        }
                    }
                    Done(w, 0x10, rows);
                }
            }
            catch (Exception e)
            {
                // ERROR, class 16, then DONE with the error bit.
                reply.SetLength(0);
                w.Write((byte)0xAA);
                w.Write((ushort)(4 + 1 + 1 + 2 + e.Message.Length * 2 + 1 + 1 + 4));
                w.Write(50000);
                w.Write((byte)1);
                w.Write((byte)16);
                w.Write((ushort)e.Message.Length);
                w.Write(Encoding.Unicode.GetBytes(e.Message));
                w.Write(new byte[] { 0, 0, 0, 0, 0, 0 });
                Done(w, 0x02, 0);
            }
            return reply.ToArray();
        }

        /// <summary>
        /// Reads one RPC parameter: its name, status flags, type and value. NVARCHAR and DATETIMN only.
        /// </summary>
        static object ReadParameter(BinaryReader r, out string name)
        {
            name = Encoding.Unicode.GetString(r.ReadBytes(r.ReadByte() * 2));
            r.ReadByte();
            byte type = r.ReadByte();
            if (type == 0xE7)
            {
                r.ReadBytes(2 + 5);
                int length = r.ReadUInt16();
                return length == 0xFFFF ? DBNull.Value : Encoding.Unicode.GetString(r.ReadBytes(length));
            }
            if (type == 0x6F)
            {
                r.ReadByte();
                if (r.ReadByte() == 0)
                {
                    return DBNull.Value;
                }
                int days = r.ReadInt32();
                return new DateTime(1900, 1, 1).AddDays(days).AddTicks(r.ReadUInt32() * TimeSpan.TicksPerSecond / 300);
            }
            throw new NotSupportedException("Parameter type 0x" + type.ToString("X2") + " is not supported by the stand-in.");
        }
    }
}
