// Stand-in for the OEM host contracts of the build: the rules the host runs on each build, the
// logger it hands them, the message kinds, and the host's build step itself, which creates every
// rule of a plug-in assembly through the component manager, runs it for one device and
// application and keeps the messages.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using _3S.ElreVia.Core.Components;

namespace Zallanex.Automation.OEM.MxxxErrorProviderInterfaces
{
    public enum CompilerMessage { Error, Error1, ErrorMessage, Error_Visible_2_NoNavigation, Warning, Warning1 }

    public enum CompilerMessageWhen { Always, ObjectCreation, BeforeBuild, Build, OnBuild, AfterBuild }

    public interface IBuildMessageLogger
    {
        int ProjectHandle { get; }
        Guid Device { get; }
        Guid Application { get; }
        void AddMessage(Guid objectGuid, long position, string text, CompilerMessage messageType, CompilerMessageWhen when);
    }

    public interface IBuildAnalyserRule
    {
        void Analyse(IBuildMessageLogger analyser);
    }

    public class BuildMessage
    {
        public Guid ObjectGuid;
        public long Position;
        public string Text;
        public CompilerMessage MessageType;
        public CompilerMessageWhen When;
        /// <summary>The rule that reported the message.</summary>
        public string Rule;
    }

    public class BuildMessageLogger : IBuildMessageLogger
    {
        public BuildMessageLogger(int projectHandle, Guid device, Guid application)
        {
            ProjectHandle = projectHandle;
            Device = device;
            Application = application;
        }

        public int ProjectHandle { get; }
        public Guid Device { get; }
        public Guid Application { get; }
        public List<BuildMessage> Messages { get; } = new List<BuildMessage>();
        internal string Rule;

        public void AddMessage(Guid objectGuid, long position, string text, CompilerMessage messageType, CompilerMessageWhen when)
        {
            Messages.Add(new BuildMessage { ObjectGuid = objectGuid, Position = position, Text = text, MessageType = messageType, When = when, Rule = Rule });
        }
    }

    public static class BuildHost
    {
        /// <summary>
        /// Creates through the component manager every registered class of the assembly that
        /// implements IBuildAnalyserRule, runs each for the device and application, and returns
        /// the messages in the order they came.
        /// </summary>
        public static List<BuildMessage> Build(Assembly rules, int projectHandle, Guid device, Guid application)
        {
            BuildMessageLogger logger = new BuildMessageLogger(projectHandle, device, application);
            foreach (Type type in rules.GetTypes().Where(t => typeof(IBuildAnalyserRule).IsAssignableFrom(t)).OrderBy(t => t.Name))
            {
                TypeGuidAttribute guid = type.GetCustomAttribute<TypeGuidAttribute>();
                IBuildAnalyserRule rule = guid == null ? null : ComponentManager.Singleton.CreateInstance(guid.Guid) as IBuildAnalyserRule;
                if (rule == null)
                    continue;
                logger.Rule = type.Name;
                rule.Analyse(logger);
            }
            return logger.Messages;
        }
    }
}
