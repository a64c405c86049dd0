/*
 * Shapes the API returns for reads. FormResult casts down to a Form, and MarkResult casts to a
 * MarkPost for sending marks back. MeetingResult derives its end time and status from StartTime
 * and Duration against the local clock.
 */
using KadSchooling.Dtos;
using KadSchooling.Models;
using KadSchooling.Models.Enums;
using KadSchooling.PostDtos;

namespace KadSchooling.ResultDtos;

public class BehaviourNoteResult
{
    public TypeOfNote Type { get; set; }
    public string? Note { get; set; }
}

public class ClassResult
{
    public string Id { get; set; } = string.Empty;
    public string? Name { get; set; }
    public string? FormId { get; set; }
    public Form? Form { get; set; }
    public Subject? Subject { get; set; }
    public TeacherDto? Teacher { get; set; }
}

public class ConsultationResult
{
    public string? ClassId { get; set; }
    public string? Question { get; set; }
    /// <summary>
    /// Null until answered; the Consultations page then shows "Not answered yet".
    /// </summary>
    public string? Answer { get; set; }
    public DateTime? AnswerTime { get; set; }
    public TeacherDto? Teacher { get; set; }
}

public class FormResult
{
    public string Id { get; set; } = string.Empty;
    public string? Name { get; set; }
    public int Level { get; set; }
    public string? TeacherId { get; set; }
    public bool IsActive { get; set; }

    /// <summary>
    /// TeacherId and IsActive are dropped, and Description stays null.
    /// </summary>
    public static explicit operator Form(FormResult f) => new() { Id = f.Id, Name = f.Name, Level = f.Level };
}

public class MarkResult
{
    public Work Work { get; set; } = new();
    public double Score { get; set; }
    public int Percentage { get; set; }
    public string? Comment { get; set; }

    /// <summary>
    /// Work is not carried, so only the score, percentage and comment go back.
    /// </summary>
    public static explicit operator MarkPost(MarkResult m) => new() { Score = m.Score, Percentage = m.Percentage, Comment = m.Comment };
}

public class MeetingResult
{
    public string? Topic { get; set; }
    public string? Class { get; set; }
    public MeetingType Type { get; set; }
    public string? Link { get; set; }
    public string? SecretCode { get; set; }
    public DateTime StartTime { get; set; }
    /// <summary>Minutes.</summary>
    public int Duration { get; set; }
    /// <summary>
    /// For example, a 10:00 start with Duration 45 ends at 10:45.
    /// </summary>
    public DateTime EndTime => StartTime.AddMinutes(Duration);
    /// <summary>
    /// Inclusive at both ends, so the meeting counts as current at exactly its start and end. At
    /// the start instant it is current and not due, since IsDue needs StartTime strictly in the
    /// future.
    /// </summary>
    public bool IsCurrent => StartTime <= DateTime.Now && DateTime.Now <= EndTime;
    public bool IsDue => StartTime > DateTime.Now;
}

public class BookResult { }
public class BookTransactionResult { }
public class ConsultationCountResult { }
public class ConsultationDeclarationResult { }
public class ContributionResult { }
public class CopyResult { }
public class ExamCommentResult { }
public class ExamTestResult { }
public class QueryResult { }
public class RegisterResult { }
public class SubjectExamCommentResult { }
public class WorkResult { }
