// The host example: it does the host's part for the plug-in parts and no more. It registers the
// part assemblies with the stand-in's component manager, starts their services, builds a small
// project in the stand-in and then runs the command its first argument names.
using System;
using System.Reflection;
using _3S.ElreVia.Core;
using _3S.ElreVia.Core.Components;
using _3S.ElreVia.Core.Engine;
using _3S.ElreVia.Core.LanguageModel;
using _3S.ElreVia.Core.Objects;
using _3S.ElreVia.Core.Online;
using _3S.ElreVia.DeviceObject;
using Zallanex.Automation.OEM.ServicesInterface;

namespace ExampleHost
{
    public static class Program
    {
        [STAThread]
        public static int Main(string[] args)
        {
            switch (args.Length > 0 ? args[0] : "")
            {
                case "tm2":
                    Start();
                    return Tm2Command.Run(Console.In, Console.Out, args.Length > 1 ? args[1] : "TM2AMI4LT");
                case "editor":
                    Start();
                    return EditorCommand.Run(args);
                case "build":
                    Start();
                    return BuildCommand.Run(Console.Out);
                default:
                    Console.Error.WriteLine("usage: ExampleHost tm2 [module] | editor [encoder|can] [online] | build");
                    return 2;
            }
        }

        private static bool _started;

        /// <summary>Registers the part assemblies and starts their services, Init first, then InitAfterUI.</summary>
        public static void Start()
        {
            if (_started)
                return;
            _started = true;
            ComponentManager components = ComponentManager.Singleton;
            // The host's own instance that the editors look up by its interface name.
            IDeviceController deviceController = SystemInstances.DeviceController;
            components.RegisterAssembly(Assembly.Load("Zallanex.Automation.OEM.TM2"));
            components.RegisterAssembly(Assembly.Load("DeviceEditorSoftMotion"));
            components.RegisterAssembly(Assembly.Load("Zallanex.Automation.OEM.BuildConfiguration"));
            // The host's managers come up after the parts are known: each new system instance is
            // announced, and StaticSoftMotionEditor attaches its mapping update to the compile and to
            // added objects once both the language model and the object manager exist.
            IObjectManager objects = SystemInstances.ObjectMgr;
            ILanguageModelManager languageModel = SystemInstances.LanguageModelMgr;
            IOnlineManager online = SystemInstances.OnlineMgr;
            Guid[] services = components.GetTypeGuids(typeof(IMXXXServices));
            IMXXXServices[] started = Array.ConvertAll(services, g => (IMXXXServices)components.CreateInstance(g));
            foreach (IMXXXServices service in started)
                service.Init();
            foreach (IMXXXServices service in started)
                service.InitAfterUI();
        }

        public static ObjectManager Objects => (ObjectManager)SystemInstances.ObjectMgr;

        /// <summary>Opens a new project, which becomes the primary project.</summary>
        public static int NewProject()
        {
            return ((HostEngine)SystemInstances.Engine).CreateProject().Handle;
        }
    }
}
