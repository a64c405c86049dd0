/*
 * Pulls whole tables from the "updates" routes of the shared Data.Client and pushes a combined
 * ActionDatabase back, implementing IUpdate. Each Get method maps one entity kind to one
 * lower-case path segment under "updates" and returns the deserialised List. This class does no
 * filtering, paging or caching. The route root does double duty: GetUpdateAsync reads an
 * UpdateDatabase from it and UpdateAsync posts an ActionDatabase to it. Element types mix Dtos,
 * PostDtos and plain models, so callers get the type declared for each table rather than one
 * uniform shape.
 */
using KadSchooling.Dtos;
using KadSchooling.Models;
using KadSchooling.PostDtos;
using KadSchooling.Updates;
using MercuryClient.Data;

namespace MercuryClient.Repos
{
    public class ClientUpdate : IUpdate
    {
        private Data.Client _client;

        /// <summary>
        /// Every path below starts with this segment. The segments are joined words such as
        /// admincomments or enrollmentapplications, not hyphenated like the timetables routes.
        /// </summary>
        private const string url = "updates";

        public ClientUpdate(Data.Client client)
        {
            _client = client;
        }

        public async Task<UpdateDatabase> GetUpdateAsync()
        {
            return await _client.GetAsync<UpdateDatabase>(url);
        }

        public async Task<List<Activity>> GetActivitiesAsync()
        {
            return await _client.GetAsync<List<Activity>>($"{url}/activities");
        }

        public async Task<List<AdminCommentPost>> GetAdminCommentsAsync()
        {
            return await _client.GetAsync<List<AdminCommentPost>>($"{url}/admincomments");
        }

        public async Task<List<AdministratorPost>> GetAdministratorsAsync()
        {
            return await _client.GetAsync<List<AdministratorPost>>($"{url}/administrators");
        }

        public async Task<List<AnswerDto>> GetAnswersAsync()
        {
            return await _client.GetAsync<List<AnswerDto>>($"{url}/answers");
        }

        /// <summary>
        /// The method name says enrollment applications while the element type is ApplicationDto,
        /// and the path follows the method name.
        /// </summary>
        public async Task<List<ApplicationDto>> GetEnrollmentApplicationsAsync()
        {
            return await _client.GetAsync<List<ApplicationDto>>($"{url}/enrollmentapplications");
        }

        public async Task<List<AssignmentDto>> GetAssignmentsAsync()
        {
            return await _client.GetAsync<List<AssignmentDto>>($"{url}/assignments");
        }

        public async Task<List<BehaviourNotePost>> GetBehaviourNotesAsync()
        {
            return await _client.GetAsync<List<BehaviourNotePost>>($"{url}/behaviournotes");
        }

        /// <summary>
        /// This returns ClassPost items from updates/classes, unlike
        /// ClientTimetable.GetClassesAsync, which reads TableClass items from timetables/classes.
        /// </summary>
        public async Task<List<ClassPost>> GetClassesAsync()
        {
            return await _client.GetAsync<List<ClassPost>>($"{url}/classes");
        }

        public async Task<List<ConsultationCountPost>> GetConsultationCountsAsync()
        {
            return await _client.GetAsync<List<ConsultationCountPost>>($"{url}/consultationcounts");
        }

        public async Task<List<ConsultationDeclarationPost>> GetConsultationDeclarationsAsync()
        {
            return await _client.GetAsync<List<ConsultationDeclarationPost>>($"{url}/consultationdeclarations");
        }

        /// <summary>
        /// Consultation data is split over three routes: counts, declarations and the consultations
        /// themselves, each fetched by a separate call.
        /// </summary>
        public async Task<List<ConsultationPost>> GetConsultationsAsync()
        {
            return await _client.GetAsync<List<ConsultationPost>>($"{url}/consultations");
        }

        public async Task<List<Day>> GetDaysAsync()
        {
            return await _client.GetAsync<List<Day>>($"{url}/days");
        }

        /// <summary>
        /// Exams come as plain Exam models, while their comments and tests below come as
        /// ExamCommentPost and ExamTestPost lists from their own routes.
        /// </summary>
        public async Task<List<Exam>> GetExamsAsync()
        {
            return await _client.GetAsync<List<Exam>>($"{url}/exams");
        }

        public async Task<List<ExamCommentPost>> GetExamCommentsAsync()
        {
            return await _client.GetAsync<List<ExamCommentPost>>($"{url}/examcomments");
        }

        public async Task<List<ExamTestPost>> GetExamTestsAsync()
        {
            return await _client.GetAsync<List<ExamTestPost>>($"{url}/examtests");
        }

        public async Task<List<FormPost>> GetFormsAsync()
        {
            return await _client.GetAsync<List<FormPost>>($"{url}/forms");
        }

        public async Task<List<ImageDto>> GetImagesAsync()
        {
            return await _client.GetAsync<List<ImageDto>>($"{url}/images");
        }

        public async Task<List<MarkPost>> GetMarksAsync()
        {
            return await _client.GetAsync<List<MarkPost>>($"{url}/marks");
        }

        public async Task<List<MeetingPost>> GetMeetingsAsync()
        {
            return await _client.GetAsync<List<MeetingPost>>($"{url}/meetings");
        }

        /// <summary>
        /// NewsDto elements are read from the newsletters route.
        /// </summary>
        public async Task<List<NewsDto>> GetNewsLettersAsync()
        {
            return await _client.GetAsync<List<NewsDto>>($"{url}/newsletters");
        }

        public async Task<List<Organisation>> GetOrganisationsAsync()
        {
            return await _client.GetAsync<List<Organisation>>($"{url}/organisations");
        }

        public async Task<List<ParentPost>> GetParentsAsync()
        {
            return await _client.GetAsync<List<ParentPost>>($"{url}/parents");
        }

        /// <summary>
        /// People are returned as Person models, while parents, students and teachers have their
        /// own routes with their own element types.
        /// </summary>
        public async Task<List<Person>> GetPeopleAsync()
        {
            return await _client.GetAsync<List<Person>>($"{url}/people");
        }

        public async Task<List<RegisterPost>> GetRegistersAsync()
        {
            return await _client.GetAsync<List<RegisterPost>>($"{url}/registers");
        }

        public async Task<List<StudentDto>> GetStudentsAsync()
        {
            return await _client.GetAsync<List<StudentDto>>($"{url}/students");
        }

        public async Task<List<Subject>> GetSubjectsAsync()
        {
            return await _client.GetAsync<List<Subject>>($"{url}/subjects");
        }

        public async Task<List<SubjectExamCommentPost>> GetSubjectExamCommentsAsync()
        {
            return await _client.GetAsync<List<SubjectExamCommentPost>>($"{url}/subjectexamcomments");
        }

        public async Task<List<TeacherAssessmentPost>> GetTeacherAssessmentsAsync()
        {
            return await _client.GetAsync<List<TeacherAssessmentPost>>($"{url}/teacherassessments");
        }

        public async Task<List<TeacherDto>> GetTeachersAsync()
        {
            return await _client.GetAsync<List<TeacherDto>>($"{url}/teachers");
        }

        /// <summary>
        /// Teacher profiles use a separate route from teachers and come back as TeacherProfilePost
        /// rather than TeacherDto.
        /// </summary>
        public async Task<List<TeacherProfilePost>> GetTeacherProfilesAsync()
        {
            return await _client.GetAsync<List<TeacherProfilePost>>($"{url}/teacherprofiles");
        }

        /// <summary>
        /// The path is updates/work, not the "work" route used by ClientWork, and the result is
        /// WorkPost items.
        /// </summary>
        public async Task<List<WorkPost>> GetWorkAsync()
        {
            return await _client.GetAsync<List<WorkPost>>($"{url}/work");
        }

        /// <summary>
        /// The ActionDatabase is sent as the POST payload and Data.Client's OperationResult is
        /// returned as it is, so checking IsSuccess is left to the caller.
        /// </summary>
        public async Task<OperationResult> UpdateAsync(ActionDatabase databases)
        {
            return await _client.PostAsync(url, databases);
        }
    }
}
