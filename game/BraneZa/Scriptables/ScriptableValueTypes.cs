/*
 * Closes ScriptableValue over float, bool, int and string, giving each a concrete asset type.
 */
namespace BraneZa.Scriptables
{
    public class ScriptableValueFloat : ScriptableValue<float> { }

    public class ScriptableValueBool : ScriptableValue<bool> { }

    public class ScriptableValueInt : ScriptableValue<int> { }

    public class ScriptableValueString : ScriptableValue<string> { }
}
