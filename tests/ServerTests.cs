/*
 * Tests the shared Server over loopback, using Peer clients that speak its wire protocol and the
 * server's own windows opened on its UI thread. The server and its Data folder live for the whole
 * run, so the four seeded accounts must stay registered and files a test changes are put back in
 * finally blocks. Dialogs that the server code raises off its UI thread are answered through
 * Ui.Run, which queues the expected answers before the call that opens them.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using SLC_SERVER;
using SLC_SERVER.Settings;
using SLC_SERVER.Users;
using Xunit;

namespace Tests
{
    /// <summary>The server's jobs over loopback, with protocol peers as its clients.</summary>
    [Collection("2 server")]
    public class ServerTests
    {
        /// <summary>
        /// Runs before every test, but only the first call starts anything: Start returns at once
        /// while Main is set.
        /// </summary>
        public ServerTests()
        {
            Server.Start();
        }

        [Fact]
        public void RegisteredUsersSignInAndGetTheOnlineListRefusedOtherwise()
        {
            // The constructor sends no public key after a refusal, and Dispose sends no [SignOff]
            // when FirstLine is not an online list.
            using (Peer wrong = new Peer("alice", "nope"))
                Assert.Equal("[LoginFailed]Incorrect UserName or Password", wrong.FirstLine);
            using (Peer alice = new Peer("alice", "pa"))
            {
                // Online names follow [OnlineClients] and offline ones follow [OfflineClients],
                // each after a comma, so alice alone gives an empty online part.
                Assert.Equal("[OnlineClients][OfflineClients],bob,carol,dave", alice.FirstLine);
                // Each row is the name, then the address column, which holds the loopback IP and
                // the client's port.
                Assert.Contains(Server.Online(), row => row.StartsWith("alice 127.0.0.1:"));
                // The trailing space is part of the server's refusal text.
                using (Peer again = new Peer("alice", "pa"))
                    Assert.Equal("[LoginFailed]You are Already Signedin ", again.FirstLine);

                using (Peer bob = new Peer("bob", "pb"))
                {
                    Assert.Equal("[OnlineClients],alice[OfflineClients],carol,dave", bob.FirstLine);
                    // Bob's sign-in pushes a fresh plain list line to alice, which Read returns
                    // without decrypting.
                    Assert.Equal("[OnlineClients],bob[OfflineClients],carol,dave", alice.Read());
                }
                // Bob's Dispose sent [SignOff], so alice is pushed a list with bob back among the
                // offline names.
                Assert.Equal("[OnlineClients][OfflineClients],bob,carol,dave", alice.Read());
                Assert.DoesNotContain(Server.Online(), row => row.StartsWith("bob "));
            }
        }

        [Fact]
        public void NoClientKeepsOthersFromSigningInAndAFailedOneIsDropped()
        {
            // nothing listens for this one's key on 6125: the server drops it and goes on
            using (TcpClient noKey = new TcpClient(Server.IP, Server.Port))
            {
                // A 20 s timeout makes a hung server fail this read with an IOException instead of
                // blocking the run.
                noKey.ReceiveTimeout = 20000;
                StreamWriter writer = new StreamWriter(noKey.GetStream());
                writer.WriteLine("[Key]");
                writer.Flush();
                // ReadLine returns null once the server closes the connection at end of stream.
                Assert.Null(new StreamReader(noKey.GetStream()).ReadLine());
            }
            using (TcpClient silent = new TcpClient(Server.IP, Server.Port))
            {
                // Bob signs in on another task while the silent client holds its connection open,
                // so a server stuck on that client shows up as a timeout, not a hang.
                Task<Peer> bob = Task.Run(() => new Peer("bob", "pb"));
                Assert.True(bob.Wait(TimeSpan.FromSeconds(30)), "a client that sends nothing keeps bob waiting");
                using (bob.Result)
                    Assert.StartsWith("[OnlineClients]", bob.Result.FirstLine);
            }
        }

        [Fact]
        public void StopEndsTheConnectionsAndStartListensAgain()
        {
            Peer alice = new Peer("alice", "pa");
            Server.Press("btn_offserver");
            // Stop closes alice's connection, so Read reaches end of stream and returns null.
            Assert.Null(alice.Read());
            Assert.Empty(Server.Online());
            // With the listener stopped, the connection is refused.
            Assert.Throws<SocketException>(() => new TcpClient(Server.IP, Server.Port));
            Server.Press("btn_onserver");
            // The online list starts empty after the restart, so alice again sees every other user
            // offline.
            using (Peer again = new Peer("alice", "pa"))
                Assert.Equal("[OnlineClients][OfflineClients],bob,carol,dave", again.FirstLine);
        }

        [Fact]
        public void ChatIsRelayedToOnlineUsersAndKeptForOfflineOnes()
        {
            using (Peer alice = new Peer("alice", "pa"))
            using (Peer bob = new Peer("bob", "pb"))
            {
                // Takes out the list line pushed at bob's sign-in, leaving alice's stream in step.
                alice.Read();
                // The sender writes [Chat]<from>{to}(text), and the recipient gets
                // [Chat][from](text).
                alice.Send("[Chat]<alice>{bob}(hello bob)");
                Assert.Equal("[Chat][alice](hello bob)", bob.Read());
                // lines that arrive together
                alice.Send("[Chat]<alice>{bob}(one)", "[Chat]<alice>{bob}(two)");
                Assert.Equal("[Chat][alice](one)", bob.Read());
                Assert.Equal("[Chat][alice](two)", bob.Read());

                alice.Send("[Chat]<alice>{carol}(see you)");
                alice.Send("[Chat]<alice>{carol}(later)");
                // Carol is offline, so both messages are kept in this file under her name and the
                // sender's.
                string kept = Server.Data + "/Offline/carol/alice.txt";
                Ui.WaitFor(() => File.Exists(kept));
                // carol leaves before they could be sent: they stay for her next sign-in
                new Peer("carol", "pc").Dispose();
                // Gives the server time to deliver, so the check below shows the messages stayed
                // when carol left at once.
                Thread.Sleep(5000);
                Assert.True(File.Exists(kept));
                using (Peer carol = new Peer("carol", "pc"))
                {
                    Assert.Equal("[Chat][alice](see you)", carol.Read());
                    Assert.Equal("[Chat][alice](later)", carol.Read());
                    // Once both messages are delivered, the kept file is removed.
                    Ui.WaitFor(() => !File.Exists(kept));
                }
            }
        }

        /// <summary>Opens a window through the click handler of the server's own menu item or button, on its UI thread, and works it.</summary>
        private static void OnServerWindow<T>(string opener, Action<T> work) where T : Form
        {
            // Invoke runs the click handler and the work on the server's UI thread, and the
            // finally block closes the form even when an assertion throws.
            Server.Main.Invoke(new Action(() =>
            {
                Ui.Call(Server.Main, opener + "_Click", Server.Main, EventArgs.Empty);
                // The newest open form of type T is taken to be the one the handler just opened.
                T form = Application.OpenForms.OfType<T>().Last();
                try { work(form); }
                finally { form.Close(); }
            }));
        }

        [Fact]
        public void UsersWindowAddsToUsersDatAndDeletes()
        {
            OnServerWindow<SLC_SERVER.Gui.User>("btn_reguser", form =>
            {
                ((TextBox)Ui.Field(form, "txtUserName")).Text = "erin";
                ((TextBox)Ui.Field(form, "txtPassword")).Text = "pe";
                ((TextBox)Ui.Field(form, "txtIPAddress")).Text = "127.0.0.1";
                ((Button)Ui.Field(form, "btnAdd")).PerformClick();
            });
            // A fresh UserManager reads users.dat again, so these checks test what was saved, not
            // what is held in memory.
            UserManager users = new UserManager();
            Assert.True(users.IsUserExist("erin", "pe"));
            Assert.False(users.IsUserExist("erin", "pa"));

            OnServerWindow<SLC_SERVER.Gui.User>("usersToolStripMenuItem", form =>
            {
                ListView list = (ListView)Ui.Field(form, "ListViewUsers");
                // Erin is appended after the four seeded users, so index 4 selects her.
                Assert.Equal(new[] { "alice", "bob", "carol", "dave", "erin" }, list.Items.Cast<ListViewItem>().Select(i => i.Text));
                list.Items[4].Selected = true;
                ((Button)Ui.Field(form, "btnDelete")).PerformClick();
            });
            Assert.False(new UserManager().IsUserExist("erin", "pe"));
            Assert.True(new UserManager().IsUserExist("dave", "pd"));
        }

        [Fact]
        public void UsersDatKeepsOneAccountANameAndIsNotOverwrittenWhenUnreadable()
        {
            string file = Server.Data + "/users.dat";
            // The original bytes are put back in the finally block, so later tests still find
            // readable accounts.
            byte[] saved = File.ReadAllBytes(file);
            try
            {
                Ui.Run(ui =>
                {
                    UserData again = new UserData();
                    again.SetAllUserData("alice", "other", "127.0.0.1", DateTime.Now.ToString());
                    // The answer is queued before the call that opens the box, and the Ui timer
                    // presses OK and records the title and text in Seen.
                    ui.Answer(DialogResult.OK);
                    Assert.False(new UserManager().AddUser(again));
                    Assert.StartsWith("User Already Exist: ", ui.Seen.Single());

                    // Three bytes are not a readable users.dat: reading yields no users and a
                    // message box, and the file is left unchanged.
                    File.WriteAllBytes(file, new byte[] { 1, 2, 3 });
                    ui.Answer(DialogResult.OK);
                    Assert.Empty(new UserManager().GetAllUsers());
                    Assert.StartsWith("Users: Unable to read", ui.Seen.Last());
                    Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(file));
                });
            }
            finally
            {
                File.WriteAllBytes(file, saved);
            }
        }

        [Fact]
        public void FileKeysAreRandomAndAFailedFileEncryptionReturns()
        {
            // the 16 bytes of a key take far more values than letters and digits do
            RSAEncryption rsa = new RSAEncryption();
            // 32 keys of 8 UTF-16 characters each give 32 × 16 = 512 bytes. More than 128 distinct
            // values is beyond the 62 letters and digits.
            byte[] bytes = Enumerable.Range(0, 32).SelectMany(i => Encoding.Unicode.GetBytes(rsa.GetAESKey())).ToArray();
            Assert.Equal(512, bytes.Length);
            Assert.True(bytes.Distinct().Count() > 128);

            Ui.Run(ui =>
            {
                // Two OKs are queued for the boxes a failed encryption may raise, and only the
                // first one's text is checked.
                ui.Answer(DialogResult.OK).Answer(DialogResult.OK);
                bool? sent = null;
                // The call runs on another thread so this one keeps pumping the timer that answers
                // its boxes, and WaitFor pumps too, for up to 40 s.
                new Thread(() => sent = rsa.EncryptFile(Server.Data + "/Settings/Settings.dat", "nobody")).Start();
                Ui.WaitFor(() => sent != null, 40);
                Assert.False(sent.Value);
                Assert.Equal("Error: Encryption faild!", ui.Seen[0]);
            });
        }

        [Fact]
        public void SettingsWindowSavesThePort()
        {
            // This is the same file Server.Start copied into Data from the shipped folder, so it
            // starts at the shipped port.
            string file = Application.StartupPath + "\\Data\\Settings\\Settings.dat";
            byte[] shipped = File.ReadAllBytes(file);
            Assert.Equal(6120, ((Setting)BinarySerialization.Deserialize(file)).ServerPortNumber);
            try
            {
                OnServerWindow<SLC_SERVER.Gui.Settings>("settingsToolStripMenuItem", form =>
                {
                    Assert.Equal(6120, ((NumericUpDown)Ui.Field(form, "numPort")).Value);
                    ((NumericUpDown)Ui.Field(form, "numPort")).Value = 7001;
                    ((Button)Ui.Field(form, "btnSave")).PerformClick();
                });
                Assert.Equal(7001, ((Setting)BinarySerialization.Deserialize(file)).ServerPortNumber);
            }
            finally
            {
                // Puts back the shipped bytes, so the server keeps port 6120 for later runs.
                File.WriteAllBytes(file, shipped);
            }
        }
    }
}
