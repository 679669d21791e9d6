/*
 * Declares one method that builds a single ImportDto from a project id, element guids and mapping
 * models.
 */
using Tallenex.InfiniBim.SyncApi.DTO.Imports;
using Tallenex.InfiniSync.Core.Models;
using System.Collections.Generic;

namespace Tallenex.InfiniSync.Core.Interfaces
{
    public interface ICqrsImportMapper
    {
        ImportDto MapToDtoWithParams(string projectId, IEnumerable<string> guids, IEnumerable<MappingModel> MapConfig);

    }
}
