// The host's part, in short: it loads the plug-in type from the plug-in's assembly, asks the licence
// check for the module named by its [PluginLicenseModuleId] and creates the plug-in only when the
// module is licensed. The licence check (a stand-in, see stubs/Resto.Front.Api.V4) always refuses.
using System;
using System.IO;
using System.Reflection;
using Resto.Front.Api.V4;
using Resto.Front.Api.V4.Attributes;

namespace LormeDor.MelvaRa.Example
{
    public static class Program
    {
        public static int Main()
        {
            var assembly = Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LormeDor.Front.Plugins.MelvaRa.dll"));
            var pluginType = assembly.GetType("LormeDor.Front.Plugins.MelvaRa.Plugin", true);
            var moduleId = pluginType.GetCustomAttribute<PluginLicenseModuleIdAttribute>().ModuleId;

            if (!PluginLicensing.IsLicensed(moduleId))
            {
                Console.WriteLine("{0}: module {1} is not licensed, the plug-in is not loaded.", pluginType.FullName, moduleId);
                return 1;
            }

            using ((IFrontPlugin)Activator.CreateInstance(pluginType))
            {
                Console.WriteLine("{0} loaded; Enter stops it.", pluginType.FullName);
                Console.ReadLine();
            }

            return 0;
        }
    }
}
