/// <summary>
/// How the items to find are listed: as images, shadows or words.
/// </summary>
public enum SearchMode
{
    images,
    shadows,
    words
}
