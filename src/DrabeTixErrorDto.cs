/// <summary>
/// The account server's error body.
/// </summary>
public class DrabeTixErrorDto
{
	public string message;

	public override string ToString ()
	{
		return message;
	}
}
