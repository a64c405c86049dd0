/*
 * Timetable contract, a five-day school week, table kinds by class, teacher or subject, and entry,
 * period and load types.
 */
namespace KadSchooling.Timetable.Models;

/// <summary>Contract of the timetable repository.</summary>
public interface ITimetable { }

public enum DayofWeek { Monday, Tuesday, Wednesday, Thursday, Friday }
public enum TypeOfTable { Class, Teacher, Subject }

public class DayEntry { }
public class Load { }
public class MasterEntry { }
public class Period { }
public class TableClass { }
public class TableOrganisation { }
public class TableSubject { }
public class TeacherLoad { }
