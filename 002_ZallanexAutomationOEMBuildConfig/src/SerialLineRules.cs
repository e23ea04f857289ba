/*
 * Checks the serial line settings of the device being built and reports warnings through the build
 * message logger. Analyse sends each non-excluded controller connector, by its interface string,
 * either to AnalyzeEmbeddedSerialLine or to AnalyzeSerialLineOnPCI. Both pass the serial device
 * they find on to AnalyzeSerialLineConfiguration. Both also add to a soMachineManagerCnt passed by
 * reference, which Analyse checks once after all connectors are done. The ASCII, Modbus and Modbus
 * IO scanner checks read parameters by id from a connector's host parameter set and compare them
 * with the data bits given by their caller; the first two read each sub-value through
 * GetAndCheckValue.
 */
using System;
using _3S.ElreVia.Core;
using _3S.ElreVia.Core.Components;
using _3S.ElreVia.Core.Device;
using _3S.ElreVia.DeviceObject;
using _3S.ElreVia.Core.Objects;
using Zallanex.Automation.OEM.MxxxCustomParameterValidation;
using Zallanex.Automation.OEM.MxxxErrorProviderInterfaces;

namespace Zallanex.Automation.OEM.BuildConfiguration
{

    [TypeGuid("{874BFAE3-2615-40f1-B9E9-25290E772659}")]
    partial class SerialLineRules : IBuildAnalyserRule
    {
        const string InterframeDelayValidateMethod = "InterframeDelayValidate";

        /// <summary>
        /// Host parameter ids whose sub-elements hold the settings read by
        /// AnalyzeASCIIConfiguration and AnalyzeModbusConfiguration.
        /// </summary>
        const long ASCIIParameter = 10010;
        const long ModbusParameter = 10020;

        //Param Index
        public const string Baudrate = "Bauds";
        public const int BaurateLimit = 38400;

        //Device Identification
        const int PCISerialType = 41000;
        const int ASCIIType = 41100;
        const int ModbusType = 41101;
        const int SoMachineType = 41102;
        /// <summary>
        /// TYPE is matched against a device identification type and INTERFACE against a connector
        /// interface, while MODE and TIME_BETWEEN_FRAMES are host parameter ids.
        /// </summary>
        public static class ModbusIOScanner
        {
            public const int TYPE = 90;
            public const string INTERFACE = "Zallanex.ModbusSerial";
            public const long MODE = 9000;
            public const long TIME_BETWEEN_FRAMES = 9002;
            /// <summary>
            /// The single quotes are part of the compared text: a parameter value of 'RTU' with
            /// quotes matches, a bare RTU does not.
            /// </summary>
            public const string MODE_RTU = "'RTU'";
            public const string MODE_ASCII = "'ASCII'";
        }

        public const string DataFormat = "DataFormat";
        /// <summary>
        /// Sub-element names under ASCIIParameter that AnalyzeASCIIConfiguration passes to
        /// GetAndCheckValue.
        /// </summary>
        public const string Timeout = "FrameReceivedTimeout";
        public const string FrameLengthReceived = "FrameLengthReceived";
        public const string CharFrameStart = "CharFrameStart";
        public const string CharFrameEnd1 = "CharFrameEnd1";
        public const string CharFrameEnd2 = "CharFrameEnd2";

        internal const int BIT_NUMBER = 11; // see Mxxx_SerialLine_TN252_2.doc

        //Parameters Modbus ASCII
        public const string Mode = "Mode";
        public const string TimeBetweenFrames = "InterframeDelay";
        public const string Address = "Address";
        public const long EnumRTU = 0;
        public const long EnumASCII = 1;

        /// <summary>
        /// Id of the structured device view from which AnalyzeSerialLineOnPCI reads a serial
        /// module's slot index.
        /// </summary>
        public Guid GUID_DEVICEVIEW = new Guid("D9B2B2CC-EA99-4c3b-AA42-1E5C49E65B84");

        public void Analyse(IBuildMessageLogger analyser)
        {
            IMetaObject deviceMeta = SystemInstances.ObjectMgr.GetObjectToRead(analyser.ProjectHandle, analyser.Device);
            // An unreadable or excluded device gives no messages at all, not even the manager
            // count warning.
            if (deviceMeta == null)
            {
                return;
            }

            if (this.SkipBuildAnalysis(deviceMeta))
            {
                return;
            }

            // One counter is shared by reference with both analysers, so managers on the embedded
            // line and under PCI modules are counted together.
            int soMachineManagerCnt = 0;
            foreach (Guid childGuid in deviceMeta.SubObjectGuids)
            {
                IMetaObject mxxxSelectionMeta = SystemInstances.ObjectMgr.GetObjectToRead(analyser.ProjectHandle, childGuid);
                if (mxxxSelectionMeta == null)
                {
                    continue;
                }
                IExplicitConnector selectedController = mxxxSelectionMeta.Object as IExplicitConnector;
                if (selectedController == null)
                {
                    continue;
                }

                // An excluded controller slot is skipped; the later slots are still checked.
                if (this.SkipBuildAnalysis(mxxxSelectionMeta))
                {
                    continue;
                }

                // Connectors with any other interface add nothing to the count and are not
                // checked.
                if (selectedController.Interface == "Zallanex.Mxxx.Serial1")
                {
                    this.AnalyzeEmbeddedSerialLine(selectedController, analyser, ref soMachineManagerCnt);
                }
                else if (selectedController.Interface == "Zallanex.Mxxx.PCI")
                {
                    this.AnalyzeSerialLineOnPCI(selectedController, analyser, ref soMachineManagerCnt);
                }
            }

            // More than two counted managers give one warning naming the device, tied to no object
            // since Guid.Empty is used; for example, one manager on the embedded line plus two
            // under PCI modules makes 3.
            if (soMachineManagerCnt > 2)
            {
                analyser.AddMessage(Guid.Empty, 0, string.Format(Resources.M258BuildConfiguration.SerialLineSoMachineProtocolLimitation, deviceMeta.Name), CompilerMessage.Warning, CompilerMessageWhen.Always);
            }
        }

		private bool GetAndCheckValue(
				IParameter param,
				string subParamName,
				string visibleParamName,
				out long value,
				IBuildMessageLogger analyser,
				IDeviceObject device,
				IConnector connector
				)
		{
            value = 0;

			IDataElement subElement = param.SubElements[subParamName];

            // When Value is not a whole number, TryParse sets value to 0, so the caller's checks
            // then see 0, the same as an unset character, length or timeout.
            long.TryParse(subElement.Value, out value);

            string message;
            // The parsed value is handed back even when validation fails; only the false result
            // tells the caller to stop, and the validator's message is logged on the device's own
            // object.
            if (!CustomParameterValidation.IsParameterValid(device, connector, param, subElement, out message))
            {
                analyser.AddMessage(device.MetaObject.ObjectGuid, 0, message, CompilerMessage.Warning, CompilerMessageWhen.Always);
                return false;
            }
            return true;

		}

		#region ModbusASCII

		private void AnalyzeEmbeddedSerialLine(IExplicitConnector slExplicitConnector, IBuildMessageLogger analyser, ref int soMachineManagerCnt)
		{
			// Only a connector that is also IConnector7 is examined; any other connector is left
			// unchecked.
			IConnector7 connector = slExplicitConnector as IConnector7;
			if (connector != null)
			{
				foreach (Guid g in slExplicitConnector.MetaObject.SubObjectGuids)
				{
					// The loop ends at the first readable child: its device is counted if it is of
					// SoMachineType, then analysed, and later children are never visited.
					var meta = SystemInstances.ObjectMgr.GetObjectToRead(analyser.ProjectHandle, g);
					if (meta != null)
					{
						IDeviceObject deviceManager = meta.Object as IDeviceObject;
						if (deviceManager.DeviceIdentification.Type == SoMachineType)
                        {
                            soMachineManagerCnt = soMachineManagerCnt + 1;
                        }

                        AnalyzeSerialLineConfiguration(deviceManager, analyser);

						return; // only one serial slots are allowed
                    }
				}
			}
		}
	


		private void AnalyzeASCIIConfiguration(
			IDeviceObject deviceManager, 
			string interfaceName, 
			long DataBits, 
			IBuildMessageLogger analyser
			)
		{
			foreach (IConnector connector in deviceManager.Connectors)
			{
				if (connector.Interface.Equals(interfaceName))
				{
					IParameter param = connector.HostParameterSet.GetParameter(ASCIIParameter);
                    // Combining with &= rather than && means all five sub-values are validated,
                    // and each invalid one logs its own warning before the method returns.
                    bool paramsValid = true;

					long charFrameStart = 0;
                    paramsValid &= GetAndCheckValue(param, CharFrameStart, "Start Character", out charFrameStart, analyser, deviceManager, connector);

					long charFrameEnd1 = 0;
                    paramsValid &= GetAndCheckValue(param, CharFrameEnd1, "First End Character", out charFrameEnd1, analyser, deviceManager, connector);

					long charFrameEnd2 = 0;
                    paramsValid &= GetAndCheckValue(param, CharFrameEnd2, "Second End Character", out charFrameEnd2, analyser, deviceManager, connector);

					long frameLengthReceived = 0;
                    paramsValid &= GetAndCheckValue(param, FrameLengthReceived, "Frame Length Received", out frameLengthReceived, analyser, deviceManager, connector);

					long timeout = 0;
                    paramsValid &= GetAndCheckValue(param, Timeout, "Frame Received Timeout", out timeout, analyser, deviceManager, connector);

                    if (!paramsValid)
                    {
                        return;
                    }

					// A frame may end by timeout or by received length but not both: timeout 50
					// with length 10 warns, while timeout 50 with length 0 does not.
					if (timeout != 0 && frameLengthReceived != 0)
					{
						string message = string.Format(Resources.M258BuildConfiguration.SerialLineWithTooStopMode, deviceManager.DeviceInfo.Name);
						analyser.AddMessage(deviceManager.MetaObject.ObjectGuid, 0, message, CompilerMessage.Warning, CompilerMessageWhen.Always);
					}

					// With no timeout, no length and no first end character, nothing is set to end
					// a frame, so a separate warning is given.
					if (timeout == 0 && frameLengthReceived == 0 && charFrameEnd1 == 0)
					{
						string message = string.Format(Resources.M258BuildConfiguration.SerialLineWithoutStopMode, deviceManager.DeviceInfo.Name);
						analyser.AddMessage(deviceManager.MetaObject.ObjectGuid, 0, message, CompilerMessage.Warning, CompilerMessageWhen.Always);
					}

					// A second end character set while the first is 0 warns, so the end characters
					// must be filled in order.
					if (charFrameEnd1 == 0 && charFrameEnd2 != 0)
					{
						string message = string.Format(Resources.M258BuildConfiguration.SerialLineWithoutFirstEndCharacter, deviceManager.DeviceInfo.Name);
						analyser.AddMessage(deviceManager.MetaObject.ObjectGuid, 0, message, CompilerMessage.Warning, CompilerMessageWhen.Always);
					}

					// In 7bits mode, only ASCII characters in range 0...127 are allowed.
					// This means char parameters must be < 128
					if (DataBits == 7 && (charFrameStart > 127 || charFrameEnd1 > 127 || charFrameEnd2 > 127))
					{
						string message = string.Format(Resources.M258BuildConfiguration.SerialLineDataFormat, deviceManager.DeviceInfo.Name);
						analyser.AddMessage(deviceManager.MetaObject.ObjectGuid, 0, message, CompilerMessage.Warning, CompilerMessageWhen.Always);
					}

					// Only the first connector with the requested interface is checked.
					break;
				}
			}
		}

		private void AnalyzeModbusConfiguration(
			IDeviceObject deviceManager, 
			string interfaceName, 
			long DataBits, 
			IBuildMessageLogger analyser
			)
		{
			foreach (IConnector connector in deviceManager.Connectors)
			{
				if (connector.Interface.Equals(interfaceName))
				{
					IParameter param = connector.HostParameterSet.GetParameter(ModbusParameter);
                    // As in the ASCII check, every sub-value is validated before giving up, and
                    // any single failure skips the mode check.
                    bool paramsValid = true;

					long transmissionMode = 0;
                    paramsValid &= GetAndCheckValue(param, Mode, "Transmission Mode", out transmissionMode, analyser, deviceManager, connector);

					long timeBetweenFrames = 0;
                    paramsValid &= GetAndCheckValue(param, TimeBetweenFrames, "Time Between Frames", out timeBetweenFrames, analyser, deviceManager, connector);

					long address = 0;
                    paramsValid &= GetAndCheckValue(param, Address, Address, out address, analyser, deviceManager, connector);

                    if (!paramsValid)
                    {
                        return;
                    }
					
					// Mode 1 needs 7 data bits and mode 0 needs 8; for example, ASCII with
					// DataBits 8 warns, while any other mode value is not checked.
					switch (transmissionMode)
					{
						case EnumASCII:
							if (DataBits != 7)
							{
								string message = String.Format(Resources.M258BuildConfiguration.ModbusMode, "ASCII", "7");
								analyser.AddMessage(deviceManager.MetaObject.ObjectGuid, 0, message, CompilerMessage.Warning, CompilerMessageWhen.Always);
							}
							break;
						case EnumRTU:
							if (DataBits != 8)
							{
								string message = String.Format(Resources.M258BuildConfiguration.ModbusMode, "RTU", "8");
								analyser.AddMessage(deviceManager.MetaObject.ObjectGuid, 0, message, CompilerMessage.Warning, CompilerMessageWhen.Always);
							}
							break;
						default:
							break;
					}

					break;
				}
			}
		}	

		#endregion

        /// <summary>
        /// Analyse each serial line which is on PCI
        /// </summary>
        /// <param name="pciExplicitConnector">PCI slot</param>
        /// <param name="analyser">Analyser</param>
        private void AnalyzeSerialLineOnPCI(IExplicitConnector pciExplicitConnector, IBuildMessageLogger analyser, ref int soMachineManagerCnt)
        {
            // Only a PCI connector that is also IConnector7 is walked.
            IConnector7 connector = pciExplicitConnector as IConnector7;
            if (connector != null)
            {
                // serialLineCounter counts PCI serial modules in visiting order. The two flags
                // record whether an IO scanner sits under slot index 0 or 1, and they are compared
                // when the second module is handled.
                int serialLineCounter = 0;
                bool isSerialLine1OnFirstSlot = false;
                bool isSerialLine2OnSecondSlot = false;
                foreach (Guid g in pciExplicitConnector.MetaObject.SubObjectGuids)
                {
                    var meta = SystemInstances.ObjectMgr.GetObjectToRead(analyser.ProjectHandle, g);
                    if (meta != null)
                    {
                        IDeviceObject deviceManager = meta.Object as IDeviceObject;
                        // Children of any other type are not counted and their devices are not
                        // checked.
                        if (deviceManager.DeviceIdentification.Type == PCISerialType)
                        {
                            serialLineCounter++;

                            //Retrieve the slot number
                            var structuredViewSystem = SystemInstances.ObjectMgr.GetStructuredView(analyser.ProjectHandle, GUID_DEVICEVIEW);
                            // The node's Index is the module's position in the device view and
                            // decides slot 0 versus slot 1 below.
                            var structuredViewNode = structuredViewSystem.GetNode(g);
                            int slotIndex = structuredViewNode.Index;

                            foreach (Guid pciGuid in meta.SubObjectGuids)
                            {
                                var metaIO = SystemInstances.ObjectMgr.GetObjectToRead(analyser.ProjectHandle, pciGuid);
                                if (metaIO != null)
                                {
                                    IDeviceObject deviceManagerIO = metaIO.Object as IDeviceObject;
                                    // An IO scanner sets a flag only for slot index 0 or 1; any
                                    // other index leaves both flags unchanged.
                                    switch (deviceManagerIO.DeviceIdentification.Type)
                                    {
                                        case ModbusIOScanner.TYPE: // see MU-3011
                                            // Check that IOScanner is not on the second pci slot
                                            if (slotIndex != -1 && slotIndex == 0)
                                            {
                                                isSerialLine1OnFirstSlot = true;
                                            }
                                            if (slotIndex != -1 && slotIndex == 1)
                                            {
                                                isSerialLine2OnSecondSlot = true;
                                            }
                                            break;
                                        case SoMachineType:
                                            // A manager under a PCI module adds to the same count
                                            // as one on the embedded line.
                                            soMachineManagerCnt = soMachineManagerCnt + 1;
                                            break;
                                        default:
                                            break;
                                    }

                                    // The slot check runs only while the second serial module is
                                    // handled, so it sees the flags of the first two modules, and
                                    // a third module is not checked. IO scanners under slots 0 and
                                    // 1 give PCITooManyIOScanner with 2; a scanner only under slot
                                    // 1 gives PCIIOScannerOnSecondSlot.
                                    if (serialLineCounter == 2)
                                    {
                                        // see TN252 2.2/2.6
                                        if (isSerialLine1OnFirstSlot && isSerialLine2OnSecondSlot != false)
                                        {
                                            analyser.AddMessage(deviceManagerIO.MetaObject.ObjectGuid, 0, string.Format(Resources.M258BuildConfiguration.PCITooManyIOScanner, 2), CompilerMessage.Warning, CompilerMessageWhen.Always);
                                        }
                                        else if (isSerialLine2OnSecondSlot) 
                                        {
                                            analyser.AddMessage(deviceManagerIO.MetaObject.ObjectGuid, 0, Resources.M258BuildConfiguration.PCIIOScannerOnSecondSlot, CompilerMessage.Warning, CompilerMessageWhen.Always);
                                        }
                                    }

                                    AnalyzeSerialLineConfiguration(deviceManagerIO, analyser);
                                    // Breaking here means only the first readable device under
                                    // each serial module is counted and checked.
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }

        private void AnalyzeModbusIOScannerConfiguration(IDeviceObject deviceManager, long dataBits, IBuildMessageLogger analyser)
        {
            // Unlike the ASCII and Modbus checks, this loop does not stop at the first match, so
            // every connector with the IO scanner interface is checked.
            foreach (IConnector connector in deviceManager.Connectors)
            {
                // TN252_ModbusSerial_vxx - 2.9 Analysing physical settings of the serial line
                if (connector.Interface.Equals(ModbusIOScanner.INTERFACE))
                {
                    IParameter modeParameter = connector.HostParameterSet.GetParameter(ModbusIOScanner.MODE);

                    // A missing parameter skips its check, and mode values other than the two
                    // quoted strings are not checked.
                    if (modeParameter != null)
                    {
                        switch (modeParameter.Value)
                        {
                            case ModbusIOScanner.MODE_ASCII:
                                if (dataBits != 7)
                                {
                                    string message = string.Format(Resources.M258BuildConfiguration.ModbusMode, ModbusIOScanner.MODE_ASCII, "7");
                                    analyser.AddMessage(deviceManager.MetaObject.ObjectGuid, 0, message, CompilerMessage.Warning, CompilerMessageWhen.Always);
                                }
                                break;
                            case ModbusIOScanner.MODE_RTU:
                                if (dataBits != 8)
                                {
                                    string message = string.Format(Resources.M258BuildConfiguration.ModbusMode, ModbusIOScanner.MODE_RTU, "8");
                                    analyser.AddMessage(deviceManager.MetaObject.ObjectGuid, 0, message, CompilerMessage.Warning, CompilerMessageWhen.Always);
                                }
                                break;
                            default:
                                break;
                        }
                    }

                    IParameter timeRepetitionParam = connector.HostParameterSet.GetParameter(ModbusIOScanner.TIME_BETWEEN_FRAMES);
                    if (timeRepetitionParam != null)
                    {
                        string message = string.Empty;
                        // The validator fills message through ref, and the message is logged only
                        // when the delay value is rejected.
                        if (!CustomParameterValidation.InterframeDelayValidate4IOScanner(timeRepetitionParam.Value, deviceManager, connector, ref message))
                        {
                            analyser.AddMessage(deviceManager.MetaObject.ObjectGuid, 0, message, CompilerMessage.Warning, CompilerMessageWhen.Always);
                        }
                    }


                }
            }            
        }


        #region utils

        /// <summary>
        /// Return true if the object should not be built 
        /// If there is no meta information, return false, as this function is used to exclude object from the warning report.
        /// </summary>
        /// <param name="metaObj"></param>
        /// <returns></returns>
        bool SkipBuildAnalysis(IMetaObject metaObj)
        {
            // The first IBuildProperty in Properties gives the answer; any later ones are ignored.
            for (int i = 0; i < metaObj.Properties.Length; i++)
            {
                IBuildProperty buildProp = metaObj.Properties.GetValue(i) as IBuildProperty;
                if (buildProp != null)
                {
                    return buildProp.ExcludeFromBuild;
                }
            }

            return false;
        }
        #endregion
    }
}
