// collectable comes first: CollectionItem takes default(ItemType) for it.
public enum ItemType
{
    collectable,
    missionitem,
    portal,
    land,
    ring,
    potion,
    energy,
    /// <summary>
    /// Values are positional, so inserting one renumbers every later value.
    /// </summary>
    currency
}
