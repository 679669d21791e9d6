/*
 * Declares adding and removing a labelled link on the current selection; both calls take an
 * ICqrsInterface, a project string and a string-to-string URL builder function.
 */
using Tallenex.InfiniBim.SyncApi;
using System;

namespace Tallenex.InfiniSync.Core.Interfaces
{
    /// <summary>
    /// The Hyperlinker interface
    /// </summary>
    public interface IHyperLinker
    {
        void AddLinkToSelected(string label, ICqrsInterface api, string project, Func<string, string> URLbuilder);
        void RemoveToSelected(string label, ICqrsInterface api, string project, Func<string, string> URLbuilder);
    }
}
