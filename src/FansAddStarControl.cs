using Game;

/// <summary>
/// The fans stars of the contest result: dropped, flown and collected as the coin stars are, on
/// FansCreateAddStarSignal instead of the coins' signal.
/// </summary>
public class FansAddStarControl : GoldAddStarControl
{
    [Inject]
    public FansCreateAddStarSignal fansStarSignal { get; set; }

    protected override void AddListeners()
    {
        base.AddListeners();
        crateStarSignal.RemoveListener(CreateStar);
        fansStarSignal.AddListener(CreateStar);
    }

    protected override void RemoveListeners()
    {
        base.RemoveListeners();
        fansStarSignal.RemoveListener(CreateStar);
    }
}
