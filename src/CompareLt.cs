namespace Flow
{
	/// <summary>
	/// Strings compare ordinally by character code, so "Z" &lt; "a" is true.
	/// </summary>
	public class CompareLt : Comparison
	{
		public CompareLt(Expression left, Expression right) : base(left, OpType.lt, right) {
		}

		public override bool BoolVal { get { return Compare()<0; } }
	}
}
