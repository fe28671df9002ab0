namespace LormeDor.MelvaRa.ApiClient.Common
{
    /// <summary>
    /// Task contexts and checklist templates delivered as one list, versioned by a single revision
    /// number.
    /// </summary>
    public class CheckListNomenclature {
        /// <summary>
        /// Список контекстов задачи
        /// </summary>
        public Context[] Contexts { get; set; }

        /// <summary>
        /// Список шаблонов чек-листов
        /// </summary>
        public CheckList[] CheckLists { get; set; }

        /// <summary>
        /// Ревизия номенклатуры чек-листов
        /// </summary>
        public int Revision {get;set;}
    }
}
