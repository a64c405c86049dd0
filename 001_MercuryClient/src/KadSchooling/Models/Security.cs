namespace KadSchooling.Models.Security;

/// <summary>A teacher's class; only its type is used (local cache key).</summary>
public class Class { }
