/*
 * Carries the entry point from ScriptExecutionForm to its ScriptRunner, plus the owning form,
 * through which the runner reaches the script and its threads.
 */
namespace ScriptExecutor
{
    public class LaunchInfo
    {
        public string entry_point;
        public ScriptExecutionForm OwnerForm;

        public void InitializeInfo()
        {
            if (string.IsNullOrEmpty(entry_point))
                entry_point = "";
        }

        public LaunchInfo(string _entry_point)
        {
            InitializeInfo();
            entry_point = _entry_point;
        }

        protected internal LaunchInfo() => InitializeInfo();
    }
}
