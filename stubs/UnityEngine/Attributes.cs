// Stand-in for Unity's script attributes.
using System;

namespace UnityEngine
{
	/// <summary>
	/// The menu name is dropped here, while Unity keeps it as the componentMenu property.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
	[AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
}
