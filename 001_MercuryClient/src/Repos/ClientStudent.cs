/*
 * Manages student data by combining server requests with two local stores: the shared State cache
 * of the student list and a LocalDb holding the signed-in student's record. List queries filter
 * the cached or server-supplied list in memory. Add, edit and delete call the server and, on
 * success, rebuild State.Students from the server. Login, logout and local reads use the LocalDb.
 */
using KadSchooling.Dtos;
using KadSchooling.Interfaces;
using KadSchooling.Models;
using KadSchooling.Models.Enums;
using KadSchooling.PostDtos;
using KadSchooling.ResultDtos;

namespace MercuryClient.Repos;

public class ClientStudent : IStudent
{
	Data.Client apiClient;
	/// <summary>
	/// Stores the signed-in student's record: LogInAsync saves it, LogOutAsync removes it and
	/// GetLocalAsync reads it.
	/// </summary>
	Data.LocalDb<StudentDto> localDb;
	State state;
	/// <summary>
	/// Used only to turn a class id into its form, because students are matched by form rather than
	/// by class.
	/// </summary>
	ClientClass classRepo;


	private const string url = "students";

	public ClientStudent(Data.Client client, Data.LocalDb<StudentDto> localDb, State state, ClientClass classRepo)
	{
		apiClient = client;
		this.localDb = localDb;
		this.state = state;
		this.classRepo = classRepo;
	}

	public async Task<Student?> GetStudentAsync(string id)
	{
		return await apiClient.GetAsync<Student>("students/" + id);
	}

	/// <summary>
	/// If the class is not found, classroom?.Form!.Id is null, so only active students with a null
	/// FormId match. DistinctBy after OrderBy keeps the first entry per id in name order.
	/// </summary>
	public async Task<IEnumerable<StudentDto>> GetStudentsByClassAsync(string classId)
	{
		ClassResult? classroom = await classRepo.GetClassAsync(classId);


		return (await GetAllAsync())?
			.Where(x => x.FormId == classroom?.Form!.Id && x.IsActive!)
			.OrderBy(x => x.FullName)
			.DistinctBy(x => x.Id).ToList() ?? [];
	}

	public async Task<IEnumerable<StudentDto>?> GetStudentsByFormAsync(string formId)
	{
		return (await GetAllAsync())?
			 .Where(x => x.FormId == formId && x.IsActive!)
			 .OrderBy(x => x.FullName)
			 .DistinctBy(x => x.Id).ToList() ?? [];
	}

	/// <summary>
	/// Looks in State first, then asks the server for "students/local-data", then falls back to an
	/// empty array. The fetched list is not written back to State here, so each call without a
	/// cached list repeats the request.
	/// </summary>
	public async Task<IEnumerable<StudentDto>> GetAllAsync()
	{
		return state.Students ??
			await GetLocalStudentsAsync() ??
			Array.Empty<StudentDto>();
	}

	public async Task<OperationResult> AddAsync(StudentPost post)
	{
		OperationResult added = await apiClient.PostAsync(url, post);

		if (added.IsSuccess)
		{
			// Clearing the cache first is required, or GetAllAsync would return the old State list
			// instead of fetching again.
			state.Students = null;

			state.Students = await GetAllAsync();
		}

		return added;
	}

	public async Task<OperationResult> EditAsync(StudentPost post)
	{
		OperationResult edited = await apiClient.PutAsync("students/put", post);

		if (edited.IsSuccess)
		{
			state.Students = null;

			state.Students = await GetAllAsync();
		}

		return edited;
	}

	public async Task<OperationResult> DeleteAsync(string id)
	{
		OperationResult deleted = await apiClient.PostAsync("students/delete/" + id);

		if (deleted.IsSuccess)
		{
			state.Students = null;

			state.Students = await GetAllAsync();
		}

		return deleted;
	}

	public async Task<IEnumerable<StudentDto>?> GetLocalStudentsAsync()
	{
		return await apiClient.GetAsync<IEnumerable<StudentDto>?>("students/local-data");
	}

	public async Task<IEnumerable<StudentDto>?> SearchAsync(string search)
	{
		return await apiClient.GetAsync<IEnumerable<StudentDto>>("students/search?search=" + Uri.EscapeDataString(search));
	}

	public async Task<IEnumerable<Enrollment>?> GetEnrollmentAsync()
	{
		return await apiClient.GetAsync<IEnumerable<Enrollment>>("students/enrollment");
	}

	public async Task<StudentDto?> GetStudentDtoAsync(string studentId)
	{
		return (await GetAllAsync())?
			.FirstOrDefault(x => x.Id == studentId);
	}

	public async Task<IEnumerable<StudentPost>?> GetLeanStudentsAsync(string formId)
	{
		return await apiClient.GetAsync<IEnumerable<StudentPost>>("students/lean?formId=" + formId);
	}

	public async Task<byte[]> GetEnrollmentPdfAsync()
	{
		return await apiClient.GetAsPutAsync<byte[]>("students/enrollment-pdf");
	}

	public async Task<string?> GetEnrollmentHtmlAsync()
	{
		return await apiClient.GetAsPutAsync<string>("students/enrol-html");
	}

	public async Task<string> GetPasswordAsync(string id)
	{
		return await apiClient.GetAsync<string>("students/pwd?id=" + id);
	}

	/// <summary>
	/// state.Student must already be set, because it is cast to StudentDto and saved behind the
	/// null-forgiving operator.
	/// </summary>
	public async Task LogInAsync()
	{
		await localDb.SaveAsync((StudentDto)state.Student!);
	}

	public async Task LogOutAsync()
	{
		await localDb.RemoveAsync();
	}

	/// <summary>
	/// Returns the stored record as it is, without the Decrypt step the overload below applies.
	/// </summary>
	public async Task<Student?> GetLocalAsync()
	{
		StudentDto? student = await localDb.GetValueAsync();

		return student is not null ? (Student)student : null;
	}

	public async Task RefreshDataAsync()
	{
		await localDb.RefreshAsync();
	}

	public async Task<bool> AuthenticateAsync(string id, string password)
	{
		return await apiClient.GetAsPutAsync<bool>($"{url}/authenticate", new { id, password });
	}

	public async Task<StudentPost?> GetLeanBySurnameAsync(string surname)
	{
		return await apiClient.GetAsync<StudentPost>("students/surname-lean?surname=" + surname);
	}

	public async Task<OperationResult?> SendAuthCodeAsync(string studentId, AuthType authType)
	{
		return await apiClient.GetAsync<OperationResult>($"{url}/send-auth-code?studentId={studentId}&authType={authType}");
	}

	public async Task<OperationResult?> ResetPasswordAsync(string studentId, string authCode)
	{
		return await apiClient.GetAsync<OperationResult>($"{url}/pwd-reset?studentId={studentId}&authCode={authCode}");
	}

	public async Task<Student?> GetLocalAsync(string studentId)
	{
		StudentDto? student = await localDb.GetValueAsync();

		if (student is not null)
		{
			// Extensions.Decrypt replaces Password on the object read from LocalDb before it is
			// cast to Student.
			student.Password = Extensions.Decrypt(student.Password!);

			return (Student)student;
		}

		return null;
	}

	public async Task<StudentDto?> GetStudentByNatId(string natId)
	{
		return await apiClient.GetAsync<StudentDto>("students/natId-dto?natId=" + natId);
	}
}
