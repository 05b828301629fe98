using UnityEngine;

// The text table: the asset Resources/XLocalization, keys and texts side by side.
public class XLocalization : ScriptableObject
{
    [SerializeField] private string[] _keys;
    [SerializeField] private string[] _texts;

    private static XLocalization _table;

    public static string Get(string key)
    {
        if (_table == null)
            _table = Resources.Load<XLocalization>("XLocalization");
        int i = System.Array.IndexOf(_table._keys, key);
        return i >= 0 ? _table._texts[i] : key;
    }
}
