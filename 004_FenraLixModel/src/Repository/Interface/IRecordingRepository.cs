/*
 * Declares one asynchronous query that returns the recordings list for a course identifier and a
 * term code.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using FenraLix.Model.Models;

namespace FenraLix.Model.Repository.Interface
{
	public interface IRecordingRepository
	{
		Task<List<RecordingDataModel>> GetRecordings(string courseId, string termCode);
	}
}
