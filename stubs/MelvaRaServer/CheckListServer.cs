// Replacement for the checklist server, which can't be had here: a small HttpListener server that
// answers the calls of the API client from its data (ServerData). The checklist licence of an
// organization can't be had here either: the flag that tells of it is always false.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using LormeDor.MelvaRa.ApiClient.Common;
using Newtonsoft.Json;

namespace MelvaRaServer
{
    public class CheckListServer : IDisposable
    {
        private readonly HashSet<string> _tokens = new HashSet<string>();
        // the tasks made for each employee, by template Id
        private readonly Dictionary<Guid, Dictionary<Guid, TaskForEmployee>> _tasks =
            new Dictionary<Guid, Dictionary<Guid, TaskForEmployee>>();
        private HttpListener _listener;

        public CheckListServer(ServerData data)
        {
            Data = data;
        }

        /// <summary>
        /// Lock it while changing the data from another thread.
        /// </summary>
        public ServerData Data { get; }

        public void Start(string prefix)
        {
            _listener = new HttpListener();
            _listener.Prefixes.Add(prefix);
            _listener.Start();
            var listener = _listener;
            new Thread(() => Listen(listener)) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            _listener?.Close();
            _listener = null;
        }

        public void Dispose()
        {
            Stop();
        }

        private void Listen(HttpListener listener)
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is InvalidOperationException)
                {
                    return;
                }

                ThreadPool.QueueUserWorkItem(_ => Respond(context));
            }
        }

        private void Respond(HttpListenerContext context)
        {
            int status;
            object body;
            try
            {
                lock (Data)
                {
                    status = Handle(context.Request, out body);
                }
            }
            catch (Exception e)
            {
                status = 500;
                body = e.Message;
            }

            var response = context.Response;
            response.StatusCode = status;
            var bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(body));
            response.ContentType = "application/json; charset=utf-8";
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.Close();
        }

        private int Handle(HttpListenerRequest request, out object body)
        {
            var query = request.QueryString;
            var path = request.Url.AbsolutePath;
            body = null;

            if (path == "/api/0/auth/access_token")
            {
                // the credentials come in the form body of a POST, not in the address
                var form = new NameValueCollection();
                using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                {
                    foreach (var pair in reader.ReadToEnd().Split('&').Select(p => p.Split('=')).Where(p => p.Length == 2))
                    {
                        form.Add(WebUtility.UrlDecode(pair[0]), WebUtility.UrlDecode(pair[1]));
                    }
                }

                if (!Data.Accounts.Any(a => a.Login == form["user_login"] && a.Secret == form["user_secret"]))
                {
                    body = "Wrong login or secret";
                    return 400;
                }

                var token = Guid.NewGuid().ToString();
                _tokens.Add(token);
                body = new AuthInfo
                {
                    AccessToken = token,
                    OrganizationInfo = new OrganizationInfo { Id = Data.OrganizationId, ContainsCheckListLicense = false }
                };
                return 200;
            }

            if (!_tokens.Contains(query["access_token"]) || query["org_id"] != Data.OrganizationId.ToString())
            {
                body = "Unauthorized";
                return 401;
            }

            int.TryParse(query["revision"], out var revision);
            switch (path)
            {
                case "/api/0/common/get_nomenclature":
                    body = new CommonNomenclature { Employees = ChangedAfter(Data.Employees, revision), Revision = CurrentRevision() };
                    return 200;
                case "/api/0/check_list/get_nomenclature":
                    body = new CheckListNomenclature
                    {
                        Contexts = ChangedAfter(Data.Contexts, revision),
                        CheckLists = ChangedAfter(Data.CheckLists, revision),
                        Revision = CurrentRevision()
                    };
                    return 200;
                case "/api/0/check_list/generate_tasks_for_employee":
                case "/api/0/check_list/get_employee_active_tasks":
                    var employee = Data.Employees.Select(e => e.Value).FirstOrDefault(e => e.Pin == query["pin_code"]);
                    if (employee == null)
                    {
                        body = "Unknown PIN";
                        return 400;
                    }

                    body = path.EndsWith("generate_tasks_for_employee") ? GenerateTasks(employee) : TasksOf(employee).Values.ToArray();
                    return 200;
                case "/api/0/check_list/change_task":
                    GeneratedTaskChangeInfo change;
                    using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                    {
                        change = JsonConvert.DeserializeObject<GeneratedTaskChangeInfo>(reader.ReadToEnd());
                    }

                    var task = _tasks.Values.SelectMany(t => t.Values).FirstOrDefault(t => t.Id == change?.SourceTaskId);
                    if (task == null)
                    {
                        body = "Unknown task";
                        return 404;
                    }

                    task.Answer = change.Answer;
                    task.Completed = change.Completed;
                    body = task;
                    return 200;
                default:
                    body = "Not found";
                    return 404;
            }
        }

        private TaskForEmployee[] GenerateTasks(Employee employee)
        {
            var tasks = TasksOf(employee);
            var now = DateTime.Now;
            foreach (var template in Data.TaskTemplates.Where(t => !tasks.ContainsKey(t.Id)))
            {
                tasks.Add(template.Id, new TaskForEmployee
                {
                    Id = Guid.NewGuid(),
                    Name = template.Name,
                    Question = template.Question,
                    Description = template.Description,
                    CheckListId = template.CheckListId,
                    ContextId = template.ContextId,
                    StartDate = now.AddMinutes(template.StartInMinutes),
                    EndDate = now.AddMinutes(template.EndInMinutes)
                });
            }

            return tasks.Values.ToArray();
        }

        private Dictionary<Guid, TaskForEmployee> TasksOf(Employee employee)
        {
            if (!_tasks.TryGetValue(employee.Id, out var tasks))
            {
                _tasks.Add(employee.Id, tasks = new Dictionary<Guid, TaskForEmployee>());
            }

            return tasks;
        }

        private int CurrentRevision()
        {
            return Data.Employees.Select(e => e.Revision)
                       .Concat(Data.Contexts.Select(c => c.Revision))
                       .Concat(Data.CheckLists.Select(c => c.Revision))
                       .DefaultIfEmpty(0)
                       .Max();
        }

        private static T[] ChangedAfter<T>(IEnumerable<Versioned<T>> items, int revision)
        {
            return items.Where(i => i.Revision > revision).Select(i => i.Value).ToArray();
        }
    }
}
