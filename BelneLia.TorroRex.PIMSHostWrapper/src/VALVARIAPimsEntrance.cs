/*
 * On Intialize, takes the document's current case, creating one if the document has none, and
 * strips duplicate cut-crude setups from each PIMS table assay. Within each assay's SetupList, the
 * first setup seen for each PIMS crude code is kept and any later setup with the same code is
 * removed. The container and event aggregator come in through the constructor. The options object
 * is resolved from the container on first read and then cached.
 */
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Unity;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    public class VALVARIAPimsEntrance : IValvariaPimsEntrance
    {
        private IUnityContainer _container;
        private IEventAggregator _evnetAggregator;
        private IValvariaOptions _valvariaOptions;
        private IValvariaCase _valvariaCase;

        public VALVARIAPimsEntrance(IUnityContainer container, IEventAggregator eventAggregator)
        {
            UnityContainer = container;
            EvnetAggregator = eventAggregator;
        }

        public IUnityContainer UnityContainer
        {
            get
            {
                return _container;
            }
            private set
            {
                _container = value;
            }
        }

        public IEventAggregator EvnetAggregator
        {
            get
            {
                return _evnetAggregator;
            }
            private set
            {
                _evnetAggregator = value;
            }
        }

        /// <summary>
        /// Valvaria Options global object
        /// </summary>
        private IValvariaOptions ValvariaOptions
        {
            get
            {
                if (_valvariaOptions == null)
                {
                    _valvariaOptions = UnityContainer.Resolve<IValvariaOptions>();
                }
                return _valvariaOptions;
            }
        }

        /// <summary>
        /// Valvaria case object 
        /// </summary>
        private IValvariaCase ValvariaCase
        {
            // Re-reads the current case on each access. If there is none, it asks the document to
            // create one and reads again only when creation reports success. With no document it
            // falls back to the previously cached case.
            get
            {
                var document = UnityContainer.Resolve<IValvariaDocument>();
                if (document != null)
                {
                    _valvariaCase = document.GetCurrentCase();
                    if (_valvariaCase == null && document.CreateNewCase(string.Empty))
                    {
                        _valvariaCase = document.GetCurrentCase();
                    }
                }
                return _valvariaCase;
            }
        }

        public void Intialize()
        { 
            CheckSetups(this.ValvariaCase);
        }

        /// <summary>
        /// Returns without work when there is no case or it has no PIMS tables, and skips assays
        /// without cut crudes. Code comparison is exact string equality. For codes A, B, A, C, B
        /// the second A and second B are marked, leaving A, B, C.
        /// </summary>
        private void CheckSetups(IValvariaCase afamcase)
        {
            if (afamcase == null || afamcase.PIMSTables == null)
            {
                return;
            }
            foreach (var valvariaPortion in afamcase.PIMSTables.PIMSTableAssays)
            {
                if (valvariaPortion.CutCrudes == null)
                {
                    continue;
                }
                var crudeCodes = new System.Collections.Generic.List<string>();
                var redundancys = new System.Collections.Generic.List<IValvariaCutCrudesSetUp>(); 
                foreach (IValvariaCutCrudesSetUp cutCrude in valvariaPortion.CutCrudes.SetupList)
                {
                    if (crudeCodes.Contains(cutCrude.PIMSCrudeCode))
                    {
                        redundancys.Add(cutCrude);
                    }
                    else
                    {
                        crudeCodes.Add(cutCrude.PIMSCrudeCode);
                    }
                }
                // Removal is deferred to this second loop so SetupList is not modified while the
                // loop above is enumerating it.
                foreach (IValvariaCutCrudesSetUp setup in redundancys)
                {
                    valvariaPortion.CutCrudes.SetupList.Remove(setup);
                }
            }
        }
    }
}
