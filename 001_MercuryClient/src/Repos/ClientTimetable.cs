/*
 * Exposes the timetables routes behind ITimetable by turning each call into one Data.Client
 * request under "timetables" and returning the deserialised result as it is. Most reads pass their
 * filters as query values. The two HTML builders that need a whole object, a load list or a
 * TeacherLoad, send it through GetAsPutAsync instead. Many methods return ready-made HTML strings
 * rather than models, so the class, teacher, day, load and master markup is not built in this
 * class. No state is kept besides the shared client.
 */
using KadSchooling.Models.Enums;
using KadSchooling.Timetable.Models;

namespace MercuryClient.Repos
{
    public class ClientTimetable : ITimetable
    {
        private Data.Client _client;

        private const string url = "timetables";

        public ClientTimetable(Data.Client client)
        {
            _client = client;
        }

        public async Task<string> GetClassHtmlAsync(int classId)
        {
            return await _client.GetAsync<string>($"{url}/class-html?classId={classId}");
        }

        public async Task<IEnumerable<Load>> GetClassLoadsAsync(int classId)
        {
            return await _client.GetAsync<IEnumerable<Load>>($"{url}/class-loads?classId={classId}");
        }

        /// <summary>
        /// The loads go in the request body, so the server builds this markup from the list the
        /// caller passes in.
        /// </summary>
        public async Task<string> GetClassLoadsHtmlAsync(IEnumerable<Load> list)
        {
            return await _client.GetAsPutAsync<string>($"{url}/class-loads-html", list);
        }

        /// <summary>
        /// The enum and the bool are interpolated with their ToString forms, so leaving forPrint at
        /// its default of true puts forPrint=True in the query, next to the day member's name.
        /// </summary>
        public async Task<string> GetDayHtmlAsync(DayofWeek day, bool forPrint = true)
        {
            return await _client.GetAsync<string>($"{url}/day-html?day={day}&forPrint={forPrint}");
        }

        /// <summary>
        /// This overload returns day entries for one identifier, read according to the given
        /// TypeOfTable, and the type is sent by its member name.
        /// </summary>
        public async Task<IEnumerable<DayEntry>> GetEntriesAsync(string identifier, TypeOfTable type)
        {
            return await _client.GetAsync<IEnumerable<DayEntry>>($"{url}/entries?identifier={identifier}&type={type}");
        }

        /// <summary>
        /// It shares the method name but uses a different route, teacher-entries, and returns a
        /// single int for one subject, teacher and form combination.
        /// </summary>
        public async Task<int> GetEntriesAsync(string subjectId, string teacherId, int form)
        {
            return await _client.GetAsync<int>($"{url}/teacher-entries?subjectId={subjectId}&teacherId={teacherId}&form={form}");
        }

        /// <summary>
        /// As in GetDayHtmlAsync, forPrint defaults to true and is sent as True or False.
        /// </summary>
        public async Task<string> GetHtmlTemplate(bool forPrint = true)
        {
            return await _client.GetAsync<string>($"{url}/html-template?forPrint={forPrint}");
        }

        public async Task<string> GetLoadsHtml()
        {
            return await _client.GetAsync<string>($"{url}/loads-html");
        }

        public async Task<IEnumerable<MasterEntry>> GetMasterEntriesAsync()
        {
            return await _client.GetAsync<IEnumerable<MasterEntry>>($"{url}/master-entries");
        }

        public async Task<IEnumerable<Period>> GetPeriodsAsync()
        {
            return await _client.GetAsync<IEnumerable<Period>>($"{url}/periods");
        }

        public async Task<string> GetMasterHtmlAsync()
        {
            return await _client.GetAsync<string>($"{url}/master-html");
        }

        public async Task<TableOrganisation> GetTableOrganisationAsync()
        {
            return await _client.GetAsync<TableOrganisation>($"{url}/organisation");
        }

        public async Task<string> GetTeacherHtmlAsync(string teacherId)
        {
            return await _client.GetAsync<string>($"{url}/teacher-html?teacherId={teacherId}");
        }

        public async Task<TeacherLoad> GetTeacherLoadsAsync(string teacherId)
        {
            return await _client.GetAsync<TeacherLoad>($"{url}/teacher-loads?teacherId={teacherId}");
        }

        /// <summary>
        /// Without a teacher id, the loads route returns a List of TeacherLoad, while the overload
        /// above returns a single TeacherLoad.
        /// </summary>
        public async Task<List<TeacherLoad>> GetTeacherLoadsAsync()
        {
            return await _client.GetAsync<List<TeacherLoad>>($"{url}/loads");
        }

        /// <summary>
        /// The given TeacherLoad is sent as the payload, in the same way as in
        /// GetClassLoadsHtmlAsync, so the markup comes from the object passed in.
        /// </summary>
        public async Task<string> GetTeacherLoadsHtmlAsync(TeacherLoad load)
        {
            return await _client.GetAsPutAsync<string>($"{url}/teacher-loads-html", load);
        }

        public async Task<IEnumerable<TableSubject>> GetSubjectsAsync()
        {
            return await _client.GetAsync<IEnumerable<TableSubject>>($"{url}/subjects");
        }

        public async Task<IEnumerable<TableClass>> GetClassesAsync()
        {
            return await _client.GetAsync<IEnumerable<TableClass>>($"{url}/classes");
        }

        /// <summary>
        /// This differs from the other overload by route, which is teacher-load-html in the
        /// singular, and by sending only the id, so the caller supplies no load object.
        /// </summary>
        public async Task<string> GetTeacherLoadsHtmlAsync(string teacherId)
        {
            return await _client.GetAsync<string>($"{url}/teacher-load-html?teacherId={teacherId}");
        }
    }
}
