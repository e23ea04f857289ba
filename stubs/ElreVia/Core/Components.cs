// Stand-in for the host's component manager: it knows the plug-in assemblies registered with it,
// creates their classes by [TypeGuid] and keeps the system instances, the host's own and those
// that plug-ins declare with [SystemInterface].
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace _3S.ElreVia.Core.Components
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface)]
    public sealed class TypeGuidAttribute : Attribute
    {
        public TypeGuidAttribute(string guid) { Guid = new Guid(guid); }
        public Guid Guid { get; }
    }

    /// <summary>Marks a class the host keeps one instance of, under the given interface name.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class SystemInterfaceAttribute : Attribute
    {
        public SystemInterfaceAttribute(string name) { Name = name; }
        public string Name { get; }
    }

    public class ComponentManager
    {
        public static ComponentManager Singleton { get; } = new ComponentManager();

        private readonly Dictionary<Guid, Type> _types = new Dictionary<Guid, Type>();

        public InstanceFactory InstanceFactory { get; } = new InstanceFactory();

        /// <summary>Makes the classes of a plug-in assembly known and creates its system instances.</summary>
        public void RegisterAssembly(Assembly assembly)
        {
            List<Type> systemTypes = new List<Type>();
            foreach (Type type in assembly.GetTypes())
            {
                TypeGuidAttribute guid = type.GetCustomAttribute<TypeGuidAttribute>();
                if (guid != null && type.IsClass && !type.IsAbstract)
                    _types[guid.Guid] = type;
                if (type.GetCustomAttribute<SystemInterfaceAttribute>() != null)
                    systemTypes.Add(type);
            }
            foreach (Type type in systemTypes)
                InstanceFactory.AddSystemInstance(type.GetCustomAttribute<SystemInterfaceAttribute>().Name, Activator.CreateInstance(type, true));
        }

        public object CreateInstance(Guid typeGuid)
        {
            Type type;
            return _types.TryGetValue(typeGuid, out type) ? Activator.CreateInstance(type, true) : null;
        }

        /// <summary>The type guids of the registered classes that implement the given interface.</summary>
        public Guid[] GetTypeGuids(Type interfaceType)
        {
            return _types.Where(kv => interfaceType.IsAssignableFrom(kv.Value)).Select(kv => kv.Key).ToArray();
        }
    }

    public class InstanceFactory
    {
        private readonly Dictionary<string, object> _instances = new Dictionary<string, object>();

        public event EventHandler SystemInstanceCreated;

        public void AddSystemInstance(string name, object instance)
        {
            _instances[name] = instance;
            SystemInstanceCreated?.Invoke(instance, EventArgs.Empty);
        }

        public bool IsSystemInstanceAvailable(string name)
        {
            return _instances.ContainsKey(name);
        }

        public object GetSystemInstance(string name)
        {
            object instance;
            return _instances.TryGetValue(name, out instance) ? instance : null;
        }
    }
}
