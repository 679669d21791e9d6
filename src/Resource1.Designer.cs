using System.Drawing;
using System.Resources;

namespace Tallenex.InfiniSync.Core
{
    /// <summary>
    /// The resources of Resource1.resx.
    /// </summary>
    internal static class Resource1
    {
        private static readonly ResourceManager ResourceManager =
            new ResourceManager("Tallenex.InfiniSync.Core.Resource1", typeof(Resource1).Assembly);

        /// <summary>
        /// The window icon of the system dialogs.
        /// </summary>
        internal static Icon InfiniBIM_16x16 => (Icon)ResourceManager.GetObject("InfiniBIM_16x16");
    }
}
