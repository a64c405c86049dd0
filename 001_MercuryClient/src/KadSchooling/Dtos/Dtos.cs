/*
 * Data shapes that pass between the API client and the pages: report cards, assignments, news,
 * teacher profiles, account statements and mark statistics. Student and teacher models become
 * their DTOs through explicit casts, which encrypt any password with Extensions.Encrypt before it
 * is cached. AssignmentDto reuses Assignment.TimeLeft, so both types word time remaining the same
 * way. Every other type with no members at the end only gives a name to refer to.
 */
using KadSchooling.Models;
using KadSchooling.Models.Enums;
using KadSchooling.ResultDtos;

namespace KadSchooling.Dtos;

/// <summary>
/// ReportCard defaults to a new instance, so it is never null after construction; AdminComment may
/// be null.
/// </summary>
public class AdminCommentDto
{
    public ReportCard ReportCard { get; set; } = new();
    public AdminComment? AdminComment { get; set; }
}

/// <summary>An enrollment application (the staged wizard's form).</summary>
public class ApplicationDto
{
    public long Id { get; set; }
    public int AccountId { get; set; }
    public int ParentId { get; set; }
    public string? StudentId { get; set; }
    public long IntakeId { get; set; }
    public int CountryId { get; set; }
    public bool IsBursary { get; set; }
    public decimal YearlyFee { get; set; }
    public int Status { get; set; }
    public bool Completed { get; set; }
}

public class AssignmentDto
{
    public long Id { get; set; }
    public string ClassId { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    public ClassResult Class { get; set; } = new();
    public FileType Type { get; set; }
    public DateTime DateAdded { get; set; }
    public DateTime DueDate { get; set; }
    /// <summary>
    /// Computed against the local clock on every read, so the value flips once DueDate passes
    /// without any update to the object.
    /// </summary>
    public bool Overdue => DueDate < DateTime.Now;
    /// <summary>
    /// Gives the same text as Assignment.TimeLeft. For example, a due date 50 hours away gives "2
    /// days 2 hours", and a past one gives "Overdue".
    /// </summary>
    public string? TimeRemaining => Assignment.TimeLeft(DueDate);
}

public class NewsDto
{
    public long Id { get; set; }
    public string? Headline { get; set; }
    public string? Name { get; set; }
    public DateTime PostDate { get; set; }
    public TeacherDto? Teacher { get; set; }
}

/// <summary>One item of a teacher's profile (a qualification, a sport coached…).</summary>
public class ProfileDto
{
    public TeacherDto? Teacher { get; set; }
    public OccupationType Type { get; set; }
    public string? Title { get; set; }
    public string? Details { get; set; }
}

public class TeacherProfileDto
{
    public TeacherDto Teacher { get; set; } = new();
    /// <summary>
    /// Null when the profiles were never filled. An empty list is a separate case.
    /// </summary>
    public List<ProfileDto>? Profiles { get; set; }
}

public class ReportCard
{
    public Student Student { get; set; } = new();
    public Exam Exam { get; set; } = new();
    public IEnumerable<ReportEntry>? Entries { get; set; }
    public double AverageMark { get; set; }
    public int ClassPosition { get; set; }
    public string? AdminComment { get; set; }
    public string? ClassTeacherComment { get; set; }
    public IEnumerable<BehaviourNoteResult>? BehaviourNotes { get; set; }
}

/// <summary>One subject's line of a report card.</summary>
public class ReportEntry
{
    public string? Subject { get; set; }
    public int Mark { get; set; }
    public string? Symbol { get; set; }
    public bool IsPass { get; set; }
    public int Position { get; set; }
    public double? Consultation { get; set; }
    public string? Comment { get; set; }
    /// <summary>The subject teacher's id.</summary>
    public string Teacher { get; set; } = string.Empty;
}

public class StatementEntry
{
    public DateTime Date { get; set; }
    public string? Details { get; set; }
    public string? Reference { get; set; }
    public string? Debit { get; set; }
    public string? Credit { get; set; }
    /// <summary>
    /// The amount is numeric, while Debit and Credit are kept as strings.
    /// </summary>
    public double Amount { get; set; }
    public double RunningBalance { get; set; }
}

/// <summary>A student's performance over a class's marks (percentages).</summary>
public class Statistic
{
    public int Count { get; set; }
    public double Average { get; set; }
    public int Highest { get; set; }
    public int Lowest { get; set; }
    public IEnumerable<MarkResult>? MarkDtos { get; set; }
}

/// <summary>A student as cached locally (passwords kept encrypted).</summary>
public class StudentDto
{
    public string Id { get; set; } = string.Empty;
    public string? FullName { get; set; }
    public string? Surname { get; set; }
    public string? FormId { get; set; }
    public bool IsActive { get; set; }
    public string? Password { get; set; }
    public string? Phone { get; set; }
    public string? Email { get; set; }
    public string? AccountNumber { get; set; }
    public byte[]? Data { get; set; }
    public string? ProfilePic { get; set; }
    public int RegionId { get; set; }
    public int DistrictId { get; set; }

    /// <summary>
    /// Each call encrypts Password with a new random IV, so converting the same student twice gives
    /// different ciphertexts. A null password stays null. Surname, RegionId and DistrictId are not
    /// set here, so they keep their defaults.
    /// </summary>
    public static explicit operator StudentDto(Student s) => new()
    {
        Id = s.Id, FullName = s.FullName, FormId = s.FormId, IsActive = s.IsActive,
        Password = s.Password is null ? null : Extensions.Encrypt(s.Password),
        Phone = s.Phone, Email = s.Email, AccountNumber = s.AccountNumber, Data = s.Data, ProfilePic = s.ProfilePic
    };

    /// <summary>
    /// Password is copied exactly as stored in the DTO, without being decrypted. FirstName and
    /// Surname are not set, and Form stays a new empty Form while FormId is copied.
    /// </summary>
    public static explicit operator Student(StudentDto s) => new()
    {
        Id = s.Id, FullName = s.FullName, FormId = s.FormId, IsActive = s.IsActive, Password = s.Password,
        Phone = s.Phone, Email = s.Email, AccountNumber = s.AccountNumber, Data = s.Data, ProfilePic = s.ProfilePic
    };
}

public class TeacherDto
{
    public string Id { get; set; } = string.Empty;
    public string? Name { get; set; }
    public string? Password { get; set; }

    /// <summary>
    /// Only Id, Name and Password carry over; IsAdmin is not part of the DTO. The password is
    /// encrypted the same way as in StudentDto.
    /// </summary>
    public static explicit operator TeacherDto(Teacher t) => new()
    {
        Id = t.Id, Name = t.Name, Password = t.Password is null ? null : Extensions.Encrypt(t.Password)
    };
}

public class AdminBehaviourNote { }
public class AdminStandard { }
public class AdminVariance { }
public class Analysis { }
public class AnswerDto { }
public class AssessmentDto { }
public class CommentEntry { }
public class ForecastGrade { }
public class ImageDto { }
public class LocalBulkMark { }
public class PerformanceCheck { }
public class PerformanceFilter { }
public class QueryDto { }
public class ReportPerformance { }
public class ScheduleWork { }
public class TeacherConsultationCheck { }
public class TeacherSubjectCheck { }
public class TeacherWorkCheck { }
public class WorkMarks { }
