/*
 * Declares recording one element's parameter DTOs together with definitions looked up by string
 * key.
 */
using Tallenex.InfiniBim.SyncApi.DTO.Imports;
using System.Collections.Generic;

namespace Tallenex.InfiniSync.Core.Interfaces
{
    public interface IParamRecorder

    {
        void Record(string ElementId, ParamDto[] parameters, Dictionary<string, DefinitionDto> definitions);
    }
}
