using System;

namespace Client.Framework.Core
{
	/// <summary>
	/// Shows a serialized field without letting the inspector edit it.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)]
	public class ReadOnlyInInspector : Attribute
	{
	}
}
