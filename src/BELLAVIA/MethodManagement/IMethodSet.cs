/*
 * Declares the contract for a method set: a named entry with a path, an editable comment,
 * read-only and SOP flags and an error flag. It holds submethods keyed by SubmethodType, which are
 * reached through the indexer or the dictionary returned by GetSubMethods.
 */
using System.Collections.Generic;

namespace BELLAVIA.MethodManagement
{
    public interface IMethodSet
    {
        bool IsReadOnly { get; set; }

        bool IsSOP { get; set; }
        string Path { get; }

        string Name { get; }

        /// <summary>
        /// used to describe this methodset
        /// </summary>
        string Comment { get; set; }

        IDictionary<SubmethodType, ISubmethod> GetSubMethods();

        /// <summary>
        /// The indexer is exposed in metadata as Submethod instead of the default Item.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("Submethod")]
        ISubmethod this[SubmethodType type] { get; set; }

        void DeleteSubmethod(SubmethodType type);

        ISubmethod AddSubmethod(SubmethodType ntype, string name,
                                 IDictionary<string, ISubmethodBlob> contents);
        ISubmethod AddSubmethod(ISubmethod newSubmethod);
        ISubmethod AddSubmethod(SubmethodType ntype, string name);        
        ISubmethod AddSubmethod(SubmethodType type, string name, IList<string> files);
        
        ISubmethod AddSubmethodMetaData(SubmethodType type, string name, IList<string> fileNames);

        bool HasErrors { get; }

    }
}
