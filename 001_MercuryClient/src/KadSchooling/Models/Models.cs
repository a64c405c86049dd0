/*
 * Domain models as the API returns them, plus explicit casts to and from the PostDtos request
 * shapes. Two shared rules live here: Assignment.TimeLeft words the time remaining, and
 * Mark.IsPass picks the pass threshold by form level. The DTO and page code reuse both rules.
 */
using KadSchooling.Models.Enums;
using KadSchooling.PostDtos;

namespace KadSchooling.Models;

/// <summary>Result of every write the API takes.</summary>
public class OperationResult
{
    public bool IsSuccess { get; set; }
    public string? Message { get; set; }
    /// <summary>
    /// An untyped payload. Callers cast it or print it, and the example program prints it directly,
    /// so the output is whatever its ToString gives.
    /// </summary>
    public object? Model { get; set; }
}

public class AdminComment
{
    public long Id { get; set; }

    /// <summary>
    /// Only Id carries over; the post's StudentId is dropped.
    /// </summary>
    public static explicit operator AdminComment(AdminCommentPost post) => new() { Id = post.Id };
}

/// <summary>A student's answer to an assignment.</summary>
public class Answer
{
    public long Id { get; set; }
    public long AssignmentId { get; set; }
    public string? StudentId { get; set; }
    public string? ClassId { get; set; }
    public string? FileName { get; set; }
    public byte[]? Data { get; set; }
    public DateTime DateAdded { get; set; }

    /// <summary>
    /// Copies all seven fields. Data is a byte array, so the post shares the same array rather than
    /// a copy.
    /// </summary>
    public static explicit operator AnswerPost(Answer answer) => new()
    {
        Id = answer.Id,
        AssignmentId = answer.AssignmentId,
        StudentId = answer.StudentId,
        ClassId = answer.ClassId,
        FileName = answer.FileName,
        Data = answer.Data,
        DateAdded = answer.DateAdded
    };
}

public class Assignment
{
    public string? ClassId { get; set; }
    public string? Name { get; set; }
    public FileType Type { get; set; }
    public DateTime DateAdded { get; set; }
    public DateTime DueDate { get; set; }
    public bool Overdue => DueDate < DateTime.Now;
    public string? TimeRemaining => TimeLeft(DueDate);

    /// <summary>What is left until a due date, e.g. "2 days 3 hours", or "Overdue".</summary>
    public static string TimeLeft(DateTime due)
    {
        // Days and Hours are whole units, and minutes are dropped. A due date 1 day 5 h 59 m away
        // reads "1 days 5 hours", and less than an hour left reads "0 days 0 hours". A due date
        // exactly now is not overdue.
        var left = due - DateTime.Now;
        return left < TimeSpan.Zero ? "Overdue" : $"{left.Days} days {left.Hours} hours";
    }
}

public class Exam
{
    public long Id { get; set; }
    public string? Description { get; set; }
    public DateTime? ClosingDate { get; set; }
    public bool? IsWip { get; set; }
    public bool SuppressResults { get; set; }
}

public class Form
{
    public string Id { get; set; } = string.Empty;
    public string? Name { get; set; }
    public string? Description { get; set; }
    public int Level { get; set; }
}

public class Image
{
    public string? Name { get; set; }
    public byte[]? Data { get; set; }
}

public class Mark
{
    /// <summary>Pass mark: 50% up to form 4, 40% at A level (form 5 and up).</summary>
    public static bool IsPass(int percentage, int level) => percentage >= (level >= 5 ? 40 : 50);
}

public class Newsletter
{
    public string? Headline { get; set; }
    public string? Text { get; set; }
    public string? Name { get; set; }
    public byte[]? Data { get; set; }
    public DateTime PostDate { get; set; }
    public IEnumerable<Image>? Images { get; set; }
}

public class Student
{
    public string Id { get; set; } = string.Empty;
    public string? FirstName { get; set; }
    public string? Surname { get; set; }
    public string? FullName { get; set; }
    public Gender Sex { get; set; }
    public DateTime? Dob { get; set; }
    public DateTime Doj { get; set; }
    public string? NatId { get; set; }
    public string? Phone { get; set; }
    public string? Email { get; set; }
    public string? AccountNumber { get; set; }
    public string? Password { get; set; }
    public string? FormId { get; set; }
    /// <summary>
    /// Defaults to a new Form, so it is never null after construction. FormId is a separate field
    /// and is not kept in step with it.
    /// </summary>
    public Form Form { get; set; } = new();
    public bool IsActive { get; set; }
    public byte[]? Data { get; set; }
    public string? ProfilePic { get; set; }

    /// <summary>
    /// FullName and Form are not carried; the post has no fields for them.
    /// </summary>
    public static explicit operator StudentPost(Student s) => new()
    {
        Id = s.Id, FirstName = s.FirstName, Surname = s.Surname, Sex = s.Sex, Dob = s.Dob, Doj = s.Doj,
        NatId = s.NatId, Phone = s.Phone, Email = s.Email, AccountNumber = s.AccountNumber, Password = s.Password,
        FormId = s.FormId, IsActive = s.IsActive, Data = s.Data, ProfilePic = s.ProfilePic
    };

    /// <summary>
    /// FullName is rebuilt from the parts, and Trim removes the stray space when one part is null.
    /// For example, FirstName "Ann" with a null Surname gives "Ann", and both null gives an empty
    /// string.
    /// </summary>
    public static explicit operator Student(StudentPost s) => new()
    {
        Id = s.Id, FirstName = s.FirstName, Surname = s.Surname, FullName = $"{s.FirstName} {s.Surname}".Trim(),
        Sex = s.Sex, Dob = s.Dob, Doj = s.Doj, NatId = s.NatId, Phone = s.Phone, Email = s.Email,
        AccountNumber = s.AccountNumber, Password = s.Password, FormId = s.FormId, IsActive = s.IsActive,
        Data = s.Data, ProfilePic = s.ProfilePic
    };
}

public class Subject
{
    public string Id { get; set; } = string.Empty;
    public string? Name { get; set; }
}

public class Teacher
{
    public string Id { get; set; } = string.Empty;
    public string? Name { get; set; }
    public string? Password { get; set; }
    public bool IsAdmin { get; set; }
}

/// <summary>A piece of marked work (test, exercise…) of a class.</summary>
public class Work
{
    public string? ClassId { get; set; }
    public DateTime Date { get; set; }
    public string? Description { get; set; }
    public WorkType Type { get; set; }
    public int PossibleMark { get; set; }
}

public class Activity { }
/// <summary>
/// When added through the library, Id can be left at 0; the example program reads the assigned Id
/// back by listing and matching on Name.
/// </summary>
public class Author
{
    public int Id { get; set; }
    public string? Name { get; set; }
}
public class Borrower { }
public class Day { }
public class Enrollment { }
public class EnrollmentApplication { }
public class Mail { }
public class Organisation { }
public class Pdf { }
public class Person { }
/// <summary>
/// Same shape and handling as Author: an integer Id and a Name.
/// </summary>
public class Publisher
{
    public int Id { get; set; }
    public string? Name { get; set; }
}
