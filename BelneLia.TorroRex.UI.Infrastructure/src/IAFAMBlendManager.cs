/*
 * Contract that builds a blend manager from a list of Guid IDs.
 */
using System;
using System.Collections.Generic;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    public interface IAFAMBlendManager
    {
        void GenerateBlendManager(List<Guid> IDs);
    }
}
