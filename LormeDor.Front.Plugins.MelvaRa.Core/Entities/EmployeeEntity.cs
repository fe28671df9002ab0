/*
 * Local database copy of an employee. The copy constructor takes Id, Deleted, Name and Pin from an
 * API employee, and the overridden Id is the table's key.
 */
using System;
using LormeDor.MelvaRa.ApiClient.Common;
using System.ComponentModel.DataAnnotations;

namespace LormeDor.Front.Plugins.MelvaRa.Core.Entities
{
    public sealed class EmployeeEntity : Employee
    {
        public EmployeeEntity(Employee employee)
        {
            if (employee == null)
            {
                throw new ArgumentNullException("employee");
            }

            Id = employee.Id;
            Deleted = employee.Deleted;
            Name = employee.Name;
            Pin = employee.Pin;
        }

        /// <summary>
        /// Parameterless constructor used by Entity Framework when reading rows back.
        /// </summary>
        public EmployeeEntity() { }

        [Key]
        public override Guid Id { get; set; }
    }
}
