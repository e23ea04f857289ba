// Stand-in for the host's device editor frame: the window around a device's editor pages. It hands
// the pages and rules the connectors of the device being edited.
using System;
using System.Linq;
using _3S.ElreVia.Core.Views;
using _3S.ElreVia.DeviceObject;

namespace _3S.ElreVia.DeviceEditor
{
    public interface IConnectorEditorFrame
    {
        IConnector GetConnector(int connectorId, bool forWriting);
        IDeviceObject GetAssociatedDeviceObject(bool forWriting);
        event ParameterChangedEventHandler ParameterChanged;
        IEditor Editor { get; }
    }

    public class ConnectorEditorFrame : IConnectorEditorFrame, IEditor
    {
        public ConnectorEditorFrame(IDeviceObject device) { Device = device; }

        public IDeviceObject Device { get; }

        public IConnector GetConnector(int connectorId, bool forWriting)
        {
            return Device.Connectors.FirstOrDefault(c => c.ConnectorId == connectorId);
        }

        public IDeviceObject GetAssociatedDeviceObject(bool forWriting) { return Device; }

        /// <summary>For parameters changed outside the editor's pages; the stand-in changes none, so it is not raised.</summary>
        public event ParameterChangedEventHandler ParameterChanged;

        public IEditor Editor => this;
        public int ProjectHandle => Device.MetaObject.ProjectHandle;
        public Guid ObjectGuid => Device.MetaObject.ObjectGuid;
    }
}
