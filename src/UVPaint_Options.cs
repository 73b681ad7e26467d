namespace evteRio
{
	/// <summary>
	/// What the option calls return, so they can be passed to Create and Restore; the options
	/// themselves live in UVPaint.
	/// </summary>
	public class UVPaint_Options
	{
	}
}
