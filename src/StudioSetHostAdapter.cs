/*
 * Forwards each IStudioSetHost member to the Form1Integra7 method whose name adds a "Host" prefix,
 * passing arguments and results through unchanged. It adds no logic or state of its own, so code
 * that uses the interface can reach the main form without depending on the form type.
 */
namespace MidiControl
{
    internal class StudioSetHostAdapter : IStudioSetHost
    {
        /// <summary>
        /// The form every call is handed to; it is set once in the constructor.
        /// </summary>
        private readonly Form1Integra7 form;

        public StudioSetHostAdapter(Form1Integra7 form)
        {
            this.form = form;
        }

        public string CheckStudioSetConnection()
        {
            return form.HostCheckStudioSetConnection();
        }

        public void SelectStudioSet(int number)
        {
            form.HostSelectStudioSet(number);
        }

        public string SetCurrentStudioSetName(string name)
        {
            return form.HostSetCurrentStudioSetName(name);
        }

        public string ReadCurrentStudioSetName()
        {
            return form.HostReadCurrentStudioSetName();
        }

        public string GetStudioSetName(int number)
        {
            return form.HostGetStudioSetName(number);
        }

        public void UpdateStudioSetName(int number, string name)
        {
            form.HostUpdateStudioSetName(number, name);
        }

        public void SaveUserStudioSets(int firstStudioSet, UserStudioSet[] sets)
        {
            form.HostSaveUserStudioSets(firstStudioSet, sets);
        }

        public string GetKnownStudioSetName(int number)
        {
            return form.HostGetKnownStudioSetName(number);
        }

        public string ReadStudioSetNames(int first, int count)
        {
            return form.HostReadStudioSetNames(first, count);
        }

        /// <summary>
        /// Forwarded like the rest, so the form decides how the parts view reloads.
        /// </summary>
        public void RefreshParts()
        {
            form.HostRefreshParts();
        }
    }
}
