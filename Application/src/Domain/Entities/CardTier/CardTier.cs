/*
 * A card tier is an auditable entity that holds only a name.
 */
using Domain.Contracts;

namespace Domain.Entities.CardTier
{
    public class CardTier : AuditableEntity<int>
    {
        public string Name { get; set; }
    }
}
