/// <summary>
/// Quality tiers numbered zero to three, from Low to Ultra.
/// </summary>
public enum PlatformQualityLevel
{
	Low = 0,
	Medium = 1,
	High = 2,
	Ultra = 3
}
