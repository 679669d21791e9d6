/*
 * Carries a parameter definition's name, key and code for selection.
 */
namespace Tallenex.InfiniSync.Core
{
    public class DefinitionModel
    {
        public string Name { get; set; }
        public string Key { get; set; }
        public string Code { get; set; }
    }
}
