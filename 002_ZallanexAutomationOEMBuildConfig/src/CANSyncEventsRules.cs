/*
 * Checks that the CAN sync setting on each of two buses, CAN0 and CAN1, agrees with the
 * external-event tasks of the application. Analyse returns early if the device or application is
 * excluded from the build, or if the device object cannot be read. It then resets the per-bus
 * state and reads the sync parameter from devices attached to CAN connectors. Next it marks the
 * buses that have a CAN0_SYNC or CAN1_SYNC external-event task. Last, it reports a message for
 * each bus whose two halves disagree. The per-bus list is instance state, so it is rebuilt at the
 * start of every Analyse call.
 */
using System;
using System.Collections.Generic;
using System.Resources;
using Zallanex.Automation.OEM.MxxxErrorProviderInterfaces;
using Zallanex.Automation.OEM.BuildConfiguration.Resources;
using Zallanex.Automation.OEM.M258Common;
using _3S.ElreVia.DeviceObject;
using _3S.ElreVia.TaskConfig;
using _3S.ElreVia.Core;
using _3S.ElreVia.Core.Objects;
using _3S.ElreVia.Core.Components;
using _3S.ElreVia;



namespace Zallanex.Automation.OEM.BuildConfiguration
{
    [TypeGuid("{9DC926AF-F7D6-42ab-8CE7-D1BB797A25B3}")]
    class CANSyncEventsRules : IBuildAnalyserRule
    {
        /// <summary>
        /// Holds exactly two entries after InitializeSyncList: index 0 for CAN0 and index 1 for
        /// CAN1. The constructor argument only sets the initial capacity, so the list starts empty.
        /// </summary>
        private List<SyncConfiguration> _syncEvents = new List<SyncConfiguration>(2);

        public void Analyse(IBuildMessageLogger analyser)
        {
            if (Tools.IsExcludeFromBuild(SystemInstances.ObjectMgr.GetObjectToRead(analyser.ProjectHandle, analyser.Device)))
                return;

            // Get the device's Application object
            IMetaObject applicationMetaData = SystemInstances.ObjectMgr.GetObjectToRead(analyser.ProjectHandle, analyser.Application);
            if (Tools.IsExcludeFromBuild(applicationMetaData))
                return;

            IMetaObject deviceMetaObject = SystemInstances.ObjectMgr.GetObjectToRead(analyser.ProjectHandle, analyser.Device);
            IDeviceObject device = deviceMetaObject.Object as IDeviceObject;
            if (device == null)
                return;

            // Must run before either check, because both checks index entries 0 and 1 directly,
            // and the list is empty until it is filled. It also clears the flags left by an
            // earlier Analyse call on the same instance.
            InitializeSyncList();
            
            // Only direct sub-objects of the device are scanned, and only explicit connectors with
            // the CAN interface are passed on.
            foreach (Guid objectGuid in device.MetaObject.SubObjectGuids)
            {
                IMetaObject objectMetaData = SystemInstances.ObjectMgr.GetObjectToRead(analyser.ProjectHandle, objectGuid);
                if (objectMetaData != null && objectMetaData.Object is IExplicitConnector)
                {
                    if ((objectMetaData.Object as IExplicitConnector).Interface.Equals("Common.CANbus.Zallanex"))
                        this.CheckCANSyncConfiguration(analyser, objectMetaData);
                }
            }

            // Runs after the connector scan, so when a bus has both a device and a task, the
            // task's GUID is the one the message is attached to.
            CheckCANSyncExternalTask(analyser, applicationMetaData);

            
            // For sync without a task, an error is reported. For a task without sync, a
            // configuration message is reported, downgraded to a warning when a device on that bus
            // actually supplied the parameter. Example: a CAN1_SYNC task exists and the device
            // parameter is "false", so _sync is false, _task is true and _corrDevice is true,
            // giving a warning. With no device on the bus, the same case gives an error. Both
            // flags true, or both false, gives no message.
            for (int i = 0; i < 2; i++)
            {
                string text = string.Empty;
                CompilerMessage messageType = CompilerMessage.Error1;
                if (_syncEvents[i]._sync == true && _syncEvents[i]._task == false)
                    text = string.Format(M258BuildConfiguration.CANSyncTaskError, "CAN" + i);
                if (_syncEvents[i]._sync == false && _syncEvents[i]._task == true)
                {
                    if (_syncEvents[i]._corrDevice == true)
                        messageType = CompilerMessage.Warning1;
                    text = string.Format(M258BuildConfiguration.CANSyncConfigurationError, "CAN" + i);
                }
                if (text.Length > 0)
                    analyser.AddMessage(_syncEvents[i]._objectGuid, 0, text, messageType, CompilerMessageWhen.Build);
            }
        }

        private void InitializeSyncList()
        {
            _syncEvents.Clear();
            _syncEvents.Add(new SyncConfiguration());
            _syncEvents.Add(new SyncConfiguration());
        }

        /// <summary>
        /// For each device under the given CAN connector, looks at that device's connectors with
        /// the M20 or Motion interface that carry the sync parameter. The bus is chosen by the
        /// visible name of the parent CAN connector. If several matching connectors sit on one bus,
        /// the last one visited overwrites the earlier ones.
        /// </summary>
        private void CheckCANSyncConfiguration(IBuildMessageLogger analyser, IMetaObject canConnector)
        {
            foreach (Guid objectGuid in canConnector.SubObjectGuids)
            {
                IMetaObject objectMetaData = SystemInstances.ObjectMgr.GetObjectToRead(analyser.ProjectHandle, objectGuid);
                if (objectMetaData != null && objectMetaData.Object is IDeviceObject)
                {
                    foreach (IConnector connector in (objectMetaData.Object as IDeviceObject).Connectors)
                    {
                        if (connector != null)
                        {
                            if (connector.Interface.Equals("Zallanex.CANbus.M20") ||
                                connector.Interface.Equals("Zallanex.CANbus.Motion"))
                            {
                                IParameter param = connector.HostParameterSet.GetParameter(Constants.SyncParameter);
                                if (param != null)
                                {
                                    bool selectionSync = false;
                                    string strSync = param.Value;
                                    // The comparison ignores case. Any value other than "true"
                                    // counts as no sync.
                                    if (strSync.ToLower() == "true")
                                        selectionSync = true;
                                    // Connectors with a visible name other than CAN0 or CAN1 are
                                    // ignored.
                                    switch ((canConnector.Object as IExplicitConnector).VisibleInterfaceName)
                                    {
                                        case "CAN0":
                                            _syncEvents[0]._sync = selectionSync;
                                            _syncEvents[0]._objectGuid = connector.GetDeviceObject().MetaObject.ObjectGuid;
                                            _syncEvents[0]._corrDevice = true;
                                            break;
                                        case "CAN1":
                                            _syncEvents[1]._sync = selectionSync;
                                            _syncEvents[1]._objectGuid = connector.GetDeviceObject().MetaObject.ObjectGuid;
                                            _syncEvents[1]._corrDevice = true;
                                            break;
                                        default:
                                            break;
                                    }
                                }

                            }
                        }
                    }
                }
            }
         }

        /// <summary>
        /// Scans only the direct sub-objects of the application that are task configurations. Only
        /// ExternalEvent tasks whose event name is exactly CAN0_SYNC or CAN1_SYNC mark a bus. A
        /// match overwrites the stored GUID, so the later message points at the task.
        /// </summary>
        private void CheckCANSyncExternalTask(IBuildMessageLogger analyser, IMetaObject application)
        {
            foreach (Guid taskConfigGuid in application.SubObjectGuids)
            {
                IMetaObject metaTaskConfig = SystemInstances.ObjectMgr.GetObjectToRead(analyser.ProjectHandle, taskConfigGuid);
                if (metaTaskConfig.Object is ITaskConfigObject)
                {
                    foreach (ITaskObject task in (metaTaskConfig.Object as ITaskConfigObject).Tasks)
                    {
                        if (task != null && task.KindOf == KindOfTask.ExternalEvent)
                        {
                            switch (task.ExternalEvent)
                            {
                                case "CAN0_SYNC":
                                    _syncEvents[0]._task = true;
                                    _syncEvents[0]._objectGuid = task.MetaObject.ObjectGuid;
                                    break;
                                case "CAN1_SYNC":
                                    _syncEvents[1]._task = true;
                                    _syncEvents[1]._objectGuid = task.MetaObject.ObjectGuid;
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Per-bus state. _sync means the device asks for sync, _task means an external-event task
        /// exists, _corrDevice means a matching device connector was found, and _objectGuid is the
        /// object the message is attached to.
        /// </summary>
        private class SyncConfiguration
        {
            public bool _sync;
            public bool _task;
            public bool _corrDevice;
            public Guid _objectGuid = Guid.Empty;
        }
    }
}
