/*
 * Characterization contract with overloads that take a view model, one assay, or a sequence of
 * assays. The sequence overloads also receive a WaitHandle. Every overload that has isUpdateNode
 * defaults it to true.
 */
using BelneLia.TorroRex.Infrastructure;
using System.Collections.Generic;
using System.Threading;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    public interface IValvariaCharaterization
    {
        void CharacterizeAssay(IValvariaViewModel vm, bool isUpdateNode = true);

        void CharacterizeAssayInParallel(IValvariaViewModel vm, bool isUpdateNode = true);

        void RunRegressionInParallel(IValvariaViewModel vm, bool isUpdateNode = true);

        /// <summary>
        /// This overload has no isUpdateNode flag. OnlyCalculatePropertyTable defaults to false
        /// here and in the sequence overload.
        /// </summary>
        void CharacterizeAssayInParallel(IValvariaAssay assay,bool OnlyCalculatePropertyTable=false);

        void CharacterizeAssayInParallel(IEnumerable<IValvariaAssay> assays, WaitHandle stopevent, bool isUpdateNode = true, bool overWrite = true,bool OnlyCalculatePropertyTable=false);

        void RunRegressionInParallel(IEnumerable<IValvariaAssay> assays, WaitHandle stopevent, bool isUpdateNode = true);
    }
}
