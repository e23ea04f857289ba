/*
 * Validates and maintains the parameters of SoftMotion drive, encoder and logic connectors in a
 * device's module tree. Once the language model and object managers exist, the class hooks the
 * compile and object-added events. On either event it walks the device tree and refreshes each
 * SoftMotion connector's standard I/O mappings. With automatic mapping on, a CAN or EtherCAT axis
 * first copies the IEC addresses and types of matching process data entries from its parent bus
 * device into its own mapping parameters. Each mapping's address, bit offset, pointer and bit
 * length are then derived from its quoted address and type strings. The same layout, a count
 * parameter with a block of ten parameter numbers per mapping above it, is loaded into and back
 * out of two editor grids.
 */
using System;
using _3S.ElreVia.DeviceObject;
using System.Windows.Forms;
using _3S.ElreVia.Core.Components;
using _3S.ElreVia.Core.Objects;
using _3S.ElreVia.Core.LanguageModel;
using _3S.ElreVia.DeviceEditor;
using _3S.ElreVia.ApplicationObject;
using _3S.ElreVia.Core;

namespace _3S.ElreVia.DeviceEditorSoftMotion
{
	/// <summary>
    /// Summary description for StaticSoftMotionEditor.
	/// </summary>
    [SystemInterface("PELTELOR.ElreVia.DeviceEditorSoftMotion.IStaticSoftMotionEditor2")]
    [TypeGuid("{C3D82A8D-DB08-49bc-8EDB-B2381E391579}")]
    public class StaticSoftMotionEditor : IStaticSoftMotionEditor2
	{
		/// <summary>
		/// Subscribes to the creation of system instances instead of attaching at once. The handler
		/// below tries again on every newly created instance until both managers it needs are
		/// available.
		/// </summary>
		public StaticSoftMotionEditor()
		{
            ComponentManager.Singleton.InstanceFactory.SystemInstanceCreated += new EventHandler(OnSystemInstanceCreated);
		}

        /// <summary>
        /// Removes itself after the first successful attach, so the compile and object-added
        /// handlers are registered only once. Removal with a fresh delegate works because delegates
        /// with the same target and method compare equal.
        /// </summary>
        private void OnSystemInstanceCreated(object sender, EventArgs e)
        {
            if (AttachToSystemEvents())
                ComponentManager.Singleton.InstanceFactory.SystemInstanceCreated -= new EventHandler(OnSystemInstanceCreated);
        }

        /// <summary>
        /// Returns false while either the language model manager or the object manager is
        /// unavailable. Both checks come before any subscription, so a failed call attaches
        /// nothing.
        /// </summary>
        private bool AttachToSystemEvents()
        {
            if (!ComponentManager.Singleton.InstanceFactory.IsSystemInstanceAvailable(typeof(ILanguageModelManager).FullName))
                return false;

            if (!ComponentManager.Singleton.InstanceFactory.IsSystemInstanceAvailable(typeof(IObjectManager).FullName))
                return false;

            // The compile hook refreshes the mappings of the application being compiled, and the
            // object hook refreshes them for devices as they are added.
            SystemInstances.LanguageModelMgr.BeforeCompile += _ehBeforeCompile;
            SystemInstances.ObjectMgr.ObjectAdded += new ObjectEventHandler(OnObjectAdded);

            return true;
        }

        #region Event Handling
        
        /// <summary>
        /// Runs before each compile. An empty application Guid makes UpdateMapping return without
        /// doing anything.
        /// </summary>
        private void _ehBeforeCompile(Object sender, CompileEventArgs e)
        {
            // Update the address of outputs per logical unit.
            UpdateMapping(e.ApplicationGuid);
        }

		/// <summary>
		/// Reacts to every object added to a project, but acts only on device objects that can be
		/// read and implement IDeviceObject3.
		/// </summary>
		private void OnObjectAdded(object sender, ObjectEventArgs e)
		{
			// The stub's type is checked first, so objects that aren't devices are never loaded
			// for reading.
			IMetaObjectStub stub = SystemInstances.ObjectMgr.GetMetaObjectStub(e.ProjectHandle, e.ObjectGuid);

			// Check if this object is a device
			if (typeof(IDeviceObject).IsAssignableFrom(stub.ObjectType))
			{
				// Device is now loaded
				IMetaObject mo = SystemInstances.ObjectMgr.GetObjectToRead(e.ProjectHandle, e.ObjectGuid);
				if (mo != null && typeof(IDeviceObject3).IsAssignableFrom(mo.Object.GetType()))
				{
                    IDeviceObject3 devObj = (IDeviceObject3)mo.Object;

                    // Module types that trigger a refresh when a device is added. Besides the
                    // types UpdateMapping(IIoModuleIterator) itself handles, this list holds the
                    // specific-drive and logic types.
                    int[] modules = {   DeviceSoftMotionConstants.SM_DRIVE_GENERAL,
                                        DeviceSoftMotionConstants.SM_DRIVE_POSCONTROL,
                                        DeviceSoftMotionConstants.SM_DRIVE_CAN,
                                        DeviceSoftMotionConstants.SM_DRIVE_ETHERCAT,
                                        DeviceSoftMotionConstants.SM_DRIVE_SPECIFIC,
                                        DeviceSoftMotionConstants.SM_ENCODER,
                                        DeviceSoftMotionConstants.SM_ENCODER_CAN,
                                        DeviceSoftMotionConstants.SM_ENCODER_ETHERCAT,
                                        DeviceSoftMotionConstants.SM_DRIVE_LOGIC};

                    // Only the first connector whose module type is in the list is used, since
                    // break ends the search. UpdateMapping on that connector then walks the module
                    // subtree that starts at it.
                    foreach (IConnector con in devObj.Connectors)
                    {
                        if (Array.IndexOf(modules, con.ModuleType) != -1)
                        {
                            // A connector that doesn't implement IConnector5 becomes null through
                            // the as cast, and UpdateMapping returns at once.
                            UpdateMapping(con as IConnector5);
                            break;
                        }
                    }
				}
			}
		}

		#endregion Event Handling
        
        #region Values correct
        
        /// <summary>
        /// Returns false for a null device. Otherwise every SoftMotion connector reached from the
        /// device's module iterator is checked.
        /// </summary>
        public bool ValuesCorrect(IDeviceObject3 doPlc)
        {
           if (doPlc == null)
              return false;
          
           IIoModuleIterator iterator = doPlc.CreateModuleIterator();
         
           return  ValuesCorrect(iterator);
        }
         
        /// <summary>
        /// Runs the page checks that fit each parent connector's module type. Because &amp;=
        /// evaluates its right side every time, all checks run even after one has failed.
        /// Position-control, CAN, EtherCAT and specific drives are checked on both the basic and
        /// the scaling/mapping page. A general drive is checked only on the basic page, and a logic
        /// module only on the logic page.
        /// </summary>
        public bool ValuesCorrect(IIoModuleIterator  iterator)
        {
         
            // handles all SoftMotion modules
            int[] modulesBasicPage = { DeviceSoftMotionConstants.SM_DRIVE_GENERAL,
                                       DeviceSoftMotionConstants.SM_DRIVE_POSCONTROL,
                                       DeviceSoftMotionConstants.SM_DRIVE_CAN,
                                       DeviceSoftMotionConstants.SM_DRIVE_ETHERCAT,
                                       DeviceSoftMotionConstants.SM_DRIVE_SPECIFIC};
            int[] modulesScalingMappingPage = { DeviceSoftMotionConstants.SM_DRIVE_POSCONTROL, 
                                                DeviceSoftMotionConstants.SM_DRIVE_CAN,
                                                DeviceSoftMotionConstants.SM_DRIVE_ETHERCAT,
                                                DeviceSoftMotionConstants.SM_DRIVE_SPECIFIC };
            
            bool result     = true;
            int  iterlevel  = 0; // iteration through tree
            // Depth-first walk in which iterlevel counts how far below the start node the iterator
            // is. The start node and the nodes below it are visited. When the level returns to
            // zero the loop ends, so siblings of the start node aren't checked, even if the last
            // MoveToNextSibling call moved onto one.
            do
            {
                if (iterator.Current.IsConnector)
                {
                    IIoModuleEditorHelper editorHelper = iterator.Current.CreateEditorHelper();
                    IConnector con = editorHelper.GetConnector(false);

                    // Only parent-role connectors carry the page parameters checked here, so child
                    // connectors are skipped.
                    if (con.ConnectorRole == ConnectorRole.Parent)
                    {
                        if (Array.IndexOf(modulesBasicPage, con.ModuleType) != -1)
                        {
                            // basic page
                            result &= BasicPage_InputsCorrect(con);
                        }
                        if (Array.IndexOf(modulesScalingMappingPage, con.ModuleType) != -1)
                        {
                            // scaling/mapping page
                            result &= ScalingMappingPage_InputsCorrect(con);
                        }
                        if (DeviceSoftMotionConstants.SM_DRIVE_LOGIC == con.ModuleType)
                        {
                            // logic page
                            result &= LogicPage_InputsCorrect(con);
                        }
                    }
                    // The helper is disposed after this node's checks and before the iterator
                    // moves on.
                    editorHelper.Dispose();
                }

                // Descends when there is a child. Otherwise it tries the next sibling and climbs
                // one level for each failed sibling move while above the start level. Example: at
                // a leaf two levels down with no siblings on the way back, MoveToParent runs
                // twice, iterlevel drops from 2 to 0, and the walk ends.
                if (iterator.MoveToFirstChild())
                    iterlevel++;
                else
                    while (!iterator.MoveToNextSibling() && iterlevel > 0)
                    {
                        iterator.MoveToParent();
                        iterlevel--;
                    }
            }
            while (iterlevel > 0);
            
           
            // True only if every checked connector passed every check. A tree with no SoftMotion
            // parent connectors gives true.
            return result;
        }
        
        // Get values from scaling mapping page
        // -------------------------------------
        private bool ScalingMappingPage_InputsCorrect(IConnector con)
        {
            // Each parameter is read in its own try block, so one failure marks the page invalid
            // while the remaining parameters are still checked. Any exception while reading,
            // converting or parsing a value counts as invalid.
            bool result = true;

            TypeClass typeClass;
            object outputValue;

            // The converter returns integers boxed. They are parsed back into long through
            // ToString, so the same checks work whatever integer type the converter returns.
            IConverterFromIEC cv = SystemInstances.LanguageModelMgr.GetConverterFromIEC();

            try
            {
                cv.GetInteger(con.HostParameterSet.GetParameter(DeviceParameter.RATIOTECHUNITSNUM).Value, out outputValue, out typeClass);
                long longValue = long.Parse(outputValue.ToString());
                cv.GetInteger(con.HostParameterSet.GetParameter(DeviceParameter.RATIOTECHUNITSDENOM).Value, out outputValue, out typeClass);
                long longValue2 = long.Parse(outputValue.ToString());
                // The numerator must lie in -32767..32767, and the denominator must not exceed
                // 2147483648. Example: a numerator of 32768 or -32768 fails, while 32767 passes; a
                // denominator of 2147483649 fails. For long.MinValue, Math.Abs throws
                // OverflowException, and the catch turns that into false.
                if (Math.Abs(longValue) >= 32768 || longValue2 > 2147483648)
                {
                    result = false;
                }
            }
            catch
            {
                result = false;
            }
      
            try
            {
                // The increments, both motor-turn values, both gear-output values and the units
                // value must each be a positive integer. Zero or a negative value fails.
                cv.GetInteger(con.HostParameterSet.GetParameter(DeviceParameter.SCALINGINCS).Value, out outputValue, out typeClass);
                long longValue = long.Parse(outputValue.ToString());
                if (longValue <= 0)
                {
                    result = false;
                }
            }
            catch
            {
                result = false;
            }
            try
            {
                cv.GetInteger(con.HostParameterSet.GetParameter(DeviceParameter.SCALINGMOTORTURNS1).Value, out outputValue, out typeClass);
                long longValue = long.Parse(outputValue.ToString());
                if (longValue <= 0)
                {
                    result = false;
                }
            }
            catch
            {
                result = false;
            }
            try
            {
                cv.GetInteger(con.HostParameterSet.GetParameter(DeviceParameter.SCALINGMOTORTURNS2).Value, out outputValue, out typeClass);
                long longValue = long.Parse(outputValue.ToString());
                if (longValue <= 0)
                {
                    result = false;
                }
            }
            catch
            {
                result = false;
            }
            try
            {
                cv.GetInteger(con.HostParameterSet.GetParameter(DeviceParameter.SCALINGGEAROUTPUT1).Value, out outputValue, out typeClass);
                long longValue = long.Parse(outputValue.ToString());
                if (longValue <= 0)
                {
                    result = false;
                }
            }
            catch
            {
                result = false;
            }
            try
            {
                cv.GetInteger(con.HostParameterSet.GetParameter(DeviceParameter.SCALINGGEAROUTPUT2).Value, out outputValue, out typeClass);
                long longValue = long.Parse(outputValue.ToString());
                if (longValue <= 0)
                {
                    result = false;
                }
            }
            catch
            {
                result = false;
            }
            try
            {
                cv.GetInteger(con.HostParameterSet.GetParameter(DeviceParameter.SCALINGUNITS).Value, out outputValue, out typeClass);
                long longValue = long.Parse(outputValue.ToString());
                if (longValue <= 0)
                {
                    result = false;
                }
            }
            catch
            {
                result = false;
            }


            return result;
        }

        // Get values from basic page
        // --------------------------
        private bool BasicPage_InputsCorrect(IConnector con)
        {
            // Same pattern as the scaling page: each value is read in its own try block, any
            // exception or rejected value sets result to false, and all checks run.
            bool result = true;

            double doubleValue = 0, doubleValue2 = 0;
            TypeClass typeClass;
            object outputValue;

            IConverterFromIEC cv = SystemInstances.LanguageModelMgr.GetConverterFromIEC();
            try
            {
                cv.GetReal(con.HostParameterSet.GetParameter(DeviceParameter.SWLIMITNEGATIVE).Value, out outputValue, out typeClass);
                // The cast unboxes, so it succeeds only when the converter returns a boxed double.
                // Any other boxed type throws InvalidCastException and counts as invalid.
                doubleValue = (double)outputValue;
            }
            catch
            {
                result = false;
            }
            try
            {
                cv.GetReal(con.HostParameterSet.GetParameter(DeviceParameter.SWLIMITPOSITIVE).Value, out outputValue, out typeClass);
                doubleValue2 = (double)outputValue;
            }
            catch
            {
                result = false;
            }
            // The order test runs only when both limits were read, since result is still true only
            // if both reads succeeded. Equal limits pass. Example: -100 and 100 pass, while 200
            // and 100 fail.
            if (result && doubleValue > doubleValue2)
            {
                // The negative soft limit switch value can't be greater than the positive soft limit switch value
                result = false;
            }
            try
            {
                cv.GetReal(con.HostParameterSet.GetParameter(DeviceParameter.POSITIONPERIOD).Value, out outputValue, out typeClass);
                // Throwing here lets a non-positive period share the catch below with unreadable
                // values.
                if ((double)outputValue <= 0)
                    throw new System.FormatException();
            }
            catch
            {
                result = false;
            }
            try
            {
                // The drive ID only has to convert as an IEC integer; its value isn't
                // range-checked.
                cv.GetInteger(con.HostParameterSet.GetParameter(DeviceParameter.DRIVEID).Value, out outputValue, out typeClass);
            }
            catch
            {
                result = false;
            }
            // Ramp type
            long temp = 0;
            try
            {
                // If the ramp type can't be read or parsed, temp keeps 0, which also skips the
                // jerk check below.
                cv.GetInteger(con.HostParameterSet.GetParameter(DeviceParameter.RAMPTYPE).Value, out outputValue, out typeClass);
                temp = long.Parse(outputValue.ToString());
            }
            catch
            {
                result = false;
            }
            // Jerk is checked only for a ramp type other than 0. With ramp type 0, or an unreadable
            // ramp type, the jerk value may be anything.
            if (temp != 0)
            {
                try
                {
                    cv.GetReal(con.HostParameterSet.GetParameter(DeviceParameter.RAMPJERK).Value, out outputValue, out typeClass);
                    if ((double)outputValue <= 0)
                        throw new System.FormatException();
                }
                catch
                {
                    result = false;
                }
            }
            try
            {
                // Maximum velocity, acceleration and deceleration must each be strictly greater
                // than zero.
                cv.GetReal(con.HostParameterSet.GetParameter(DeviceParameter.SWMAXVELOCITY).Value, out outputValue, out typeClass);
                if ((double)outputValue <= 0)
                    throw new System.FormatException();
            }
            catch
            {
                result = false;
            }    
            try
            {
                cv.GetReal(con.HostParameterSet.GetParameter(DeviceParameter.SWMAXACCELERATION).Value, out outputValue, out typeClass);
                if ((double)outputValue <= 0)
                    throw new System.FormatException();
            }
            catch
            {
                result = false;
            }
            try
            {
                cv.GetReal(con.HostParameterSet.GetParameter(DeviceParameter.SWMAXDECELERATION).Value, out outputValue, out typeClass);
                if ((double)outputValue <= 0)
                    throw new System.FormatException();
            }
            catch
            {
                result = false;
            }

            return result;
        }
        
        // Get values from logic page
        // --------------------------
        private bool LogicPage_InputsCorrect(IConnector con)
        {
            // Checks the logic page. It runs the same limit, period and drive ID checks as the
            // basic page, plus a time shift that only has to convert as a real and two filter
            // depths limited to 0..15.
            bool result = true;

            double doubleValue = 0, doubleValue2 = 0;
            TypeClass typeClass;
            object outputValue;

            IConverterFromIEC cv = SystemInstances.LanguageModelMgr.GetConverterFromIEC();
            try
            {
                cv.GetReal(con.HostParameterSet.GetParameter(DeviceParameter.SWLIMITNEGATIVE).Value, out outputValue, out typeClass);
                doubleValue = (double)outputValue;   
            }
            catch
            {
                result = false;
            }
            try
            {
                cv.GetReal(con.HostParameterSet.GetParameter(DeviceParameter.SWLIMITPOSITIVE).Value, out outputValue, out typeClass);
                doubleValue2 = (double)outputValue;      
            }
            catch
            {
                result = false;
            }
            if (result && doubleValue > doubleValue2)
            {
                // The negative soft limit switch value can't be greater than the positive soft limit switch value
                result = false;
            }
            try
            {
                cv.GetReal(con.HostParameterSet.GetParameter(DeviceParameter.POSITIONPERIOD).Value, out outputValue, out typeClass);
                if ((double)outputValue <= 0)
                    throw new System.FormatException();
            }
            catch
            {
                result = false;
            }
            try
            {
                cv.GetInteger(con.HostParameterSet.GetParameter(DeviceParameter.DRIVEID).Value, out outputValue, out typeClass);
            }
            catch
            {
                result = false;
            }         
            try
            {
                // The time shift is read only to check that it converts. Any real number,
                // including zero or a negative one, passes.
                cv.GetReal(con.HostParameterSet.GetParameter(DeviceParameter.TIMESHIFT).Value, out outputValue, out typeClass);
            }
            catch
            {
                result = false;
            }
            try
            {
                cv.GetInteger(con.HostParameterSet.GetParameter(DeviceParameter.FILTERDEPTHPOS).Value, out outputValue, out typeClass);
                // The (int) cast unboxes, so it succeeds only if the converter returns a boxed
                // int. Depths 0 and 15 pass, while -1 and 16 fail.
                if ((int)outputValue < 0 || (int)outputValue > 15)
                    throw new System.FormatException();
            }
            catch
            {
                result = false;
            }
            try
            {
                cv.GetInteger(con.HostParameterSet.GetParameter(DeviceParameter.FILTERDEPTHVEL).Value, out outputValue, out typeClass);
                if ((int)outputValue < 0 || (int)outputValue > 15)
                    throw new System.FormatException();
            }
            catch
            {
                result = false;
            }
            
            return result;
        }
        
        #endregion
        
        #region Mapping
        
        /// <summary>
        /// This function updates all axes with default mappings. This function is used
        /// from compiler or by the axes itself if a new axis was added.
        /// </summary>
        /// <param name="ApplicationGuid">Guid of application whose objects are checked.</param>
        public void UpdateMapping(Guid ApplicationGuid)
        {
            // Resolves the application to its device and refreshes every SoftMotion mapping below
            // that device. Any step that can't be done ends the call without a change.
            if (ApplicationGuid == Guid.Empty)
                return;
            // Both the application and its device are looked up with the primary project's handle.
            int projectHandle = SystemInstances.Engine.Projects.PrimaryProject.Handle;

            // Get meta object of application and then of device
            IMetaObject mo = SystemInstances.ObjectMgr.GetObjectToRead(projectHandle, ApplicationGuid);
            if (mo == null)
                return;
            // A failed cast, or an exception while reading the device, is treated like a missing
            // device and ends the call.
            try
            {
                IApplicationObject app = (IApplicationObject)mo.Object;
                mo = SystemInstances.ObjectMgr.GetObjectToRead(projectHandle, app.DeviceGuid);
            }
            catch
            {
                return;
            }

            // A device that cannot be read or a non-device object becomes null here, and the
            // overload called below returns at once for null.
            IDeviceObject3 devObj = mo?.Object as IDeviceObject3;
            UpdateMapping(devObj);
        }

        /// <summary>
        /// This function updates the mapping for the given SoftMotionGeneral.
        /// </summary>
        /// <param name="con">The connector where the mapping is changed</param>
        public void UpdateMapping(IConnector5 con)
        {
            if (con == null)
                return;

            // The iterator starts at this connector, so only the connector and the modules below
            // it are refreshed.
            IIoModuleIterator iterator = con.CreateModuleIterator();

            UpdateMapping(iterator);
        }

        /// <summary>
        /// This function updates the mapping for all SoftMotionGenerals of the given device.
        /// </summary>
        /// <param name="doPlc">The device whose mappings are updated</param>
        public void UpdateMapping(IDeviceObject3 doPlc)
        {
            // A null device is ignored. Otherwise the walk starts at the device's module iterator.
            if (doPlc == null)
                return;
            IIoModuleIterator iterator = doPlc.CreateModuleIterator();
            UpdateMapping(iterator);
        }

        /// <summary>
        /// Walks the tree the same way as ValuesCorrect(IIoModuleIterator), covering the start node
        /// and everything below it. For each parent connector with automatic mapping on, addresses
        /// and types are first copied from the bus device. The address, offset, pointer and bit
        /// length of the output and input standard mappings are then recalculated.
        /// </summary>
        public void UpdateMapping(IIoModuleIterator iterator)
        {
            // Module types whose mapping addresses are recalculated. Copying from the bus is
            // decided separately below and only covers the EtherCAT and CAN drive and encoder
            // types.
            int[] modules = { DeviceSoftMotionConstants.SM_DRIVE_GENERAL,
                                DeviceSoftMotionConstants.SM_DRIVE_POSCONTROL,
                                DeviceSoftMotionConstants.SM_DRIVE_CAN,
                                DeviceSoftMotionConstants.SM_DRIVE_ETHERCAT,
                                DeviceSoftMotionConstants.SM_ENCODER,
                                DeviceSoftMotionConstants.SM_ENCODER_CAN,
                                DeviceSoftMotionConstants.SM_ENCODER_ETHERCAT};
           
            int iterlevel = 0; // iteration through tree

            do
            {
                if (iterator.Current.IsConnector)
                {
                    // The helper is disposed in the finally block, so it is released even when
                    // reading or writing parameters throws. The exception itself still leaves this
                    // method.
                    IIoModuleEditorHelper editorhelper = iterator.Current.CreateEditorHelper();
                    try
                    {
                        IConnector con = editorhelper.GetConnector(false);
                        if (con.ConnectorRole == ConnectorRole.Parent)
                        {
                            // Automatic mapping counts as on only when the parameter exists and
                            // its value equals TRUE, ignoring case.
                            IParameter para = con.HostParameterSet.GetParameter(DeviceParameter.AUTOMATICMAPPING);

                            if (para != null && para.Value.ToUpper().Equals("TRUE"))
                            {
                                // Passing null as the editor frame makes SetConfigParameter lock
                                // the connector through editorhelper and save through it after a
                                // change.
                                if (con.ModuleType == DeviceSoftMotionConstants.SM_DRIVE_ETHERCAT || con.ModuleType == DeviceSoftMotionConstants.SM_ENCODER_ETHERCAT)
                                    GetEtherCATMappedIOParameters(null, editorhelper, con, con.GetDeviceObject());
                                else if (con.ModuleType == DeviceSoftMotionConstants.SM_DRIVE_CAN || con.ModuleType == DeviceSoftMotionConstants.SM_ENCODER_CAN)
                                    GetCANMappedIOParameters(null, editorhelper, con, con.GetDeviceObject());
                            }

                            // The connector is read again after any bus copy, so the address
                            // calculation works on the connector as it stands after those writes.
                            con = editorhelper.GetConnector(false);

                            if (Array.IndexOf(modules, con.ModuleType) != -1)
                            {
                                // Outputs and inputs use the same routine; only the base parameter
                                // that holds the mapping count differs.
                                CalcMappingAddresses(null, editorhelper, con, DeviceParameter.NUMBEROFOUTPUTSTANDARDMAPPINGS);
                                CalcMappingAddresses(null, editorhelper, con, DeviceParameter.NUMBEROFINPUTSTANDARDMAPPINGS);
                            }
                        }
                    }
                    finally
                    {
                        editorhelper.Dispose();
                    }
                }

                // Same move rule as in ValuesCorrect: child first, otherwise the next sibling,
                // climbing while no sibling exists.
                if (iterator.MoveToFirstChild())
                    iterlevel++;
                else
                    while (!iterator.MoveToNextSibling() && iterlevel > 0)
                    {
                        iterator.MoveToParent();
                        iterlevel--;
                    }
            }
            while (iterlevel > 0);
        }

        #region do mapping button clicked
        // -------------------------------------------------
        // To be called by button pressed on connector frame
        // -------------------------------------------------
        public void DoAutoMapping(IConnectorEditorFrame editor, IConnector con, IDeviceObject doSM)
        {
            // Runs the mapping update for one connector from the connector frame. It returns
            // without change for a null connector, for one without the AUTOMATICMAPPING parameter,
            // and for one that isn't IConnector5.
            if (con == null)
                return;
            if (con.HostParameterSet.Contains(DeviceParameter.AUTOMATICMAPPING) == false)
                return;
            if ((con is IConnector5) == false)
                return;
            // The helper belongs to the connector's own node, which is the iterator's start
            // position.
            IIoModuleIterator iterator = ((IConnector5)con).CreateModuleIterator();
            IIoModuleEditorHelper editorhelper = iterator.Current.CreateEditorHelper();

            // Only the copy from the bus device depends on the flag and the module type. Unlike in
            // UpdateMapping(IIoModuleIterator), the address recalculation below runs for any
            // module type and whether or not automatic mapping is on.
            if (con.HostParameterSet.GetParameter(DeviceParameter.AUTOMATICMAPPING).Value.ToUpper().Equals("TRUE"))
            {
                // The editor frame is passed on, so SetConfigParameter locks the connector through
                // the frame and doesn't call Save on the helper.
                if (con.ModuleType == DeviceSoftMotionConstants.SM_DRIVE_ETHERCAT || con.ModuleType == DeviceSoftMotionConstants.SM_ENCODER_ETHERCAT)
                    GetEtherCATMappedIOParameters(editor, editorhelper, con, doSM);
                else if (con.ModuleType == DeviceSoftMotionConstants.SM_DRIVE_CAN || con.ModuleType == DeviceSoftMotionConstants.SM_ENCODER_CAN)
                    GetCANMappedIOParameters(editor, editorhelper, con, doSM);
            }

            // Both directions are recalculated after the copy, so the offsets follow the addresses
            // the copy wrote.
            CalcMappingAddresses(editor, editorhelper, con, DeviceParameter.NUMBEROFOUTPUTSTANDARDMAPPINGS);
            CalcMappingAddresses(editor, editorhelper, con, DeviceParameter.NUMBEROFINPUTSTANDARDMAPPINGS);
            editorhelper.Dispose();
        }
        #endregion

        /// <summary>
        /// Reads the mapping count from parameter uipnNoStandardMappings and recalculates mapping j
        /// at base uipnNoStandardMappings + 10 * j, for j from 1 to the count. Example: a count of
        /// 3 handles the bases at +10, +20 and +30.
        /// </summary>
        public void CalcMappingAddresses(IConnectorEditorFrame editor, IIoModuleEditorHelper editorhelper, IConnector conSMDevice, uint uipnNoStandardMappings)
        {
            int iNo = 0;
            IConverterFromIEC cv = SystemInstances.LanguageModelMgr.GetConverterFromIEC();

            try
            {
                object outputValue;
                TypeClass typeClass;
                // If the value doesn't convert or parse as an integer, the empty catch keeps iNo
                // at 0 and no mapping is touched.
                cv.GetInteger(conSMDevice.HostParameterSet.GetParameter(uipnNoStandardMappings).Value, out outputValue, out typeClass);
                iNo = int.Parse(outputValue.ToString());
            }
            catch
            {
            }

            for (int j = 1; j <= iNo; j++)
            {
                CalcAddressOffset(editor, editorhelper, conSMDevice, uipnNoStandardMappings + 10 * j);
                CalcBitLength(editor, editorhelper, conSMDevice, uipnNoStandardMappings + 10 * j);
            }
        }
        // Calc address offset
        // -------------------
        private void CalcAddressOffset(IConnectorEditorFrame editor, IIoModuleEditorHelper editorhelper, IConnector con, long lBaseParam)
        {
            // Within a mapping's block, +5 holds the quoted address string, and +2, +3 and +7
            // receive the derived address, bit offset and pointer. A mapping without +5 is left
            // unchanged.
            IParameter para = con.HostParameterSet.GetParameter(lBaseParam + 5);
            if (para == null)
            {
                return;
            }
            uint uiAddress, uBitOffset;
            string AddressString;

            // Example: the address '%QW4.3' yields byte address 8, bit offset 3 and the pointer
            // expression ADR(%QW4.3). An address that can't be parsed, including the empty quoted
            // string written for unmatched entries, stores 16#FFFFFFFF, 0 and 0 instead.
            if( GetAddressOffset(para.Value, out uiAddress, out uBitOffset, out AddressString))
            {
                // Configuration address
                SetConfigParameter(editor, editorhelper, con, lBaseParam + 2, uiAddress.ToString(), "AddressOffset_" + lBaseParam.ToString(), AccessRight.Read, AccessRight.Read, "std:UDINT");
                // Configuration Offset
                SetConfigParameter(editor, editorhelper, con, lBaseParam + 3, uBitOffset.ToString(), "BitOffset_" + lBaseParam.ToString(), AccessRight.Read, AccessRight.Read, "std:USINT");
                // Configuration Pointer
                SetConfigParameter(editor, editorhelper, con, lBaseParam + 7, "ADR(" + AddressString + ")", "AddressPointer_" + lBaseParam.ToString(), AccessRight.Read, AccessRight.Read, "std:POINTER TO BYTE");
             }
            else
            {
                // Configuration address
                SetConfigParameter(editor, editorhelper, con, lBaseParam + 2, "16#FFFFFFFF", "AddressOffset_" + lBaseParam.ToString(), AccessRight.Read, AccessRight.Read, "std:UDINT");
                // Configuration Offset
                SetConfigParameter(editor, editorhelper, con, lBaseParam + 3, "0", "BitOffset_" + lBaseParam.ToString(), AccessRight.Read, AccessRight.Read, "std:USINT");
                // Configuration Pointer
                SetConfigParameter(editor, editorhelper, con, lBaseParam + 7, "0", "AddressPointer_" + lBaseParam.ToString(), AccessRight.Read, AccessRight.Read, "std:POINTER TO BYTE");
            }
        }

        private bool GetAddressOffset(string s, out uint uiAddress, out uint uiBitOffset, out string sAddress)
        {
            TypeClass typeClass;
            object valueLongFromIEC;
            uiAddress = uint.MaxValue;
            uiBitOffset = 0;
            sAddress = "0";
            if (s == null)
                return false;
            if (s.Length < 2)
                return false;
            // This removes the leading quote. sAddress then also drops the trailing
            // character, so it holds the bare address used inside ADR() and parsed below.
            s = s.Substring(1, s.Length - 1);
            sAddress = s.Substring(0, s.Length - 1);
            s = sAddress;

            // After the quotes are stripped, at least four characters are needed: %, the I/Q
            // letter, the size letter and one digit.
            if (s.Length < 4 || s[0] != '%') // invalid addresse
                return false;

            bool bInput = s[1] == 'I' || s[1] == 'i';
            bool bOutput = s[1] == 'Q' || s[1] == 'q';

            if (!bInput && !bOutput) // invalid addresse
                return false;

            uint uSize = 0;
            // Only the sizes B, W and D are accepted; any other letter, such as X, ends with
            // false.
            switch (s[2])
            {
                case 'B': case 'b':
                    uSize = 1; break;
                case 'W': case 'w':
                    uSize = 2; break;
                case 'D': case 'd':
                    uSize = 4; break;
                default:
                    return false;
            }

            IConverterFromIEC cv = SystemInstances.LanguageModelMgr.GetConverterFromIEC();

            s = s.Substring(3);
            // Splitting into at most two parts keeps everything after the first dot as the bit
            // number. Example: "4.3" gives "4" and "3", while "4" alone gives one part and the bit
            // offset stays 0.
            string[] groups = s.Split(new Char[] { '.' }, 2);

            try
            {
                cv.GetInteger(groups[0], out valueLongFromIEC, out typeClass);
                // The unit size is 1 for B, 2 for W and 4 for D. Example: %QW4 gives 4 * 2 = 8,
                // and %ID3 gives 3 * 4 = 12.
                uiAddress = uint.Parse(valueLongFromIEC.ToString()) * uSize;
                if( groups.Length > 1 ) // Bit offset
                {
                    cv.GetInteger(groups[1], out valueLongFromIEC, out typeClass);
                    uiBitOffset = uint.Parse(valueLongFromIEC.ToString());
                }
            }
            catch
            {
                // A malformed number, such as %QWx, makes the address invalid.
                return false;
            }
            return true;

        }
        /// <summary>
        /// The following parameters are used for the bit length calculation:
        ///CHANNEL TYPES: 
        ///BOOL, BIT, BYTE, INT, WORD, DINT, DWORD, REAL , STRING, WSTRING
        /// </summary>
        public void CalcBitLength(IConnectorEditorFrame editor, IIoModuleEditorHelper editorhelper, IConnector con, long lBaseParam)
        {
            // The bit length is taken from the quoted type name at +6 and goes to +4 of the
            // mapping's block. A mapping without +6 is left unchanged. Example: 'UINT' gives 16.
            IParameter para = con.HostParameterSet.GetParameter(lBaseParam + 6);

            if (para != null)
            {
                SetConfigParameter(editor, editorhelper, con, lBaseParam + 4, GetSize(para.Value).ToString(), "BitLength_" + lBaseParam.ToString(), AccessRight.Read, AccessRight.Read, "std:USINT");
            }
        }
        private void SetVarType(IConnectorEditorFrame editor, IIoModuleEditorHelper editorhelper, IConnector con, long lBaseParam, string sType)
        {
            // The type is stored in single quotes, and GetSize removes exactly one character from
            // each end to read it back.
            SetConfigParameter(editor, editorhelper, con, lBaseParam + 6, "'" + sType + "'", "Type_" + lBaseParam.ToString(), AccessRight.Read, AccessRight.Read, "std:STRING");
        }
        
 
        /// <summary>
        /// Writes sValue into parameter lParamNumber, creating the parameter with the given name,
        /// access rights and type when it doesn't exist. The connector is locked for writing only
        /// when a parameter must be created or a value actually changes, so an unchanged value
        /// costs no lock and no save. Returns false when the lock call throws or returns null, or
        /// when the parameter can't be added or found on the locked connector.
        /// </summary>
        private bool SetConfigParameter(IConnectorEditorFrame editor, IIoModuleEditorHelper editorhelper, IConnector con, long lParamNumber, string sValue, string sName, AccessRight arOnline, AccessRight arOffline, string sType)
        {
            // If the parameter doesn't exist, create it
            IParameter para = con.HostParameterSet.GetParameter(lParamNumber);
            IConnector conEditor = null;

            if (para == null)
            {
                // lock parameter set
                try
                {
                    // Without an editor frame the lock comes from the module helper; with a frame
                    // it comes from the frame for this connector's ID. An exception here leaves
                    // conEditor null.
                    if (editor == null)
                        conEditor = editorhelper.GetConnector(true);
                    else
                        conEditor = editor.GetConnector(con.ConnectorId, true);
                }
                catch
                {
                    // device is locked from other editor
                }
                if (conEditor == null)
                {
                    return false;
                }
                // The new parameter is added with ChannelType.None. The comparison below then
                // writes sValue if the parameter's initial value differs.
                para = conEditor.HostParameterSet.AddParameter(lParamNumber, sName, arOnline, arOffline, ChannelType.None, sType);
                if (para == null)
                {
                    return false;
                }
            }

            // The comparison is exact and case-sensitive, so only a real change triggers a write.
            if (!para.Value.Equals(sValue)) // changed
            {
                // if not locked lock parameter set now
                if (conEditor == null)
                {
                    try
                    {
                        if (editor == null)
                            conEditor = editorhelper.GetConnector(true);
                        else
                            conEditor = editor.GetConnector(con.ConnectorId, true);
                    }
                    catch
                    {
                        // cancel
                        // device is locked from other editor
                    }
                }
                if (conEditor != null)
                {
                    // The value is written on the parameter fetched from the locked connector, not
                    // on the one read from con.
                    para = conEditor.HostParameterSet.GetParameter(lParamNumber);
                    if (para != null)
                        para.Value = sValue;
                    else
                        return false;
                }
                else
                    return false;
            }

            // A save happens only without an editor frame and only after a lock was taken; with a
            // frame, no save is done here.
            if (editor == null && conEditor != null)
                editorhelper.Save(true, null);
            return true;
        }

        /// <summary>
        /// Stores the address in single quotes at +5, the form GetAddressOffset expects. An empty
        /// address becomes '' and later fails address parsing.
        /// </summary>
        private void SetAddress(IConnectorEditorFrame editor, IIoModuleEditorHelper editorhelper, IConnector con, long lBaseParam, string sAddress)
        {
            SetConfigParameter(editor, editorhelper, con, lBaseParam + 5, "'" + sAddress + "'", "Address_" + lBaseParam.ToString(), AccessRight.Read, AccessRight.Read, "std:STRING");
        }

        /// <summary>
        /// The following parameters are used for the bit length calculation:
        ///CHANNEL TYPES: 
        ///BOOL, BIT, BYTE, WORD, DWORD, LWORD, SINT, INT, DINT, LINT, USINT, UINT, UDINT, ULINT, REAL, LREAL, STRING
        /// </summary>
        /// <param name="stType"></param>
        /// <returns></returns>
        protected int GetSize(String stType)
        {
            // Returns the bit size for a type name stored in single quotes. The first and last
            // characters are removed before matching, which ignores case. Null, a string shorter
            // than two characters, or an unknown name gives 0. Example: 'DINT' gives 32, and ''
            // gives 0.
            if (stType == null)
                return 0;
            if (stType.Length < 2)
                return 0;
            stType = stType.Substring(1, stType.Length - 2);

            switch (stType.ToUpper())
            {
                case "BIT":
                    return 1;
                case "BOOL":
                case "BYTE":
                case "SINT":
                case "USINT":
                    return 8;
                case "WORD":
                case "INT":
                case "UINT":
                    return 16;
                case "DWORD":
                case "DINT":
                case "UDINT":
                case "REAL":
                    return 32;
                case "LWORD":
                case "LINT":
                case "ULINT":
                case "LREAL":
                    return 64;
                // The fixed sizes are 10 * 8 * 8 = 640 bits for STRING and 10 * 8 * 16 = 1280 bits
                // for WSTRING.
                case "STRING":
                    return 10 * 8 * 8; // historical reason (mapAlgorithm in ElreVia 2.3)
                case "WSTRING":
                    return 10 * 8 * 16; // historical reason (mapAlgorithm in ElreVia 2.3)
            }
            return 0;
        }
        #region Updating Input/OutputTable
        /// <summary>
        /// Update Mapping Table Inputs and Outputs
        /// called by OnSelectionChanged.
        /// </summary>
        /// <param name="con"></param>
        /// <param name="dgvInputs"></param>
        /// <param name="dgvOutputs"></param>
        /// <param name="iNumberInputs"></param>
        /// <param name="iNumberOutputs"></param>
        public void UpdateMappingTable(IConnector con, DataGridView dgvInputs, DataGridView dgvOutputs, ref int iNumberInputs, ref int iNumberOutputs)
        {
            // Check if the connector has a AutomaticMapping flag.
            // This is allowed independent of the connectormodule type (Master or Slave).
            if (con.HostParameterSet.Contains(DeviceParameter.AUTOMATICMAPPING))
            {
                // Both tables are filled only when the connector has the AUTOMATICMAPPING
                // parameter; otherwise the grids and the two counts are left as they were. The
                // counts returned are the rows actually shown, which can be fewer than the stored
                // mapping counts.
                iNumberInputs = SetMappingTable(con, "Inputs", DeviceParameter.NUMBEROFINPUTSTANDARDMAPPINGS, dgvInputs);
                iNumberOutputs= SetMappingTable(con, "Outputs", DeviceParameter.NUMBEROFOUTPUTSTANDARDMAPPINGS, dgvOutputs);

                // take addressfield and variabletype from config parameters into dataset
                ReadMappingParamsFromConfig(con, iNumberInputs, DeviceParameter.NUMBEROFINPUTSTANDARDMAPPINGS, dgvInputs);
                // Addresses and types are added after the tables are built, because
                // ReadMappingParamsFromConfig writes into the DataTable already bound to each
                // grid.
                ReadMappingParamsFromConfig(con, iNumberOutputs, DeviceParameter.NUMBEROFOUTPUTSTANDARDMAPPINGS, dgvOutputs);
            }
        }

        /// <summary>
        /// Builds a four-column table: cyclic object name and object number, both read-only, then
        /// address and data type. Row i comes from the mapping block at uiParamBase + (i + 1) * 10,
        /// taking the visible name of +0 and the value of +1. Returns the number of rows added.
        /// </summary>
        public int SetMappingTable(IConnector con, string sTableName, uint uiParamBase, DataGridView dgv)
        {
            int iNo = 0;

            System.Data.DataTable tab = new System.Data.DataTable(sTableName);
            System.Data.DataColumn col;
            
            //Cyclic Object
            System.Data.DataRow row;
            // Column captions come from localized strings, so later code addresses the columns by
            // index rather than by name.
            col = new System.Data.DataColumn(Strings.GetString("CyclicObject"), System.Type.GetType("System.String"));
            col.ReadOnly = true;
            tab.Columns.Add(col);
            //Nr
            col = new System.Data.DataColumn(Strings.GetString("ObjectNumber"), System.Type.GetType("System.String"));
            col.ReadOnly = true;
            tab.Columns.Add(col);
           // Address
            col = new System.Data.DataColumn(Strings.GetString("Address"), System.Type.GetType("System.String"));
            tab.Columns.Add(col);
            //Data Type
            col = new System.Data.DataColumn(Strings.GetString("Type"), System.Type.GetType("System.String"));
            tab.Columns.Add(col);

            // With a null connector the grid still gets the empty table, its gray state is left
            // unchanged, and 0 is returned.
            if (con != null)
            {
                // check if automatic mapping is set
                IParameter para = con.HostParameterSet.GetParameter(DeviceParameter.AUTOMATICMAPPING);
                bool bAutomaticMapping = false;
                if (para != null)
                    bAutomaticMapping = para.Value.ToUpper().Equals("TRUE");

                para = con.HostParameterSet.GetParameter(uiParamBase);
                if (para != null)
                {
                    object outputValue;
                    TypeClass typeClass;
                    IConverterFromIEC cv = SystemInstances.LanguageModelMgr.GetConverterFromIEC();
                    // Unlike in CalcMappingAddresses, an unreadable count isn't caught here, and
                    // the exception leaves this method.
                    cv.GetInteger(para.Value, out outputValue, out typeClass);
                    iNo = int.Parse(outputValue.ToString());

                    for (int i = 0; i < iNo; i++)
                    {
                        // Each mapping must have all of +0 to +6. At the first incomplete mapping,
                        // the count is cut to the rows already added. Example: a stored count of 3
                        // where the second mapping lacks +4 gives one row and a return value of 1.
                        if (con.HostParameterSet.GetParameter(uiParamBase + (i + 1) * 10) == null ||
                           con.HostParameterSet.GetParameter(uiParamBase + (i + 1) * 10 + 1) == null ||
                           con.HostParameterSet.GetParameter(uiParamBase + (i + 1) * 10 + 2) == null ||
                           con.HostParameterSet.GetParameter(uiParamBase + (i + 1) * 10 + 3) == null ||
                           con.HostParameterSet.GetParameter(uiParamBase + (i + 1) * 10 + 4) == null ||
                           con.HostParameterSet.GetParameter(uiParamBase + (i + 1) * 10 + 5) == null ||
                           con.HostParameterSet.GetParameter(uiParamBase + (i + 1) * 10 + 6) == null)
                        {
                            iNo = i;
                            break;
                        }
                        row = tab.NewRow();
                        para = con.HostParameterSet.GetParameter(uiParamBase + (i + 1) * 10);
                        row[0] = para.VisibleName;
                        para = con.HostParameterSet.GetParameter(uiParamBase + (i + 1) * 10 + 1);
                        row[1] = para.Value;
                        tab.Rows.Add(row);
                    }
                }
                // The grid is read-only and grayed when it has no rows or when automatic mapping
                // is on. It is editable only when there are rows and automatic mapping is off.
                SetDataGridViewGrayed(dgv, iNo == 0 ? true : bAutomaticMapping); // shouldn't be a case with a zero length
            }

            // Binding replaces the grid's previous data source. Row i stands for mapping i + 1,
            // which the later read and write-back methods rely on.
            dgv.DataSource = tab;

            return iNo;
        }

        /// <summary>
        /// Shows the grid read-only and grayed out, or editable with the normal colors.
        /// </summary>
        /// <param name="dgv"></param>
        /// <param name="bGray"></param>
        public void SetDataGridViewGrayed(DataGridView dgv, bool bGray)
        {
            // The read-only state and the colors all follow the same flag, and Invalidate repaints
            // the grid with the new style.
            dgv.ReadOnly = bGray;
            dgv.DefaultCellStyle.ForeColor = bGray ? System.Drawing.SystemColors.GrayText : System.Drawing.SystemColors.ControlText;
            dgv.DefaultCellStyle.SelectionBackColor = bGray ? System.Drawing.SystemColors.Window : System.Drawing.SystemColors.Highlight;
            dgv.DefaultCellStyle.SelectionForeColor = bGray ? System.Drawing.SystemColors.GrayText : System.Drawing.SystemColors.HighlightText;
            dgv.Invalidate();
        }

        /// <summary>
        /// Take informations from the ConfigParameters into the DataGridView
        /// </summary>
        /// <param name="con"></param>
        /// <param name="iNumberParams"></param>
        /// <param name="dgv"></param>
        public void ReadMappingParamsFromConfig(IConnector con, int iNumberParams, uint uiParamBase, DataGridView dgv)
        {
            // Expects the grid's data source to be the DataTable made by SetMappingTable. Column 2
            // gets the address from +5 and column 3 the type from +6. Taking the minimum with the
            // row count keeps the loop inside the table when the count exceeds the rows shown.
            System.Data.DataTable tab = (System.Data.DataTable)dgv.DataSource;
            for (int i = 0; i < System.Math.Min(tab.Rows.Count,iNumberParams); ++i)
            {
                IParameter para = con.HostParameterSet.GetParameter(uiParamBase + (i + 1) * 10 + 5);
                if (para != null)
                    tab.Rows[i][2] = para.Value;
                para = con.HostParameterSet.GetParameter(uiParamBase + (i + 1) * 10 + 6);
                if (para != null)
                    tab.Rows[i][3] = para.Value;
            }
        }

        /// <summary>
        /// Take back informations from the DataGridView into the ConfigParameters
        /// </summary>
        /// <param name="con"></param>
        /// <param name="iNumberParams"></param>
        /// <param name="dgv"></param>
        public void ReadParamsFromMappingTable(IConnector con, int iNumberParams, uint uiParamBase, DataGridView dgv)
        {
            // Writes columns 1, 2 and 3 back to +1, +5 and +6 of each mapping block, skipping
            // parameters that don't exist. Every row from 0 to iNumberParams - 1 is read, so the
            // table needs at least that many rows, such as the count SetMappingTable returned.
            System.Data.DataTable tab = (System.Data.DataTable)dgv.DataSource;
            for (int i = 0; i < iNumberParams; ++i)
            {
                IParameter para = con.HostParameterSet.GetParameter(uiParamBase + (i + 1) * 10 + 1);
                if (para != null)
                {
                    // Only changed values are assigned, so unchanged rows cause no write.
                    if (!para.Value.Equals(tab.Rows[i][1]))
                        para.Value = (string)tab.Rows[i][1];
                }
                para = con.HostParameterSet.GetParameter(uiParamBase + (i + 1) * 10 + 5);
                if (para != null)
                {
                    if (!para.Value.Equals(tab.Rows[i][2]))
                        para.Value = (string)tab.Rows[i][2];
                }
                para = con.HostParameterSet.GetParameter(uiParamBase + (i + 1) * 10 + 6);
                if (para != null)
                {
                    if (!para.Value.Equals(tab.Rows[i][3]))
                        para.Value = (string)tab.Rows[i][3];
                }
            }
        }
        #endregion

        /// <summary>
        /// This function gets the mapped IO parameters of the CAN devices
        /// and enters them into the mapping parameters of the SoftMotion connector.
        /// </summary>
        /// <param name="con">Connector of the SoftMotion device</param>
        private void GetCANMappedIOParameters(IConnectorEditorFrame editor, IIoModuleEditorHelper editorhelper, IConnector con, IDeviceObject doSM)
        {
            // Copies addresses and types from the CAN remote device above the SoftMotion connector
            // into the connector's standard mappings. Receive PDO entries feed the output
            // mappings, and transmit PDO entries feed the input mappings. The call returns without
            // change if the connector isn't IConnector5, the upper connector can't be read, or no
            // parent-role remote-device connector is found.
            if ((con is IConnector5) == false)
                return;

            IIoModuleIterator iterator = ((IConnector5)con).CreateModuleIterator();

            iterator.MoveToParent(); // node
            iterator.MoveToParent(); // SoftMotionDrive general

            IIoModuleEditorHelper editorhelper2 = iterator.Current.CreateEditorHelper();
            
            IConnector conn = null;

            // An exception while reading the connector leaves conn null, which fails the
            // IConnector3 test below and ends the call.
            try
            {
                conn = editorhelper2.GetConnector(false);
            }
            catch { }

            if ((conn is IConnector3) == false)
            {
                editorhelper2.Dispose();
                return;
            }


            #region Get Connector with remote Device: conCANDevice
            // Only a device whose identification type is the CAN remote device is used. For any
            // other device nothing is copied, and the helper is still disposed below.
            if (conn != null && conn.GetDeviceObject().DeviceIdentification.Type == DeviceSoftMotionConstants.CAN_REMOTE_DEVICE)
            {
                // The device's connectors are searched for the first parent-role connector of the
                // remote-device module type.
                foreach (IConnector cnnlocal in conn.GetDeviceObject().Connectors)
                {
                    if (cnnlocal.ModuleType == DeviceSoftMotionConstants.CAN_REMOTE_DEVICE && cnnlocal.ConnectorRole == ConnectorRole.Parent)
                    {
                        conn = cnnlocal;
                        break;
                    }
                }

                // If the search found nothing, conn is still the earlier connector, and this test
                // decides whether it can be used.
                if ((conn.ModuleType != DeviceSoftMotionConstants.CAN_REMOTE_DEVICE) || conn.ConnectorRole != ConnectorRole.Parent)
                {
                    editorhelper2.Dispose();
                    return;
                }
                #endregion

                int iNo;
                string[] sIndex, sMapVariable, sMapVarType;
                // Each call overwrites iNo and the three arrays, so the receive results are
                // entered before the transmit table is built.
                CANGenerateObjectVSMappingTable(conn, DeviceSoftMotionConstants.CAN_PDORECEIVE_MAPPING_START_ADDRESS, out iNo, out sIndex, out sMapVariable, out sMapVarType);
                EnterMappedIOAddressString(editor, editorhelper, con, DeviceParameter.NUMBEROFOUTPUTSTANDARDMAPPINGS, iNo, sIndex, sMapVariable, sMapVarType);
                CANGenerateObjectVSMappingTable(conn, DeviceSoftMotionConstants.CAN_PDOTRANSMIT_MAPPING_START_ADDRESS, out iNo, out sIndex, out sMapVariable, out sMapVarType);
                EnterMappedIOAddressString(editor, editorhelper, con, DeviceParameter.NUMBEROFINPUTSTANDARDMAPPINGS, iNo, sIndex, sMapVariable, sMapVarType);
            }
            editorhelper2.Dispose();

        }

        /// <summary>
        /// Enumerate mappings in lists
        /// </summary>
        /// <param name="conCANDevice"></param>
        /// <param name="uipnPDOEntries"></param>
        /// <param name="iNoCyclicData"></param>
        /// <param name="sIndex"></param>
        /// <param name="sMapVariable"></param>
        private void CANGenerateObjectVSMappingTable(IConnector conCANDevice, uint uipnPDOEntries, out int iNoCyclicData, out string[] sIndex, out string[] sMapVariable, out string[] sMapVarType)
        {
            // Makes two identical walks over the PDO parameters: the first counts the entries to
            // size the arrays, and the second fills them. For each of 32 PDOs, the walk starts at
            // uipnPDOEntries plus the PDO number times the per-PDO increment. It steps by the
            // per-parameter increment while both the entry and the parameter after it exist.
            // Example: entries at E and E + step, each with its following parameter, and nothing
            // at E + 2 * step, add 2.
            iNoCyclicData = 0;
            uint uiPDO, uipnEntry;
            // calc total number of entries
            for (uiPDO = 0; uiPDO < 32; ++uiPDO)
            {
                uipnEntry = uipnPDOEntries + uiPDO * DeviceSoftMotionConstants.CAN_PDORECEIVE_MAPPING_INCREMENT_PER_PDO;
                while (conCANDevice.HostParameterSet.Contains(uipnEntry))
                {
                    if (conCANDevice.HostParameterSet.Contains(uipnEntry + 1) == false)
                        break;
                    iNoCyclicData++;
                    uipnEntry += DeviceSoftMotionConstants.CAN_PDORECEIVE_MAPPING_INCREMENT_PER_PARAM;
                }
            }

            // Both walks test the same parameters in the same order, so the second walk adds
            // exactly as many entries as the first counted.
            sIndex = new String[iNoCyclicData];
            sMapVariable = new String[iNoCyclicData];
            sMapVarType = new String[iNoCyclicData];

            int iEntryIndex = 0;
            for (uiPDO = 0; uiPDO < 32; ++uiPDO)
            {
                uipnEntry = uipnPDOEntries + uiPDO * DeviceSoftMotionConstants.CAN_PDORECEIVE_MAPPING_INCREMENT_PER_PDO;
                while (conCANDevice.HostParameterSet.Contains(uipnEntry))
                {
                    if (conCANDevice.HostParameterSet.Contains(uipnEntry + 1) == false)
                        break;
                    #region Index Subindex string
                    IParameter para = conCANDevice.HostParameterSet.GetParameter(uipnEntry);
                    // The index string is built only if the entry has both index and subindex
                    // sub-elements, with the subindex left-padded to two characters. Otherwise
                    // that slot stays null, and in EnterMappedIOAddressString a null slot never
                    // compares equal.
                    if (para != null && (para.SubElements[DeviceSoftMotionConstants.CAN_PARAMETER_ENTRY_INDEX] != null)
                            && (para.SubElements[DeviceSoftMotionConstants.CAN_PARAMETER_ENTRY_SUBINDEX] != null))
                        sIndex[iEntryIndex] = GenerateStandardIndexSubIndexStringCANopen(para.SubElements[DeviceSoftMotionConstants.CAN_PARAMETER_ENTRY_INDEX].Value,
                             para.SubElements[DeviceSoftMotionConstants.CAN_PARAMETER_ENTRY_SUBINDEX].Value.PadLeft(2, '0'));
                    #endregion
                    #region MapVariable
                    // The parameter after the entry supplies the IEC address of its I/O mapping
                    // and its type string.
                    IParameter para2 = conCANDevice.HostParameterSet.GetParameter(uipnEntry + 1);
                    sMapVariable[iEntryIndex] = para2.IoMapping.IecAddress;
                    sMapVarType[iEntryIndex] = para2.GetTypeString();
                    #endregion
                    iEntryIndex++;
                    uipnEntry += DeviceSoftMotionConstants.CAN_PDORECEIVE_MAPPING_INCREMENT_PER_PARAM;
                }
            }
        }

        /// <summary>
        /// This function gets the mapped IO parameters of the EtherCAT drive devices
        /// and enters them into the mapping parameters of the SoftMotion connector.
        /// </summary>
        /// <param name="con">Connector of the SoftMotion device</param>
        private void GetEtherCATMappedIOParameters(IConnectorEditorFrame editor, IIoModuleEditorHelper editorhelper, IConnector con, IDeviceObject doSM)
        {
            // Same flow as the CAN variant, for an EtherCAT slave: RxPDO entries feed the output
            // mappings and TxPDO entries the input mappings. Here an exception while reading the
            // upper connector isn't caught.
            if ((con is IConnector5) == false)
                return;

            IIoModuleIterator iterator = ((IConnector5)con).CreateModuleIterator();

            iterator.MoveToParent(); // node
            iterator.MoveToParent(); // SoftMotionDrive general

            IIoModuleEditorHelper editorhelper2 = iterator.Current.CreateEditorHelper();
            IConnector conn = editorhelper2.GetConnector(false);
  
            if ((conn is IConnector3) == false)
            {
                editorhelper2.Dispose();
                return;
            }

            #region Get Connector with remote Device: conCANDevice

            // The copy runs only when the upper device is an EtherCAT slave. Its parent-role
            // connector of the slave module type is then searched, and if none is found the call
            // ends.
            if (conn != null && conn.GetDeviceObject().DeviceIdentification.Type == DeviceSoftMotionConstants.ETC_SLAVE_TYPE)
            {
                foreach (IConnector cnnlocal in conn.GetDeviceObject().Connectors)
                {
                    if (cnnlocal.ModuleType == DeviceSoftMotionConstants.ETC_SLAVE_TYPE && cnnlocal.ConnectorRole == ConnectorRole.Parent)
                    {
                        conn = cnnlocal;
                        break;
                    }
                }

                if ((conn.ModuleType != DeviceSoftMotionConstants.ETC_SLAVE_TYPE) || conn.ConnectorRole != ConnectorRole.Parent)
                {
                    editorhelper2.Dispose();
                    return;
                }
                #endregion

                int iNo;
                string[] sIndex, sMapVariable, sMapVarType;
                // The slave's output count, RxPDO entry parameters and output mapping parameters
                // describe the outputs; the next call uses their input counterparts.
                GenerateObjectVSMappingTable(conn, DeviceSoftMotionConstants.ETC_MAPNUMBEROFOUTPUTS, DeviceSoftMotionConstants.ETC_RXPDO_ENTRIES, DeviceSoftMotionConstants.ETC_OUT, out iNo, out sIndex, out sMapVariable, out sMapVarType);
                EnterMappedIOAddressString(editor, editorhelper, con, DeviceParameter.NUMBEROFOUTPUTSTANDARDMAPPINGS, iNo, sIndex, sMapVariable, sMapVarType);
                GenerateObjectVSMappingTable(conn, DeviceSoftMotionConstants.ETC_MAPNUMBEROFINPUTS, DeviceSoftMotionConstants.ETC_TXPDO_ENTRIES, DeviceSoftMotionConstants.ETC_INP, out iNo, out sIndex, out sMapVariable, out sMapVarType);
                EnterMappedIOAddressString(editor, editorhelper, con, DeviceParameter.NUMBEROFINPUTSTANDARDMAPPINGS, iNo, sIndex, sMapVariable, sMapVarType);
            }
            editorhelper2.Dispose();
        }

        /// <summary>
        /// Builds position-matched arrays: sIndex[i] is the i-th mapped PDO entry, and
        /// sMapVariable[i] and sMapVarType[i] come from mapping parameter uipnETCMapping + i + 1.
        /// The size is the count stored at uipnNoInOutputs, or 0 without that parameter. int.Parse
        /// throws if the count isn't a plain integer.
        /// </summary>
        private void GenerateObjectVSMappingTable(IConnector conETCDevice, uint uipnNoInOutputs, uint uipnPDOEntries, uint uipnETCMapping, out int iNoCyclicData, out string[] sIndex, out string[] sMapVariable, out string[] sMapVarType)
        {
            iNoCyclicData = 0;

            IParameter para = conETCDevice.HostParameterSet.GetParameter(uipnNoInOutputs);
            if (para != null)
            {
                iNoCyclicData = int.Parse(para.Value);
            }

            sIndex = new String[iNoCyclicData];
            sMapVariable = new String[iNoCyclicData];
            sMapVarType = new String[iNoCyclicData];

            int iEntryNo = 0;
            int iCyclicDataIndex = 0;
            // PDO parameters follow each other at a fixed step, and the walk stops at the first
            // number with no parameter.
            while (conETCDevice.HostParameterSet.Contains(uipnPDOEntries + iEntryNo))
            {
                para = conETCDevice.HostParameterSet.GetParameter(uipnPDOEntries + iEntryNo);
                if (para == null)
                    break;
                // A PDO whose SM sub-element is -1 is skipped, and its entries aren't counted.
                if (int.Parse(para.SubElements[DeviceSoftMotionConstants.ETC_PARAMETER_PDO_SM].Value) != -1)
                {
                    uint uNoEntries = uint.Parse(para.SubElements[DeviceSoftMotionConstants.ETC_PARAMETER_PDO_NUMBEROFENTRIES].Value);
                    for (int i = 0; i < (int)uNoEntries; ++i)
                    {
                        #region Index Subindex string
                        // Entry i of the PDO at parameter number P is parameter P + i + 2.
                        IParameter paraE = conETCDevice.HostParameterSet.GetParameter(uipnPDOEntries + iEntryNo + i + 2);
                        // The break ends only this PDO's entries, and the next PDO is still read.
                        // Once the arrays are full, every further entry breaks. Example: with a
                        // count of 3 and two PDOs of two entries each, the second entry of the
                        // second PDO is dropped.
                        if (paraE == null || iCyclicDataIndex >= iNoCyclicData || paraE.SubElements[DeviceSoftMotionConstants.ETC_PARAMETER_ENTRY_INDEX] == null ||
                            paraE.SubElements[DeviceSoftMotionConstants.ETC_PARAMETER_ENTRY_SUBINDEX] == null)
                            break;
                        sIndex[iCyclicDataIndex] = GenerateStandardIndexSubIndexStringCANopen(paraE.SubElements[DeviceSoftMotionConstants.ETC_PARAMETER_ENTRY_INDEX].Value,
                             paraE.SubElements[DeviceSoftMotionConstants.ETC_PARAMETER_ENTRY_SUBINDEX].Value.PadLeft(2, '0'));
                        iCyclicDataIndex++;
                        #endregion
                    }
                }
                iEntryNo += (int)DeviceSoftMotionConstants.ETX_RXPDO_INCREMENT;
            }

            // Addresses and types are filled for the whole count, however many index strings were
            // found. Slots without an index stay null in sIndex.
            for (int i = 0; i < iNoCyclicData; i++)
            {
                #region MapVariable
                para = conETCDevice.HostParameterSet.GetParameter(uipnETCMapping + i + 1);
                sMapVariable[i] = para.IoMapping.IecAddress;
                sMapVarType[i] = para.GetTypeString();
                #endregion
            }
        }

        /// <summary>
        /// Normalizes an index and subindex into decimal text joined by a colon, so numbers written
        /// differently compare equal when the converter reads them to the same value. Example:
        /// values converting to 5 and 1 give "5:1". If a conversion fails, that part and any part
        /// after it stay 0.
        /// </summary>
        private string GenerateStandardIndexSubIndexStringCANopen(string sIndex, string sSubindex)
        {
            IConverterFromIEC cv = SystemInstances.LanguageModelMgr.GetConverterFromIEC();
            object outputValue;
            TypeClass typeClass;
            int iIndex = 0;
            int iSubIndex = 0;
            try
            {
                cv.GetInteger(sIndex, out outputValue, out typeClass);
                iIndex = int.Parse(outputValue.ToString());
                cv.GetInteger(sSubindex, out outputValue, out typeClass);
                iSubIndex = int.Parse(outputValue.ToString());
            }
            catch
            {
            }
            return iIndex.ToString() + ":" + iSubIndex.ToString();
        }
        /// <summary>
        /// Returns the last dash-separated part as a number followed by ":0". Example: a last part
        /// converting to 7 gives "7:0". If either conversion fails, the result is "0:0".
        /// </summary>
        private string GenerateStandardIndexSubIndexStringSercos(string sStandard, string sModul, string sParameter)
        {
            IConverterFromIEC cv = SystemInstances.LanguageModelMgr.GetConverterFromIEC();
            object outputValue;
            TypeClass typeClass;
            int iModul = 0;
            int iParameter = 0;
            try
            {
                cv.GetInteger(sModul, out outputValue, out typeClass);
                iModul = int.Parse(outputValue.ToString());
                cv.GetInteger(sParameter, out outputValue, out typeClass);
                iParameter = int.Parse(outputValue.ToString());
            }
            catch
            {
            }
            return iParameter.ToString() + ":0";
        }

        /// <summary>
        /// For each standard mapping j from 1 to the stored count, takes the object number string
        /// at base + 10 * j + 1 and looks for a cyclic entry with the same normalized index. On a
        /// match, that entry's IEC address and type are written to +5 and +6 of the mapping. A
        /// non-empty object number with no match gets an empty address and type. Mappings with an
        /// empty or missing object number are left as they are, and an unreadable count changes
        /// nothing.
        /// </summary>
        private void EnterMappedIOAddressString(IConnectorEditorFrame editor, IIoModuleEditorHelper editorhelper, IConnector conSMDevice, uint uipnNoStandardMappings, int iNoCyclicData, string[] sIndex, string[] sMapVariable, string[] sVarType)
        {
            int iNo = 0;
            IConverterFromIEC cv = SystemInstances.LanguageModelMgr.GetConverterFromIEC();

            try
            {
                object outputValue;
                TypeClass typeClass;
                cv.GetInteger(conSMDevice.HostParameterSet.GetParameter(uipnNoStandardMappings).Value, out outputValue, out typeClass);
                iNo = int.Parse(outputValue.ToString());
            }
            catch
            {
            }

            for (int j = 1; j <= iNo; j++)
            {
                IParameter para = conSMDevice.HostParameterSet.GetParameter(uipnNoStandardMappings + 10 * j + 1);
                if (para != null && para.Value.Length > 0)
                {
                    bool bFound = false;
                    for (int i = 0; i < iNoCyclicData; ++i)
                    {
                        // The colon form index:subindex is tried first, and the colon must not be
                        // the first character.
                        int index = para.Value.IndexOf(":");
                        if (index > 0)
                        {
                            if ((GenerateStandardIndexSubIndexStringCANopen(para.Value.Substring(0, index), para.Value.Substring(index + 1))).Equals(sIndex[i]))
                            {
                                bFound = true;
                                SetAddress(editor, editorhelper, conSMDevice, uipnNoStandardMappings + 10 * j, sMapVariable[i]);
                                SetVarType(editor, editorhelper, conSMDevice, uipnNoStandardMappings + 10 * j, sVarType[i]);
                                break;
                            }
                        }
                        // Sercos number 100100 -> index 16#5064 (100ms -1, RPC: 00000-10140), index 16#5065 (10ms -1, RPC: 00000-10150)
                        index = para.Value.IndexOf("-");
                        // For the dash form, index2 is the position of the second dash. Example:
                        // for "S-1-12", index is 1 and the rest "1-12" has its dash at 1, so
                        // index2 is 1 + 1 + 1 = 3 and the parts are "S", "1" and "12". Without a
                        // second dash, index2 equals index and the test below fails.
                        int index2 = index + 1 + para.Value.Substring(index + 1).IndexOf("-");
                        if (index > 0 && index2 > index + 1)
                        {
                            if ((GenerateStandardIndexSubIndexStringSercos(para.Value.Substring(0, index), para.Value.Substring(index + 1, index2-index-1), para.Value.Substring(index2+1))).Equals(sIndex[i]))
                            {
                                bFound = true;
                                SetAddress(editor, editorhelper, conSMDevice, uipnNoStandardMappings + 10 * j, sMapVariable[i]);
                                SetVarType(editor, editorhelper, conSMDevice, uipnNoStandardMappings + 10 * j, sVarType[i]);
                                break;
                            }
                        }
                    }
                    // Empty values become '' through SetAddress and SetVarType, which later give
                    // an invalid address and a bit length of 0.
                    if (!bFound)
                    {
                        SetAddress(editor, editorhelper, conSMDevice, uipnNoStandardMappings + 10 * j, "");
                        SetVarType(editor, editorhelper, conSMDevice, uipnNoStandardMappings + 10 * j, "");
                    }
                }
            }
        }
    }
}
	#endregion
