using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace Tests
{
    /// <summary>
    /// Runs a test body on its own STA thread and answers the dialogs that the programs open
    /// modally there: a WinForms timer on that thread finds each expected form among
    /// Application.OpenForms and acts on it, in order.
    /// </summary>
    internal sealed class Ui
    {
        private readonly Queue<Tuple<Func<Form, bool>, Action<Form>>> steps = new Queue<Tuple<Func<Form, bool>, Action<Form>>>();
        // forms of other threads acted on that still show: they may take a while to close
        private readonly List<Form> acting = new List<Form>();
        public readonly List<string> Seen = new List<string>();

        public static void Run(Action<Ui> body)
        {
            Exception error = null;
            Thread thread = new Thread(() =>
            {
                // The server that shares this test process sets this process-wide flag at each
                // sign-in; a program in its own process would not see it.
                Control.CheckForIllegalCrossThreadCalls = false;
                Ui ui = new Ui();
                System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };
                timer.Tick += (s, e) => ui.Tick();
                timer.Start();
                try { body(ui); }
                catch (Exception ex) { error = ex; }
                finally { timer.Dispose(); }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            if (!thread.Join(TimeSpan.FromMinutes(2)))
                throw new TimeoutException("the UI thread did not finish");
            if (error != null)
                throw new Exception(error.Message, error);
        }

        /// <summary>When a form that matches appears, act on it.</summary>
        public Ui Then(Func<Form, bool> match, Action<Form> act)
        {
            steps.Enqueue(Tuple.Create(match, act));
            return this;
        }

        public Ui Then<T>(Action<Form> act) where T : Form
        {
            return Then(f => f is T, act);
        }

        /// <summary>Answers the next message box with the given button, noting its text.</summary>
        public Ui Answer(DialogResult result)
        {
            return Then(f => f.GetType().Name == "MessageBoxForm", f => Press(f, result));
        }

        public bool Done { get { return steps.Count == 0; } }

        private void Tick()
        {
            if (steps.Count == 0)
                return;
            acting.RemoveAll(f => !f.Visible);
            foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
            {
                if (form.Visible && !acting.Contains(form) && steps.Peek().Item1(form))
                {
                    Seen.Add(form.Text + ": " + (form.GetType().Name == "MessageBoxForm" ? Field(form, "msgbox_text") : string.Join(" ", All<Control>(form).Select(c => c.Text))));
                    Action<Form> act = steps.Dequeue().Item2;
                    // a form of another thread is worked on its own thread
                    if (form.InvokeRequired)
                    {
                        acting.Add(form);
                        form.BeginInvoke(new Action(() => act(form)));
                    }
                    else
                        act(form);
                    return;
                }
            }
        }

        /// <summary>Fills the text boxes in tab order and presses the form's accept button.</summary>
        public static void Fill(Form form, params string[] texts)
        {
            TextBox[] boxes = All<TextBox>(form).OrderBy(t => t.TabIndex).ToArray();
            for (int i = 0; i < texts.Length; i++)
                boxes[i].Text = texts[i];
            ((Button)form.AcceptButton).PerformClick();
        }

        public static void Press(Form form, DialogResult result)
        {
            IEnumerable<Button> buttons = form.GetType().Name == "MessageBoxForm" ? (Button[])Field(form, "buttons") : All<Button>(form);
            buttons.First(b => b != null && (b.DialogResult == result || b.Text.Replace("&", "") == result.ToString())).PerformClick();
        }

        /// <summary>Picks a file in a (Mono) file dialog: its name box and its open/save button.</summary>
        public static Action<Form> PickFile(FileDialog dialog, string path)
        {
            return PickFile(() => dialog, path);
        }

        public static Action<Form> PickFile(Func<FileDialog> dialogOf, string path)
        {
            return form =>
            {
                FileDialog dialog = dialogOf();
                ((ComboBox)Field(dialog, "fileNameComboBox")).Text = path;
                ((Button)Field(dialog, "openSaveButton")).PerformClick();
            };
        }

        public static IEnumerable<T> All<T>(Control parent) where T : Control
        {
            foreach (Control c in parent.Controls)
            {
                if (c is T)
                    yield return (T)c;
                foreach (T inner in All<T>(c))
                    yield return inner;
            }
        }

        /// <summary>Waits, pumping messages, until the condition holds.</summary>
        public static void WaitFor(Func<bool> condition, int seconds = 30, [System.Runtime.CompilerServices.CallerFilePath] string file = "", [System.Runtime.CompilerServices.CallerLineNumber] int line = 0)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!condition())
            {
                if (DateTime.Now > end)
                    throw new TimeoutException("condition at " + Path.GetFileName(file) + ":" + line + " not met in " + seconds + " s");
                // the server in this process sets it again at each sign-in and sign-off, before
                // the line that makes the clients work here
                Control.CheckForIllegalCrossThreadCalls = false;
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        public static object Field(object obj, string name)
        {
            return FindField(obj.GetType(), name).GetValue(obj);
        }

        private static FieldInfo FindField(Type type, string name)
        {
            for (; type != null; type = type.BaseType)
            {
                FieldInfo f = type.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);
                if (f != null)
                    return f;
            }
            throw new MissingFieldException(name);
        }

        public static object Call(object obj, string name, params object[] args)
        {
            return obj.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(obj, args);
        }
    }
}
