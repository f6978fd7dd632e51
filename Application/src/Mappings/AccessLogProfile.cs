/*
 * Registers an AutoMapper map between the AccessLog entity and CreateAccessLogCommand, with
 * ReverseMap adding the opposite direction.
 */
using Domain.Entities.AccessPoint;
using AutoMapper;
using Application.Features.AccessLogs.Commands.Create;

namespace Application.Mappings
{
    internal class AccessLogProfile : Profile
    {
        public AccessLogProfile()
        {
            CreateMap<AccessLog, CreateAccessLogCommand>().ReverseMap();
        }
    }
}
