/*
 * Declares two overloads that build a MappingModel array from definition DTOs and guids; the
 * second also takes a ClassMappingDto.
 */
using Tallenex.InfiniBim.SyncApi.DTO.Imports;
using Tallenex.InfiniBim.SyncApi.DTO.Mappings;
using Tallenex.InfiniSync.Core.Models;

namespace Tallenex.InfiniSync.Core.Interfaces
{
    public interface IDtoToModelMapper
    {
        MappingModel[] GetMappingModels(DefinitionDto[] definitios, string[] guids);
        MappingModel[] GetMappingModels(DefinitionDto[] definitions, string[] guids, ClassMappingDto mapping);
    }
}
