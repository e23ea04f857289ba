using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using _3S.ElreVia.Core;
using _3S.ElreVia.Core.Components;
using _3S.ElreVia.Core.LanguageModel;
using _3S.ElreVia.TaskConfig;

namespace Zallanex.Automation.OEM.IOSummary
{
    /// <summary>
    /// Finds the calls of the immediate output functions of the ExpertIO blocks,
    /// DM72F0SetImmediateOutputN and DM72F1SetImmediateOutputN (output N of block 0 or 1), in the
    /// POUs that the tasks of the current application run, directly or through calls.
    /// </summary>
    public static class SetImmediateOutputHelper
    {
        private static readonly Regex ImmediateOutput = new Regex(@"^DM72F(?<block>[01])SetImmediateOutput(?<output>\d)$", RegexOptions.IgnoreCase);

        /// <summary>
        /// The application whose POUs are analysed; the build rules set it.
        /// </summary>
        public static Guid currentApplicationGuid;

        public static CallObjects CallObjects { get; private set; } = new CallObjects();

        /// <summary>
        /// One bit for each output set immediately: bit N for output N of DM72F0, bit 8 + N for
        /// output N of DM72F1.
        /// </summary>
        public static int ImmediateOutputsMappingValue { get; private set; }

        private static ILanguageModelManager11 LanguageModelManager
        {
            get { return SystemInstances.LanguageModelMgr as ILanguageModelManager11; }
        }

        /// <summary>
        /// Follows every POU each task of the application calls. clear starts afresh; without it
        /// the calls and outputs found are added to those of the last analysis. Returns false when
        /// the application has not been precompiled.
        /// </summary>
        public static bool AnalysePous(bool clear)
        {
            if (clear)
            {
                CallObjects = new CallObjects();
                ImmediateOutputsMappingValue = 0;
            }
            IPreCompileContext6 context = ConvertToType<IPreCompileContext, IPreCompileContext6>(LanguageModelManager.GetPrecompileContext(currentApplicationGuid));
            IMetaObject application = SystemInstances.ObjectMgr.GetObjectToRead(SystemInstances.Engine.Projects.PrimaryProject.Handle, currentApplicationGuid);
            if (context == null || application == null)
                return false;

            foreach (Guid guid in application.SubObjectGuids)
            {
                ITaskConfigObject taskConfig = SystemInstances.ObjectMgr.GetObjectToRead(application.ProjectHandle, guid).Object as ITaskConfigObject;
                if (taskConfig == null)
                    continue;
                foreach (ITaskObject task in taskConfig.Tasks)
                {
                    HashSet<string> visited = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                    foreach (string pou in task.Pous)
                        Follow(context, pou, task.Name, visited);
                }
            }
            return true;
        }

        /// <summary>
        /// Walks the body of a POU of the application, or else of the project (libraries), once a
        /// task: the immediate output calls are kept, the other calls followed. A call of a
        /// function block instance follows the instance's type.
        /// </summary>
        private static void Follow(IPreCompileContext6 context, string pouName, string task, HashSet<string> visited)
        {
            if (!visited.Add(pouName))
                return;
            ISignature signature = context.GetSignature(pouName)
                ?? context.FindSignature(pouName).FirstOrDefault(s => LanguageModelManager.GetPrecompileContextOfSignature(s).ApplicationGuid == Guid.Empty);
            if (signature == null)
                return;
            IPreCompileContext6 owner = ConvertToType<IPreCompileContext, IPreCompileContext6>(LanguageModelManager.GetPrecompileContextOfSignature(signature));
            ICompiledPOU compiledPou = owner.GetCompiledPOU(signature.ObjectGuid);
            if (compiledPou == null)
                return;
            compiledPou.ParseTree.AcceptVisitor(new CallVisitor(call =>
            {
                string callee = call.Function.ToString();
                Match match = ImmediateOutput.Match(callee);
                if (match.Success)
                {
                    CallObjects.Add(signature, call, task);
                    ImmediateOutputsMappingValue |= 1 << (8 * int.Parse(match.Groups["block"].Value) + int.Parse(match.Groups["output"].Value));
                    return;
                }
                IVariable instance = signature.All.FirstOrDefault(v => string.Equals(v.OrgName, callee, StringComparison.OrdinalIgnoreCase));
                IUserdefType2 type = instance == null ? null : instance.OriginalType as IUserdefType2;
                Follow(context, type == null ? callee : type.Name.Name, task, visited);
            }));
        }

        /// <summary>
        /// The value as the other interface of the same object, null when it does not have it.
        /// </summary>
        public static TTo ConvertToType<TFrom, TTo>(TFrom value) where TTo : class
        {
            return value as TTo;
        }

        private class CallVisitor : IParseTreeVisitor
        {
            private readonly Action<ICallExpression> onCall;
            public CallVisitor(Action<ICallExpression> onCall) { this.onCall = onCall; }
            public void Visit(ICallExpression callExpression) { onCall(callExpression); }
        }
    }

    /// <summary>
    /// One call of an immediate output function: the POU it is written in, the call and the tasks
    /// it runs in.
    /// </summary>
    public class CallObject
    {
        internal CallObject(ISignature signature, ICallExpression callExpression)
        {
            Signature = signature;
            CallExpression = callExpression;
            Tasks = new List<string>();
        }

        public ISignature Signature { get; private set; }
        public ICallExpression CallExpression { get; private set; }
        public List<string> Tasks { get; private set; }
    }

    /// <summary>
    /// The calls found, each once however many tasks run it. A group of calls is named by a
    /// pattern on the called function's name (case is ignored, as in IEC names).
    /// </summary>
    public class CallObjects
    {
        private readonly List<CallObject> calls = new List<CallObject>();

        internal void Add(ISignature signature, ICallExpression callExpression, string task)
        {
            CallObject call = calls.FirstOrDefault(c => c.CallExpression == callExpression);
            if (call == null)
                calls.Add(call = new CallObject(signature, callExpression));
            if (!call.Tasks.Contains(task))
                call.Tasks.Add(task);
        }

        public IEnumerable<CallObject> Calls(string pattern)
        {
            return calls.Where(c => Regex.IsMatch(c.CallExpression.Function.ToString(), pattern, RegexOptions.IgnoreCase)).ToList();
        }

        /// <summary>
        /// True when the calls of the group run in more than one task: the outputs of one block
        /// share one byte, which only one task may write.
        /// </summary>
        public bool IsIllegalCall(string pattern)
        {
            return Calls(pattern).SelectMany(c => c.Tasks).Distinct().Count() > 1;
        }
    }
}
