using System.Collections.Generic;

namespace Zallanex.Automation.OEM.Common
{
    /// <summary>
    /// The function modules that use one I/O channel, each named once.
    /// </summary>
    public class ListOfEntryUsage
    {
        private readonly List<string> devices = new List<string>();

        public void Add(string device)
        {
            if (!devices.Contains(device))
                devices.Add(device);
        }

        /// <summary>
        /// Merges the users of another list into this one.
        /// </summary>
        public void Add(ListOfEntryUsage listOfUsage)
        {
            foreach (string device in listOfUsage.devices)
                Add(device);
        }

        public int Count
        {
            get { return devices.Count; }
        }

        /// <summary>
        /// The users' names for a message, separated by commas.
        /// </summary>
        public string ListOfDevice
        {
            get { return string.Join(", ", devices); }
        }
    }
}
