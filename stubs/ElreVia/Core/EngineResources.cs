// Stand-in for the host engine's resource manager: a plug-in's texts are read from the resources
// named after a type of the plug-in ("<type's full name>.resources" in the type's assembly).
using System;
using System.Collections.Generic;
using System.Resources;

namespace _3S.ElreVia.Core.Engine
{
    public interface IResourceManager
    {
        string GetString(Type type, string id);
    }

    public class EngineResourceManager : IResourceManager
    {
        private readonly Dictionary<Type, ResourceManager> _managers = new Dictionary<Type, ResourceManager>();

        public string GetString(Type type, string id)
        {
            ResourceManager manager;
            if (!_managers.TryGetValue(type, out manager))
                _managers[type] = manager = new ResourceManager(type.FullName, type.Assembly);
            return manager.GetString(id);
        }
    }
}
