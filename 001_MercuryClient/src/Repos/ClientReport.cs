/*
 * Fetches report cards, performance data and PDFs from the "reports" endpoints. The filter, the
 * performance list and the report card are passed as bodies to GetAsPutAsync rather than encoded
 * in the URL.
 */
using KadSchooling.Dtos;
using KadSchooling.Interfaces;

namespace MercuryClient.Repos;

public class ClientReport(MercuryClient.Data.Client client) : IReport
{
	Data.Client apiClient = client;

	/// <summary>
	/// Returns the client's task without awaiting it; getPdf is rendered by bool.ToString, so false
	/// sends "getPdf=False".
	/// </summary>
	public Task<ReportCard?> GetReportCardAsync(string studentId, long examId, bool getPdf = false)
	{
		return apiClient.
			GetAsync<ReportCard?>($"reports?studentId={studentId}&examId={examId}&getPdf={getPdf}");
	}

	public async Task<IEnumerable<ReportPerformance>?> GetReportPerformances(PerformanceFilter filter)
	{
		return await apiClient.
			GetAsPutAsync<IEnumerable<ReportPerformance>?>($"reports/performance", filter);
	}

	/// <summary>
	/// Any exception is written to the console and becomes an empty sequence, so callers cannot
	/// tell a failure from a class with no cards.
	/// </summary>
	public async Task<IEnumerable<ReportCard>?> GetReportCardsAsync(string formId, long examId)
	{
		try
		{
			return await apiClient.GetAsync<IEnumerable<ReportCard>>($"reports/class-reports?formId={formId}&examId={examId}");
		}
		catch (Exception e)
		{
			Console.Write(e);

			return Enumerable.Empty<ReportCard>();
		}
	}

	public async Task<string> GetPerformersListAsyc(IEnumerable<ReportPerformance> performances)
	{
		return await apiClient.GetAsPutAsync<string>("reports/list-pdf", performances);
	}

	public async Task<byte[]> GetPdfAsync(ReportCard report)
	{
		return await apiClient.GetAsPutAsync<byte[]>("reports/pdf", report);
	}
}
