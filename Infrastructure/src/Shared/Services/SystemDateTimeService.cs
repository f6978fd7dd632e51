/*
 * Gives the current UTC time, read from the system clock on each access.
 */
using Application.Interfaces.Services;
using System;

namespace Infrastructure.Shared.Services
{
    public class SystemDateTimeService : IDateTimeService
    {
        public DateTime NowUtc => DateTime.UtcNow;
    }
}
