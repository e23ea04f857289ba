// Stand-in for the host's device editor contracts: the factories the host asks for an editor of a
// connector, the editor and the pages it shows in the device editor frame.
using System;
using System.Windows.Forms;
using _3S.ElreVia.DeviceObject;

namespace _3S.ElreVia.DeviceEditor
{
    /// <summary>Tells the generic parameter editor whether to hide a parameter.</summary>
    public delegate bool HideParameterDelegate(IParameter parameter);

    public delegate void ParameterChangedEventHandler(object sender, ParameterChangedEventArgs e);

    public class ParameterChangedEventArgs : EventArgs
    {
    }

    /// <summary>The host asks each factory for its match of a connector and lets the best one create the editor.</summary>
    public interface IConnectorEditorFactory
    {
        int GetMatch(IDeviceObject deviceObject, IConnector connector);
        IConnectorEditor Create(IDeviceObject deviceObject, IConnector connector, HideParameterDelegate paramFilter);
    }

    public interface IBaseDeviceEditor
    {
        IEditorPage[] Pages { get; }
        void Reload();
    }

    public interface IConnectorEditor : IBaseDeviceEditor
    {
        IConnectorEditorFrame ConnectorEditorFrame { get; set; }
        int ConnectorId { get; set; }
    }

    public interface IEditorPage
    {
        string PageIdentifier { get; }
    }

    public interface IEditorPageAppearance
    {
        Control Control { get; }
        string PageName { get; }
    }
}

namespace _3S.ElreVia.Core.Views
{
    /// <summary>The editor of one object of a project.</summary>
    public interface IEditor
    {
        int ProjectHandle { get; }
        Guid ObjectGuid { get; }
    }
}
