/*
 * Local database copy of a context. The copy constructor takes Id, Deleted and Name from an API
 * context, and the overridden Id serves as the table's primary key.
 */
using System;
using LormeDor.MelvaRa.ApiClient.Common;
using System.ComponentModel.DataAnnotations;

namespace LormeDor.Front.Plugins.MelvaRa.Core.Entities
{
    public sealed class ContextEntity : Context
    {
        public ContextEntity(Context context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            Id = context.Id;
            Deleted = context.Deleted;
            Name = context.Name;
        }

        /// <summary>
        /// Parameterless constructor used by Entity Framework when reading rows back.
        /// </summary>
        public ContextEntity()
        { }

        [Key]
        public override Guid Id { get; set; }
    }
}
