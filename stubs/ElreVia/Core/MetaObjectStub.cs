// Stand-in for the host's meta object stub: what the object manager tells about an object without
// loading it (its guid and the type of the object).
using System;

namespace _3S.ElreVia.Core.Components
{
    public interface IMetaObjectStub
    {
        Guid ObjectGuid { get; }
        Type ObjectType { get; }
    }
}
