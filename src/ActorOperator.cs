/// <summary>
/// How a modification combines with a property; the value is the column of the accumulator table
/// (0 adds, 1 is a percent, 2 overrides).
/// </summary>
public enum ActorOperator
{
	ABSOLUT,
	PERCENT,
	ASSIGN
}
