// Stand-in for the host's language model manager: it hands out the IEC literal converters and the
// scanner, references to variables of an application, and announces each compile of an
// application before it starts.
using System;

namespace _3S.ElreVia.Core.LanguageModel
{
    public class CompileEventArgs : EventArgs
    {
        public CompileEventArgs(Guid applicationGuid) { ApplicationGuid = applicationGuid; }
        public Guid ApplicationGuid { get; }
    }

    public delegate void CompileEventHandler(object sender, CompileEventArgs e);

    /// <summary>A variable of an application, named by its dotted expression.</summary>
    public interface IVarRef
    {
        Guid ApplicationGuid { get; }
        string Expression { get; }
    }

    public interface IParser
    {
    }

    public partial interface ILanguageModelManager
    {
        event CompileEventHandler BeforeCompile;
        /// <summary>The options change nothing in the stand-in's scanner.</summary>
        IScanner CreateScanner(string text, bool option1, bool option2, bool option3, bool option4);
        IParser CreateParser(IScanner scanner);
        IConverterFromIEC GetConverterFromIEC();
        /// <summary>The options change nothing: the converter writes plain literals.</summary>
        IConverterToIEC GetConverterToIEC(bool option1, bool option2, DisplayMode displayMode);
        IVarRef GetVarReference(Guid applicationGuid, string expression);
    }

    public partial class LanguageModelManager : ILanguageModelManager
    {
        public event CompileEventHandler BeforeCompile;

        public IScanner CreateScanner(string text, bool option1, bool option2, bool option3, bool option4)
        {
            Scanner scanner = new Scanner();
            scanner.Initialize(text);
            return scanner;
        }

        public IParser CreateParser(IScanner scanner) { return new Parser(scanner); }

        public IConverterFromIEC GetConverterFromIEC() { return new IecConverter(); }

        public IConverterToIEC GetConverterToIEC(bool option1, bool option2, DisplayMode displayMode) { return new IecConverter(); }

        public IVarRef GetVarReference(Guid applicationGuid, string expression) { return new VarRef(applicationGuid, expression); }

        /// <summary>Compiles the application: BeforeCompile is raised before the compiler reads the project.</summary>
        public void Compile(Guid applicationGuid)
        {
            BeforeCompile?.Invoke(this, new CompileEventArgs(applicationGuid));
        }

        private class Parser : IParser
        {
            public Parser(IScanner scanner) { Scanner = scanner; }
            public IScanner Scanner { get; }
        }

        private class VarRef : IVarRef
        {
            public VarRef(Guid applicationGuid, string expression) { ApplicationGuid = applicationGuid; Expression = expression; }
            public Guid ApplicationGuid { get; }
            public string Expression { get; }
        }
    }
}
