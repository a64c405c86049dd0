namespace KadSchooling.Models.Enums;

public enum AttendanceType { Day, Boarding }
public enum AuthType { Email, SMS }
public enum Database { School, Library }
public enum Gender { Male, Female }
public enum OccupationType { Academic, Sport }
public enum StatusOfApplication { Pending, Accepted, Rejected }
public enum TypeOfNote { Good, Bad }

/// <summary>Kind of file of an assignment (Thumb shows an icon for it).</summary>
public enum FileType { Other, Pdf, Word, Excel, PowerPoint, Image, Audio, Video }
/// <summary>How a parent is related to the applicant.</summary>
public enum ParentType { Father, Mother, Guardian }
public enum WorkType { Classwork, Homework, Test, Exam }
public enum MeetingType { Online, Physical }
