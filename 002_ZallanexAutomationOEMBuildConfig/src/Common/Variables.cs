using System;
using System.Collections.Generic;
using System.Linq;
using _3S.ElreVia.DeviceObject;

namespace Zallanex.Automation.OEM.Common
{
    /// <summary>
    /// The ExpertIO channels (keys such as I0.2) that the application may still address while a
    /// function module uses them. ExpertIOChecker sets them from the ExpertIO connector it reads.
    /// </summary>
    public static class Variables
    {
        /// <summary>
        /// The ExpertIO parameter that lists the authorized channels, separated by commas.
        /// </summary>
        public const long AuthorizedAddressParameterId = 12352;

        public static List<string> AuthorizedAddress { get; private set; } = new List<string>();

        internal static void Read(IConnector expertIO)
        {
            IParameter parameter = expertIO.HostParameterSet.GetParameter(AuthorizedAddressParameterId);
            AuthorizedAddress = parameter == null ? new List<string>()
                : parameter.Value.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(key => key.Trim()).ToList();
        }
    }
}
