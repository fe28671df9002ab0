/*
 * Defines the client contract: nomenclature fetches from a given revision, a task update, and task
 * generation and retrieval by employee PIN. CheckListApiClient implements it.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using LormeDor.MelvaRa.ApiClient.Common;

namespace LormeDor.MelvaRa.ApiClient
{
    public interface ICheckListApiClient
    {
        Task<CommonNomenclature> GetCommonNomenclatureAsync(int revision = 0);
        
        Task<CheckListNomenclature> GetCheckListNomenclatureAsync(int revision = 0);
        
        Task<TaskForEmployee> UpdateTaskAsync(GeneratedTaskChangeInfo task);
        
        Task<IEnumerable<TaskForEmployee>> GenerateTasksForEmployee(string pinOfEmployee);
    }
}
