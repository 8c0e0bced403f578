/*
 * Contract that produces watcher data for one assay id and stream name.
 */
using System;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    public interface IValvariaAssayWatcher
    {
        void GenerateAssayWatcherData(Guid assayid, string streamname);
    }
}
