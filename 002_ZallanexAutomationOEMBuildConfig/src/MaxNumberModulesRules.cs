/*
 * Reports one build error when the device, unless it is excluded from the build, has more modules
 * than allowed. The count, the limit, the object to attach the message to and the message tag all
 * come from Tools.IsExceededCountModuleMax. The message text receives the limit first and the
 * actual count second.
 */
using System;
using System.Resources;
using Zallanex.Automation.OEM.MxxxErrorProviderInterfaces;
using Zallanex.Automation.OEM.BuildConfiguration.Resources;
using Zallanex.Automation.OEM.M258Common;
using _3S.ElreVia.DeviceObject;
using _3S.ElreVia.Core;
using _3S.ElreVia.Core.Objects;
using _3S.ElreVia.Core.Components;
using _3S.ElreVia.Core.Engine;
using _3S.ElreVia;



namespace Zallanex.Automation.OEM.BuildConfiguration
{
    [TypeGuid("{BA6CAA76-10E8-408b-9839-71E56B79C7C5}")]
    class MaxNumberModulesRules : IBuildAnalyserRule
    {
        public void Analyse(IBuildMessageLogger analyser)
        {
            IMetaObject deviceMetaObject = SystemInstances.ObjectMgr.GetObjectToRead(analyser.ProjectHandle, analyser.Device);
            if (Tools.IsExcludeFromBuild(deviceMetaObject))
                return;

            Guid objectGuid;
            long messageTag;
            int count, maxCount;
            if (Tools.IsExceededCountModuleMax(deviceMetaObject, out count, out maxCount, out objectGuid, out messageTag))
            {
                analyser.AddMessage(objectGuid, messageTag,
                    string.Format(M258BuildConfiguration.CountModuleError, maxCount.ToString(), count.ToString()),
                    CompilerMessage.Error1, CompilerMessageWhen.Build);
            }
        }
    }
}
