// Stand-in for the host's application object: an application under a controller's PLC logic.
using System;
using _3S.ElreVia.Core.Objects;

namespace _3S.ElreVia.ApplicationObject
{
    public interface IApplicationObject : IObject
    {
        /// <summary>The device the application runs on.</summary>
        Guid DeviceGuid { get; }
    }

    public class Application : ObjectBase, IApplicationObject
    {
        public Application(Guid deviceGuid) { DeviceGuid = deviceGuid; }
        public Guid DeviceGuid { get; }
    }
}
