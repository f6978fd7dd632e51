/*
 * Models access points with a name, a code and a flag for notifying hosts. Two link row types tie
 * an access point to host groups and to card tiers by id. A log entry type records one card access
 * attempt with its outcome and transaction time.
 */
using Domain.Contracts;
using System;
using System.Collections.Generic;

namespace Domain.Entities.AccessPoint
{
    public class AccessPoint : AuditableEntity<int>
    {
        public string Name { get; set; }
        public string Code { get; set; }
        public bool NotifyHosts { get; set; }
        /// <summary>
        /// Both link lists start empty, so a new access point can be mapped onto without null
        /// checks.
        /// </summary>
        public List<AccessPointGroupAccess> GroupAccess { get; set; } = new();
        public List<AccessPointCardTierAccess> CardTierAccess { get; set; } = new();
    }

    public class AccessPointGroupAccess
    {
        public int Id { get; set; }
        public int AccessPointId { get; set; }
        public int HostGroupId { get; set; }
    }

    public class AccessPointCardTierAccess
    {
        public int Id { get; set; }
        public int AccessPointId { get; set; }
        public int CardTierId { get; set; }
    }

    public class AccessLog : AuditableEntity<int>
    {
        public string CardNumber { get; set; }
        public string ResultDescription { get; set; }
        public bool AccessGranted { get; set; }
        public string CardTier { get; set; }
        public string CustomerFullName { get; set; }
        public string AccountNumber { get; set; }
        public string AccessPointCode { get; set; }
        public DateTime TxDateTime { get; set; }
    }
}
