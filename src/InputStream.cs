namespace Flow
{
	/// <summary>
	/// An Input stream is an iostream generalization.
	/// It supports an Input operator which takes a variable to put input
	/// into.
	/// </summary>
	public delegate void InputFinishedHandler (InputStream sin);

	public interface InputStream
	{
		/// <summary>
		/// Input may finish later. The handler is called with this stream when it does.
		/// </summary>
		void Input (Variable var, InputFinishedHandler handler);
	}
}
