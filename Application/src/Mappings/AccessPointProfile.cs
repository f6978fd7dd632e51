/*
 * Registers AutoMapper maps between the AccessPoint entity and four other types: its add-edit
 * command and its get-all, paged and by-id query responses. ReverseMap on each makes every pair
 * map both ways. An entity can therefore be built from a command, and a response can be built from
 * an entity.
 */
using AutoMapper;
using Application.Features.AccessPoints.Commands.AddEdit;
using Application.Features.AccessPoints.Queries.GetAll;
using Application.Features.AccessPoints.Queries.GetAllPaged;
using Application.Features.AccessPoints.Queries.GetById;
using Domain.Entities.AccessPoint;

namespace Application.Mappings
{
    public class AccessPointProfile : Profile
    {
        public AccessPointProfile()
        {
            CreateMap<AddEditAccessPointCommand, AccessPoint>().ReverseMap();
            CreateMap<GetAllAccessPointQueryResponse, AccessPoint>().ReverseMap();
            CreateMap<GetAllPagedAccessPointQueryResponse, AccessPoint>().ReverseMap();
            CreateMap<GetAccessPointByIdQueryResponse, AccessPoint>().ReverseMap();
        }
    }
}
