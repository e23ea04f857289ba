// Stand-in for the host's object manager: an in-memory tree of meta objects per project. Each meta
// object has a guid, a parent, sub objects in index order, a name, properties and the object itself.
using System;
using System.Collections.Generic;
using System.Linq;
using _3S.ElreVia.Core.Components;
using _3S.ElreVia.Core.SystemEvents;

namespace _3S.ElreVia.Core.Components
{
    public interface IMetaObject
    {
        int ProjectHandle { get; }
        Guid ObjectGuid { get; }
        Guid ParentObjectGuid { get; }
        Guid[] SubObjectGuids { get; }
        string Name { get; }
        int Index { get; }
        object[] Properties { get; }
        Objects.IObject Object { get; }
    }
}

namespace _3S.ElreVia.Core.Objects
{
    public interface IObject
    {
        IMetaObject MetaObject { get; }
    }

    public class ObjectEventArgs : EventArgs
    {
        public ObjectEventArgs(int projectHandle, Guid objectGuid)
        {
            ProjectHandle = projectHandle;
            ObjectGuid = objectGuid;
        }
        public int ProjectHandle { get; }
        public Guid ObjectGuid { get; }
    }

    public delegate void ObjectEventHandler(object sender, ObjectEventArgs e);

    public interface IObjectManager
    {
        event ObjectEventHandler ObjectAdded;
        event ObjectRemovedEventHandler ObjectRemoved;
        IMetaObject GetObjectToRead(int projectHandle, Guid objectGuid);
        IMetaObject GetObjectToModify(int projectHandle, Guid objectGuid);
        void SetObject(IMetaObject metaObject, bool notify, object hint);
        IMetaObjectStub GetMetaObjectStub(int projectHandle, Guid objectGuid);
        IStructuredView GetStructuredView(int projectHandle, Guid viewGuid);
        bool ExistsObject(int projectHandle, Guid objectGuid);
        string GetDottedFullName(int projectHandle, Guid objectGuid);
    }

    /// <summary>Base of the objects the stand-in keeps; the object manager sets the meta object.</summary>
    public abstract class ObjectBase : IObject
    {
        public IMetaObject MetaObject { get; internal set; }
    }

    public class MetaObject : IMetaObject, IMetaObjectStub
    {
        internal readonly List<Guid> SubObjects = new List<Guid>();

        public int ProjectHandle { get; internal set; }
        public Guid ObjectGuid { get; internal set; }
        public Guid ParentObjectGuid { get; internal set; }
        public Guid[] SubObjectGuids => SubObjects.ToArray();
        public string Name { get; set; }
        public int Index { get; internal set; }
        public object[] Properties { get; set; } = new object[0];
        public IObject Object { get; internal set; }
        public Type ObjectType => Object.GetType();
    }

    public class ObjectManager : IObjectManager
    {
        private readonly Dictionary<Guid, MetaObject> _objects = new Dictionary<Guid, MetaObject>();

        public event ObjectEventHandler ObjectAdded;
        public event ObjectRemovedEventHandler ObjectRemoved;

        /// <summary>Adds an object under a parent (Guid.Empty for a top object) as its last child.</summary>
        public MetaObject AddObject(int projectHandle, Guid parentObjectGuid, string name, IObject obj, params object[] properties)
        {
            MetaObject meta = new MetaObject
            {
                ProjectHandle = projectHandle,
                ObjectGuid = Guid.NewGuid(),
                ParentObjectGuid = parentObjectGuid,
                Name = name,
                Object = obj,
                Properties = properties
            };
            if (parentObjectGuid != Guid.Empty)
            {
                MetaObject parent = _objects[parentObjectGuid];
                meta.Index = parent.SubObjects.Count;
                parent.SubObjects.Add(meta.ObjectGuid);
            }
            else
            {
                meta.Index = _objects.Values.Count(m => m.ProjectHandle == projectHandle && m.ParentObjectGuid == Guid.Empty);
            }
            ObjectBase baseObject = obj as ObjectBase;
            if (baseObject != null)
                baseObject.MetaObject = meta;
            _3S.ElreVia.DeviceObject.ExplicitConnector explicitConnector = obj as _3S.ElreVia.DeviceObject.ExplicitConnector;
            if (explicitConnector != null)
                explicitConnector.MetaObject = meta;
            _objects.Add(meta.ObjectGuid, meta);
            ObjectAdded?.Invoke(this, new ObjectEventArgs(projectHandle, meta.ObjectGuid));
            return meta;
        }

        /// <summary>Removes an object with its sub objects; the event gets the removed meta object.</summary>
        public void RemoveObject(int projectHandle, Guid objectGuid)
        {
            MetaObject meta = _objects[objectGuid];
            foreach (Guid sub in meta.SubObjectGuids)
                RemoveObject(projectHandle, sub);
            _objects.Remove(objectGuid);
            MetaObject parent;
            if (_objects.TryGetValue(meta.ParentObjectGuid, out parent))
            {
                parent.SubObjects.Remove(objectGuid);
                for (int i = 0; i < parent.SubObjects.Count; i++)
                    _objects[parent.SubObjects[i]].Index = i;
            }
            ObjectRemoved?.Invoke(this, new ObjectRemovedEventArgs(meta));
        }

        public IMetaObject GetObjectToRead(int projectHandle, Guid objectGuid)
        {
            MetaObject meta;
            return _objects.TryGetValue(objectGuid, out meta) && meta.ProjectHandle == projectHandle ? meta : null;
        }

        public IMetaObject GetObjectToModify(int projectHandle, Guid objectGuid)
        {
            return GetObjectToRead(projectHandle, objectGuid);
        }

        /// <summary>The stand-in keeps live objects, so a modified object is already in place.</summary>
        public void SetObject(IMetaObject metaObject, bool notify, object hint)
        {
            if (!_objects.ContainsKey(metaObject.ObjectGuid))
                throw new ArgumentException("Object does not exist: " + metaObject.ObjectGuid);
        }

        public IMetaObjectStub GetMetaObjectStub(int projectHandle, Guid objectGuid)
        {
            return (MetaObject)GetObjectToRead(projectHandle, objectGuid) ?? throw new InvalidObjectGuidException(objectGuid);
        }

        /// <summary>The stand-in has one tree per project, which every view (device view, POU view) shows.</summary>
        public IStructuredView GetStructuredView(int projectHandle, Guid viewGuid)
        {
            return new StructuredView(this, projectHandle);
        }

        public bool ExistsObject(int projectHandle, Guid objectGuid)
        {
            return GetObjectToRead(projectHandle, objectGuid) != null;
        }

        /// <summary>The names of the object and of its parents, from the top object down, joined by dots.</summary>
        public string GetDottedFullName(int projectHandle, Guid objectGuid)
        {
            IMetaObject meta = GetObjectToRead(projectHandle, objectGuid) ?? throw new InvalidObjectGuidException(objectGuid);
            return meta.ParentObjectGuid == Guid.Empty ? meta.Name : GetDottedFullName(projectHandle, meta.ParentObjectGuid) + "." + meta.Name;
        }

        /// <summary>The objects of a project.</summary>
        internal IEnumerable<MetaObject> Objects(int projectHandle)
        {
            return _objects.Values.Where(m => m.ProjectHandle == projectHandle);
        }
    }

    public class InvalidObjectGuidException : Exception
    {
        public InvalidObjectGuidException(Guid objectGuid) : base("No object " + objectGuid) { }
    }
}

namespace _3S.ElreVia.Core.SystemEvents
{
    public class ObjectRemovedEventArgs : EventArgs
    {
        public ObjectRemovedEventArgs(IMetaObject metaObject) { MetaObject = metaObject; }
        public IMetaObject MetaObject { get; }
    }

    public delegate void ObjectRemovedEventHandler(object sender, ObjectRemovedEventArgs e);
}
