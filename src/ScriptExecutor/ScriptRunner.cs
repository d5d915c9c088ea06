using System;
using System.Threading;
using PABCSystem;
using StmParser;

namespace ScriptExecutor
{
    public class ScriptRunner
    {
        public LaunchInfo Launch;
        public System.Windows.Forms.RichTextBox OutputBox;
        public KeyStateQuery NGetKeyState;

        public void InitializeRunner()
        {
        }

        public ScriptRunner() => InitializeRunner();

        public void LogMessage(string message)
        {
            MiscData.MiscData.Log(new object[] { message });
        }

        /// <summary>
        /// Runs on the worker thread. It attaches handlers and then suspends itself, so the script
        /// starts only when the pause key resumes it.
        /// </summary>
        public void RunScript()
        {
            try
            {
                Launch.OwnerForm.CurrentScript.otp += new OutputCallback(LogMessage);
                Launch.OwnerForm.CurrentScript.stopped += new HaltCallback(PABCSystem.PABCSystem.Halt);
                Launch.OwnerForm.ScriptThread.Suspend();
                Launch.OwnerForm.CurrentScript.Execute(Launch.entry_point);
            }
            catch (Exception ex)
            {
                PABCSystem.PABCSystem.Writeln(ex);
                PABCSystem.PABCSystem.Readln();
                PABCSystem.PABCSystem.Halt();
            }
        }

        public void ShowSuspended()
        {
            OutputBox.Invoke(new Action(() => OutputBox.Text = "Susp"));
        }

        /// <summary>
        /// A toggle loop. It waits for a press-and-release of the pause key while the script is
        /// suspended, then resumes it. It then waits for another press-and-release while the script
        /// runs, then suspends it. Bit 0x80 of NGetKeyState is the key-down flag. A state change by
        /// the script itself, such as susp, also ends a wait.
        /// </summary>
        public void MonitorPause()
        {
            var form = Launch.OwnerForm;
            while (true)
            {
                try
                {
                    while ((NGetKeyState(form.PauseKey) & 0x80) == 0 && (form.ScriptThread.ThreadState & ThreadState.Suspended) == ThreadState.Suspended)
                        PABCSystem.PABCSystem.Sleep(1);
                    while ((NGetKeyState(form.PauseKey) & 0x80) == 0x80 && (form.ScriptThread.ThreadState & ThreadState.Suspended) == ThreadState.Suspended)
                        PABCSystem.PABCSystem.Sleep(1);

                    if ((form.ScriptThread.ThreadState & ThreadState.Suspended) == ThreadState.Suspended)
                        form.ScriptThread.Resume();
                    // OutputBox belongs to the form's UI thread, so the text is set there.
                    OutputBox.Invoke(new Action(() => OutputBox.Text = "Resm"));

                    while ((NGetKeyState(form.PauseKey) & 0x80) == 0 && !((form.ScriptThread.ThreadState & ThreadState.Suspended) == ThreadState.Suspended))
                        PABCSystem.PABCSystem.Sleep(1);
                    while ((NGetKeyState(form.PauseKey) & 0x80) == 0x80 && !((form.ScriptThread.ThreadState & ThreadState.Suspended) == ThreadState.Suspended))
                        PABCSystem.PABCSystem.Sleep(1);

                    MiscData.MiscData.Log(new object[] { form.ScriptThread.ThreadState });

                    if (!((form.ScriptThread.ThreadState & ThreadState.Suspended) == ThreadState.Suspended))
                        form.ScriptThread.Suspend();
                    ShowSuspended();
                }
                catch (Exception ex)
                {
                    PABCSystem.PABCSystem.Writeln(ex);
                    PABCSystem.PABCSystem.Readln();
                    PABCSystem.PABCSystem.Halt();
                }
            }
        }
    }
}
