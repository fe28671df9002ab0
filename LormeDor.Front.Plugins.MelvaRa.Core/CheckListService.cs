/*
 * Keeps employees, checklists and contexts in memory, mirrors them in a local database and updates
 * them from a remote API by revision number. Construction first loads the cached rows and the
 * stored revision, then asks the server for changes against that revision. A non-empty diff with a
 * newer checklist revision is merged by Id into the in-memory collections, and the database tables
 * are then rewritten from them. Only one instance is built, on the first GetInstance call. Task
 * generation and task updates go straight to the API client.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LormeDor.Front.Plugins.MelvaRa.Core.Entities;
using LormeDor.MelvaRa.ApiClient;
using LormeDor.MelvaRa.ApiClient.Common;

namespace LormeDor.Front.Plugins.MelvaRa.Core
{
    public class CheckListService
    {
        /// <summary>
        /// Set by the first successful GetInstance call and returned unchanged after that.
        /// </summary>
        private static CheckListService _instance;

        private readonly ILocalDbContext _dbContext;
        private readonly ICheckListApiClient _httpClient;

        public IEnumerable<CheckListEntity> CheckLists;
        public IEnumerable<ContextEntity> Contexts;
        public IEnumerable<EmployeeEntity> Employees;
        /// <summary>
        /// Stays -1 only until LoadNomenclatureFromDb runs, which sets it to the stored revision or
        /// 0. Both nomenclature requests send this value.
        /// </summary>
        private int _revision = -1;


        /// <summary>
        /// Only credentials and dbContext are checked for null. A failing server request throws out
        /// of the constructor, so no instance is stored.
        /// </summary>
        private CheckListService(CredentialEntity credentials, string httpApiEndpoint, ILocalDbContext dbContext)
        {
            if (credentials == null)
            {
                throw new ArgumentNullException("credentials");
            }

            if (dbContext == null)
            {
                throw new ArgumentNullException("dbContext");
            }

            _httpClient = new CheckListApiClient(credentials.Login, credentials.Password, httpApiEndpoint);
            _dbContext = dbContext;

            Employees = new List<EmployeeEntity>();
            CheckLists = new List<CheckListEntity>();
            Contexts = new List<ContextEntity>();

            // The database load must come first so that the sync sends the stored revision instead
            // of -1.
            LoadNomenclatureFromDb();
            SynchronizeNomenclatureWithServer();
        }

        public void SynchronizeNomenclatureWithServer()
        {

            // Blocks the calling thread until each request completes. GetResult rethrows the
            // original exception rather than an AggregateException.
            var diffCommonNomenclature = _httpClient
                                        .GetCommonNomenclatureAsync(_revision)
                                        .GetAwaiter()
                                        .GetResult();

            var diffCheckListNomenclature = _httpClient
                                        .GetCheckListNomenclatureAsync(_revision)
                                        .GetAwaiter()
                                        .GetResult();

            // An empty diff leaves the revision and the database untouched.
            if (DiffIsEmpty(diffCommonNomenclature, diffCheckListNomenclature))
            {
                return;
            }

            // Only the checklist diff's revision is compared. With _revision 5 and a diff revision
            // of 5, entries in the diff are discarded.
            if (diffCheckListNomenclature.Revision > _revision)
            {
                ApplyDiff(diffCommonNomenclature, diffCheckListNomenclature);
                SaveNomenclatureToDb();
            }
        }
        /// <summary>
        /// True only when all three sequences are empty. A null sequence makes Any throw.
        /// </summary>
        private bool DiffIsEmpty(CommonNomenclature diffCommonNomenclature, CheckListNomenclature diffCheckListNomenclature)
        {
            return !diffCommonNomenclature.Employees.Any() && !diffCheckListNomenclature.CheckLists.Any() && !diffCheckListNomenclature.Contexts.Any();
        }
        /// <summary>
        /// ToArray reads each table once, so later enumeration does not query the database again.
        /// </summary>
        private void LoadNomenclatureFromDb()
        {
            CheckLists = _dbContext.CheckLists.ToArray();
            Contexts = _dbContext.Contexts.ToArray();
            Employees = _dbContext.Employees.ToArray();

            var dbRevEntity = _dbContext.DbRevisions.FirstOrDefault();
            // The stored revision is a long and is narrowed to int here. With no row, the value is
            // 0.
            _revision = (int)(dbRevEntity?.Revision ?? 0);
        }
        /// <summary>
        /// Replaces every stored row with the current in-memory state. Deletions are committed
        /// before the inserts, so the tables end with only the current items and one revision row.
        /// </summary>
        private void SaveNomenclatureToDb()
        {
            _dbContext.CheckLists.RemoveRange(_dbContext.CheckLists);
            _dbContext.Employees.RemoveRange(_dbContext.Employees);
            _dbContext.Contexts.RemoveRange(_dbContext.Contexts);
            _dbContext.DbRevisions.RemoveRange(_dbContext.DbRevisions);
            _dbContext.SaveChanges();

            _dbContext.Employees.AddRange(Employees);
            _dbContext.CheckLists.AddRange(CheckLists);
            _dbContext.Contexts.AddRange(Contexts);

            // The revision value itself is the key and is not generated by the database.
            var dbRev = new DbRevisionEntity { Revision = _revision };
            _dbContext.DbRevisions.Add(dbRev);

            _dbContext.SaveChanges();
        }
        /// <summary>
        /// Upserts by Id: ids already known are replaced with fresh copies and new ids are added.
        /// Nothing is removed, so items marked Deleted stay with their flag. Example: local {A, B}
        /// with a diff of {B', C} gives {A, B', C}.
        /// </summary>
        private void ApplyDiff(CommonNomenclature diffCommonNomenclature, CheckListNomenclature diffCheckListNomenclature)
        {

            // ToDictionary throws if the current collection holds a duplicate Id. Within the diff,
            // a later duplicate overwrites an earlier one.
            var employeesDict = Employees.ToDictionary(e => e.Id, e => e);
            foreach (var employee in diffCommonNomenclature.Employees)
            {
                var employeeId = employee.Id;
                if (employeesDict.ContainsKey(employeeId))
                {
                    employeesDict[employeeId] = new EmployeeEntity(employee);
                }
                else
                {
                    employeesDict.Add(employeeId, new EmployeeEntity(employee));
                }
            }
            Employees = employeesDict.Values.ToArray();

            var checkListsDict = CheckLists.ToDictionary(e => e.Id, e => e);
            foreach (var check in diffCheckListNomenclature.CheckLists)
            {
                var checkId = check.Id;
                if (checkListsDict.ContainsKey(checkId))
                {
                    checkListsDict[checkId] = new CheckListEntity(check);
                }
                else
                {
                    checkListsDict.Add(checkId, new CheckListEntity(check));
                }
            }
            CheckLists = checkListsDict.Values.ToArray();

            var contextsDict = Contexts.ToDictionary(e => e.Id, e => e);
            foreach (var context in diffCheckListNomenclature.Contexts)
            {
                var contextId = context.Id;
                if (contextsDict.ContainsKey(contextId))
                {
                    contextsDict[contextId] = new ContextEntity(context);
                }
                else
                {
                    contextsDict.Add(contextId, new ContextEntity(context));
                }
            }
            Contexts = contextsDict.Values.ToArray();

            // The common nomenclature's own revision is not used.
            _revision = diffCheckListNomenclature.Revision;
        }

        /// <summary>
        /// Later calls return the cached instance and ignore their arguments. If construction
        /// throws, the next call tries again.
        /// </summary>
        public static CheckListService GetInstance(CredentialEntity credentials, string httpApiEndpoint, ILocalDbContext dbContext)
        {
            return _instance ?? (_instance = new CheckListService(credentials, httpApiEndpoint, dbContext));
        }

        /// <summary>
        /// Results come from the server on each call and are not cached here.
        /// </summary>
        public async Task<IEnumerable<TaskForEmployee>> GenerateTasks(string pin)
        {
            return await _httpClient.GenerateTasksForEmployee(pin);
        }

        public async Task<TaskForEmployee> UpdateTask(GeneratedTaskChangeInfo task)
        {
            return await _httpClient.UpdateTaskAsync(task);
        }
    }
}
