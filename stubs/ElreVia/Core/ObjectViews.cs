// Stand-in for the host's object properties and views: the build property that excludes an
// object from the build, and the structured views (such as the device view) that show the object
// tree, where each node knows its index among its siblings.
using System;
using _3S.ElreVia.Core.Components;

namespace _3S.ElreVia.Core.Objects
{
    public interface IBuildProperty
    {
        bool ExcludeFromBuild { get; }
    }

    public class BuildProperty : IBuildProperty
    {
        public bool ExcludeFromBuild { get; set; }
    }

    public interface IStructuredViewNode
    {
        int Index { get; }
    }

    public interface IStructuredView
    {
        IStructuredViewNode GetNode(Guid objectGuid);
    }

    /// <summary>A view of one project's object tree; a node's index is its place under its parent.</summary>
    internal class StructuredView : IStructuredView
    {
        private readonly IObjectManager _objects;
        private readonly int _projectHandle;

        public StructuredView(IObjectManager objects, int projectHandle)
        {
            _objects = objects;
            _projectHandle = projectHandle;
        }

        public IStructuredViewNode GetNode(Guid objectGuid)
        {
            IMetaObject meta = _objects.GetObjectToRead(_projectHandle, objectGuid);
            return meta == null ? null : new Node { Index = meta.Index };
        }

        private class Node : IStructuredViewNode
        {
            public int Index { get; set; }
        }
    }
}
