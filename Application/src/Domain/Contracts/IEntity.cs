/*
 * Declares the base shapes that domain entities use: a marker interface, an interface with a typed
 * Id, an auditable base class that adds creator and modifier fields, and a specification made of a
 * filter expression plus navigation includes.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace Domain.Contracts
{
    public interface IEntity
    {
    }

    public interface IEntity<TId> : IEntity
    {
        public TId Id { get; set; }
    }

    public abstract class AuditableEntity<TId> : IEntity<TId>
    {
        public TId Id { get; set; }
        public string CreatedBy { get; set; }
        public DateTime CreatedOn { get; set; }
        public string LastModifiedBy { get; set; }
        public DateTime? LastModifiedOn { get; set; }
    }

    public interface ISpecification<T> where T : class, IEntity
    {
        Expression<Func<T, bool>> Criteria { get; }
        List<Expression<Func<T, object>>> Includes { get; }
        List<string> IncludeStrings { get; }
    }
}
