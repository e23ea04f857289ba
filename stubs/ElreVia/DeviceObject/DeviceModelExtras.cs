// Stand-in for more of the host's device model: access rights of parameters, the I/O mapping of a
// data element (its IEC address and the variables mapped to it), custom items of the device
// description, the editor helper of an I/O module node and the device controller (no controller is
// connected here, so it reports no module status).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using _3S.ElreVia.Core;

namespace _3S.ElreVia.DeviceObject
{
    public enum AccessRight { None, Read, Write, ReadWrite, Unrestricted, ReadOnly = Read }

    public enum ModuleStatus { Ok, Error }

    public interface IIoMapping
    {
        VariableMappingCollection VariableMappings { get; }
        string IecAddress { get; }
    }

    public interface IIoVariableMappingAddress
    {
    }

    public interface IVariableMapping : IIoVariableMappingAddress
    {
        string Variable { get; set; }
        bool CreateVariable { get; set; }
    }

    public interface ICustomItem
    {
        string Name { get; }
        string Data { get; }
    }

    public interface IConnector3 : IConnector
    {
    }

    public interface IDeviceObject3 : IDeviceObject
    {
        IIoModuleIterator CreateModuleIterator();
    }

    /// <summary>Reads and writes the connector of one I/O module node, then saves its device.</summary>
    public interface IIoModuleEditorHelper : IDisposable
    {
        IConnector GetConnector(bool forWriting);
        void Save(bool commit, object hint);
    }

    public interface IDeviceController
    {
        /// <summary>True when the connected controller reports a status for the module.</summary>
        bool GetModuleStatus(int projectHandle, Guid objectGuid, int connectorId, out ModuleStatus status);
    }

    public class IoMapping : IIoMapping
    {
        public VariableMappingCollection VariableMappings { get; } = new VariableMappingCollection();
        /// <summary>The address the host gave the element, e.g. "%IW4".</summary>
        public string IecAddress { get; set; } = "";
    }

    public class VariableMapping : IVariableMapping
    {
        public long Id { get; internal set; }
        public string Variable { get; set; }
        public bool CreateVariable { get; set; }
    }

    /// <summary>The variables mapped to a data element; each gets the next id from 1.</summary>
    public class VariableMappingCollection : IEnumerable<IVariableMapping>
    {
        private readonly List<VariableMapping> _mappings = new List<VariableMapping>();

        public IVariableMapping GetById(long id) { return _mappings.FirstOrDefault(m => m.Id == id); }

        public IVariableMapping AddMapping(string variable, bool createVariable)
        {
            VariableMapping mapping = new VariableMapping { Id = _mappings.Count + 1, Variable = variable, CreateVariable = createVariable };
            _mappings.Add(mapping);
            return mapping;
        }

        public IEnumerator<IVariableMapping> GetEnumerator() { return _mappings.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

        public static implicit operator IIoVariableMappingAddress[](VariableMappingCollection mappings)
        {
            return mappings._mappings.ToArray();
        }
    }

    public class CustomItem : ICustomItem
    {
        public CustomItem(string name, string data) { Name = name; Data = data; }
        public string Name { get; }
        public string Data { get; }
    }

    /// <summary>The editor helper of a node; the stand-in's objects are live, so Save stores the device as it is.</summary>
    public class IoModuleEditorHelper : IIoModuleEditorHelper
    {
        public IoModuleEditorHelper(IoModuleReference node) { Node = node; }

        public IoModuleReference Node { get; }

        public IConnector GetConnector(bool forWriting) { return Node.Connector; }

        public void Save(bool commit, object hint)
        {
            SystemInstances.ObjectMgr.SetObject(Node.Device.MetaObject, true, hint);
        }

        public void Dispose() { }
    }

    /// <summary>The controller connection of the device editor; the stand-in's controller reports no module status.</summary>
    public class DeviceController : IDeviceController
    {
        public bool GetModuleStatus(int projectHandle, Guid objectGuid, int connectorId, out ModuleStatus status)
        {
            status = ModuleStatus.Ok;
            return false;
        }
    }
}
