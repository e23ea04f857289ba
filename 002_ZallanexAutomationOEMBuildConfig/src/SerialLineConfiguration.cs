using _3S.ElreVia.DeviceObject;
using Zallanex.Automation.OEM.MxxxCustomParameterValidation;
using Zallanex.Automation.OEM.MxxxErrorProviderInterfaces;

namespace Zallanex.Automation.OEM.BuildConfiguration
{
    partial class SerialLineRules
    {
        /// <summary>
        /// Reads the baud rate and the data format (the number of data bits, 7 or 8) of the serial
        /// line the manager hangs on, and checks the manager against them by its type: ASCII,
        /// Modbus or Modbus IO scanner. An ASCII manager may not run at BaurateLimit bauds or more
        /// (19200, the rate below it, is the most it supports). A manager on a line without
        /// settings, or of another type, is not checked.
        /// </summary>
        private void AnalyzeSerialLineConfiguration(IDeviceObject deviceManager, IBuildMessageLogger analyser)
        {
            IConnector line;
            IParameter settings;
            if (!CustomParameterValidation.GetSerialLine(deviceManager, out line, out settings))
                return;

            long baudrate;
            long.TryParse(settings.SubElements[Baudrate].Value, out baudrate);
            long dataBits;
            long.TryParse(settings.SubElements[DataFormat].Value, out dataBits);

            switch (deviceManager.DeviceIdentification.Type)
            {
                case ASCIIType:
                    if (baudrate >= BaurateLimit)
                    {
                        string message = string.Format(Resources.M258BuildConfiguration.SerialLineBaudrateLimit, deviceManager.DeviceInfo.Name);
                        analyser.AddMessage(deviceManager.MetaObject.ObjectGuid, 0, message, CompilerMessage.Warning, CompilerMessageWhen.Always);
                    }
                    AnalyzeASCIIConfiguration(deviceManager, line.Interface, dataBits, analyser);
                    break;
                case ModbusType:
                    AnalyzeModbusConfiguration(deviceManager, line.Interface, dataBits, analyser);
                    break;
                case ModbusIOScanner.TYPE:
                    AnalyzeModbusIOScannerConfiguration(deviceManager, dataBits, analyser);
                    break;
                default:
                    break;
            }
        }
    }
}
