/// <summary>
/// An empty type with no members; being serializable, Unity can save its instances inside
/// serialized fields.
/// </summary>
[System.Serializable]
public class EnemyItem
{
}
