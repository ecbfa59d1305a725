using System;

/// <summary>
/// Describes a logic class: its scene, loading times and who made it.
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public class CCCLogicAttributes : Attribute
{
    public string SceneName { get; set; }
    public float InitWaitTime { get; set; }
    public float MinLoadingScreenTime { get; set; }
    public string Scene { get; set; }
    public string Artist { get; set; }
    public string Date { get; set; }
}
