/*
 * Reports a build error when a controller would get more than one application. Analyse skips
 * excluded devices and applications, climbs from the build application to the nearest PLC logic or
 * device object, and flags an application found on the way. From that ancestor,
 * AnalyzeApplicationUniqueness counts applications through its children and their nested
 * applications, and flags the one that takes the count past one.
 */
using System;
using System.Linq;

using _3S.ElreVia.Core;
using _3S.ElreVia.Core.Components;
using _3S.ElreVia.Core.Objects;
using _3S.ElreVia.DeviceObject;
using _3S.ElreVia.PlcLogicObject;

using Zallanex.Automation.OEM.M258Common;
using Zallanex.Automation.OEM.MxxxErrorProviderInterfaces;

namespace Zallanex.Automation.OEM.BuildConfiguration
{
    [TypeGuid("{BC4C5077-C08E-4144-8C92-A6980FFCB03F}")]
    class ApplicationUniquenessRules : IBuildAnalyserRule
    {
        #region IBuildAnalyserRule Membres

        public void Analyse(IBuildMessageLogger analyser)
        {
            IObjectManager objectManager = SystemInstances.ObjectMgr;

            // Nothing is checked when the device itself is excluded from the build.
            if(Tools.IsExcludeFromBuild(objectManager.GetObjectToRead(analyser.ProjectHandle, analyser.Device)))
                return;

            //case application excluded from build
            IMetaObject metaApplication = objectManager.GetObjectToRead(analyser.ProjectHandle, analyser.Application);
            if (Tools.IsExcludeFromBuild(metaApplication))
                return;

            //case more than one application for this controller
            IMetaObject parentPLC = objectManager.GetObjectToRead(analyser.ProjectHandle, metaApplication.ParentObjectGuid);

            // Walks up to the PLC logic object or the controller; an application found above the
            // build application means applications are nested, so one error is reported on that
            // ancestor and the check stops.
            while (parentPLC != null && !(parentPLC.Object is IPlcLogicObject) && !(parentPLC.Object is IDeviceObject))
            {
                if (parentPLC.Object is _3S.ElreVia.ApplicationObject.IApplicationObject)
                {
                    string message = Resources.M258BuildConfiguration.AppUniqueness;
                    analyser.AddMessage(parentPLC.ObjectGuid, 0, message, CompilerMessage.ErrorMessage, CompilerMessageWhen.OnBuild);
                    return;
                }

                // A null result ends the loop, and then no uniqueness count is made.
                parentPLC = objectManager.GetObjectToRead(analyser.ProjectHandle, parentPLC.ParentObjectGuid);
            }

            //case more than one application in the parent devices
            if (parentPLC != null && !Tools.IsExcludeFromBuild(parentPLC))
                AnalyzeApplicationUniqueness(parentPLC, analyser);
        }

        /// <summary>
        /// Returns the number of applications under metaObj, counting an application's nested
        /// applications too; children that are not applications are not searched.
        /// </summary>
        private int AnalyzeApplicationUniqueness(IMetaObject metaObj, IBuildMessageLogger analyser)
        {
            IMetaObject childApp;
            int count = 0;
            foreach (Guid childGuid in metaObj.SubObjectGuids)
            {
                
                childApp = SystemInstances.ObjectMgr.GetObjectToRead(analyser.ProjectHandle, childGuid);
                if( childApp.Object is _3S.ElreVia.ApplicationObject.IApplicationObject)
                {
                    count ++;
                    // Nested applications add to the running count, so one application holding
                    // another already reaches two.
                    count += AnalyzeApplicationUniqueness(childApp, analyser);
                    // Example: two sibling applications A and B with no nesting give 1 after A and
                    // 2 at B, so the error is placed on B and the count is returned at once.
                    if( count > 1 )
                    {
                        string message = Resources.M258BuildConfiguration.AppUniqueness;
                        analyser.AddMessage(childGuid, 0, message, CompilerMessage.ErrorMessage, CompilerMessageWhen.OnBuild);
                        return count;
                    }
                }
            }
            return count;
        }
        #endregion
    }
}
