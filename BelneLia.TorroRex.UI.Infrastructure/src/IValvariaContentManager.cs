/*
 * Contract that inserts and removes UI content items and enumerates the additional contents.
 */
using System.Collections.Generic;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    public interface IValvariaContentManager
    {
        void InsertUIItem(IValvariaUIContent content);

        void RemoveUIItem(IValvariaUIContent content);

        IEnumerable<IValvariaUIContent> AdditionalContents { get; }
    }
}
