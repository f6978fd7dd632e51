/*
 * Registers two-way AutoMapper maps between the HostGroup entity and its get-all response, by-id
 * response and add-edit command. It also maps the entity to and from GetHostGroupByIdQuery itself,
 * the request type rather than its response.
 */
using AutoMapper;
using Domain.Entities.HostGroup;
using Application.Features.HostGroups.Queries.GetAll;
using Application.Features.HostGroups.Queries.GetById;
using Application.Features.HostGroups.Commands.AddEdit;

namespace Application.Mappings
{
    public class HostGroupProfile : Profile
    {
        public HostGroupProfile()
        {
            CreateMap<HostGroup, GetAllHostGroupsQueryResponse>().ReverseMap();
            CreateMap<HostGroup, GetHostGroupByIdQuery>().ReverseMap();
            CreateMap<HostGroup, AddEditHostGroupCommand>().ReverseMap();
            CreateMap<HostGroup, GetHostGroupByIdQueryResponse>().ReverseMap();
        }
    }
}
