using Application.Interfaces.Services;
using Domain.Contracts;
using Domain.Entities.AccessPoint;
using Domain.Entities.CardTier;
using Domain.Entities.HostGroup;
using Domain.Entities.Notification;
using Infrastructure.Models.Identity;
using Infrastructure.Models.Notification;
using Microsoft.AspNetCore.Identity.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore;
using System.Threading;
using System.Threading.Tasks;

namespace Infrastructure.Contexts
{
    public class BackendContext : IdentityDbContext<ApplicationUser>
    {
        private readonly ICurrentUserService _currentUserService;
        private readonly IDateTimeService _dateTimeService;

        public BackendContext(DbContextOptions<BackendContext> options, ICurrentUserService currentUserService, IDateTimeService dateTimeService) : base(options)
        {
            _currentUserService = currentUserService;
            _dateTimeService = dateTimeService;
        }

        public DbSet<AccessPoint> AccessPoints { get; set; }
        public DbSet<AccessLog> AccessLog { get; set; }
        public DbSet<CardTier> CardTiers { get; set; }
        public DbSet<HostGroup> HostGroups { get; set; }
        public DbSet<NotificationUsers> NotificationUsers { get; set; }
        public DbSet<Notification> Notification { get; set; }
        public DbSet<NotificationSubscription> NotificationSubscriptions { get; set; }

        public override Task<int> SaveChangesAsync(CancellationToken cancellationToken = default)
        {
            foreach (var entry in ChangeTracker.Entries<AuditableEntity<int>>())
            {
                if (entry.State == EntityState.Added)
                {
                    entry.Entity.CreatedOn = _dateTimeService.NowUtc;
                    entry.Entity.CreatedBy = _currentUserService.UserId;
                }
                else if (entry.State == EntityState.Modified)
                {
                    entry.Entity.LastModifiedOn = _dateTimeService.NowUtc;
                    entry.Entity.LastModifiedBy = _currentUserService.UserId;
                }
            }
            return base.SaveChangesAsync(cancellationToken);
        }

        protected override void OnModelCreating(ModelBuilder builder)
        {
            base.OnModelCreating(builder);
            builder.Entity<ApplicationUser>().ToTable("Users");
            builder.Entity<AccessLog>().ToTable("AccessLog");
            builder.Entity<Notification>().ToTable("notification");
        }
    }
}
