/// <summary>
/// Base of the settings a context gets as StartUp input.
/// </summary>
public class ContextStartUpProfile
{
}
