using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using SLC_Client;
using SLC_Client.Gui;
using Xunit;

namespace Tests
{
    /// <summary>
    /// A client of this test process, signed in through its own sign-in window. The clients here
    /// share the test host's Data\Keys and so one key pair, which each sign-in makes anew: once
    /// the server has the new public key, it is handed it for the users signed in before too.
    /// </summary>
    internal sealed class Client
    {
        private static readonly string Keys = Server.Data + "/Keys/";
        private static readonly List<Client> SignedIn = new List<Client>();
        public SLC_ClientMain Main = new SLC_ClientMain();
        public string User;

        public UsersWindow Contacts { get { return (UsersWindow)Ui.Field(Main, "usersWindow"); } }

        public static Client SignIn(string user, string password)
        {
            Client client = new Client { User = user };
            client.Main.Show();
            Ui.Fill(client.Main, Server.IP, Server.Port.ToString(), user, password);
            if (password == "p" + user[0])
            {
                Label status = (Label)Ui.Field(client.Main, "lblStatus");
                Ui.WaitFor(() => status.Text != "" || client.Contacts != null && File.Exists(Keys + user + ".xml")
                    && File.ReadAllText(Keys + user + ".xml") == File.ReadAllText(Keys + "MinePublic.xml"));
                Assert.Equal("", status.Text);
                foreach (Client before in SignedIn)
                    File.Copy(Keys + "MinePublic.xml", Keys + before.User + ".xml", true);
                SignedIn.Add(client);
            }
            return client;
        }

        /// <summary>Signs off and waits until the server lists the user no more.</summary>
        public void SignOff()
        {
            Main.SendMessage("[SignOff]");
            SignedIn.Remove(this);
            Ui.WaitFor(() => !Server.Online().Any(row => row.StartsWith(User + " ")));
        }

        /// <summary>Signs off whom a failed test left signed in.</summary>
        public static void SignOffAll()
        {
            foreach (Client client in SignedIn.ToArray())
                client.SignOff();
        }

        public string Tree()
        {
            TreeView tree = (TreeView)Ui.Field(Contacts, "ContactstreeView");
            return string.Join(" ", tree.Nodes.Cast<TreeNode>().Select(n => n.Text + "[" + string.Join(",", n.Nodes.Cast<TreeNode>().Select(c => c.Text)) + "]"));
        }

        /// <summary>Double-clicks a contact in the contacts window.</summary>
        public ChatWindow Open(string contact)
        {
            TreeView tree = (TreeView)Ui.Field(Contacts, "ContactstreeView");
            // in an update, Mono's tree repaints instead of scrolling, which would wait on the X
            // events that the other UI threads of this process also take
            tree.BeginUpdate();
            tree.SelectedNode = tree.Nodes.Cast<TreeNode>().SelectMany(n => n.Nodes.Cast<TreeNode>()).First(n => n.Text == contact);
            tree.EndUpdate();
            typeof(Control).GetMethod("OnDoubleClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(tree, new object[] { EventArgs.Empty });
            return Chat(contact);
        }

        public ChatWindow Chat(string contact)
        {
            return (ChatWindow)Contacts.OpenedChatWindowArray[contact];
        }

        /// <summary>Waits until this client has a chat window for the contact that shows the text.</summary>
        public ChatWindow WaitForChat(string contact, string text)
        {
            Ui.WaitFor(() => Contacts.OpenedChatWindowArray.Contains(contact) && Chat(contact).WholeChatTextBox.Text.Contains(text));
            return Chat(contact);
        }
    }

    [Collection("3 clients")]
    public class ClientTests : IDisposable
    {
        public ClientTests()
        {
            Server.Start();
        }

        public void Dispose()
        {
            Client.SignOffAll();
        }

        private static void Type(ChatWindow chat, string text)
        {
            ((TextBox)Ui.Field(chat, "MessageTextBox")).Text = text;
        }

        /// <summary>
        /// The clients' jobs in one flow: every window that an incoming line opens keeps its own
        /// thread pumping until it is closed (UsersWindow.UpdateChat), and Mono's X11 windows of several
        /// threads race, so the flow opens as few as it can, and shows the file dialogs first.
        /// </summary>
        [Fact]
        public void ClientsSignInChatReachOfflineContactsAndSendFiles()
        {
            string original = Path.Combine(Path.GetTempPath(), "offer.bin");
            string saved = Path.Combine(Path.GetTempPath(), "saved.bin");
            byte[] content = new byte[5000];
            new Random(7).NextBytes(content);
            File.WriteAllBytes(original, content);
            File.Delete(saved);
            Ui.Run(ui =>
            {
                // a wrong password: the server's reason, and the sign-in window stays
                Client dave = Client.SignIn("dave", "wrong");
                Label status = (Label)Ui.Field(dave.Main, "lblStatus");
                Ui.WaitFor(() => status.Text != "");
                Assert.Equal("Incorrect UserName or Password", status.Text);
                Assert.True(dave.Main.Visible);
                Assert.Null(dave.Contacts);

                Client alice = Client.SignIn("alice", "pa");
                Assert.False(alice.Main.Visible);
                Assert.Equal("alice", alice.Contacts.Text);
                Ui.WaitFor(() => alice.Tree() == "Online(0)[] Offline(3)[bob,carol,dave]");

                // an offline contact: the note, Send disabled, Enter hands the line to the server
                ChatWindow toCarol = alice.Open("carol");
                Assert.Contains("will be delievered when carol will get online", toCarol.WholeChatTextBox.Text);
                Assert.False(toCarol.button1.Enabled);
                Type(toCarol, "see you later");
                Ui.Call(toCarol, "MessageTextBox_KeyDown", toCarol, new KeyEventArgs(Keys.Enter));
                Ui.WaitFor(() => File.Exists(Server.Data + "/Offline/carol/alice.txt"));

                Client bob = Client.SignIn("bob", "pb");
                Ui.WaitFor(() => alice.Tree() == "Online(1)[bob] Offline(2)[carol,dave]");
                ChatWindow toBob = alice.Open("bob");
                Assert.Equal("bob- Conversation", toBob.Text);
                // a file offered to bob, accepted and saved there, travels encrypted; first, while no
                // window pumps on a thread of its own
                ui.Then(f => f.GetType().Name == "DialogForm", Ui.PickFile((FileDialog)Ui.Field(toBob, "openFileDialog1"), original))
                  .Answer(DialogResult.Yes)
                  .Then(f => f.GetType().Name == "DialogForm", Ui.PickFile(() => (FileDialog)Ui.Field(bob.Contacts, "saveFileDialog1"), saved))
                  .Answer(DialogResult.OK)
                  .Answer(DialogResult.OK)
                  .Answer(DialogResult.OK);
                int seen = ui.Seen.Count;
                toBob.sendFileToolStripMenuItem.PerformClick();
                Ui.WaitFor(() => ui.Done && File.Exists(saved) && File.ReadAllBytes(saved).SequenceEqual(content), 60);
                Assert.Contains("File Name : offer.bin " + Environment.NewLine + "Size : 5000 bytes", ui.Seen[seen + 1]);
                Assert.Equal(new[] { "Everything is OK", "Everything is OK" }, ui.Seen.Skip(seen + 4).Select(t => t.Substring(t.IndexOf(": ") + 2)));
                Assert.Contains("'offer.bin' was sent to bob", toBob.WholeChatTextBox.Text);
                // an offer that bob accepts, then cancels where to save it: no answer goes back
                ui.Answer(DialogResult.Yes).Then(f => f.GetType().Name == "DialogForm", f => Ui.Press(f, DialogResult.Cancel));
                alice.Main.SendMessage("[File]<alice>{bob}(offer.bin Size : 5000 bytes.)");
                Ui.WaitFor(() => ui.Done);
                Thread.Sleep(2000);
                Assert.DoesNotContain("being now recieved", bob.Chat("alice").WholeChatTextBox.Text);

                Type(toBob, "hello bob");
                toBob.button1.PerformClick();
                Assert.Contains("alice: hello bob", toBob.WholeChatTextBox.Text);
                Assert.Equal("alice- Conversation", bob.WaitForChat("alice", "alice: hello bob").Text);
                // the thread that opened bob's window for alice ends when it is closed
                ChatWindow fromAlice = bob.Chat("alice");
                Thread pump = (Thread)fromAlice.Invoke(new Func<Thread>(() => Thread.CurrentThread));
                fromAlice.BeginInvoke(new Action(fromAlice.Close));
                Ui.WaitFor(() => !pump.IsAlive && !bob.Contacts.OpenedChatWindowArray.Contains("alice"));

                Client carol = Client.SignIn("carol", "pc");
                Assert.Equal("Online(2)[alice,bob] Offline(1)[dave]", carol.Tree());
                carol.WaitForChat("alice", "alice: see you later");

                carol.SignOff();
                bob.SignOff();
                Ui.WaitFor(() => alice.Tree() == "Online(0)[] Offline(3)[bob,carol,dave]");
                alice.SignOff();
            });
        }

        [Fact]
        public void FileKeysAreRandomAndAFileThatDoesNotDecryptIsKept()
        {
            // the 16 bytes of a key take far more values than letters and digits do
            byte[] bytes = Enumerable.Range(0, 32).SelectMany(i => Encoding.Unicode.GetBytes(RSAEncryption.GetAESKey())).ToArray();
            Assert.Equal(512, bytes.Length);
            Assert.True(bytes.Distinct().Count() > 128);

            string file = Path.Combine(Path.GetTempPath(), "received.bin");
            Ui.Run(ui =>
            {
                // a file key for us, then data that is not whole AES blocks
                RSAEncryption.GenerateKeys(1024);
                RSACryptoServiceProvider rsa = new RSACryptoServiceProvider();
                rsa.FromXmlString(File.ReadAllText(Server.Data + "/Keys/MinePublic.xml"));
                byte[] cut = new byte[4999].Concat(rsa.Encrypt(new byte[16], false)).ToArray();
                File.WriteAllBytes(file, cut);
                ui.Answer(DialogResult.OK);
                Assert.False(RSAEncryption.DecryptFile(file));
                Assert.Equal(cut, File.ReadAllBytes(file));
                Assert.StartsWith(": ----", ui.Seen.Last());
            });
        }
    }
}
