/*
 * Builds the filter predicate for access points. The two-argument form always limits results to
 * rows whose CreatedBy equals userId, and adds a name Contains test when searchString is
 * non-empty.
 */
using Application.Specifications.Base;

namespace Application.Specifications.AccessPoints
{
    public class AccessPointFilterSpecification : HeroSpecification<Domain.Entities.AccessPoint.AccessPoint>
    {
        public AccessPointFilterSpecification(string searchString, string userId)
        {
            if (!string.IsNullOrEmpty(searchString))
                Criteria = p => (p.Name.Contains(searchString)) && p.CreatedBy == userId;
            else
                Criteria = p => p.CreatedBy == userId;
        }

        public AccessPointFilterSpecification(string searchString)
        {
            // With no search string this form sets no Criteria, leaving it null.
            if (!string.IsNullOrEmpty(searchString))
                Criteria = p => (p.Name.Contains(searchString));
        }
    }
}
