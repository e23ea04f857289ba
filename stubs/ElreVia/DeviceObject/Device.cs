// Stand-in for the host's device model: device objects with identification, info and connectors;
// each connector has a role, an interface, a module type and its host parameter set. The module
// iterator walks the I/O module tree that the connectors and the device tree form.
using System;
using System.Collections.Generic;
using System.Linq;
using _3S.ElreVia.Core;
using _3S.ElreVia.Core.Components;
using _3S.ElreVia.Core.Device;
using _3S.ElreVia.Core.Objects;

namespace _3S.ElreVia.Core.Device
{
    public interface IModuleIdentification : DeviceObject.IDeviceIdentification
    {
        string ModuleId { get; }
    }
}

namespace _3S.ElreVia.DeviceObject
{
    public enum ConnectorRole { Parent, Child }

    public interface IDeviceIdentification
    {
        int Type { get; }
        string Id { get; }
    }

    public interface IDeviceInfo
    {
        string Name { get; }
        string OrderNumber { get; }
    }

    public interface IDeviceObject : IObject
    {
        IDeviceIdentification DeviceIdentification { get; }
        IDeviceInfo DeviceInfo { get; }
        IList<IConnector> Connectors { get; }
        bool Disable { get; }
    }

    public interface IConnector
    {
        int ConnectorId { get; }
        string Interface { get; }
        IParameterSet HostParameterSet { get; }
        int ModuleType { get; }
        ConnectorRole ConnectorRole { get; }
        IDeviceObject GetDeviceObject();
        IList<ICustomItem> CustomItems { get; }
    }

    public interface IConnector5 : IConnector
    {
        IIoModuleIterator CreateModuleIterator();
    }

    public interface IIoModuleReference
    {
        bool IsConnector { get; }
        IIoModuleEditorHelper CreateEditorHelper();
    }

    public interface IIoModuleIterator : IDisposable
    {
        IIoModuleReference Current { get; }
        bool MoveToFirstChild();
        bool MoveToNextSibling();
        bool MoveToParent();
    }

    public class DeviceIdentification : IDeviceIdentification
    {
        public DeviceIdentification(int type, string id) { Type = type; Id = id; }
        public int Type { get; }
        public string Id { get; }
    }

    public class ModuleIdentification : DeviceIdentification, IModuleIdentification
    {
        public ModuleIdentification(int type, string id, string moduleId) : base(type, id) { ModuleId = moduleId; }
        public string ModuleId { get; }
    }

    public class DeviceInfo : IDeviceInfo
    {
        public string Name { get; set; }
        public string OrderNumber { get; set; }
    }

    public class DeviceObject : ObjectBase, IDeviceObject3
    {
        public DeviceObject(IDeviceIdentification identification, string name, params Connector[] connectors)
        {
            DeviceIdentification = identification;
            DeviceInfo = new DeviceInfo { Name = name };
            foreach (Connector connector in connectors)
            {
                connector.Device = this;
                Connectors.Add(connector);
            }
        }

        public IDeviceIdentification DeviceIdentification { get; }
        public IDeviceInfo DeviceInfo { get; }
        public IList<IConnector> Connectors { get; } = new List<IConnector>();

        public IIoModuleIterator CreateModuleIterator() { return new IoModuleIterator(new IoModuleReference(this, null)); }
        public bool Disable { get; set; }
    }

    public class Connector : IConnector5, IConnector3
    {
        public Connector(int connectorId, ConnectorRole role, string interfaceName, int moduleType = 0, int hostPath = -1)
        {
            ConnectorId = connectorId;
            ConnectorRole = role;
            Interface = interfaceName;
            ModuleType = moduleType;
            HostPath = hostPath;
        }

        public int ConnectorId { get; }
        public ConnectorRole ConnectorRole { get; }
        public string Interface { get; }
        public int ModuleType { get; }
        /// <summary>Id of the connector of the same device this one hangs under, -1 for none.</summary>
        public int HostPath { get; }
        public ParameterSet Parameters { get; } = new ParameterSet();
        public IParameterSet HostParameterSet => Parameters;
        public DeviceObject Device { get; internal set; }

        public IIoModuleIterator CreateModuleIterator() { return new IoModuleIterator(new IoModuleReference(Device, this)); }

        public IDeviceObject GetDeviceObject() { return Device; }

        /// <summary>Items of the device description that the host does not interpret (XML text).</summary>
        public IList<ICustomItem> CustomItems { get; } = new List<ICustomItem>();

        /// <summary>A further connector of the same module, hosted at the given one (e.g. the parent connector under
        /// a module's child connector). The module has one set of host parameters, which both connectors hand.</summary>
        public Connector(Connector module, int connectorId, ConnectorRole role, string interfaceName)
            : this(connectorId, role, interfaceName, module.ModuleType, module.ConnectorId)
        {
            Parameters = module.Parameters;
        }
    }

    /// <summary>A node of the I/O module tree: a device, or one connector of a device.</summary>
    public class IoModuleReference : IIoModuleReference
    {
        public IoModuleReference(DeviceObject device, Connector connector)
        {
            Device = device;
            Connector = connector;
        }

        public DeviceObject Device { get; }
        public Connector Connector { get; }
        public bool IsConnector => Connector != null;

        private IEnumerable<Connector> Own => Device.Connectors.Cast<Connector>();

        internal List<IoModuleReference> Children()
        {
            List<IoModuleReference> children = new List<IoModuleReference>();
            if (Connector == null || (Connector.ConnectorRole == ConnectorRole.Child && Connector.HostPath == -1))
                children.AddRange(Own.Where(c => c.HostPath == -1 && c.ConnectorRole == ConnectorRole.Parent).Select(c => new IoModuleReference(Device, c)));
            if (Connector != null)
                children.AddRange(Own.Where(c => c.HostPath == Connector.ConnectorId).Select(c => new IoModuleReference(Device, c)));
            if (Connector != null && Connector.ConnectorRole == ConnectorRole.Parent)
            {
                // The devices plugged into an explicit connector are the sub objects of its own object.
                IMetaObject holder = (Connector as ExplicitConnector)?.MetaObject ?? Device.MetaObject;
                foreach (Guid guid in holder.SubObjectGuids)
                {
                    DeviceObject sub = SystemInstances.ObjectMgr.GetObjectToRead(holder.ProjectHandle, guid).Object as DeviceObject;
                    Connector up = sub?.Connectors.Cast<Connector>().FirstOrDefault(c => c.ConnectorRole == ConnectorRole.Child && c.HostPath == -1);
                    if (up != null && up.Interface == Connector.Interface)
                        children.Add(new IoModuleReference(sub, up));
                }
            }
            return children;
        }

        internal IoModuleReference Parent()
        {
            if (Connector == null)
                return null;
            if (Connector.HostPath != -1)
                return new IoModuleReference(Device, Own.First(c => c.ConnectorId == Connector.HostPath));
            if (Connector.ConnectorRole == ConnectorRole.Parent)
                return new IoModuleReference(Device, null);
            IMetaObject parentMeta = SystemInstances.ObjectMgr.GetObjectToRead(Device.MetaObject.ProjectHandle, Device.MetaObject.ParentObjectGuid);
            ExplicitConnector explicitHost = parentMeta?.Object as ExplicitConnector;
            if (explicitHost != null)
                return explicitHost.Interface == Connector.Interface ? new IoModuleReference(explicitHost.Device, explicitHost) : null;
            DeviceObject parent = parentMeta?.Object as DeviceObject;
            Connector host = parent?.Connectors.Cast<Connector>().FirstOrDefault(c => c.ConnectorRole == ConnectorRole.Parent && c.Interface == Connector.Interface);
            return host == null ? null : new IoModuleReference(parent, host);
        }

        internal bool Same(IoModuleReference other) { return other.Device == Device && other.Connector == Connector; }

        public IIoModuleEditorHelper CreateEditorHelper() { return new IoModuleEditorHelper(this); }
    }

    public class IoModuleIterator : IIoModuleIterator
    {
        public IoModuleIterator(IoModuleReference start) { _current = start; }

        private IoModuleReference _current;

        public IIoModuleReference Current => _current;

        public bool MoveToFirstChild()
        {
            IoModuleReference child = _current.Children().FirstOrDefault();
            if (child == null)
                return false;
            _current = child;
            return true;
        }

        public bool MoveToNextSibling()
        {
            IoModuleReference parent = _current.Parent();
            if (parent == null)
                return false;
            List<IoModuleReference> siblings = parent.Children();
            int index = siblings.FindIndex(s => s.Same(_current));
            if (index < 0 || index + 1 >= siblings.Count)
                return false;
            _current = siblings[index + 1];
            return true;
        }

        public void Dispose() { }

        public bool MoveToParent()
        {
            IoModuleReference parent = _current.Parent();
            if (parent == null)
                return false;
            _current = parent;
            return true;
        }
    }
}
