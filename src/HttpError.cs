/// <summary>
/// The body of a failed backend request; error is a description code.
/// </summary>
public class HttpError
{
	public string error;
}
