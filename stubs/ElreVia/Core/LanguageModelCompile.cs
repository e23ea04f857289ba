// Stand-in for the host's compiler front end as the language model manager shows it: the precompile
// contexts of a project (one for each application and the project's own, for what lies outside any
// application), the signatures they hold (GVLs and POUs with their variables, attributes and
// methods), direct addresses, expressions, the compiled POUs with their parse tree of statements
// that a visitor walks, and who accesses a variable. All of it is plain data that the host (the
// example or a test) fills in; nothing is compiled from text.
using System;
using System.Collections.Generic;
using System.Linq;
using _3S.ElreVia.Core.Components;
using _3S.ElreVia.Core.Objects;
using _3S.ElreVia.DeviceObject;

namespace _3S.ElreVia.Core.LanguageModel
{
    public enum DirectVariableLocation { I, Q, M }

    /// <summary>Names of the attributes that mark the check functions the compiler calls implicitly.</summary>
    public static class CompileAttributes
    {
        public const string ATTRIBUTE_CHECK_BOUNDS = "checkbounds";
        public const string ATTRIBUTE_CHECK_DIV_INT32 = "checkdivint32";
        public const string ATTRIBUTE_CHECK_DIV_INT64 = "checkdivint64";
        public const string ATTRIBUTE_CHECK_DIV_REAL32 = "checkdivreal32";
        public const string ATTRIBUTE_CHECK_DIV_REAL64 = "checkdivreal64";
        public const string ATTRIBUTE_CHECK_POINTER = "checkpointer";
        public const string ATTRIBUTE_CHECK_RANGE_SIGNED = "checkrangesigned";
        public const string ATTRIBUTE_CHECK_RANGE_UNSIGNED = "checkrangeunsigned";
    }

    /// <summary>Where something stands: its object and its offset in the object's text.</summary>
    public interface ISourcePosition
    {
        int ProjectHandle { get; }
        Guid ObjectGuid { get; }
        long Position { get; }
        /// <summary>The offset and the length of the text in one value, as messages take it.</summary>
        long PositionCombination { get; }
    }

    /// <summary>A direct address such as %IX0.2; ToString gives it as written.</summary>
    public interface IDirectAddress
    {
        DirectVariableLocation Location { get; }
    }

    /// <summary>An expression; ToString gives its text.</summary>
    public interface IExpression
    {
    }

    public interface IAddressExpression : IExpression
    {
        IDirectAddress DirectAddress { get; }
    }

    public interface IOperatorExpression : IExpression
    {
        IExpression[] Operands { get; }
    }

    public interface ICallExpression : IExpression
    {
        /// <summary>What is called; ToString gives its name.</summary>
        IExpression Function { get; }
        ISourcePosition Position { get; }
    }

    /// <summary>Walks a parse tree: each call in it is handed to the visitor, in text order.</summary>
    public interface IParseTreeVisitor
    {
        void Visit(ICallExpression callExpression);
    }

    public interface IStatement
    {
        void AcceptVisitor(IParseTreeVisitor visitor);
    }

    public interface ICompiledPOU
    {
        IStatement ParseTree { get; }
    }

    public interface ICompiledType
    {
    }

    public interface ITypeName
    {
        string Name { get; }
    }

    public interface IUserdefType2 : ICompiledType
    {
        ITypeName Name { get; }
    }

    public interface IVariable
    {
        string OrgName { get; }
        IDirectAddress Address { get; }
        ISourcePosition SourcePosition { get; }
        IExpression Initial { get; }
        ICompiledType OriginalType { get; }
        bool HasAttribute(string attribute);
    }

    public interface ISignature
    {
        string Name { get; }
        string OrgName { get; }
        Guid ObjectGuid { get; }
        IVariable[] All { get; }
        bool HasAttribute(string attribute);
    }

    public interface ISignature2 : ISignature
    {
    }

    public interface ISignature3 : ISignature2
    {
        /// <summary>The function block this one extends, null when none.</summary>
        IExpression BaseExpression { get; }
        Operator POUType { get; }
    }

    public interface IPreCompileContext
    {
        /// <summary>Guid.Empty for the project's own context.</summary>
        Guid ApplicationGuid { get; }
        ISignature[] GVLSignatures { get; }
        /// <summary>The POUs and the GVLs, without the methods.</summary>
        ISignature[] AllSignatures { get; }
    }

    public interface IPreCompileContext6 : IPreCompileContext
    {
        ISignature GetSignature(string name);
        /// <summary>The signatures of that name in every context of the project.</summary>
        ISignature[] FindSignature(string name);
        ICompiledPOU GetCompiledPOU(Guid objectGuid);
    }

    /// <summary>One place that accesses a variable: the object, here a device whose I/O mapping names it.</summary>
    public interface IAccessInfo
    {
        ISourcePosition Position { get; }
    }

    public partial interface ILanguageModelManager
    {
        /// <summary>Where a variable of that name is accessed; the option changes nothing in the stand-in.</summary>
        IAccessInfo[] GetVariableAccess(string variableName, bool option);
    }

    public interface ILanguageModelManager11 : ILanguageModelManager
    {
        /// <summary>The contexts of the primary project; the options change nothing in the stand-in.</summary>
        IPreCompileContext[] AllPreCompileContexts(bool option1, bool option2);
        IPreCompileContext GetPrecompileContext(Guid applicationGuid);
        IPreCompileContext GetPrecompileContextOfSignature(ISignature signature);
        ISignature2[] GetAllMethods(ISignature signature);
    }

    public partial class LanguageModelManager : ILanguageModelManager11
    {
        private readonly List<PreCompileContext> _contexts = new List<PreCompileContext>();

        /// <summary>Adds the context of an application (or of the project, Guid.Empty) of a project.</summary>
        public PreCompileContext AddPreCompileContext(int projectHandle, Guid applicationGuid)
        {
            PreCompileContext context = new PreCompileContext(this, projectHandle, applicationGuid);
            _contexts.Add(context);
            return context;
        }

        private IEnumerable<PreCompileContext> Primary
        {
            get
            {
                int handle = SystemInstances.Engine.Projects.PrimaryProject.Handle;
                return _contexts.Where(c => c.ProjectHandle == handle);
            }
        }

        public IPreCompileContext[] AllPreCompileContexts(bool option1, bool option2)
        {
            GetPrecompileContext(Guid.Empty);
            return Primary.ToArray();
        }

        /// <summary>The project's own context (Guid.Empty) is always there; an application has one once added.</summary>
        public IPreCompileContext GetPrecompileContext(Guid applicationGuid)
        {
            PreCompileContext context = Primary.FirstOrDefault(c => c.ApplicationGuid == applicationGuid);
            if (context == null && applicationGuid == Guid.Empty)
                context = AddPreCompileContext(SystemInstances.Engine.Projects.PrimaryProject.Handle, Guid.Empty);
            return context;
        }

        public IPreCompileContext GetPrecompileContextOfSignature(ISignature signature)
        {
            return Primary.FirstOrDefault(c => c.Find(signature.ObjectGuid) == signature);
        }

        public ISignature2[] GetAllMethods(ISignature signature)
        {
            return ((Signature)signature).Methods.ToArray();
        }

        /// <summary>The devices of the primary project that map a variable of that name (the last part of the mapped path).</summary>
        public IAccessInfo[] GetVariableAccess(string variableName, bool option)
        {
            int handle = SystemInstances.Engine.Projects.PrimaryProject.Handle;
            return ((ObjectManager)SystemInstances.ObjectMgr).Objects(handle)
                .Where(meta => meta.Object is IDeviceObject device && device.Connectors.Any(c => Maps(c.HostParameterSet, variableName)))
                .Select(meta => (IAccessInfo)new AccessInfo(new SourcePosition(0) { ProjectHandle = handle, ObjectGuid = meta.ObjectGuid }))
                .ToArray();
        }

        private static bool Maps(System.Collections.IEnumerable elements, string variableName)
        {
            return elements.Cast<IDataElement>().Any(e =>
                e.IoMapping.VariableMappings.Any(m => string.Equals(m.Variable.Split('.').Last(), variableName, StringComparison.OrdinalIgnoreCase))
                || Maps(e.SubElements, variableName));
        }

        internal IEnumerable<PreCompileContext> ContextsOf(int projectHandle)
        {
            return _contexts.Where(c => c.ProjectHandle == projectHandle);
        }

        private class AccessInfo : IAccessInfo
        {
            public AccessInfo(ISourcePosition position) { Position = position; }
            public ISourcePosition Position { get; }
        }
    }

    public class PreCompileContext : IPreCompileContext6
    {
        private readonly LanguageModelManager _manager;

        internal PreCompileContext(LanguageModelManager manager, int projectHandle, Guid applicationGuid)
        {
            _manager = manager;
            ProjectHandle = projectHandle;
            ApplicationGuid = applicationGuid;
        }

        public int ProjectHandle { get; }
        public Guid ApplicationGuid { get; }
        public List<Signature> Gvls { get; } = new List<Signature>();
        public List<Signature> Pous { get; } = new List<Signature>();

        public ISignature[] GVLSignatures => Gvls.ToArray();
        public ISignature[] AllSignatures => Pous.Concat(Gvls).ToArray();

        public ISignature GetSignature(string name)
        {
            return AllSignatures.FirstOrDefault(s => string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        public ISignature[] FindSignature(string name)
        {
            return _manager.ContextsOf(ProjectHandle).Select(c => c.GetSignature(name)).Where(s => s != null).ToArray();
        }

        public ICompiledPOU GetCompiledPOU(Guid objectGuid)
        {
            Signature signature = Find(objectGuid);
            return signature?.Body == null ? null : new CompiledPOU(signature.Body);
        }

        /// <summary>The POU, GVL or method of this context with that object guid.</summary>
        internal Signature Find(Guid objectGuid)
        {
            return Pous.Concat(Gvls).SelectMany(s => new[] { s }.Concat(s.Methods)).FirstOrDefault(s => s.ObjectGuid == objectGuid);
        }

        private class CompiledPOU : ICompiledPOU
        {
            public CompiledPOU(IStatement parseTree) { ParseTree = parseTree; }
            public IStatement ParseTree { get; }
        }
    }

    public class Signature : ISignature3
    {
        /// <summary>A POU, GVL or method; the object guid is that of its object in the tree (a new one when it has none).</summary>
        public Signature(string name, Operator pouType, Guid objectGuid, params Variable[] variables)
        {
            OrgName = name;
            POUType = pouType;
            ObjectGuid = objectGuid == Guid.Empty ? Guid.NewGuid() : objectGuid;
            Variables.AddRange(variables);
        }

        public string Name => OrgName;
        public string OrgName { get; }
        public Guid ObjectGuid { get; }
        public Operator POUType { get; }
        public IExpression BaseExpression { get; set; }
        public List<Variable> Variables { get; } = new List<Variable>();
        public List<string> Attributes { get; } = new List<string>();
        public List<Signature> Methods { get; } = new List<Signature>();
        /// <summary>The body's parse tree; null for a GVL or a POU without implementation.</summary>
        public IStatement Body { get; set; }

        public IVariable[] All => Variables.ToArray();
        public bool HasAttribute(string attribute) { return Attributes.Contains(attribute, StringComparer.OrdinalIgnoreCase); }
    }

    public class Variable : IVariable
    {
        /// <summary>A variable declared at an offset of its POU's text, with a direct address ("%IX0.2") or none.</summary>
        public Variable(string name, string address = null, long position = 0)
        {
            OrgName = name;
            Address = address == null ? null : new DirectAddress(address);
            SourcePosition = new SourcePosition(position);
        }

        public string OrgName { get; }
        public IDirectAddress Address { get; }
        public ISourcePosition SourcePosition { get; }
        public IExpression Initial { get; set; }
        public ICompiledType OriginalType { get; set; }
        public List<string> Attributes { get; } = new List<string>();
        public bool HasAttribute(string attribute) { return Attributes.Contains(attribute, StringComparer.OrdinalIgnoreCase); }
    }

    public class SourcePosition : ISourcePosition
    {
        public SourcePosition(long position, int length = 0)
        {
            Position = position;
            Length = length;
        }

        public int ProjectHandle { get; set; }
        public Guid ObjectGuid { get; set; }
        public long Position { get; }
        public int Length { get; }
        /// <summary>The length in the top 16 bits, the offset below.</summary>
        public long PositionCombination => ((long)Length << 48) | Position;
    }

    public class DirectAddress : IDirectAddress
    {
        private readonly string _text;

        /// <summary>Takes "%" followed by I, Q or M; throws a FormatException on anything else.</summary>
        public DirectAddress(string text)
        {
            _text = text.Trim().ToUpperInvariant();
            DirectVariableLocation location;
            if (_text.Length < 3 || _text[0] != '%' || !Enum.TryParse(_text.Substring(1, 1), out location))
                throw new FormatException("No direct address: " + text);
            Location = location;
        }

        public DirectVariableLocation Location { get; }
        public override string ToString() { return _text; }
    }

    public class UserdefType : IUserdefType2, ITypeName
    {
        public UserdefType(string name) { Name = name; }
        public string Name { get; }
        ITypeName IUserdefType2.Name => this;
    }

    /// <summary>Base of the expressions: each hands the calls within it to a visitor.</summary>
    public abstract class Expression : IExpression
    {
        internal virtual void Walk(IParseTreeVisitor visitor) { }
    }

    /// <summary>A name: a variable, an instance or a POU.</summary>
    public class NameExpression : Expression
    {
        private readonly string _name;
        public NameExpression(string name) { _name = name; }
        public override string ToString() { return _name; }
    }

    public class AddressExpression : Expression, IAddressExpression
    {
        public AddressExpression(string address) { DirectAddress = new DirectAddress(address); }
        public IDirectAddress DirectAddress { get; }
        public override string ToString() { return DirectAddress.ToString(); }
    }

    /// <summary>An operator such as ":=" or "+" with its operands.</summary>
    public class OperatorExpression : Expression, IOperatorExpression
    {
        public OperatorExpression(string op, params Expression[] operands)
        {
            Operator = op;
            Operands = operands;
        }

        public string Operator { get; }
        public IExpression[] Operands { get; }

        internal override void Walk(IParseTreeVisitor visitor)
        {
            foreach (Expression operand in Operands)
                operand.Walk(visitor);
        }

        public override string ToString() { return string.Join(" " + Operator + " ", Operands.Select(o => o.ToString())); }
    }

    /// <summary>A call of a POU, written at an offset of the caller's text, with its arguments.</summary>
    public class CallExpression : Expression, ICallExpression
    {
        public CallExpression(string function, long position, params Expression[] arguments)
        {
            Function = new NameExpression(function);
            Position = new SourcePosition(position);
            Arguments = arguments;
        }

        public IExpression Function { get; }
        public ISourcePosition Position { get; }
        public Expression[] Arguments { get; }

        internal override void Walk(IParseTreeVisitor visitor)
        {
            visitor.Visit(this);
            foreach (Expression argument in Arguments)
                argument.Walk(visitor);
        }

        public override string ToString() { return Function + "(" + string.Join(", ", Arguments.Select(a => a.ToString())) + ")"; }
    }

    /// <summary>A statement list; an expression is a statement of its own (a call, an assignment).</summary>
    public class Statement : IStatement
    {
        public Statement(params Expression[] expressions) { Expressions = expressions; }

        public Expression[] Expressions { get; }

        public void AcceptVisitor(IParseTreeVisitor visitor)
        {
            foreach (Expression expression in Expressions)
                expression.Walk(visitor);
        }
    }
}
