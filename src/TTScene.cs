/// <summary>
/// Scene identifiers; Invalid is first, so an unset value reads Invalid.
/// </summary>
public enum TTScene
{
	Invalid,
	InitIntro,
	Intro,
	Control,
	Core,
	MainMenu,
	Main
}
