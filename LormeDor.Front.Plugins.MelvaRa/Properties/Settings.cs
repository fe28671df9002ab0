using System.CodeDom.Compiler;
using System.Configuration;
using System.Diagnostics;

namespace LormeDor.Front.Plugins.MelvaRa.Properties
{
	[GeneratedCode("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "14.0.0.0")]
	internal sealed class Settings : ApplicationSettingsBase
	{
		private static Settings defaultInstance = (Settings)Synchronized(new Settings());

		public static Settings Default => defaultInstance;

		[ApplicationScopedSetting]
		[DebuggerNonUserCode]
		[DefaultSettingValue("https://checklist-api.example:8088")]
		public string ApiUrl => ((string)this["ApiUrl"]);
	}
}
