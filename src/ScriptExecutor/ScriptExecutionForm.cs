/*
 * Runs a script on a worker thread under a small window whose text shows whether it is suspended.
 * The constructor builds a LaunchInfo and a ScriptRunner and loads the Script. It starts the
 * worker on RunScript and a second thread on MonitorPause, which toggles the worker with the pause
 * key. Then it runs the form's message loop on the calling thread. The runner reaches the script
 * and threads through LaunchInfo.OwnerForm, so these fields must be set before the threads read
 * them.
 */
using System;
using System.Threading;
using System.Runtime.InteropServices;
using PABCSystem;
using StmParser_implementation______;
using StmParser;

namespace ScriptExecutor
{
    public class ScriptExecutionForm : System.Windows.Forms.Form
    {
        internal Script RunningScript;
        internal Thread ScriptWorker;
        internal Thread form_thr;
        internal Thread pause_thr;
        internal byte pause_key;
        
        protected internal Script CurrentScript { get => RunningScript; set => RunningScript = value; }
        protected internal Thread ScriptThread { get => ScriptWorker; set => ScriptWorker = value; }
        protected internal Thread FormThread { get => form_thr; set => form_thr = value; }
        protected internal Thread PauseThread { get => pause_thr; set => pause_thr = value; }
        protected internal byte PauseKey { get => pause_key; set => pause_key = value; }
        
        /// <summary>
        /// The key's state as the keyboard has it now, for any thread; bit 0x8000 is the key-down
        /// flag.
        /// </summary>
        [DllImport ("User32.dll", CharSet =CharSet.Ansi)]
        public static extern short GetAsyncKeyState (int vKey);

        /// <summary>
        /// Virtual-key code of the pause key, passed to GetAsyncKeyState by MonitorPause.
        /// </summary>
        public void InitializeForm() => pause_key = 0xC0;

        internal ScriptExecutionForm (string entry_point, bool debug)
        {
            InitializeForm();
            var launch = new LaunchInfo(entry_point);
            launch.OwnerForm = this;
            try
            {
                var runner = new ScriptRunner();
                runner.Launch = launch;
                // The Script is built from the first part SmartSplit gives on '#', while RunScript
                // passes the whole entry point, label included, to Execute.
                RunningScript = new Script(StmParser_implementation______.StmParser_implementation______.SmartSplit(runner.Launch.entry_point, '#', 2)[0]);
                ScriptWorker = new Thread(new ThreadStart(runner.RunScript));
                // RunScript suspends this worker before executing, so the script waits for the
                // pause monitor to resume it, which is why the box starts as "Susp".
                ScriptWorker.Start();
                form_thr = Thread.CurrentThread;

                runner.OutputBox = new System.Windows.Forms.RichTextBox();
                Controls.Add(runner.OutputBox);
                runner.OutputBox.Text = "Susp";
                RunningScript.susp_called += new SuspendCallback(runner.ShowSuspended);
                // The monitor thread has no message loop, so it asks for the keyboard's own state;
                // the high byte carries the key-down flag 0x80.
                runner.NGetKeyState = k => (byte)(GetAsyncKeyState(k) >> 8);

                pause_thr = new Thread(new ThreadStart(runner.MonitorPause));
                pause_thr.Start();
                // Blocks until the form closes; this thread owns OutputBox, so the other threads
                // reach it through Invoke.
                System.Windows.Forms.Application.Run(this);
            }
            catch (Exception ex)
            {
                PABCSystem.PABCSystem.Writeln(ex);
                PABCSystem.PABCSystem.Readln();
                PABCSystem.PABCSystem.Halt();
            }
        }
        
        internal ScriptExecutionForm (string entry_point) : this(entry_point,true) 
            => InitializeForm();
        
        protected internal ScriptExecutionForm() => InitializeForm();
    }
}
