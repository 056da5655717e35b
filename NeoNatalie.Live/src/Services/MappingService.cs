/*
 * Builds one AutoMapper configuration at construction, and Map<T> converts any registered source
 * type through it. The maps link remote DTOs, local storage objects and domain records for
 * learners, scenarios and sessions.
 */
using AutoMapper;
using NewbornTraining.Common.Models.Records;
using NeoNatalie.Live.Storage.Local;
using NeoNatalie.Live.Storage.Remote.DTOs;
using System;

namespace NeoNatalie.Live.Services;
public class MappingService
{
    private IMapper _mapper;

    public MappingService()
    {
        var config = MakeConfig();
        _mapper = config.CreateMapper();
    }

    public T Map<T>(object source)
    {
        return _mapper.Map<T>(source);
    }

    private MapperConfiguration MakeConfig()
    {
        return new MapperConfiguration(cfg =>
        {
            cfg.CreateMap<LearnerDto, Learner>().ReverseMap();
            // The Disabled field on the storage object is filled from DisabledTime, and ReverseMap
            // adds the opposite direction.
            cfg.CreateMap<LearnerDto, LearnerDbo>()
                .ForMember(dbo => dbo.Disabled, opt => opt.MapFrom(src => src.DisabledTime))
                .ReverseMap();
            cfg.CreateMap<LearnerDbo, Learner>().ReverseMap();
            cfg.CreateMap<CustomScenarioDescription, ScenarioDescriptionDbo>()
                .ForMember(dbo => dbo.Disabled, opt => opt.MapFrom(src => src.DisabledTime))
                .ReverseMap();
            // SessionId becomes Id, SoftwareVersion becomes AppVersion, and Instance receives the
            // whole summary object.
            cfg.CreateMap<SessionSummary, SessionDbo>()
                .ForMember(dbo => dbo.Id, opt => opt.MapFrom(src => src.SessionId))
                .ForMember(dbo => dbo.AppVersion, opt => opt.MapFrom(src => src.SoftwareVersion))
                .ForMember(dbo => dbo.Instance, opt => opt.MapFrom(src => src))
                .ReverseMap();
            // Maps a summary onto a summary, which lets Map produce a copy.
            cfg.CreateMap<SessionSummary, SessionSummary>();

            // Keeps the clock reading and drops the offset. For example, 10:00 at +02:00 becomes
            // 10:00.
            cfg.CreateMap<DateTimeOffset, DateTime>().ConvertUsing(datetimeoffset => datetimeoffset.DateTime);
        });
    }
}
