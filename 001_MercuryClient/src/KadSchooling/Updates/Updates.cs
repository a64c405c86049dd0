namespace KadSchooling.Updates;

/// <summary>Contract of the database update repository.</summary>
public interface IUpdate { }

public class ActionDatabase { }
public class UpdateDatabase { }
