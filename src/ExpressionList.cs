using System.Collections;

namespace Flow
{
	/// <summary>
	/// A comma separated list of expressions.
	/// </summary>
	public class ExpressionList
	{
		private ArrayList list;

		public ExpressionList(ArrayList list) {
			this.list=list;
		}

		public int Count { get { return list.Count; } }

		public Expression this[int index] { get { return (Expression)list[index]; } }

		public bool Contains(Variable var) {
			foreach (Expression e in list) if (e.Contains(var)) return true;
			return false;
		}

		/// <summary>
		/// The items' text joined by ", ".
		/// </summary>
		public override string ToString() {
			string[] s=new string[list.Count];
			for (int i=0; i<s.Length; i++) s[i]=list[i].ToString();
			return string.Join(", ", s);
		}
	}
}
