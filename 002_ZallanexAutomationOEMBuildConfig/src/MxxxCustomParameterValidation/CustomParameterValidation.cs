using System;
using System.Linq;
using _3S.ElreVia.Core;
using _3S.ElreVia.Core.Components;
using _3S.ElreVia.DeviceObject;
using Zallanex.Automation.OEM.BuildConfiguration;

namespace Zallanex.Automation.OEM.MxxxCustomParameterValidation
{
    /// <summary>
    /// Checks of the serial line protocol parameters that their type in the device description
    /// does not express: a value must be a whole number of 0 or more, and a time between frames
    /// must last at least 3.5 characters at the baud rate of the serial line the manager hangs on.
    /// </summary>
    public static class CustomParameterValidation
    {
        /// <summary>
        /// Characters a gap between two frames lasts at least, so that the receiver sees the end
        /// of a frame.
        /// </summary>
        private const double FrameGapCharacters = 3.5;

        private const string NotAWholeNumber = "In '{0}': '{1}' is '{2}', it must be a whole number of 0 or more.";
        private const string TimeBetweenFramesTooShort = "In '{0}': the time between frames is {1} ms, at {2} bauds it must be at least {3} ms.";

        /// <summary>
        /// Validates one element of a manager's parameter; message tells why it is not valid.
        /// </summary>
        public static bool IsParameterValid(IDeviceObject device, IConnector connector, IParameter parameter, IDataElement element, out string message)
        {
            message = string.Empty;
            long value;
            if (!long.TryParse(element.Value, out value) || value < 0)
            {
                message = string.Format(NotAWholeNumber, device.DeviceInfo.Name, element.Identifier, element.Value);
                return false;
            }
            if (element.Identifier == SerialLineRules.TimeBetweenFrames)
                return InterframeDelayValidate(element.Value, device, ref message);
            return true;
        }

        /// <summary>
        /// Validates the time between frames (ms) of a Modbus IO scanner.
        /// </summary>
        public static bool InterframeDelayValidate4IOScanner(string value, IDeviceObject device, IConnector connector, ref string message)
        {
            return InterframeDelayValidate(value, device, ref message);
        }

        /// <summary>
        /// A time between frames in ms is valid when it lasts at least FrameGapCharacters characters
        /// of SerialLineRules.BIT_NUMBER bits at the line's baud rate; for example at 19200 bauds
        /// 3.5 * 11 bits last 2.005 ms, so 3 ms is the least. A line without a baud rate is not
        /// judged.
        /// </summary>
        private static bool InterframeDelayValidate(string value, IDeviceObject device, ref string message)
        {
            IConnector line;
            IParameter settings;
            long baudrate;
            if (!GetSerialLine(device, out line, out settings)
                || !long.TryParse(settings.SubElements[SerialLineRules.Baudrate].Value, out baudrate) || baudrate <= 0)
                return true;

            long minimum = (long)Math.Ceiling(FrameGapCharacters * SerialLineRules.BIT_NUMBER * 1000 / baudrate);
            long delay;
            if (long.TryParse(value, out delay) && delay >= minimum)
                return true;
            message = string.Format(TimeBetweenFramesTooShort, device.DeviceInfo.Name, value, baudrate, minimum);
            return false;
        }

        /// <summary>
        /// The serial line a protocol manager hangs on: the connector of its parent (the embedded
        /// serial line connector, or a connector of a PCI serial line card) whose interface one of
        /// the manager's connectors shares, and the parameter of it that holds the line settings
        /// (the one with a SerialLineRules.Baudrate element).
        /// </summary>
        internal static bool GetSerialLine(IDeviceObject manager, out IConnector line, out IParameter settings)
        {
            line = null;
            settings = null;
            IMetaObject parent = SystemInstances.ObjectMgr.GetObjectToRead(manager.MetaObject.ProjectHandle, manager.MetaObject.ParentObjectGuid);
            IConnector[] candidates = parent?.Object is IConnector ? new[] { (IConnector)parent.Object }
                : (parent?.Object as IDeviceObject)?.Connectors.ToArray() ?? new IConnector[0];
            foreach (IConnector candidate in candidates)
            {
                if (!manager.Connectors.Any(connector => connector.Interface == candidate.Interface))
                    continue;
                settings = candidate.HostParameterSet.Cast<IParameter>()
                    .FirstOrDefault(parameter => parameter.SubElements.Cast<IDataElement>().Any(element => element.Identifier == SerialLineRules.Baudrate));
                if (settings != null)
                {
                    line = candidate;
                    return true;
                }
            }
            return false;
        }
    }
}
