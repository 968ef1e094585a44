/// <summary>
/// The kinds of potion; unknown comes first, so it is the default.
/// </summary>
public enum PotionType
{
    unknown,
    energy,
    luck,
    coins
}
