/// <summary>
/// Screenshot mode shares the builder screen while it is open.
/// </summary>
public static class Screenshot
{
	private static Builder builder = null;

	/// <summary>
	/// The builder screen on show, or null once it closes.
	/// </summary>
	public static void SetBuilder(Builder newBuilder)
	{
		builder = newBuilder;
	}
}
