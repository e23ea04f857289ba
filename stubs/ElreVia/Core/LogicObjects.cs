// Stand-in for the host's PLC logic objects: the PLC logic node under a device, an application's
// task configuration and its tasks (kind, name, the external event a
// task waits for, the programs it calls). The task configuration's tasks are its sub objects in the object tree.
using System.Collections.Generic;
using System.Linq;
using _3S.ElreVia.Core;
using _3S.ElreVia.Core.Objects;

namespace _3S.ElreVia.PlcLogicObject
{
    public interface IPlcLogicObject : IObject
    {
    }

    public class PlcLogicObject : ObjectBase, IPlcLogicObject
    {
    }
}

namespace _3S.ElreVia.TaskConfig
{
    public enum KindOfTask { cyclic, eventBased, ExternalEvent }

    public interface ITaskObject : IObject
    {
        KindOfTask KindOf { get; }
        string Name { get; }
        string ExternalEvent { get; }
        /// <summary>The programs the task calls, in order.</summary>
        IList<string> Pous { get; }
    }

    public interface ITaskConfigObject : IObject
    {
        ITaskObject[] Tasks { get; }
    }

    public class TaskObject : ObjectBase, ITaskObject
    {
        public TaskObject(string name, KindOfTask kindOf, string externalEvent = "")
        {
            Name = name;
            KindOf = kindOf;
            ExternalEvent = externalEvent;
        }

        public KindOfTask KindOf { get; }
        public string Name { get; }
        public string ExternalEvent { get; }
        public IList<string> Pous { get; } = new List<string>();
    }

    public class TaskConfigObject : ObjectBase, ITaskConfigObject
    {
        public ITaskObject[] Tasks => MetaObject.SubObjectGuids
            .Select(g => SystemInstances.ObjectMgr.GetObjectToRead(MetaObject.ProjectHandle, g).Object as ITaskObject)
            .Where(t => t != null).ToArray();
    }
}
