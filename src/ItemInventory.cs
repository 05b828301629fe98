/// <summary>
/// Items of the inventory; a consumable acts on health or energy.
/// </summary>
public static class ItemInventory
{
    public enum TypeAction { Health, Energy }
}
