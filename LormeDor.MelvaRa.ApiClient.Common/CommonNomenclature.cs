namespace LormeDor.MelvaRa.ApiClient.Common
{
    /// <summary>
    /// Employee list with its own revision, kept apart from the checklist revision.
    /// </summary>
    public class CommonNomenclature {
        /// <summary>
        /// Список сотрудников
        /// </summary>
        public Employee[] Employees { get; set; }

        /// <summary>
        /// Ревизия общей номенклатуры
        /// </summary>
        public int Revision {get;set;}
    }
}
