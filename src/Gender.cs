/// <summary>
/// The server's gender text parsed by name, ignoring case. The values follow the order of the
/// gender dropdown's options, so a value is also the dropdown index.
/// </summary>
public enum Gender
{
    Male = 0,
    Female = 1,
    Other = 2
}
