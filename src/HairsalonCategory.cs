/// <summary>
/// The salon's steps in order, then the two tabs of the styling panel; None is no step.
/// </summary>
public enum HairsalonCategory
{
    None = 0,
    Shampoo,
    Shower,
    Direr,
    ShowRight,
    HairColor,
    HairDress,
}

/// <summary>
/// The part of the blow-dry animation to play.
/// </summary>
public enum HailsalonAnimationType
{
    Start,
    End,
}
