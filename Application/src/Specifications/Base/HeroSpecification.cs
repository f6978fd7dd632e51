/*
 * Base for specifications: holds a filter predicate plus include paths given either as expressions
 * or as strings. Subclasses set Criteria and call AddInclude. Both include lists are created with
 * the object and have no setter, so they are never null.
 */
using Domain.Contracts;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace Application.Specifications.Base
{
    public abstract class HeroSpecification<T> : ISpecification<T> where T : class, IEntity
    {
        public Expression<Func<T, bool>> Criteria { get; set; }

        public List<Expression<Func<T, object>>> Includes { get; } = new List<Expression<Func<T, object>>>();

        public List<string> IncludeStrings { get; } = new List<string>();

        protected virtual void AddInclude(Expression<Func<T, object>> includeExpression)
        {
            Includes.Add(includeExpression);
        }

        protected virtual void AddInclude(string includeString)
        {
            IncludeStrings.Add(includeString);
        }
    }
}
