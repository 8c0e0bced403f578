/*
 * Gives one entry point to three builders for the assay branch named at construction: the assay,
 * buy and crude-distillation builders. Each builder is created on first read, gets the branch
 * name, and has its dependencies injected through UnityContainer. UnityContainer must therefore be
 * set, by Unity's property injection or by hand, before any builder property is read. The private
 * ValvariaCase property resolves the document from the container on each read and creates a new
 * case when the document has none.
 */
using Microsoft.Practices.Unity;
using PSCAssayContract;
using BelneLia.TorroRex.Infrastructure;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// To support building PSCAssay for Feed Store
    /// </summary>

    public class VALVARIAPscBuilder
    {
        #region Private and public fields
        /// <summary>
        /// This field is overwritten on each read of ValvariaCase. When the document cannot be
        /// resolved, the field keeps whatever an earlier read stored, which starts as null.
        /// </summary>
        private IValvariaCase _valvariaCase = null;

        /// <summary>
        /// Unity fills this property when the instance is resolved or built up through a container.
        /// </summary>
        [Dependency]
        public IUnityContainer UnityContainer
        {
            get;
            set;
        }
        // The VALVARIA case
        private IValvariaCase ValvariaCase
        {
            get
            {
                // The document is resolved again on every read, so the property follows whatever
                // document the container currently supplies.
                UI.Infrastructure.IValvariaDocument doc = UnityContainer.Resolve<UI.Infrastructure.IValvariaDocument>();
                if (doc != null)
                {
                    _valvariaCase = doc.GetCurrentCase();
                    if (_valvariaCase == null)
                    {
                        // The new case gets an empty name. If creation reports false, the cached
                        // case stays null.
                        if (doc.CreateNewCase(string.Empty))
                        {
                            _valvariaCase = doc.GetCurrentCase();
                        }
                    }
                }

                return _valvariaCase;
            }
        }

        /// <summary>
        /// The branch name is stored unchecked and handed unchanged to all three builders.
        /// </summary>
        public VALVARIAPscBuilder(string assayBranchName)
        {
            AssayBranchName = assayBranchName;
        }

        private string AssayBranchName { get; set; }
        private VALVARIAPscAssayBuilder _assayBuilder = null;
        public VALVARIAPscAssayBuilder AssayBuilder
        {
            get
            {
                // Each builder is created lazily once and then kept; BuildUp injects its
                // UnityContainer, which the builder needs before its ValvariaCase can be read.
                if (_assayBuilder == null)
                {
                    _assayBuilder = new VALVARIAPscAssayBuilder(AssayBranchName);
                    UnityContainer.BuildUp(_assayBuilder);
                }

                return _assayBuilder;
            }
        }

        private VALVARIAPscBuyBuilder _buyBuilder = null;
        public VALVARIAPscBuyBuilder BuyBuilder
        {
            get
            {
                if (_buyBuilder == null)
                {
                    // This builder gets the same branch name as the assay builder, so both work on
                    // the same PIMS table assay.
                    _buyBuilder = new VALVARIAPscBuyBuilder(AssayBranchName);
                    UnityContainer.BuildUp(_buyBuilder);
                }

                return _buyBuilder;
            }
        }

        private VALVARIAPscCrdDistlBuilder _crdDistlBuilder = null;
        public VALVARIAPscCrdDistlBuilder CrdDistlBuilder
        {
            get
            {
                if (_crdDistlBuilder == null)
                {
                    _crdDistlBuilder = new VALVARIAPscCrdDistlBuilder(AssayBranchName);
                    UnityContainer.BuildUp(_crdDistlBuilder);
                }

                return _crdDistlBuilder;
            }
        }

        #endregion
    }
}
