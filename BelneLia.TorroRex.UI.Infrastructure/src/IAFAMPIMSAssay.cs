/*
 * Read-only contract exposing evaluation readiness, an evaluation name and a node path.
 */
using System.Collections.Generic;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    public interface IAFAMPIMSAssay
    {
        bool IsReadyForEvaluation { get; }
        string EvaluationName { get; }
        List<string> ActiveNodePath { get; }
    }
}
