using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using SLC_SERVER;
using SLC_SERVER.Users;

namespace Tests
{
    /// <summary>
    /// One SLC server for the whole test run, started as a person would: SLC_MAIN on its own UI
    /// thread, then its Start button. Its Data folder is the test host's, emptied first; the
    /// clients of the test process share it.
    /// Registered users: alice/pa, bob/pb, carol/pc, dave/pd.
    /// </summary>
    internal static class Server
    {
        public static readonly string Data = Application.StartupPath + "/Data";
        public static SLC_MAIN Main;
        public static string IP;
        public const int Port = 6120;

        public static void Start()
        {
            if (Main != null)
                return;
            if (Directory.Exists(Data))
                Directory.Delete(Data, true);
            // what the server and the client ship in Data beside their exes
            string shipped = Path.GetDirectoryName(typeof(SLC_MAIN).Assembly.Location) + "/Data";
            foreach (string file in Directory.GetFiles(shipped, "*", SearchOption.AllDirectories))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Data + file.Substring(shipped.Length)));
                File.Copy(file, Data + file.Substring(shipped.Length));
            }
            UserManager users = new UserManager();
            foreach (string name in new[] { "alice", "bob", "carol", "dave" })
            {
                UserData user = new UserData();
                user.SetAllUserData(name, "p" + name[0], "127.0.0.1", DateTime.Now.ToString());
                users.AddUser(user);
            }
            users.SaveData();

            ManualResetEvent shown = new ManualResetEvent(false);
            Thread thread = new Thread(() =>
            {
                Main = new SLC_MAIN();
                Main.Shown += (s, e) => shown.Set();
                Application.Run(Main);
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            if (!shown.WaitOne(TimeSpan.FromMinutes(1)))
                throw new TimeoutException("the server's window did not show");
            Press("btn_onserver");
            IP = Main.GetLocalIP();
        }

        /// <summary>Presses the server's Start or Stop button.</summary>
        public static void Press(string button)
        {
            Main.Invoke(new Action(() => ((ToolStripButton)Ui.Field(Main, button)).PerformClick()));
            // its accept loop shows a message box when it is torn down: let the test host end without it
            if (button == "btn_onserver")
                ((Thread)Ui.Field(Main, "ServerListenerThread")).IsBackground = true;
        }

        /// <summary>The rows of the server's online list: name, time, address.</summary>
        public static List<string> Online()
        {
            List<string> rows = new List<string>();
            Main.Invoke(new Action(() =>
            {
                foreach (ListViewItem item in ((ListView)Ui.Field(Main, "ListViewOnlineUser")).Items)
                    rows.Add(item.Text + " " + item.SubItems[2].Text);
            }));
            return rows;
        }
    }

    /// <summary>
    /// A chat user that speaks the wire protocol over its own socket with its own RSA keys, as the
    /// other side of a conversation. It encrypts to the server with the server's own RSAEncryption.
    /// </summary>
    internal sealed class Peer : IDisposable
    {
        private readonly RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(1024);
        private readonly TcpClient tcp;
        private readonly StreamReader reader;
        private readonly StreamWriter writer;
        public readonly string FirstLine;

        public Peer(string user, string password)
        {
            TcpListener keyListener = new TcpListener(IPAddress.Any, 6125);
            keyListener.Start();
            tcp = new TcpClient(Server.IP, Server.Port);
            reader = new StreamReader(tcp.GetStream());
            writer = new StreamWriter(tcp.GetStream());
            WriteLine("[Key]");
            using (TcpClient key = keyListener.AcceptTcpClient())
                new StreamReader(key.GetStream()).ReadToEnd();
            keyListener.Stop();
            Send("[Login]" + user + "-" + password);
            FirstLine = reader.ReadLine();
            if (FirstLine.StartsWith("[OnlineClients]"))
            {
                Send("[PKey]");
                using (TcpClient key = new TcpClient(Server.IP, 6126))
                {
                    byte[] pub = Encoding.UTF8.GetBytes(rsa.ToXmlString(false));
                    key.GetStream().Write(pub, 0, pub.Length);
                }
                Thread.Sleep(500);
            }
        }

        private void WriteLine(string line)
        {
            writer.WriteLine(line);
            writer.Flush();
            // a line at a time, as the programs send them
            Thread.Sleep(300);
        }

        /// <summary>Encrypts each message to the server and sends them all in one write.</summary>
        public void Send(params string[] messages)
        {
            WriteLine(string.Join(Environment.NewLine, messages.Select(m => RSAEncryption.EncryptMessage(m, "ServerPublic"))));
        }

        /// <summary>The next line, decrypted unless it is one of the plain list or refusal lines.</summary>
        public string Read()
        {
            tcp.ReceiveTimeout = 20000;
            string line = reader.ReadLine();
            if (line == null || line.StartsWith("[OnlineClients]") || line.StartsWith("[LoginFailed]"))
                return line;
            List<byte> bytes = new List<byte>();
            for (int i = 0; i + 172 <= line.Length; i += 172)
            {
                byte[] block = Convert.FromBase64String(line.Substring(i, 172));
                Array.Reverse(block);
                bytes.AddRange(rsa.Decrypt(block, false));
            }
            return Encoding.UTF32.GetString(bytes.ToArray());
        }

        public void Dispose()
        {
            if (FirstLine != null && FirstLine.StartsWith("[OnlineClients]"))
                Send("[SignOff]");
            tcp.Close();
        }
    }
}
