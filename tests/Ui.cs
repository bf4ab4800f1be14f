/*
 * Gives xUnit tests one background STA thread that runs queued actions in order. Run queues the
 * test and waits for it. On that thread, a 50 ms timer records and answers each visible modal form
 * through Answer. Run then rethrows any failure with the recorded dialog texts. Until, Wait and
 * Later pump or defer work so dialogs and timers can move on. Get, Set, Call and Click reach
 * non-public members by reflection. Run must not be called from inside a test: the single thread
 * would then wait on itself until the timeout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace MidiControl.Tests
{
    /// <summary>
    /// Runs test code on one UI thread, pumps its messages while waiting, and answers the modal
    /// dialogs the program opens (message boxes included), recording what they said.
    /// </summary>
    public static class Ui
    {
        private static readonly Thread thread;
        /// <summary>
        /// The queue is never completed, so the worker's loop lasts as long as the process.
        /// </summary>
        private static readonly System.Collections.Concurrent.BlockingCollection<Action> work = new System.Collections.Concurrent.BlockingCollection<Action>();
        /// <summary>
        /// Holds one "title: text" entry per answered modal form. It is cleared at the start of
        /// each Run.
        /// </summary>
        public static readonly List<string> Dialogs = new List<string>();
        /// <summary>Decides how each modal dialog is answered; it may act on the form itself. Null: OK.</summary>
        public static Func<Form, DialogResult> Answer;
        /// <summary>
        /// Marks forms already answered while they are still showing, so each showing is recorded
        /// only once.
        /// </summary>
        private static readonly HashSet<Form> answered = new HashSet<Form>();

        static Ui()
        {
            // Background, so this endless loop doesn't keep the process alive.
            thread = new Thread(() => { foreach (Action a in work.GetConsumingEnumerable()) a(); }) { IsBackground = true };
            // Windows Forms expects a single-threaded apartment for its UI thread.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
        }

        public static void Run(Action test)
        {
            Exception failure = null;
            using (ManualResetEvent done = new ManualResetEvent(false))
            {
                work.Add(() =>
                {
                    Dialogs.Clear();
                    // Resets the answers so one test's choices don't carry into the next.
                    Answer = null;
                    // A Forms timer ticks on this thread only while messages are pumped, for
                    // example inside a modal dialog's loop or in Until.
                    var timer = new System.Windows.Forms.Timer { Interval = 50 };
                    timer.Tick += (s, e) => AnswerModal();
                    timer.Start();
                    // The exception is caught so the worker loop survives. It is rethrown on the
                    // caller's thread.
                    try { test(); } catch (Exception ex) { failure = ex; }
                    timer.Dispose();
                    // The list is copied first, because closing forms changes OpenForms.
                    foreach (Form f in Application.OpenForms.Cast<Form>().ToList()) { f.Close(); f.Dispose(); }
                    done.Set();
                });
                // 120000 ms is the two-minute limit named in the message.
                if (!done.WaitOne(120000)) throw new TimeoutException("The test didn't finish in 2 minutes.\nDialogs: " + string.Join("\n", Dialogs));
            }
            // The original exception stays as the inner exception.
            if (failure != null) throw new Exception(failure.Message + "\nDialogs: " + string.Join("\n", Dialogs), failure);
        }

        private static void AnswerModal()
        {
            List<Form> showing = Application.OpenForms.Cast<Form>().Where(f => f.Visible && f.Modal).ToList();
            // Drops forms that are no longer showing, so a form that is shown again is answered
            // again.
            answered.IntersectWith(showing);
            foreach (Form f in showing)
            {
                if (!answered.Add(f)) continue;
                Dialogs.Add(f.Text + ": " + Text(f));
                DialogResult answer = Answer == null ? DialogResult.OK : Answer(f);
                // None leaves the dialog open, for when Answer handles the form itself. Setting
                // DialogResult closes a modal form.
                if (answer != DialogResult.None) f.DialogResult = answer;
            }
        }

        // A form's own text and that of every control and string field on it.
        private static string Text(Form f)
        {
            var parts = new List<string>();
            // Reads every instance string field on the form's runtime type, private ones included.
            foreach (var field in f.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public))
                if (field.FieldType == typeof(string)) parts.Add(field.GetValue(f) as string);
            Action<Control> walk = null;
            // Walks child controls depth first. The form's own Text is added by the caller
            // instead.
            walk = c => { foreach (Control child in c.Controls) { parts.Add(child.Text); walk(child); } };
            walk(f);
            return string.Join(" | ", parts.Where(p => !string.IsNullOrEmpty(p)));
        }

        /// <summary>Pumps messages until the condition holds; false on timeout.</summary>
        public static bool Until(Func<bool> condition, int timeoutMs = 10000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(timeoutMs);
            while (!condition())
            {
                if (DateTime.Now > end) return false;
                // DoEvents lets timers tick, so modal dialogs still get answered while the test
                // waits.
                Application.DoEvents();
                Thread.Sleep(10);
            }
            return true;
        }

        /// <summary>
        /// The condition is never true, so this always pumps for the full time.
        /// </summary>
        public static void Wait(int ms) { Until(() => false, ms); }

        /// <summary>
        /// Runs the action once, a moment later: from an answer, what opens another modal dialog
        /// must wait, since the answering timer doesn't tick again until the answer returns.
        /// </summary>
        public static void Later(Action action)
        {
            var later = new System.Windows.Forms.Timer { Interval = 100 };
            // Stops before acting, so the action runs once even if it opens a modal dialog.
            later.Tick += (s, e) => { later.Stop(); action(); };
            later.Start();
        }

        public static T Get<T>(object o, string name)
        {
            // Accepts a Type for static members. Base types are searched one by one because
            // reflection doesn't return private members inherited from a base class.
            Type t = o as Type ?? o.GetType();
            object target = o is Type ? null : o;
            const BindingFlags all = BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public;
            for (; t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, all);
                if (f != null) return (T)f.GetValue(target);
                PropertyInfo p = t.GetProperty(name, all);
                if (p != null) return (T)p.GetValue(target);
            }
            throw new MissingMemberException(name);
        }

        public static void Set(object o, string name, object value)
        {
            // Looks only at instance fields found on the runtime type.
            o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(o, value);
        }

        public static object Call(object o, string name, params object[] args)
        {
            Type t = o as Type ?? o.GetType();
            // Takes the first method with that name and argument count, so overloads with the same
            // count are not told apart.
            MethodInfo m = t.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public)
                .First(x => x.Name == name && x.GetParameters().Length == args.Length);
            try { return m.Invoke(o is Type ? null : o, args); }
            catch (TargetInvocationException ex) { throw ex.InnerException; }
        }

        public static void Click(object o, string handler)
        {
            // Calls an (object, EventArgs) handler with the object itself as sender.
            Call(o, handler, o, EventArgs.Empty);
        }
    }
}
