/*
 * Session state for one signed-in user, either a student or a teacher, along with the lists loaded
 * for them. The identity properties are derived and check Student before Teacher, so a student
 * wins if both are set. The enrollment wizard keeps its application and parent here so that data
 * survives moving between stages.
 */
using KadSchooling.Models;
using KadSchooling.PostDtos;
using KadSchooling.ResultDtos;

namespace KadSchooling.Dtos;

/// <summary>The signed-in user and the lists cached for them (one per web view).</summary>
public class State
{
    /// <summary>Address of the school's API (MERCURY_BASE_URL).</summary>
    public string BaseUrl { get; set; } = Environment.GetEnvironmentVariable("MERCURY_BASE_URL")?.TrimEnd('/') ?? string.Empty;

    public Student? Student { get; set; }
    public Teacher? Teacher { get; set; }
    public Form? Form { get; set; }
    public double? Balance { get; set; }

    /// <summary>
    /// Falls back from the student id to the teacher id and then to an empty string. Pages such as
    /// Consultations treat an empty Id as "nobody signed in" and skip loading.
    /// </summary>
    public string Id => Student?.Id ?? Teacher?.Id ?? string.Empty;
    /// <summary>
    /// When Student is set, its FullName is used even if it is null; the teacher name is used only
    /// when no student is set.
    /// </summary>
    public string? Name => Student is not null ? Student.FullName : Teacher?.Name;
    public byte[]? Data => Student?.Data;
    public string? PicName => Student?.ProfilePic;
    public bool IsUserLoggedIn => Student is not null || Teacher is not null;
    public bool IsStudent => Student is not null;
    /// <summary>
    /// False for students and when nobody is signed in; only a teacher's IsAdmin flag makes this
    /// true.
    /// </summary>
    public bool IsAdmin => Teacher?.IsAdmin ?? false;

    // The /apply pages carry the application across their stages here.
    public EnrollmentApplicationPost Application { get; set; } = new();
    /// <summary>
    /// This is a separate instance from Application.Parent. Both default to new objects, and
    /// nothing here keeps them in sync.
    /// </summary>
    public ParentPost Parent { get; set; } = new();

    public List<AdminCommentDto>? AdminComments { get; set; }
    public IEnumerable<AssignmentDto>? Assignments { get; set; }
    public IEnumerable<ClassResult>? Classes { get; set; }
    public IEnumerable<ConsultationResult>? Consultations { get; set; }
    public IEnumerable<Exam>? Exams { get; set; }
    public IEnumerable<FormResult>? Forms { get; set; }
    public IEnumerable<Form>? TeacherForms { get; set; }
    public string? TeacherFormsTeacherId { get; set; }
    public IEnumerable<NewsDto>? News { get; set; }
    public IEnumerable<StudentDto>? Students { get; set; }
    public IEnumerable<Subject>? Subjects { get; set; }
    public IEnumerable<TeacherDto>? Teachers { get; set; }
    public IEnumerable<Work>? Work { get; set; }
}
