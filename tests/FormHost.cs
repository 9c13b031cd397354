/*
 * Runs the form's message loop on an STA thread of its own and gives tests three ways in. Do and
 * Read run code on that thread and wait for it. Get and the reflection helpers reach private
 * fields and protected handlers. A timer on the UI thread closes message boxes and fills file
 * dialogs while a test waits. Application.OpenForms and the current directory are shared by the
 * whole process, which is why test parallelization is switched off for the assembly.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using SerialCommunication;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DNPModule.Tests
{
    /// <summary>
    /// Starts the program through its own entry point on a UI thread of its own, answers the
    /// message boxes and file dialogs it opens as a user would, and reaches the form's parts.
    /// </summary>
    sealed class FormHost : IDisposable
    {
        public readonly FrmDNPModule Form;
        // texts of the message boxes that were shown and closed, in order.
        public readonly List<string> Messages = new List<string>();
        // typed into the next file dialog before it is accepted.
        public string FileName;
        readonly Thread ui;

        public FormHost()
        {
            // Relative paths that the program opens resolve against the test output directory.
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            ui = new Thread(() =>
            {
                // A Windows Forms timer ticks on the thread that created it, and modal dialogs
                // keep pumping that thread's messages. So Answer still runs while a message box or
                // file dialog blocks a click.
                var timer = new System.Windows.Forms.Timer { Interval = 50 };
                timer.Tick += (s, e) => Answer();
                timer.Start();
                // Calls the program's Main by reflection. It returns only when the form closes,
                // which ends this thread.
                typeof(FrmDNPModule).Assembly.EntryPoint.Invoke(null, null);
            });
            // STAThread on Main affects only a process's first thread, so this thread's apartment
            // is set by hand before it starts.
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            Form = WaitFor(() => Application.OpenForms.OfType<FrmDNPModule>().FirstOrDefault());
            // the last thing that Form1_Load sets.
            WaitFor(() => Get<object>("selectedDNPGrd"));
        }

        /// <summary>
        /// True once Main has returned within five seconds.
        /// </summary>
        public bool Closed => ui.Join(5000);

        void Answer()
        {
            // Works on a copy, since closing a dialog changes OpenForms while it is being walked.
            foreach (Form open in Application.OpenForms.Cast<Form>().ToArray())
            {
                if (open is FrmDNPModule)
                    continue;
                // A form whose type has a private msgbox_text field is taken as a message box. Its
                // text is recorded under the lock, and the box is closed as pressing OK would.
                var text = open.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
                if (text != null)
                {
                    lock (Messages)
                        Messages.Add((string)text.GetValue(open));
                    open.Close();
                    continue;
                }
                var controls = Descendants(open).ToList();
                // The editable ComboBox of exactly that type holds the file name, and the Save or
                // Open button accepts. FileName is cleared so it answers a single dialog. A dialog
                // with no FileName is left open until Do times out.
                var name = controls.OfType<ComboBox>().FirstOrDefault(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown);
                var accept = controls.OfType<Button>().FirstOrDefault(b => b.Text == "Save" || b.Text == "Open");
                if (name != null && accept != null && FileName != null)
                {
                    name.Text = FileName;
                    FileName = null;
                    accept.PerformClick();
                }
            }
        }

        static IEnumerable<Control> Descendants(Control parent)
        {
            foreach (Control child in parent.Controls)
            {
                yield return child;
                foreach (var grandChild in Descendants(child))
                    yield return grandChild;
            }
        }

        /// <summary>
        /// Runs action on the UI thread; a dialog that nobody answers fails the test.
        /// </summary>
        public void Do(Action action)
        {
            // Thirty seconds bounds a click that opens a dialog Answer cannot close. EndInvoke
            // passes back what the action threw, so an assertion inside it fails the test.
            var done = Form.BeginInvoke(action);
            if (!done.AsyncWaitHandle.WaitOne(30000))
                throw new TimeoutException();
            Form.EndInvoke(done);
        }

        /// <summary>
        /// Reads any field of the form by name, public or not. An unknown name throws, because
        /// GetField then returns null.
        /// </summary>
        public T Get<T>(string field) => (T)typeof(FrmDNPModule).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(Form);

        /// <summary>
        /// Buttons and tool strip items both have PerformClick but share no type that declares it,
        /// hence the lookup by name.
        /// </summary>
        public void Click(string item) => Do(() => Get<Component>(item).GetType().GetMethod("PerformClick").Invoke(Get<Component>(item), null));

        public string Status => Read(() => Get<ToolStripStatusLabel>("stLabel").Text);

        public T Read<T>(Func<T> value)
        {
            T result = default(T);
            Do(() => result = value());
            return result;
        }

        public static BindingList<DNPData> RefList(DataGridView grid) => (BindingList<DNPData>)grid.GetType().GetField("RefList").GetValue(grid);

        public List<DataGridView> Grids => ((IEnumerable)Get<object>("dgvwList")).Cast<DataGridView>().ToList();

        /// <summary>
        /// A click on a cell, as DNPDGView takes it.
        /// </summary>
        public void ClickCell(string grid, int column, int row) => Do(() => Invoke(Get<DataGridView>(grid), "OnCellClick", new DataGridViewCellEventArgs(column, row)));

        public static object Invoke(object target, string method, params object[] args) =>
            target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(target, args);

        public static T WaitFor<T>(Func<T> value)
        {
            // Tries 200 times, 50 ms apart, which is about ten seconds. False, zero and null all
            // count as not ready yet.
            for (int i = 0; i < 200; i++)
            {
                T result = value();
                if (result != null && !result.Equals(default(T)))
                    return result;
                Thread.Sleep(50);
            }
            throw new TimeoutException();
        }

        public void Dispose()
        {
            // After TSBClose the thread has ended and the form can no longer take an invoke, so
            // Close is sent only while the thread runs.
            if (ui.IsAlive)
                Do(() => Form.Close());
            ui.Join(5000);
        }
    }
}
