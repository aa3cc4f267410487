using System.Reflection;

namespace SOLVONEX.Tests.Dialogs;

/// <summary>
/// A service interface answered from the given values: getters read what was given or set later
/// (the default otherwise); other members are not supported.
/// </summary>
public class Fake<T> : DispatchProxy where T : class
{
    private readonly Dictionary<string, object> _values = [];

    public static T With(object values)
    {
        var fake = Create<T, Fake<T>>();
        foreach (var property in values.GetType().GetProperties())
            ((Fake<T>)(object)fake)._values[property.Name] = property.GetValue(values);
        return fake;
    }

    protected override object Invoke(MethodInfo method, object[] args)
    {
        if (method.Name.StartsWith("set_"))
            return _values[method.Name[4..]] = args[0];
        if (method.Name.StartsWith("get_"))
            return _values.TryGetValue(method.Name[4..], out var value) ? value : method.ReturnType.IsValueType ? Activator.CreateInstance(method.ReturnType) : null;
        throw new NotSupportedException(method.Name);
    }
}
