/*
 * Short-valued enumeration marking a rule outcome as forbidden or authorized.
 */
namespace Zallanex.Automation.OEM.BuildConfiguration
{
    enum RuleType : short
    {
        Forbidden = 0x0000,
        Authorized = 0x0001,
    }
}
