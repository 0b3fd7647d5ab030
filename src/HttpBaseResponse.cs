/// <summary>
/// Base of every record the backend sends: its id and the cache tag BackendWrapper stores with it.
/// </summary>
public class HttpBaseResponse
{
	public string _id;
	public string etag;
}
