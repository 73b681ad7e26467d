namespace evteRio
{
	/// <summary>
	/// Holds no members; it carries no options as written.
	/// </summary>
	public class UVPaint_Options
	{
	}
}
