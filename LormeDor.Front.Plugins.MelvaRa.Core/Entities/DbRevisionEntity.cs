/*
 * Row holding the last applied nomenclature revision. The value is its own key and is never
 * database-generated.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace LormeDor.Front.Plugins.MelvaRa.Core.Entities
{
    public class DbRevisionEntity
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public long Revision { get; set; }
    }
}
