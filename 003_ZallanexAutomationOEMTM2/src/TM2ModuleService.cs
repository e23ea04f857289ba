/*
 * Keeps derived device parameters current as objects are added to or removed from a project.
 * `InitAfterUI` subscribes to the object manager's add and remove events. Each event first
 * refreshes the rack task-name slots of the parent of the affected object, then climbs to the root
 * object and renumbers the AS-i master connectors under its TWDNOI10M3 children. `Init` does
 * nothing, so none of this runs until `InitAfterUI` is called.
 */
using System.Collections.Generic;
using _3S.ElreVia.Core.Components;
using _3S.ElreVia.Core.Objects;
using _3S.ElreVia.Core.SystemEvents;
using static _3S.ElreVia.Core.SystemInstances;
using _3S.ElreVia.DeviceObject;
using Zallanex.Automation.OEM.ServicesInterface;
using System.Diagnostics;
using System;
using _3S.ElreVia.Core.Device;

namespace Zallanex.Automation.OEM.TM2
{
    [TypeGuid("{B18B24AF-C4C6-4874-8124-03E566015BDA}")]
    class TM2ModuleService : IMXXXServices
    {
        #region IMXXXServices Members

        /// <summary>
        /// Does nothing; the event subscriptions wait for `InitAfterUI`.
        /// </summary>
        public void Init()
        {
            
        }

        public void InitAfterUI()
        {
            // Each call adds another pair of handlers, so calling it twice would run every update
            // twice per event.
            this.RegisterEvents();
        }

        private void RegisterEvents()
        {
            //register for ObjectMgr.ObjectAdded and ObjectMgr.ObjectRemoved events
            ObjectMgr.ObjectAdded += new ObjectEventHandler(this.ObjectMgr_ObjectAdded);
            // Both handlers run the same two steps: task-name slots for the object, then AS-i
            // numbering from its root.
            ObjectMgr.ObjectRemoved +=new ObjectRemovedEventHandler(this.ObjectMgr_ObjectRemoved);
        }

        /// <summary>
        /// Works from the `MetaObject` carried in the event arguments instead of reading it by
        /// GUID, as the add handler does.
        /// </summary>
        private void ObjectMgr_ObjectRemoved(object sender, ObjectRemovedEventArgs e)
        {
            IMetaObject meta = e.MetaObject;
  
            // Refreshes the task-name slots of the parent of the removed object.
            SetTaskNameValue(meta);
     
            // Recupere l'objet racine
            while (meta.ParentObjectGuid != Guid.Empty)
            {
                // Climbs parent links until `ParentObjectGuid` is `Guid.Empty`, reading each
                // parent with the project handle of the removed object.
                meta = ObjectMgr.GetObjectToRead(e.MetaObject.ProjectHandle, meta.ParentObjectGuid);
            }

            // Renumbers from the root so the numbering covers the whole device tree.
            SetAsiModuleNumber(meta);
        }

        /// <summary>
        /// Reads the new object by GUID, then runs the same slot refresh and root renumbering as
        /// the remove handler.
        /// </summary>
        private void ObjectMgr_ObjectAdded(object sender, ObjectEventArgs e)
        {
            // get the added object
           IMetaObject meta = ObjectMgr.GetObjectToRead(e.ProjectHandle, e.ObjectGuid);

            SetTaskNameValue(meta);

            // Recupere l'objet racine
            while (meta.ParentObjectGuid != Guid.Empty)
            {
                // The loop ends at the first object with an empty parent GUID, which is treated as
                // the root.
                meta = ObjectMgr.GetObjectToRead(e.ProjectHandle, meta.ParentObjectGuid);
            }

            // Numbers are recomputed from scratch, so additions anywhere under the root can shift
            // them.
            SetAsiModuleNumber(meta);
        }

        /// <summary>
        /// For a TM2 module sitting on a rack connector, writes "'MAST'" into the rack's task slot
        /// of every occupied position and clears the rest. Every exception is traced and swallowed,
        /// including the null-argument one thrown here.
        /// </summary>
        internal void SetTaskNameValue(IMetaObject current)
        {            
            try
            {
                if (current == null)
                {
                    throw new ArgumentNullException("deviceObject");
                }

                IDeviceObject device = current.Object as IDeviceObject;
                if (device != null && device.DeviceIdentification is IModuleIdentification)
                {
                    // Both checks must pass: the identification id starts with `M238Id`, and the
                    // module's first connector uses the rack interface. `Connectors[0]` is read
                    // without a count check; a failure there lands in the catch.
                    if (device.DeviceIdentification.Id.StartsWith(Constants.M238Id)
                        && device.Connectors[0].Interface.Equals(Constants.MxxxRack))
                    {
                        // The parent is opened for modification because its rack parameter is
                        // written and saved by `SetObject` below.
                        IMetaObject meta = ObjectMgr.GetObjectToModify(current.ProjectHandle, current.ParentObjectGuid);
                        if (meta == null)
                        {
                            Trace.WriteLine("Can't get an object from this GUID.");
                            return;
                        }

                        IDeviceObject parentDevice = meta.Object as IDeviceObject;
                        if (parentDevice != null)
                        {
                            IConnector connectorReferenceRack = null;
                            // Only the first rack-interface connector on the parent is used.
                            foreach (IConnector connector in parentDevice.Connectors)
                            {
                                if (connector.Interface.Equals(Constants.MxxxRack))
                                {
                                    connectorReferenceRack = connector;
                                    break;
                                }
                            }

                            if (connectorReferenceRack != null)
                            {
                                IParameter rackParam = connectorReferenceRack.HostParameterSet.GetParameter(Constants.MxxxRackParameterId);
                                if (rackParam != null)
                                {
                                    IConnector5 conn5 = connectorReferenceRack as IConnector5;
                                    if (conn5 != null)
                                    {
                                        // The iterator is disposed in the finally block even when
                                        // slot writing throws.
                                        IIoModuleIterator it = conn5.CreateModuleIterator();
                                        int indexModule = 0;
                                        try
                                        {
                                            bool hasNext = it.MoveToFirstChild();
                                            while (hasNext)
                                            {
                                                IIoModuleReference refModule = it.Current;
                                                // The child position becomes the slot name. A
                                                // position past 6 makes `GetTaskNameFromIndex`
                                                // throw, the outer catch traces it, and `SetObject`
                                                // is not reached.
                                                string taskName = Constants.GetTaskNameFromIndex(indexModule);
                                                // Children reported as connectors get `TaskName`;
                                                // the others get an empty string.
                                                if (refModule.IsConnector)
                                                {
                                                    rackParam.SubElements[taskName].Value = Constants.TaskName;
                                                }
                                                else
                                                {
                                                    rackParam.SubElements[taskName].Value = string.Empty;
                                                }
                                                hasNext = it.MoveToNextSibling();
                                                indexModule++;
                                            }
                                        }
                                        finally
                                        {
                                            it.Dispose();
                                        }

                                        // Clears the slots past the last child. For example, 3
                                        // children leave positions 3 through 6 empty.
                                        for (int i = indexModule; i < Constants.MxxxRackMaxModules; i++)
                                        {
                                            string taskname = Constants.GetTaskNameFromIndex(i);
                                            rackParam.SubElements[taskname].Value = string.Empty;
                                        }

                                        // Saves the modified parent after all seven slots are set.
                                        ObjectMgr.SetObject(meta, true, null);
                                    }
                                }
                            }
                            else
                            {
                                Trace.WriteLine("Error rack connector is null");
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // Only the message is traced; the stack and exception type are dropped.
                Trace.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Assigns consecutive numbers starting at 1 to every AS-i master connector found on the
        /// modules under the root's TWDNOI10M3 children. Racks are visited in object `Index` order,
        /// and numbering continues across racks. This method has no catch, so its exceptions reach
        /// the event handlers.
        /// </summary>
        private void SetAsiModuleNumber(IMetaObject metaObjectPLC)
        {
            int moduleNb = 1;
            SortedList<int, Guid> rackList = new SortedList<int,Guid>();

            // Only direct children of the root whose device name is TWDNOI10M3 are collected.
            foreach (Guid guid in metaObjectPLC.SubObjectGuids)
            {
                IMetaObject metaObjectLevel1 = ObjectMgr.GetObjectToRead(metaObjectPLC.ProjectHandle, guid);
                IDeviceObject deviceLevel1 = metaObjectLevel1.Object as IDeviceObject;
                if (deviceLevel1 != null)
                {
                    if (deviceLevel1.DeviceInfo.Name == Constants.TWDNOI10M3)
                    {
                        // Keyed by `Index` so the racks are numbered in order. A second rack with
                        // the same `Index` makes `SortedList.Add` throw `ArgumentException`.
                        rackList.Add(metaObjectLevel1.Index, guid);
                    }
                }
            }

            foreach (var rackGuid in rackList.Values)
            {
                IMetaObject metaObjectLevel2 = ObjectMgr.GetObjectToRead(metaObjectPLC.ProjectHandle, rackGuid);
                // Every child of each rack is opened for modification and saved below, even when
                // no number changes.
                foreach (Guid guid in metaObjectLevel2.SubObjectGuids)
                {
                    IMetaObject metaObjectLevel3 = ObjectMgr.GetObjectToModify(metaObjectPLC.ProjectHandle, guid);
                    IDeviceObject deviceLevel3 = metaObjectLevel3.Object as IDeviceObject;

                    // Each AS-i master connector takes the next number. For example, two racks
                    // each holding one module with one master connector get 1 and 2.
                    foreach (IConnector connector in deviceLevel3.Connectors)
                    {
                        if (connector.Interface == Constants.InterfaceAsiMaster)
                        {
                            IParameterSet paramSet = connector.HostParameterSet;
                            IParameter param = paramSet.GetParameter(Constants.ModuleNrId);
                            // Writes only when the stored text differs, but the counter advances
                            // either way.
                            if (param.Value != moduleNb.ToString())
                            {
                                param.Value = moduleNb.ToString();
                            }
                            moduleNb++;
                        }
                    }

                    // Saves each level-3 object after its connectors have been visited.
                    ObjectMgr.SetObject(metaObjectLevel3, true, null);
                }
            }
        }

        #endregion
    }
}
