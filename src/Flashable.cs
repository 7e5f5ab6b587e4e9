namespace Flow
{
	/// <summary>
	/// Something that can be switched to flash for attention.
	/// </summary>
	public interface Flashable
		{
		/// <summary>
		/// True turns flashing on, false turns it off.
		/// </summary>
		void SwitchFlash (bool on);
		}
}
