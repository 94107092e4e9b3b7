namespace DalneLio.Magnetism.Shop
{
    /// <summary>
    /// The kinds of decoration, numbered as the first digit of their item ids.
    /// </summary>
    public enum DecorationItemType
    {
        Skin = 1,
        Clothing = 2,
        FingerFX = 3
    }

    /// <summary>
    /// How an item is obtained.
    /// </summary>
    public enum ItemLootSource
    {
        Original,
        Shop
    }
}
