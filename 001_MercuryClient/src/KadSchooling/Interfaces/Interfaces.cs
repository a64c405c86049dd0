/*
 * Repository contracts, one for each data area of the school API. IAnswer is the only one with a
 * member: it returns an Answer by its long id. The others declare nothing, so implementing them
 * adds no required methods.
 */
using KadSchooling.Models;

namespace KadSchooling.Interfaces;

// The repositories' contracts. Nothing calls through them (the app injects the classes), so they
// declare only what a class implements explicitly.
public interface IAnswer
{
    /// <summary>
    /// Takes the same long id that Answer.Id carries; the returned Task yields the Answer.
    /// </summary>
    Task<Answer> GetAnswerAsync(long id);
}

public interface IAccount { }
public interface IAdminComment { }
public interface IAssignment { }
public interface IAuthor { }
public interface IBehaviourNote { }
public interface IBook { }
public interface IBorrower { }
public interface IClass { }
public interface ICommunication { }
public interface IConsultation { }
public interface IConsultationCount { }
public interface IConsultationDeclaration { }
public interface IContribution { }
public interface ICopy { }
public interface IDay { }
public interface IDb { }
public interface IEnrollment { }
public interface IExam { }
public interface IExamComment { }
public interface IExamTest { }
public interface IForm { }
public interface IMark { }
public interface IMeeting { }
public interface INew { }
public interface IOrganisation { }
public interface IPublisher { }
public interface IRegister { }
public interface IReport { }
public interface IStudent { }
public interface ISubject { }
public interface ISubjectComment { }
public interface ITeacher { }
public interface ITeacherAssessment { }
public interface ITeacherProfile { }
public interface ITransaction { }
public interface IWork { }
