/*
 * Reports an error before the build when the application's task configuration has no cyclic or
 * event-based task named MAST. Analyse skips the check when the device, the application, or the
 * application's nearest ancestor that is not a PLC logic object is excluded from the build.
 * Otherwise it hands the first included task configuration to AnalyzeTask.
 */
#define BUILD_71
using System;
using _3S.ElreVia.Core.Objects;

using _3S.ElreVia.Core;

using Zallanex.Automation.OEM.M258Common;
using _3S.ElreVia.Core.Components;
using Zallanex.Automation.OEM.MxxxErrorProviderInterfaces;
using Zallanex.Automation.OEM.BuildConfiguration.Resources;
using _3S.ElreVia.DeviceObject;

using _3S.ElreVia.TaskConfig;
using _3S.ElreVia.PlcLogicObject;
namespace Zallanex.Automation.OEM.BuildConfiguration
{
    /// <summary>
    /// Build analyser rule that keeps no state between calls.
    /// </summary>
    [TypeGuid("{5BA19828-14F0-48d4-83F7-775A8CA5E0B1}")]
    class TaskNameRules : IBuildAnalyserRule
    {
        private const string taskName = "MAST";

        public void Analyse(IBuildMessageLogger analyser)
        {
            IObjectManager objMgr = SystemInstances.ObjectMgr;

            //Get device
            IMetaObject deviceMetaObj = objMgr.GetObjectToRead(analyser.ProjectHandle,  analyser.Device);
            if (Tools.IsExcludeFromBuild(deviceMetaObj))
                return;

            //Get Application
            IMetaObject currentApplication = objMgr.GetObjectToRead(analyser.ProjectHandle, analyser.Application);
            if (Tools.IsExcludeFromBuild(currentApplication))
                return;

            IMetaObject parentObject = objMgr.GetObjectToRead(analyser.ProjectHandle, currentApplication.ParentObjectGuid);
            // Climbs past each PLC logic object parent so that the exclusion check applies to the
            // first ancestor of another kind; a null parent ends the climb.
            while (parentObject != null && parentObject.Object is IPlcLogicObject)
            {
                parentObject = objMgr.GetObjectToRead(analyser.ProjectHandle, parentObject.ParentObjectGuid);
            }
            if (parentObject != null && Tools.IsExcludeFromBuild(parentObject))
                return;

            //Seek the task configuration to analyze the task
            IMetaObject taskMetaObj;
            // Only the first included task configuration is analysed; an application without one
            // gets no message.
            foreach (Guid curGuid in currentApplication.SubObjectGuids)
            {
                taskMetaObj = objMgr.GetObjectToRead(analyser.ProjectHandle, curGuid);
                //Ignore sub object if it is not a task configuration
                if (taskMetaObj.Object is ITaskConfigObject && !Tools.IsExcludeFromBuild(taskMetaObj))
                {
                    AnalyzeTask(taskMetaObj, analyser);
                    break;
                    
                }
            }
        }

        /// <summary>
        /// Returns at the first cyclic or event-based task named exactly MAST, compared
        /// case-sensitively; a MAST task of any other kind does not count. Otherwise one error is
        /// attached to the task configuration at position 0.
        /// </summary>
        private void AnalyzeTask(IMetaObject taskMetaObj,IBuildMessageLogger analyser)
        {
            IMetaObject subMetaObj;
            ITaskObject task = null;
            //Look if there is already the OEM task
            foreach (Guid taskGuid in taskMetaObj.SubObjectGuids)
            {
                subMetaObj = SystemInstances.ObjectMgr.GetObjectToRead(analyser.ProjectHandle, taskGuid);
                task = subMetaObj.Object as ITaskObject;
                if (task != null && (task.KindOf.Equals(KindOfTask.eventBased) ||task.KindOf.Equals(KindOfTask.cyclic)))
                {
                    //Test task name
                    if (task.Name.Equals(taskName))
                        return;
                }
                task = null;
            }

            //Return error message if MAST not found
            string message = M258BuildConfiguration.TaskMustHaveName;
            analyser.AddMessage(taskMetaObj.ObjectGuid, 0L, message, CompilerMessage.Error_Visible_2_NoNavigation, CompilerMessageWhen.BeforeBuild);
        }

    }
}
