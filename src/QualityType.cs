/** QualityType
 *  The quality levels GlobalQualityManager keeps (GetQuality, SetQuality and the "quality" setting).
 */
public static class QualityType
{
	/// <summary>
	/// Levels start at 1, so zero is not a quality level.
	/// </summary>
	public const int LOW = 1;
	public const int MEDIUM = 2;
	public const int HIGH = 3;
}
