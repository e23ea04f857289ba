// Stand-in for the host's device editor frame: the window around a device's editor pages. It hands
// the pages and rules the connectors of the device being edited.
using System.Linq;
using _3S.ElreVia.DeviceObject;

namespace _3S.ElreVia.DeviceEditor
{
    public interface IConnectorEditorFrame
    {
        IConnector GetConnector(int connectorId, bool forWriting);
    }

    public class ConnectorEditorFrame : IConnectorEditorFrame
    {
        public ConnectorEditorFrame(IDeviceObject device) { Device = device; }

        public IDeviceObject Device { get; }

        public IConnector GetConnector(int connectorId, bool forWriting)
        {
            return Device.Connectors.FirstOrDefault(c => c.ConnectorId == connectorId);
        }
    }
}
