namespace KadSchooling.Timesheet.Models;

/// <summary>Contract of the timesheet repository.</summary>
public interface ITime { }

public class TimeRegister { }
public class TimeRequest { }
public class TimeRequestPost { }
