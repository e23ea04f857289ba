/*
 * Checks immediate output calls in the application being built and writes the resulting output
 * mapping into the device's expert IO parameters. Analyse stores the application guid in static
 * state on SetImmediateOutputHelper and lets the helper analyse the POUs. It then copies the
 * helper's mapping value into the ImmediateOutputsMappingID parameter and reports illegal calls
 * separately for each of two call groups.
 */
using _3S.ElreVia.Core;
using _3S.ElreVia.Core.Components;
using _3S.ElreVia.DeviceObject;

using Zallanex.Automation.OEM.M258Common;
using Zallanex.Automation.OEM.MxxxErrorProviderInterfaces;

namespace Zallanex.Automation.OEM.BuildConfiguration
{
    [TypeGuid("{ACA69D5E-F354-468c-8934-B5591F5C5418}")]
    class SetImmediateOutputRules : IBuildAnalyserRule
    {
        public void Analyse(IBuildMessageLogger analyser)
        {
            // This is stored before the exclusion checks below, so the helper holds this
            // application's guid even when analysis then stops early.
            IOSummary.SetImmediateOutputHelper.currentApplicationGuid = analyser.Application;

            IMetaObject target = SystemInstances.ObjectMgr.GetObjectToRead(analyser.ProjectHandle, analyser.Device);

            if (target == null || Tools.IsExcludeFromBuild(target))
            {
                return;
            }

            IMetaObject applicationMeta = SystemInstances.ObjectMgr.GetObjectToRead(analyser.ProjectHandle, analyser.Application);

            if (applicationMeta == null || Tools.IsExcludeFromBuild(applicationMeta))
            {
                return;
            }

            // When the helper reports that nothing was analysed, no parameter is written and no
            // message is given.
            var analyzed = IOSummary.SetImmediateOutputHelper.AnalysePous(true);

            if (!analyzed)
            {
                return;
            }

            IDeviceObject epc = target.Object as IDeviceObject;

            if (epc == null)
            {
                return;
            }
            var expertIO = Tools.GetExpertIOConnector(epc);

            if (expertIO == null)
            {
                // the m258 should have exactly one ExpertIO
                return;
            }

            IParameterSet hostParamSet = expertIO.HostParameterSet;

            if (hostParamSet == null)
            {
                return;
            }

            // first check the SetImmediateOutputToRAM
            IParameter param = hostParamSet.GetParameter(Constants.ImmediateOutputsMappingID);

            if (param == null)
            {
                return;
            }
            // Analysis changes project data here: the parameter is overwritten with the helper's
            // mapping as a string before any message is logged.
            param.Value = IOSummary.SetImmediateOutputHelper.ImmediateOutputsMappingValue.ToString();


            // The pattern matches the call name followed by one digit, and each matching call gets
            // its own warning at its call position, labelled QB0.
            if (IOSummary.SetImmediateOutputHelper.CallObjects.IsIllegalCall(@"DM72F0SetImmediateOutput\d"))
            {
                foreach (IOSummary.CallObject call in IOSummary.SetImmediateOutputHelper.CallObjects.Calls(@"DM72F0SetImmediateOutput\d"))
                {
                    analyser.AddMessage(call.Signature.ObjectGuid, call.CallExpression.Position.PositionCombination, string.Format(Resources.M258BuildConfiguration.SameByteTaskError, "QB0"), CompilerMessage.Warning, CompilerMessageWhen.Always);
                }
            }

            // The second call group is checked the same way, labelled QB1; the two groups are
            // checked independently, so one build can report both.
            if (IOSummary.SetImmediateOutputHelper.CallObjects.IsIllegalCall(@"DM72F1SetImmediateOutput\d"))
            {
                foreach (IOSummary.CallObject call in IOSummary.SetImmediateOutputHelper.CallObjects.Calls(@"DM72F1SetImmediateOutput\d"))
                {
                    analyser.AddMessage(call.Signature.ObjectGuid, call.CallExpression.Position.PositionCombination, string.Format(Resources.M258BuildConfiguration.SameByteTaskError, "QB1"), CompilerMessage.Warning, CompilerMessageWhen.Always);
                }
            }
        }
    }
}
