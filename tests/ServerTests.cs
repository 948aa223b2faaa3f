using System;
using System.IO;
using System.Linq;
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
        public ServerTests()
        {
            Server.Start();
        }

        [Fact]
        public void RegisteredUsersSignInAndGetTheOnlineListRefusedOtherwise()
        {
            using (Peer wrong = new Peer("alice", "nope"))
                Assert.Equal("[LoginFailed]Incorrect UserName or Password", wrong.FirstLine);
            using (Peer alice = new Peer("alice", "pa"))
            {
                Assert.Equal("[OnlineClients][OfflineClients],bob,carol,dave", alice.FirstLine);
                Assert.Contains(Server.Online(), row => row.StartsWith("alice 127.0.0.1:"));
                using (Peer again = new Peer("alice", "pa"))
                    Assert.Equal("[LoginFailed]You are Already Signedin ", again.FirstLine);

                using (Peer bob = new Peer("bob", "pb"))
                {
                    Assert.Equal("[OnlineClients],alice[OfflineClients],carol,dave", bob.FirstLine);
                    Assert.Equal("[OnlineClients],bob[OfflineClients],carol,dave", alice.Read());
                }
                Assert.Equal("[OnlineClients][OfflineClients],bob,carol,dave", alice.Read());
                Assert.DoesNotContain(Server.Online(), row => row.StartsWith("bob "));
            }
        }

        [Fact]
        public void ChatIsRelayedToOnlineUsersAndKeptForOfflineOnes()
        {
            using (Peer alice = new Peer("alice", "pa"))
            using (Peer bob = new Peer("bob", "pb"))
            {
                alice.Read();
                alice.Send("[Chat]<alice>{bob}(hello bob)");
                Assert.Equal("[Chat][alice](hello bob)", bob.Read());

                alice.Send("[Chat]<alice>{carol}(see you)");
                alice.Send("[Chat]<alice>{carol}(later)");
                string kept = Server.Data + "/Offline/carol/alice.txt";
                Ui.WaitFor(() => File.Exists(kept));
                using (Peer carol = new Peer("carol", "pc"))
                {
                    Assert.Equal("[Chat][alice](see you)", carol.Read());
                    Assert.Equal("[Chat][alice](later)", carol.Read());
                    Ui.WaitFor(() => !File.Exists(kept));
                }
            }
        }

        /// <summary>Opens a window through the click handler of the server's own menu item or button, on its UI thread, and works it.</summary>
        private static void OnServerWindow<T>(string opener, Action<T> work) where T : Form
        {
            Server.Main.Invoke(new Action(() =>
            {
                Ui.Call(Server.Main, opener + "_Click", Server.Main, EventArgs.Empty);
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
            UserManager users = new UserManager();
            Assert.True(users.IsUserExist("erin", "pe"));
            Assert.False(users.IsUserExist("erin", "pa"));

            OnServerWindow<SLC_SERVER.Gui.User>("exitToolStripMenuItem", form =>
            {
                ListView list = (ListView)Ui.Field(form, "ListViewUsers");
                Assert.Equal(new[] { "alice", "bob", "carol", "dave", "erin" }, list.Items.Cast<ListViewItem>().Select(i => i.Text));
                list.Items[4].Selected = true;
                ((Button)Ui.Field(form, "btnDelete")).PerformClick();
            });
            Assert.False(new UserManager().IsUserExist("erin", "pe"));
            Assert.True(new UserManager().IsUserExist("dave", "pd"));
        }

        [Fact]
        public void SettingsWindowSavesThePort()
        {
            string file = Application.StartupPath + "\\Data\\Settings\\Settings.dat";
            byte[] shipped = File.ReadAllBytes(file);
            Assert.Equal(6120, ((Setting)BinarySerialization.Deserialize(file)).ServerPortNumber);
            try
            {
                OnServerWindow<SLC_SERVER.Gui.Settings>("aboutToolStripMenuItem1", form =>
                {
                    Assert.Equal(6120, ((NumericUpDown)Ui.Field(form, "numPort")).Value);
                    ((NumericUpDown)Ui.Field(form, "numPort")).Value = 7001;
                    ((Button)Ui.Field(form, "btnSave")).PerformClick();
                });
                Assert.Equal(7001, ((Setting)BinarySerialization.Deserialize(file)).ServerPortNumber);
            }
            finally
            {
                File.WriteAllBytes(file, shipped);
            }
        }
    }
}
