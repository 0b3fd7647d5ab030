using UnityEngine;

/// <summary>
/// Helpers the scripts share.
/// </summary>
public static class SupportMethods
{
	/// <summary>
	/// A deep copy made through serialization, so the copy shares no array or object with the
	/// source: writing into the copy's arrays leaves the source as it was.
	/// </summary>
	public static T DeepClone<T>(T source)
	{
		return JsonUtility.FromJson<T>(JsonUtility.ToJson(source));
	}
}
