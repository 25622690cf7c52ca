/// <summary>
/// The account server's sign-in reply: the session that later requests carry.
/// </summary>
public class LoginResultDto
{
	public string token;
}
