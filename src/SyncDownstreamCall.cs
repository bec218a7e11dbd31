using System;

/// <summary>
/// Synchronous calling to the java method.
/// </summary>
public class SyncDownstreamCall : Attribute
{

}
