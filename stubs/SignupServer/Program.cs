// Stand-in for the competition's signup server (signup.gamestudio.example:8080), which can't be had: Menu.EnterDraw's
// entries are appended to signups.csv in the game's data folder. The game reaches it through HTTPS_PROXY: the proxy's
// CONNECT is answered here and the TLS is served with a self-signed certificate for signup.gamestudio.example, made
// once and kept in the data folder (signup-cert.pem, which the game trusts through SSL_CERT_FILE, and signup-key.pem).
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Web;

public static class Program
{
    public static void Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0]) : 8080;
        string data = Environment.GetEnvironmentVariable("HOUSEGAME_DATA");
        if (string.IsNullOrEmpty(data)) data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".housegame");
        Directory.CreateDirectory(data);
        string file = Path.Combine(data, "signups.csv");
        X509Certificate2 cert = Certificate(Path.Combine(data, "signup-cert.pem"), Path.Combine(data, "signup-key.pem"));

        TcpListener listener = new TcpListener(IPAddress.Any, port);
        listener.Start();
        Console.WriteLine("Signup server listening on port " + port + ", entries go to " + file);
        while (true)
        {
            using TcpClient client = listener.AcceptTcpClient();
            client.ReceiveTimeout = client.SendTimeout = 10000;
            try
            {
                Stream stream = client.GetStream();
                if (!ReadHead(stream).StartsWith("CONNECT ")) { Answer(stream, "405 Method Not Allowed"); continue; }
                Answer(stream, "200 Connection established", false);
                SslStream tls = new SslStream(stream);
                tls.AuthenticateAsServer(cert);
                Answer(tls, Signup(tls, file));
            }
            catch (Exception e) { Console.WriteLine("Connection dropped: " + e.Message); }
        }
    }

    // reads the request (line, headers, body) and records the entry; gives the answer's status
    static string Signup(Stream stream, string file)
    {
        string[] head = ReadHead(stream).Split("\r\n");
        string length = Array.Find(head, h => h.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase));
        byte[] body = new byte[length == null ? 0 : int.Parse(length.Substring(15))];
        stream.ReadExactly(body);
        if (!head[0].StartsWith("POST /signup ")) return "404 Not Found";
        NameValueCollection form = HttpUtility.ParseQueryString(Encoding.UTF8.GetString(body));
        if (string.IsNullOrEmpty(form["email"])) return "400 Bad Request";
        string entry = form["email"] + "," + form["flybuys"] + "," + form["phonenumber"];
        File.AppendAllText(file, entry + Environment.NewLine);
        Console.WriteLine("Entry: " + entry);
        return "200 OK";
    }

    // the request line and headers, up to the blank line, read a byte at a time so nothing past them is taken
    static string ReadHead(Stream stream)
    {
        string head = "";
        for (int b; !head.EndsWith("\r\n\r\n"); head += (char)b)
            if ((b = stream.ReadByte()) < 0) throw new IOException("connection closed");
        return head;
    }

    static void Answer(Stream stream, string status, bool close = true)
    {
        string extra = close ? "Content-Length: 0\r\nConnection: close\r\n" : "";
        stream.Write(Encoding.ASCII.GetBytes("HTTP/1.1 " + status + "\r\n" + extra + "\r\n"));
        stream.Flush();
    }

    // the certificate made on the first start, or made now and kept
    static X509Certificate2 Certificate(string certFile, string keyFile)
    {
        if (File.Exists(certFile) && File.Exists(keyFile)) return X509Certificate2.CreateFromPemFile(certFile, keyFile);
        using RSA key = RSA.Create(2048);
        CertificateRequest request = new CertificateRequest("CN=signup.gamestudio.example", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        SubjectAlternativeNameBuilder names = new SubjectAlternativeNameBuilder();
        names.AddDnsName("signup.gamestudio.example");
        request.CertificateExtensions.Add(names.Build());
        request.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(new OidCollection { new Oid("1.3.6.1.5.5.7.3.1") }, false));
        X509Certificate2 cert = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(10));
        File.WriteAllText(keyFile, key.ExportPkcs8PrivateKeyPem());
        if (!OperatingSystem.IsWindows()) File.SetUnixFileMode(keyFile, UnixFileMode.UserRead | UnixFileMode.UserWrite);
        File.WriteAllText(certFile, cert.ExportCertificatePem());
        return cert;
    }
}
