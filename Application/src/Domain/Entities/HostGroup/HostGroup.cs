/*
 * Models a host group with a name, owners linked by user id and customers linked by account
 * number; a new group starts with both link lists empty.
 */
using Domain.Contracts;
using System.Collections.Generic;

namespace Domain.Entities.HostGroup
{
    public class HostGroup : AuditableEntity<int>
    {
        public string Name { get; set; }
        public List<HostGroupOwner> Owners { get; set; } = new();
        public List<HostGroupCustomer> Customers { get; set; } = new();
    }

    public class HostGroupOwner
    {
        public int Id { get; set; }
        public int HostGroupId { get; set; }
        public string UserId { get; set; }
    }

    public class HostGroupCustomer
    {
        public int Id { get; set; }
        public int HostGroupId { get; set; }
        public string AccountNumber { get; set; }
    }
}
