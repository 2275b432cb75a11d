namespace GarreTro;

/// <summary>
/// The library's own list type; a List&lt;T&gt; under its own name, so ListExt can give it its own
/// overloads.
/// </summary>
public class PelravelList<T> : List<T>
{
}
