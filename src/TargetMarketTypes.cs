/// <summary>
/// The four buyer groups a challenge or target market can name.
/// </summary>
public enum TargetMarketTypes
{
    Singles,
    Couple,
    Family,
    Retirees
}
