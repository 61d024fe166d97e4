// Filled is every kind of undug rock; Rough is dug.
public enum DigStateEnum
{
	Filled = 0,
	Rough = 1
}
