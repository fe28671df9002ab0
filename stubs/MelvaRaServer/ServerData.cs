// Data of the checklist server replacement (see CheckListServer), read from data.json.
using System;
using System.Collections.Generic;
using System.IO;
using LormeDor.MelvaRa.ApiClient.Common;
using Newtonsoft.Json;

namespace MelvaRaServer
{
    public class ServerData
    {
        public List<Account> Accounts { get; set; } = new List<Account>();
        public Guid OrganizationId { get; set; }
        public List<Versioned<Employee>> Employees { get; set; } = new List<Versioned<Employee>>();
        public List<Versioned<Context>> Contexts { get; set; } = new List<Versioned<Context>>();
        public List<Versioned<CheckList>> CheckLists { get; set; } = new List<Versioned<CheckList>>();
        public List<TaskTemplate> TaskTemplates { get; set; } = new List<TaskTemplate>();

        public static ServerData Load(string path)
        {
            return JsonConvert.DeserializeObject<ServerData>(File.ReadAllText(path));
        }
    }

    public class Account
    {
        public string Login { get; set; }
        public string Secret { get; set; }
    }

    /// <summary>
    /// An item of the nomenclature with the revision at which it last changed.
    /// </summary>
    public class Versioned<T>
    {
        public int Revision { get; set; }
        public T Value { get; set; }
    }

    /// <summary>
    /// Each employee gets one task from each template; the times are minutes from the generation.
    /// </summary>
    public class TaskTemplate
    {
        public Guid Id { get; set; }
        public Guid? CheckListId { get; set; }
        public Guid? ContextId { get; set; }
        public string Name { get; set; }
        public string Question { get; set; }
        public string Description { get; set; }
        public int StartInMinutes { get; set; }
        public int EndInMinutes { get; set; }
    }
}
