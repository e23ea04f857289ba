// Stand-in for the host's application object: the application of a controller device.
using System;
using _3S.ElreVia.Core.Objects;

namespace _3S.ElreVia.ApplicationObject
{
    public interface IApplicationObject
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
