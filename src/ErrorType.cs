/// <summary>
/// Four kinds of client error, numbered from zero in declaration order.
/// </summary>
public enum ErrorType
{
	ClientError,
	ClientSilentException,
	ClientErrorPrevention,
	ClientGoalParsingError
}
