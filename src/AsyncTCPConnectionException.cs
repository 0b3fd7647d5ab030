/*
 * A serializable exception type whose constructors each pass their arguments straight to the
 * Exception base class.
 */
using System;
using System.Runtime.Serialization;

[Serializable]
public class AsyncTCPConnectionException : Exception 
{
	#region typical constructers
	public AsyncTCPConnectionException () : base () { } 
	
	public AsyncTCPConnectionException (string message)
		: base (message) { }
	
	public AsyncTCPConnectionException (string message, Exception inner)
		: base (message, inner) { }
	

	/// <summary>
	/// Deserialization calls this to rebuild the exception from stored data, matching the
	/// Serializable attribute above.
	/// </summary>
	protected AsyncTCPConnectionException (SerializationInfo info, StreamingContext context)
		: base (info, context) { }
	#endregion
}
