/*
 * Declares mapping operations: starting a new file, reading the ProjectMappingDto, updating one
 * category from mapping models, and listing parameter mappings by class system id and category
 * code.
 */
using Tallenex.InfiniBim.SyncApi.DTO.Mappings;
using Tallenex.InfiniSync.Core.Models;
using System.Collections.Generic;

namespace Tallenex.InfiniSync.Core.Interfaces
{
    public interface IMappingBehaviour
    {
        void InitNewFile();
        ProjectMappingDto GetMap();
        void UpdateCategory(IEnumerable<MappingModel> map, ClassifierTableModel table, ClassModel classModel); 
        IEnumerable<ParameterMappingDto> GetCateoryMap(string ClassSystemId, string categoryCode); 
    }
}
