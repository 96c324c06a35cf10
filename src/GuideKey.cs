/// <summary>
/// Holds string keys for the guide steps: map story, daily bonus, dress-up, contest, stylist, rank
/// gift opening and guide end.
/// </summary>
public class GuideKey
{
	public const string Map_Story = "guide_map_story";

	public const string DailyBonus = "guide_dailybonus";

	public const string Map_Dressup = "guide_map_dressup";

	public const string Map_Contest = "guide_map_contest";

	public const string Map_Stylist = "guide_map_stylist";

	public const string Rank_Gift_Open = "guide_rank_gift_open";

	public const string Guide_Over = "guide_over";
}
