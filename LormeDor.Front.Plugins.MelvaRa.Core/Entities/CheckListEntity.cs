/*
 * Local database copy of a checklist. The copy constructor takes Id, Deleted and Name from an API
 * checklist, and the Id override carries the primary-key attribute for the table.
 */
using System;
using LormeDor.MelvaRa.ApiClient.Common;
using System.ComponentModel.DataAnnotations;

namespace LormeDor.Front.Plugins.MelvaRa.Core.Entities
{
    public sealed class CheckListEntity : CheckList
    {
        public CheckListEntity(CheckList checkList)
        {
            if (checkList == null)
            {
                throw new ArgumentNullException("checkList");
            }

            Id = checkList.Id;
            Deleted = checkList.Deleted;
            Name = checkList.Name;
        }

        /// <summary>
        /// Parameterless constructor used by Entity Framework when reading rows back.
        /// </summary>
        public CheckListEntity()
        { }

        [Key]
        public override Guid Id { get; set; }

    }
}
