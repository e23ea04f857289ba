using _3S.ElreVia.Core.LanguageModel;

namespace Zallanex.Automation.OEM.BuildConfiguration
{
    /// <summary>
    /// Walks the body of a POU and adds each POU it calls to IOUsedRules.calledPous, which
    /// analyses the called POU in turn, so the analysis follows the calls.
    /// </summary>
    class PouVisitor : IParseTreeVisitor
    {
        public void Visit(ICallExpression callExpression)
        {
            IOUsedRules.calledPous.Add(callExpression.Function.ToString());
        }
    }
}
