// Stand-in for SQL Server, which these machines can't have; no database engine is rebuilt. It speaks
// TDS 7.4 as far as SqlConnection.Open and one batch need: PRELOGIN, TLS with a self-signed
// certificate made at start, LOGIN7 for the one user it was started with, and the batch that asks
// whether the session is encrypted. It also answers SQL Server Browser requests on UDP 1434.
// Start: dotnet run --project stubs/SqlServer -- <port> <user> <password>
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;

const string EncryptQuery = "SELECT encrypt_option FROM sys.dm_exec_connections WHERE session_id = @@SPID";
int port = int.Parse(args[0]);
string user = args[1], password = args[2];
using var rsa = RSA.Create(2048);
var request = new CertificateRequest("CN=localhost", rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
using var selfSigned = request.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddYears(1));
var certificate = X509CertificateLoader.LoadPkcs12(selfSigned.Export(X509ContentType.Pfx), null);

var browser = new UdpClient(new IPEndPoint(IPAddress.Loopback, 1434));
new Thread(() =>
{
    while (true)
    {
        var from = new IPEndPoint(IPAddress.Any, 0);
        byte[] query = browser.Receive(ref from);
        // Whatever instance name is asked for is echoed back with this server's port, so every
        // instance resolves here; the real SQL Server Browser answers only for instances that are
        // installed.
        if (query.Length < 2 || query[0] != 0x04) continue;
        string instance = Encoding.ASCII.GetString(query, 1, query.Length - 1).TrimEnd('\0');
        byte[] text = Encoding.ASCII.GetBytes($"ServerName;{Dns.GetHostName()};InstanceName;{instance};IsClustered;No;Version;16.0.1000.6;tcp;{port};;");
        browser.Send([0x05, (byte)text.Length, (byte)(text.Length >> 8), .. text], from);
    }
}) { IsBackground = true }.Start();

var listener = new TcpListener(IPAddress.Loopback, port);
listener.Start();
Console.WriteLine($"SQL Server stand-in listening on 127.0.0.1:{port}");
for (int spid = 51; ; spid++)
{
    var client = listener.AcceptTcpClient();
    int session = spid;
    new Thread(() => Serve(client, session)) { IsBackground = true }.Start();
}

void Serve(TcpClient client, int spid)
{
    using var _ = client;
    var tcp = client.GetStream();
    try
    {
        Tds.ReadMessage(tcp);
        Tds.Write(tcp, spid, [0x00, 0x00, 0x1A, 0x00, 0x06, 0x01, 0x00, 0x20, 0x00, 0x01, 0x02, 0x00, 0x21, 0x00, 0x01,
            0x03, 0x00, 0x22, 0x00, 0x00, 0x04, 0x00, 0x22, 0x00, 0x01, 0xFF, 16, 0, 0x03, 0xE8, 0, 0, 0x01, 0x00, 0x00]);
        var prelogin = new PreloginStream(tcp);
        using var tls = new SslStream(prelogin);
        tls.AuthenticateAsServer(certificate);
        prelogin.Handshake = false;
        if (!Login(tls, spid, Tds.ReadMessage(tls).Data)) return;
        while (true)
        {
            var (type, data) = Tds.ReadMessage(tls);
            if (type != 0x01) continue;
            int headers = BitConverter.ToInt32(data, 0);
            string sql = Encoding.Unicode.GetString(data, headers, data.Length - headers).Trim();
            var reply = new BinaryWriter(new MemoryStream());
            if (sql == EncryptQuery)
            {
                reply.Write([0x81, 1, 0, 0, 0, 0, 0, 1, 0, 0xE7, 80, 0, 0x09, 0x04, 0xD0, 0x00, 0x34]);
                Tds.BVarChar(reply, "encrypt_option");
                byte[] value = Encoding.Unicode.GetBytes(tls.IsEncrypted ? "TRUE" : "FALSE");
                reply.Write((byte)0xD1);
                reply.Write((ushort)value.Length);
                reply.Write(value);
                Tds.Done(reply, 0x0010, 0x00C1, 1);
            }
            else
            {
                // Any batch other than the exact encryption query gets an error instead of being
                // run, unlike SQL Server, which executes it.
                Tds.Error(reply, 208, 16, "The SQL Server stand-in answers only its encryption check.");
                Tds.Done(reply, 0x0002, 0, 0);
            }
            Tds.Write(tls, spid, ((MemoryStream)reply.BaseStream).ToArray());
        }
    }
    catch (Exception e) when (e is IOException or ObjectDisposedException)
    {
    }
}

bool Login(Stream tls, int spid, byte[] login)
{
    string Field(int at) => Encoding.Unicode.GetString(login, BitConverter.ToUInt16(login, at), BitConverter.ToUInt16(login, at + 2) * 2);
    byte[] secret = new byte[BitConverter.ToUInt16(login, 46) * 2];
    for (int i = 0; i < secret.Length; i++)
    {
        int b = login[BitConverter.ToUInt16(login, 44) + i] ^ 0xA5;
        secret[i] = (byte)((b << 4) | (b >> 4));
    }
    string name = Field(40), database = Field(68);
    // Only the one user and password given at start can log in, whereas SQL Server checks against
    // its own logins.
    bool accepted = name == user && Encoding.Unicode.GetString(secret) == password;
    var reply = new BinaryWriter(new MemoryStream());
    if (accepted)
    {
        // The requested database is reported as current without checking that it exists, whereas
        // SQL Server refuses a login to a database that does not exist.
        Tds.Token(reply, 0xE3, w => { w.Write((byte)1); Tds.BVarChar(w, database); Tds.BVarChar(w, "master"); });
        Tds.Token(reply, 0xE3, w => { w.Write((byte)4); Tds.BVarChar(w, "4096"); Tds.BVarChar(w, "4096"); });
        Tds.Token(reply, 0xAD, w => { w.Write([0x01, 0x74, 0x00, 0x00, 0x04]); Tds.BVarChar(w, "SQL Server stand-in"); w.Write([16, 0, 0x03, 0xE8]); });
        Tds.Done(reply, 0, 0, 0);
    }
    else
    {
        Tds.Error(reply, 18456, 14, $"Login failed for user '{name}'.");
        Tds.Done(reply, 0x0002, 0, 0);
    }
    Tds.Write(tls, spid, ((MemoryStream)reply.BaseStream).ToArray());
    return accepted;
}

static class Tds
{
    public static byte[] ReadPacket(Stream s, out byte type, out bool last)
    {
        byte[] header = new byte[8];
        s.ReadExactly(header);
        type = header[0];
        last = (header[1] & 0x01) != 0;
        byte[] data = new byte[(header[2] << 8 | header[3]) - 8];
        s.ReadExactly(data);
        return data;
    }

    public static (byte Type, byte[] Data) ReadMessage(Stream s)
    {
        var message = new MemoryStream();
        byte type;
        bool last;
        do message.Write(ReadPacket(s, out type, out last)); while (!last);
        return (type, message.ToArray());
    }

    public static byte[] Packet(byte type, int spid, ReadOnlySpan<byte> data)
    {
        int length = data.Length + 8;
        return [type, 0x01, (byte)(length >> 8), (byte)length, (byte)(spid >> 8), (byte)spid, 1, 0, .. data];
    }

    public static void Write(Stream s, int spid, byte[] data)
    {
        s.Write(Packet(0x04, spid, data));
        s.Flush();
    }

    public static void BVarChar(BinaryWriter w, string text)
    {
        w.Write((byte)text.Length);
        w.Write(Encoding.Unicode.GetBytes(text));
    }

    public static void Token(BinaryWriter w, byte type, Action<BinaryWriter> body)
    {
        var content = new BinaryWriter(new MemoryStream());
        body(content);
        byte[] bytes = ((MemoryStream)content.BaseStream).ToArray();
        w.Write(type);
        w.Write((ushort)bytes.Length);
        w.Write(bytes);
    }

    public static void Error(BinaryWriter w, int number, byte severity, string message) => Token(w, 0xAA, e =>
    {
        e.Write(number);
        e.Write((byte)1);
        e.Write(severity);
        e.Write((ushort)message.Length);
        e.Write(Encoding.Unicode.GetBytes(message));
        BVarChar(e, Dns.GetHostName());
        BVarChar(e, "");
        e.Write(1);
    });

    public static void Done(BinaryWriter w, ushort status, ushort command, long rows)
    {
        w.Write((byte)0xFD);
        w.Write(status);
        w.Write(command);
        w.Write(rows);
    }
}

// Carries the TLS handshake inside PRELOGIN packets; once Handshake is false, TLS records go bare.
class PreloginStream(Stream inner) : Stream
{
    public bool Handshake = true;
    private byte[] packet = [];
    private int read;

    public override int Read(byte[] buffer, int offset, int count)
    {
        if (!Handshake) return inner.Read(buffer, offset, count);
        if (read == packet.Length)
        {
            packet = Tds.ReadPacket(inner, out _, out _);
            read = 0;
        }
        int n = Math.Min(count, packet.Length - read);
        Array.Copy(packet, read, buffer, offset, n);
        read += n;
        return n;
    }

    public override void Write(byte[] buffer, int offset, int count) =>
        inner.Write(Handshake ? Tds.Packet(0x12, 0, buffer.AsSpan(offset, count)) : buffer.AsSpan(offset, count));

    public override void Flush() => inner.Flush();
    public override bool CanRead => true;
    public override bool CanWrite => true;
    public override bool CanSeek => false;
    public override long Length => throw new NotSupportedException();
    public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
    public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
    public override void SetLength(long value) => throw new NotSupportedException();
}
