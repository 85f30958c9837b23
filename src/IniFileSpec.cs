using Vulcan;

/// <summary>
/// Settings kept as sections and entries of an INI file; each method takes its arguments as a
/// Clipper-style array, and a subclass says where the entries are kept.
/// </summary>
public abstract class IniFileSpec
{
    public abstract __Usual @GetInt(params __Usual[] __args);
    public abstract __Usual @GetSection(params __Usual[] __args);
    public abstract __Usual @GetString(params __Usual[] __args);
    public abstract __Usual @WriteInt(params __Usual[] __args);
    public abstract __Usual @WriteString(params __Usual[] __args);

    /// <summary>The object itself travels in a usual, which lets the Write methods return it.</summary>
    public static implicit operator __Usual(IniFileSpec oIni) => new __Usual(oIni);
}
