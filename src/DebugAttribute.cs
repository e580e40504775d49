using System;

/// <summary>
/// Marks a field that is there for debugging, with the group it belongs to.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class DebugAttribute : Attribute
{
	public string group { get; private set; }

	public DebugAttribute(string group)
	{
		this.group = group;
	}
}
