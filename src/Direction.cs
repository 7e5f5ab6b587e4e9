namespace Flow
{
	/// <summary>
	/// This enumeration defines the four decompositional directions.
	/// </summary>
	public enum Direction {None, Up, Down, Left, Right};
}
