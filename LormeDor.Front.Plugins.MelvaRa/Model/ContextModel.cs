/*
 * Filter option: a context id and name, or the all-contexts choice.
 */
using System;

namespace LormeDor.Front.Plugins.MelvaRa.Model
{
	public class ContextModel
	{
		public Guid? Id { get; set; }
		public string Name { get; set; }

		public bool AllContexts { get; set; }
	}
}
