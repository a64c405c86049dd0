namespace KadSchooling.Services;

/// <summary>A meeting; only its type is used (local cache key).</summary>
public class Meeting { }
