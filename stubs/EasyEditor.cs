// Stand-in for EasyEditor: the inspector attributes src/ uses. They only shape the editor's
// inspector, so they hold their settings and do nothing at run time.
using System;

namespace EasyEditor
{
	[AttributeUsage(AttributeTargets.Field)]
	public class Inspector : Attribute
	{
		public string group;
		public int order;
		public bool foldable;
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class Visibility : Attribute
	{
		public Visibility(string id, object value) { }
	}

	[AttributeUsage(AttributeTargets.Field)] public class BeginHorizontal : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public class EndHorizontal : Attribute { }
}
