// Stand-in for Prism.Navigation.NavigationParameters (Prism is not served by the registry):
// the key/value list handed on with a navigation request.
using System.Collections;

namespace Prism.Navigation;

public class NavigationParameters : IEnumerable<KeyValuePair<string, object>>
{
    private readonly List<KeyValuePair<string, object>> _entries = new();

    public NavigationParameters() { }

    public object this[string key] => _entries.FirstOrDefault(e => e.Key == key).Value;

    public void Add(string key, object value) => _entries.Add(new(key, value));

    public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => _entries.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}
