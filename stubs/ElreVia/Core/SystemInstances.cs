// Stand-in for the host's system instances: the managers the IDE keeps one of. Each is created the
// first time it is asked for and then kept by the component manager under its interface name.
using System;
using _3S.ElreVia.Core.Components;
using _3S.ElreVia.Core.Engine;
using _3S.ElreVia.Core.LanguageModel;
using _3S.ElreVia.Core.Objects;
using _3S.ElreVia.Core.Online;
using _3S.ElreVia.DeviceObject;

namespace _3S.ElreVia.Core
{
    public static class SystemInstances
    {
        public static IObjectManager ObjectMgr => Get<IObjectManager>(() => new ObjectManager());

        public static IEngine Engine => Get<IEngine>(() => new HostEngine());

        internal static T Get<T>(Func<T> create) where T : class
        {
            InstanceFactory factory = ComponentManager.Singleton.InstanceFactory;
            string name = typeof(T).FullName;
            if (!factory.IsSystemInstanceAvailable(name))
                factory.AddSystemInstance(name, create());
            return (T)factory.GetSystemInstance(name);
        }

        public static ILanguageModelManager LanguageModelMgr => Get<ILanguageModelManager>(() => new LanguageModelManager());

        public static IOnlineManager OnlineMgr => Get<IOnlineManager>(() => new OnlineManager());

        public static IDeviceController DeviceController => Get<IDeviceController>(() => new DeviceController());
    }

    public interface IProject
    {
        int Handle { get; }
        Guid ActiveApplication { get; }
    }
}

namespace _3S.ElreVia.Core.Engine
{
    public interface IEngine
    {
        IProjectManager Projects { get; }
        IResourceManager ResourceManager { get; }
    }

    public interface IProjectManager
    {
        IProject PrimaryProject { get; }
    }

    public class HostEngine : IEngine, IProjectManager
    {
        public IProjectManager Projects => this;

        public IProject PrimaryProject { get; private set; }

        /// <summary>Opens a new empty project, which becomes the primary project.</summary>
        public IProject CreateProject()
        {
            PrimaryProject = new Project(++_lastHandle);
            return PrimaryProject;
        }

        private int _lastHandle;

        public IResourceManager ResourceManager { get; } = new EngineResourceManager();

        /// <summary>Makes the application the active application of the primary project.</summary>
        public void SetActiveApplication(Guid applicationGuid) { ((Project)PrimaryProject).ActiveApplication = applicationGuid; }
    }

    internal class Project : IProject
    {
        public Project(int handle) { Handle = handle; }
        public int Handle { get; }
        public Guid ActiveApplication { get; set; }
    }
}
