/*
 * Request bodies that the client sends to the API. StudentPost mirrors Student without FullName or
 * Form, and Student rebuilds FullName when cast back. The enrollment application nests a
 * ParentPost and carries uploaded files as byte arrays, each paired with its file name. MarkPost
 * is what a MarkResult becomes when it is sent back, without its Work.
 */
using KadSchooling.Models.Enums;

namespace KadSchooling.PostDtos;

public class AdminCommentPost
{
    public long Id { get; set; }
    /// <summary>
    /// Dropped when the post is cast to an AdminComment, which keeps only Id.
    /// </summary>
    public string? StudentId { get; set; }
}

public class AnswerPost
{
    public long Id { get; set; }
    public long AssignmentId { get; set; }
    public string? StudentId { get; set; }
    public string? ClassId { get; set; }
    public string? FileName { get; set; }
    public byte[]? Data { get; set; }
    public DateTime DateAdded { get; set; }
}

/// <summary>An enrollment application as the /apply pages fill it in.</summary>
public class EnrollmentApplicationPost
{
    public string? FirstName { get; set; }
    public string? Surname { get; set; }
    public Gender Sex { get; set; }
    public DateTime? Dob { get; set; }
    public string? NatId { get; set; }
    public string? Address { get; set; }
    public string? Phone { get; set; }
    public string? Email { get; set; }
    /// <summary>
    /// Each uploaded file is held as bytes next to its own name field: Photo with PicName, Results
    /// with ResultsName, and TransferLetter with LetterName.
    /// </summary>
    public byte[]? Photo { get; set; }
    public string? PicName { get; set; }
    /// <summary>
    /// A number, unlike the string FormId on StudentPost.
    /// </summary>
    public int Form { get; set; }
    public int Term { get; set; }
    public int Year { get; set; }
    public AttendanceType Attendance { get; set; }
    public string? PresentSchool { get; set; }
    public byte[]? Results { get; set; }
    public string? ResultsName { get; set; }
    public byte[]? TransferLetter { get; set; }
    public string? LetterName { get; set; }
    /// <summary>
    /// Defaults to a new ParentPost, so the stages can set its fields without a null check.
    /// </summary>
    public ParentPost Parent { get; set; } = new();
}

public class MarkPost
{
    /// <summary>
    /// Percentage is a whole number and Score is fractional; MarkResult fills both.
    /// </summary>
    public int Percentage { get; set; }
    public double Score { get; set; }
    public string? Comment { get; set; }
}

public class ParentPost
{
    public string? FirstName { get; set; }
    public string? Surname { get; set; }
    public Gender Sex { get; set; }
    public ParentType Type { get; set; }
    public string? NatId { get; set; }
    public string? Address { get; set; }
    public string? Occupation { get; set; }
}

public class StatisticPost
{
    public string? StudentId { get; set; }
    /// <summary>
    /// May be null, which is distinct from an empty list of marks.
    /// </summary>
    public IEnumerable<MarkPost>? Marks { get; set; }
}

public class StudentPost
{
    /// <summary>
    /// Defaults to an empty string, not null, as Student.Id does.
    /// </summary>
    public string Id { get; set; } = string.Empty;
    public string? FirstName { get; set; }
    public string? Surname { get; set; }
    public Gender Sex { get; set; }
    public DateTime? Dob { get; set; }
    public DateTime Doj { get; set; }
    public string? NatId { get; set; }
    public string? Phone { get; set; }
    public string? Email { get; set; }
    public string? AccountNumber { get; set; }
    public string? Password { get; set; }
    public string? FormId { get; set; }
    public bool IsActive { get; set; }
    public byte[]? Data { get; set; }
    public string? ProfilePic { get; set; }
}

public class AdministratorPost { }
public class AssignmentPost { }
public class BehaviourNotePost { }
public class BookPost { }
public class BookTransactionPost { }
public class ClassPost { }
public class ConsultationCountPost { }
public class ConsultationDeclarationPost { }
public class ConsultationPost { }
public class ContributionPost { }
public class CopyPost { }
public class ExamCommentPost { }
public class ExamTestPost { }
public class FormPost { }
public class ImagePost { }
public class MeetingPost { }
public class NewsletterPost { }
public class RegisterPost { }
public class SubjectExamCommentPost { }
public class TeacherAssessmentPost { }
public class TeacherPost { }
public class TeacherProfilePost { }
public class WorkPost { }
