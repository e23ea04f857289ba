// Stand-in for the host's explicit connectors: connectors of a device that the device tree also
// shows as objects of their own (a serial line, the PCI slots, a CAN bus, the ExpertIO, the TM5
// bus); the devices plugged into them are their sub objects.
using _3S.ElreVia.Core.Components;
using _3S.ElreVia.Core.Objects;

namespace _3S.ElreVia.DeviceObject
{
    public interface IConnector7 : IConnector5
    {
    }

    public interface IExplicitConnector : IConnector, IObject
    {
        string VisibleInterfaceName { get; }
    }

    public class ExplicitConnector : Connector, IExplicitConnector, IConnector7
    {
        public ExplicitConnector(int connectorId, string interfaceName, string visibleInterfaceName)
            : base(connectorId, ConnectorRole.Parent, interfaceName)
        {
            VisibleInterfaceName = visibleInterfaceName;
        }

        public string VisibleInterfaceName { get; }

        /// <summary>Set by the object manager when the connector is added to the tree.</summary>
        public IMetaObject MetaObject { get; internal set; }
    }
}
