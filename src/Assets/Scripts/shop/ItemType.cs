/**
 * What a CollectionItem is. The collection item comes first: CollectionItem takes default(ItemType) for it.
 * The names are the type values of ItemsAndCollections.xml.
 */
public enum ItemType
{
    collectable,
    missionitem,
    portal,
    land,
    ring,
    potion,
    energy,
    currency
}
