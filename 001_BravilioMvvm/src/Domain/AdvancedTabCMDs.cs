/*
 * Holds three fixed command strings as compile-time constants for callers.
 */
namespace Bravilio.Mvvm.Domain
{
    public class AdvancedTabCMDs
    {
        public const string FactoryDefaults = "CFR";
        public const string Save = "CFS";
        public const string Reboot = "RDCMXRB1";
    }
}
