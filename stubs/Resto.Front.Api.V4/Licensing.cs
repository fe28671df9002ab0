// Stand-in for the host's licence check of a plug-in's [PluginLicenseModuleId]: the host is not
// available, and no licence can be had here, so every module is refused.
using System;

namespace Resto.Front.Api.V4.Attributes
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class PluginLicenseModuleIdAttribute : Attribute
    {
        public PluginLicenseModuleIdAttribute(int moduleId)
        {
            ModuleId = moduleId;
        }

        public int ModuleId { get; }
    }

    public static class PluginLicensing
    {
        /// <summary>
        /// Always answers "not licensed".
        /// </summary>
        public static bool IsLicensed(int moduleId) => false;
    }
}
