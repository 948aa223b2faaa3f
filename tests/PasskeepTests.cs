/*
 * Drives passkeep's PassInfoKeep form, its private Main and its dialogs from xUnit, reaching
 * private fields, properties and methods by reflection. Each test reopens the form under a master
 * password to check what the data file holds. Test parallelization is disabled, and ByName runs
 * the collections in display-name order, so the leading numbers in the collection names set that
 * order. Handlers for the dialogs that a step will show are registered on ui before that step
 * runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Drawing;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using passkeep;
using Xunit;
using Xunit.Abstractions;

[assembly: CollectionBehavior(DisableTestParallelization = true)]
[assembly: TestCollectionOrderer("Tests.ByName", "Tests")]

namespace Tests
{
    /// <summary>
    /// Runs the collections by name: passkeep, the server, then the clients, whose windows that
    /// pump on threads of their own stay for the rest of the run.
    /// </summary>
    public class ByName : ITestCollectionOrderer
    {
        /// <summary>
        /// OrderBy compares the names as strings, so "1 passkeep" runs before "3 clients".
        /// Collections with equal names keep their incoming order because OrderBy is stable.
        /// </summary>
        public IEnumerable<ITestCollection> OrderTestCollections(IEnumerable<ITestCollection> collections)
        {
            return collections.OrderBy(c => c.DisplayName);
        }
    }

    /// <summary>
    /// passkeep's jobs through PassInfoKeep itself: its dialogs are answered as a person would.
    /// The data file lies beside passkeep.exe; each test starts without one and removes it.
    /// </summary>
    [Collection("1 passkeep")]
    public class PasskeepTests : IDisposable
    {
        /// <summary>
        /// The data file is placed in the folder of the loaded passkeep assembly, not in the test's
        /// working directory.
        /// </summary>
        private static readonly string Folder = Path.GetDirectoryName(typeof(PassInfoKeep).Assembly.Location);
        private static readonly string Data = Path.Combine(Folder, "data");

        public PasskeepTests()
        {
            Dispose();
        }

        public void Dispose()
        {
            // File.Delete does not throw for a missing file, so this cleanup works whether or not
            // the files exist.
            foreach (string f in new[] { Data, Data + ".bak", Path.Combine(Folder, "other.dat") })
                File.Delete(f);
        }

        /// <summary>Shows PassInfoKeep and gives the master password to its dialog.</summary>
        private static PassInfoKeep Open(Ui ui, string master)
        {
            // The static notifyIcon field gets a new NotifyIcon before every construction, so
            // forms built in different tests never share one.
            typeof(PassInfoKeep).GetField("notifyIcon", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, new NotifyIcon());
            PassInfoKeep form = new PassInfoKeep(false);
            ui.Then<CheckPass>(f => Ui.Fill(f, master));
            form.Show();
            return form;
        }

        private static void Menu(PassInfoKeep form, string item)
        {
            ((MenuItem)Ui.Field(form, item)).PerformClick();
        }

        private static void Add(Ui ui, PassInfoKeep form, string id, string user, string pass)
        {
            // The AddNew handler must be registered before the menu click, because the click opens
            // that dialog.
            ui.Then<AddNew>(f => Ui.Fill(f, id, user, pass));
            Menu(form, "menuFileAdd");
        }

        private static ComboBox Keys(PassInfoKeep form)
        {
            // The tests expect the ids in sorted order: in the first test "mail" is added before
            // "bank", yet the reopened list reads bank, mail.
            return (ComboBox)Ui.Field(form, "cmbKeys");
        }

        /// <summary>The entry's user and password as PassInfoKeep decrypts them for the drag and send buttons.</summary>
        private static string Entry(PassInfoKeep form, string id)
        {
            // id2pass maps each id to passkeep's UserData. Its user and pass fields are each
            // passed to DecryptFromBase64 with the private dec3des property's value, and the
            // results are joined as user/pass.
            UserData ud = (UserData)((System.Collections.Specialized.HybridDictionary)Ui.Field(form, "id2pass"))[id];
            PropertyInfo dec = typeof(PassInfoKeep).GetProperty("dec3des", BindingFlags.Instance | BindingFlags.NonPublic);
            return Ui.Call(form, "DecryptFromBase64", ud.user, dec.GetValue(form)) + "/" + Ui.Call(form, "DecryptFromBase64", ud.pass, dec.GetValue(form));
        }

        /// <summary>passkeep's own Main, as the program starts.</summary>
        private static void Main(params string[] args)
        {
            // Main is private and static, so it is reached by reflection. args is wrapped as the
            // single element of the object array because Main takes one string array.
            typeof(PassInfoKeep).GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { args });
        }

        [Fact]
        public void AddedEntriesAreSavedAndReadBackWithTheSameMasterPassword()
        {
            Ui.Run(ui =>
            {
                PassInfoKeep form = Open(ui, "master");
                Add(ui, form, "mail", "alice", "s3cret");
                Add(ui, form, "bank", "bob", "pw2");
                // Adding "bank" a second time replaces the first entry: the reopened form lists
                // bank once, with pw3.
                Add(ui, form, "bank", "bob", "pw3");
                form.Close();
                // Closing the form leaves both the data file and a .bak copy beside it.
                Assert.True(File.Exists(Data) && File.Exists(Data + ".bak"));

                form = Open(ui, "master");
                Assert.Equal(new[] { "bank", "mail" }, Keys(form).Items.Cast<string>());
                Assert.Equal("alice/s3cret", Entry(form, "mail"));
                Assert.Equal("bob/pw3", Entry(form, "bank"));
                form.Close();
            });
        }

        [Fact]
        public void WrongMasterPasswordIsRefusedAndCancelCloses()
        {
            Ui.Run(ui =>
            {
                PassInfoKeep form = Open(ui, "master");
                Add(ui, form, "mail", "alice", "s3cret");
                form.Close();

                // Main returns once the refused password or Cancel has closed the window
                ui.Then<CheckPass>(f => Ui.Fill(f, "wrong")).Answer(DialogResult.OK);
                Main();
                Assert.True(ui.Done);
                // After the refused password, the last text shown must contain "Unable to
                // decrypt".
                Assert.Contains("Unable to decrypt", ui.Seen.Last());

                // Cancel in the password dialog must also let Main return, with every registered
                // answer used, as ui.Done asserts.
                ui.Then<CheckPass>(f => Ui.Press(f, DialogResult.Cancel));
                Main();
                Assert.True(ui.Done);
            });
        }

        [Fact]
        public void EscHidesTheWindowInTheTrayAndATrayClickShowsIt()
        {
            Ui.Run(ui =>
            {
                bool hidden = false, shown = false;
                ui.Then<CheckPass>(f => Ui.Fill(f, "master")).Then<PassInfoKeep>(f =>
                {
                    // Escape goes to the protected ProcessDialogKey, the path a form's dialog keys
                    // take.
                    Ui.Call(f, "ProcessDialogKey", System.Windows.Forms.Keys.Escape);
                    // looked at once Main's message loop has gone on
                    Timer later = new Timer { Interval = 300, Enabled = true };
                    // The tick runs on Main's loop after Escape has been handled. The window must
                    // be hidden by then, TrayClick must show it again, and Close ends Main so that
                    // both flags can be asserted.
                    later.Tick += (s, e) =>
                    {
                        // Disposing the timer in its first tick keeps the handler from running
                        // twice.
                        later.Dispose();
                        hidden = !f.Visible;
                        Ui.Call(f, "TrayClick", null, EventArgs.Empty);
                        shown = f.Visible;
                        f.Close();
                    };
                });
                Main();
                Assert.True(hidden, "Esc did not leave passkeep running with its window hidden");
                Assert.True(shown);
            });
        }

        [Fact]
        public void IdleCloseWithTheAboutBoxOpenEndsTheProgram()
        {
            Ui.Run(ui =>
            {
                PassInfoKeep main = null;
                // BeginInvoke makes the About menu click run from the main window's message loop
                // after this handler has returned.
                ui.Then<CheckPass>(f => Ui.Fill(f, "master"))
                  .Then<PassInfoKeep>(f => { main = (PassInfoKeep)f; f.BeginInvoke(new Action(() => Menu(main, "menuAbout"))); })
                  .Then<About>(f =>
                  {
                      // a minute without input, and the timer's tick inside the About box's modal loop
                      typeof(PassInfoKeep).GetField("_lastUsed", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(main, DateTime.UtcNow.AddMinutes(-2));
                      // With _lastUsed set two minutes back, calling timer1_Tick directly takes
                      // the place of the timer firing inside About's modal loop.
                      Ui.Call(main, "timer1_Tick", null, EventArgs.Empty);
                  });
                Main();
                Assert.True(ui.Done);
                // The idle close must end Main and dispose the main window even though About was
                // still open.
                Assert.True(main.IsDisposed);
            });
        }

        [Fact]
        public void DeleteRemovesTheSelectedEntryOnlyAfterYes()
        {
            Ui.Run(ui =>
            {
                PassInfoKeep form = Open(ui, "master");
                Add(ui, form, "bank", "bob", "pw2");
                Add(ui, form, "mail", "alice", "s3cret");

                // The No answer is registered before the delete, so the confirmation receives it
                // and both entries stay.
                ui.Answer(DialogResult.No);
                Menu(form, "menuDelete");
                Assert.Equal(2, Keys(form).Items.Count);

                // After Yes, bank is removed and mail remains; reopening the form shows the file
                // holds the same single entry.
                ui.Answer(DialogResult.Yes);
                Menu(form, "menuDelete");
                Assert.Equal(new[] { "mail" }, Keys(form).Items.Cast<string>());
                form.Close();

                form = Open(ui, "master");
                Assert.Equal(new[] { "mail" }, Keys(form).Items.Cast<string>());
                form.Close();
            });
        }

        /// <summary>
        /// libX11.so.6 is loaded directly, so this test needs an X11 display.
        /// </summary>
        [DllImport("libX11.so.6")]
        private static extern IntPtr XOpenDisplay(IntPtr name);

        [DllImport("libX11.so.6")]
        private static extern int XFetchName(IntPtr display, IntPtr window, out IntPtr name);

        [Fact]
        public void SendButtonReleasedOverAnotherWindowGivesItThePassword()
        {
            Ui.Run(ui =>
            {
                PassInfoKeep form = Open(ui, "master");
                Add(ui, form, "mail", "alice", "s3cret");
                Form target = new Form { StartPosition = FormStartPosition.Manual, Location = new Point(10, 10), Size = new Size(120, 80) };
                target.Show();
                // DoEvents lets the new form be shown and placed before the cursor moves over it.
                Application.DoEvents();
                // The target spans x 10..130 and y 10..90 (location 10,10 plus size 120x80), so
                // the point 60,50 lies inside it.
                Cursor.Position = new Point(60, 50);
                // A left-button MouseUp on btnSend is delivered while the cursor is over the
                // target, as if the button were released there.
                Ui.Call(form, "btnSend_MouseUp", Ui.Field(form, "btnSend"), new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
                IntPtr name;
                // FindTargetWindow returns the window under the cursor. Its X11 name, read with
                // XFetchName, must now be the password s3cret.
                XFetchName(XOpenDisplay(IntPtr.Zero), (IntPtr)Ui.Call(form, "FindTargetWindow", Cursor.Position), out name);
                Assert.Equal("s3cret", Marshal.PtrToStringAnsi(name));
                target.Close();
                form.Close();
            });
        }

        [Fact]
        public void ImportTakesTheEntriesOfAnotherFileUnderItsOwnPassword()
        {
            Ui.Run(ui =>
            {
                PassInfoKeep form = Open(ui, "other");
                Add(ui, form, "shop", "carol", "pw9");
                Add(ui, form, "mail", "carol", "pw8");
                form.Close();
                // The file made under "other" is moved to other.dat and its .bak deleted, so the
                // next Open starts a new data file under "master".
                File.Move(Data, Path.Combine(Folder, "other.dat"));
                File.Delete(Data + ".bak");

                form = Open(ui, "master");
                Add(ui, form, "mail", "alice", "s3cret");
                // The password handler for "other" and the file-dialog handler that picks
                // other.dat are both registered before the import click.
                ui.Then<CheckPass>(f => Ui.Fill(f, "other"))
                  .Then(f => f.GetType().Name == "DialogForm", Ui.PickFile((FileDialog)Ui.Field(form, "openFileImport"), Path.Combine(Folder, "other.dat")));
                Menu(form, "menuImport");
                Assert.Equal("carol/pw9", Entry(form, "shop"));
                // The imported mail entry replaces alice's, so an id present in both files takes
                // the imported user and password.
                Assert.Equal("carol/pw8", Entry(form, "mail"));
                form.Close();

                form = Open(ui, "master");
                // Reopening under "master" shows that the imported entries were saved to the file
                // opened with that password.
                Assert.Equal(new[] { "mail", "shop" }, Keys(form).Items.Cast<string>());
                Assert.Equal("carol/pw9", Entry(form, "shop"));
                form.Close();
            });
        }
    }
}
