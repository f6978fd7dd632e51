using Application.Interfaces.Repositories;
using Domain.Contracts;
using Infrastructure.Contexts;
using Microsoft.EntityFrameworkCore;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Infrastructure.Repositories
{
    public class RepositoryAsync<T, TId> : IRepositoryAsync<T, TId> where T : AuditableEntity<TId>
    {
        private readonly BackendContext _dbContext;

        public RepositoryAsync(BackendContext dbContext)
        {
            _dbContext = dbContext;
        }

        public IQueryable<T> Entities => _dbContext.Set<T>();

        public async Task<T> GetByIdAsync(TId id) => await _dbContext.Set<T>().FindAsync(id);

        public Task<List<T>> GetAllAsync() => _dbContext.Set<T>().ToListAsync();

        public async Task<T> AddAsync(T entity)
        {
            await _dbContext.Set<T>().AddAsync(entity);
            return entity;
        }

        public Task DeleteAsync(T entity)
        {
            _dbContext.Set<T>().Remove(entity);
            return Task.CompletedTask;
        }

        public Task DeleteRangeAsync(IEnumerable<T> entities)
        {
            _dbContext.Set<T>().RemoveRange(entities);
            return Task.CompletedTask;
        }
    }

    public class UnitOfWork<TId> : IUnitOfWork<TId>
    {
        private readonly BackendContext _dbContext;

        public UnitOfWork(BackendContext dbContext)
        {
            _dbContext = dbContext;
        }

        public IRepositoryAsync<T, TId> Repository<T>() where T : AuditableEntity<TId> => new RepositoryAsync<T, TId>(_dbContext);

        public Task<int> Commit(CancellationToken cancellationToken) => _dbContext.SaveChangesAsync(cancellationToken);

        public void Dispose()
        {
        }
    }
}
