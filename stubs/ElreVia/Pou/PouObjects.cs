// Stand-in for the host's POU and GVL objects: what the project tree shows of a program, function
// block or function and of a global variable list. Their declarations and bodies are in the
// language model, in the signature with the same object guid.
using _3S.ElreVia.Core.Objects;

namespace _3S.ElreVia.Pou
{
    public interface IPOUObject : IObject
    {
    }

    public class POUObject : ObjectBase, IPOUObject
    {
    }

    public class GVLObject : ObjectBase
    {
    }
}
