/// <summary>
/// Holds the data for a single collectible: its name, a description that can carry a value after a
/// '$', a type and a raw price. Type and price are worked out on read. An item left at the default
/// type becomes a mission item when the current land's missions use it. Positive prices then scale
/// with Storage.CurrentLand by type, while the negative sentinel prices are returned unchanged.
/// </summary>
public class CollectionItem
{
    public const int PRICE_PURCHASE = -3;
    public const int PRICE_AD = -2;
    public const int PRICE_NONE = -1;

    private ItemType _type;
    public string name;
    private string _description;
    internal string reward;
    public string id = string.Empty;
    public string location_portals = string.Empty;
    public string dollars = string.Empty;
    private int _price = PRICE_NONE;

    public bool hasPrice
    {
        get
        {
            return price != PRICE_NONE;
        }
    }

    public string description
    {
        get
        {
            return _description;
        }
        set
        {
            // Text after the first '$' goes to dollars. For example, "Old coin$5" gives the
            // description "Old coin" and dollars "5". Any third part is ignored, and a null value
            // throws.
            var parts = value.Split('$');
            _description = parts[0];
            if (parts.Length > 1)
            {
                dollars = parts[1];
            }
        }
    }

    public ItemType type
    {
        get
        {
            if (_type == default(ItemType) && Missions.isItemUsedInCurrentLand(id))
            {
                return ItemType.missionitem;
            }
            return _type;
        }
        set
        {
            _type = value;
        }
    }

    public int price
    {
        get
        {
            // For a base price of 20 on land 2: a default-type item costs 20 + 100 = 120, a
            // mission item costs 120 * 2 = 240, and a portal item costs 20 + 200 = 220. These
            // checks use the type property, so the mission-item rule applies before the first
            // branch is tested.
            if (_price > 0 && type == default(ItemType))
            {
                return _price + 50 * Storage.CurrentLand;
            }
            if (_price > 0 && type == ItemType.missionitem)
            {
                return (_price + 50 * Storage.CurrentLand) * 2;
            }
            if (_price > 0 && type == ItemType.portal)
            {
                return _price + 100 * Storage.CurrentLand;
            }
            return _price;
        }
        set
        {
            _price = value;
        }
    }
}
