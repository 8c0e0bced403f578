using System;
using System.IO;
using System.Linq;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Infrastructure.InMemory;
using BelneLia.TorroRex.PIMSHostWrapper;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using Microsoft.Practices.Composite.Events;
using PSCAssayContract;
using VALVARIA.Host;
using Xunit;

namespace VALVARIA.Tests
{
    /// <summary>
    /// xUnit runs the tests of one collection one after another, so tests sharing the static proxy
    /// never overlap.
    /// </summary>
    [Collection("PIMS proxy")]
    public class PimsWizardTests : IDisposable
    {
        /// <summary>The recut view model the micro-cut page asks for its branch.</summary>
        internal class BranchParent : VALVARIABasicViewModel
        {
            /// <summary>
            /// Set by each test and returned as is by the command below; it stays null if the test
            /// leaves it unset.
            /// </summary>
            public IValvariaCutCrudes CutCrudes;

            public override void RunCommand(string commandname, object args)
            {
                // Only this command is answered; any other is ignored. The args must be a
                // VALVARIACommandGeneralResult, or the cast throws.
                if (commandname == "GetCutCrudeObjectOfCurrentBranch")
                {
                    ((VALVARIACommandGeneralResult)args).Result = CutCrudes;
                }
            }
        }

        public PimsWizardTests()
        {
            // Clears assays another test in the collection may have left, which the false results
            // on an empty proxy depend on.
            PimsHost.ResetProxy();
        }

        public void Dispose()
        {
            PimsHost.ResetProxy();
        }

        [Fact]
        public void BothBalanceKindsAreFoundAcrossCrudesAndBranches()
        {
            Assert.False(VALVARIAPimsDataChecker.ExistVbalWbal());
            AFAMPIMSServiceProxy.SetPimsAssays(new Assays
            {
                Pims.Mode("BR1", Pims.Crude("AAA", Pims.Cut("LN1", Pims.P("VBAL", 0.1)))),
                Pims.Mode("BR2", Pims.Crude("BBB", Pims.Cut("LN1", Pims.P("WBAL", 0.1))))
            });
            // VBAL in one branch and WBAL in another still count as both kinds being present.
            Assert.True(VALVARIAPimsDataChecker.ExistVbalWbal());

            // VBAL with only DBAL beside it is not enough: the result is false.
            AFAMPIMSServiceProxy.SetPimsAssays(new Assays { Pims.Mode("BR1", Pims.Crude("AAA", Pims.Cut("LN1", Pims.P("VBAL", 0.1), Pims.P("DBAL", 0.1)))) });
            Assert.False(VALVARIAPimsDataChecker.ExistVbalWbal());
        }

        [Fact]
        public void CrudeTagsMayNotRepeatWithinABranch()
        {
            Assert.False(VALVARIAPimsDataChecker.ExistDuplicatedCrudeTags());
            // C1 and c1 do not clash, two empty tags do not clash, and C1 in a different branch
            // does not clash.
            AFAMPIMSServiceProxy.SetPimsAssays(new Assays { Pims.Mode("BR1", Pims.Crude("C1"), Pims.Crude("c1"), Pims.Crude(""), Pims.Crude("")), Pims.Mode("BR2", Pims.Crude("C1")) });
            Assert.False(VALVARIAPimsDataChecker.ExistDuplicatedCrudeTags());

            // C1 appears twice within BR2, so the check reports a duplicate.
            AFAMPIMSServiceProxy.SetPimsAssays(new Assays { Pims.Mode("BR1", Pims.Crude("C2")), Pims.Mode("BR2", Pims.Crude("C1"), Pims.Crude("C2"), Pims.Crude("C1")) });
            Assert.True(VALVARIAPimsDataChecker.ExistDuplicatedCrudeTags());
        }

        [Fact]
        public void PropertyTagsRepeatedInACutAreReportedPerCut()
        {
            string message = "untouched";
            // With no assays loaded, the check returns false and leaves the message as it was.
            Assert.False(VALVARIAPimsDataChecker.ExistDuplicatedPropertyTags(ref message));
            Assert.Equal("untouched", message);

            AFAMPIMSServiceProxy.SetPimsAssays(new Assays
            {
                Pims.Mode("BR1",
                    Pims.Crude("AAA", Pims.Cut("X", Pims.P("ISPG", 1), Pims.P("ISPG", 2), Pims.P("IVT", 1), Pims.P("IVT", 2)), Pims.Cut("Y", Pims.P("ISPG", 1), Pims.P("ISUL", 1))),
                    Pims.Crude("BBB", Pims.Cut("X", Pims.P("ISUL", 1), Pims.P("ISUL", 2), Pims.P("ISUL", 3)))),
                Pims.Mode("BR2", Pims.Crude("CCC", Pims.Cut("Z", Pims.P("*IFVT", 1), Pims.P("*IFVT", 2))))
            });
            // Cut X is reported once, with ISPG from crude AAA and ISUL from crude BBB joined by a
            // comma.
            Assert.True(VALVARIAPimsDataChecker.ExistDuplicatedPropertyTags(ref message));
            Assert.Contains("Cut duplicate property error X ISPG,ISUL", message);
            // Cut Y, the IVT repeats and BR2's *IFVT repeats stay out of the message.
            Assert.DoesNotContain("error Y", message);
            Assert.DoesNotContain("IVT", message);
            Assert.DoesNotContain("BR2", message);

            AFAMPIMSServiceProxy.SetPimsAssays(new Assays { Pims.Mode("BR2", Pims.Crude("CCC", Pims.Cut("Z", Pims.P("FBP", 1), Pims.P("FBP", 2)))) });
            // Once assays are loaded, a clean result overwrites the message with an empty string,
            // unlike the no-assay case above.
            Assert.False(VALVARIAPimsDataChecker.ExistDuplicatedPropertyTags(ref message));
            Assert.Equal(string.Empty, message);
        }

        [Fact]
        public void MicroCutCodesAndPureComponentsMayNotRepeat()
        {
            var cutCrudes = new InMemoryCutCrudes();
            IValvariaCutCrudesCutInfo c3 = cutCrudes.CreateCutInfo("C3");
            c3.IsPureComponent = true;
            c3.PIMSCutDescription = "Propane";
            IValvariaCutCrudesCutInfo mc1 = cutCrudes.CreateCutInfo("MC1");
            mc1.PIMSCutDescription = "Butane cut";
            var page = new VALVARIACutInfoOfMicroCutViewModel(new EventAggregator()) { Parent = new BranchParent { CutCrudes = cutCrudes } };

            // Wraps the parameter in a result object, runs the command and returns what the page
            // wrote back.
            object Ask(string command, object parameter)
            {
                var result = new VALVARIACommandGeneralResult { Parameter = parameter };
                page.RunCommand(command, result);
                return result.Result;
            }

            Assert.Equal(true, Ask("HasDuplicateCutCode", "MC1"));
            Assert.Equal(false, Ask("HasDuplicateCutCode", "MC2"));
            // Pure components are compared by description. "Butane cut" belongs to MC1, which is
            // not pure, so it is no duplicate.
            Assert.Equal(true, Ask("HasDuplicatePureComponent", "Propane"));
            Assert.Equal(false, Ask("HasDuplicatePureComponent", "Butane cut"));
            // C3 was created before MC1, so MC1 comes next; MC1 is the last cut, so nothing
            // follows it.
            Assert.Same(mc1, Ask("GetNextCutInfo", c3));
            Assert.Null(Ask("GetNextCutInfo", mc1));
        }

        /// <summary>The micro-cut page with its rows reachable, as the grid edits them.</summary>
        private class MicroCutPage : VALVARIACutInfoOfMicroCutViewModel
        {
            public MicroCutPage() : base(new EventAggregator())
            {
            }

            /// <summary>
            /// Exposes the page's RawData so the test can add a row the way the grid does.
            /// </summary>
            public VALVARIADataCollection Rows => RawData;
        }

        [Fact]
        public void ACutWithNoPropertyMapEntryCanBeRenamed()
        {
            var cutCrudes = new InMemoryCutCrudes();
            IValvariaCutCrudesCutInfo mc1 = cutCrudes.CreateCutInfo("MC1");
            var branch = new BranchParent { CutCrudes = cutCrudes };
            // This child is a BranchParent as well, so any command it receives, other than the
            // cut-crudes one, has no effect.
            branch.Children.Add(new BranchParent { Type = "VALVARIARecutPropertyCutMapViewModel" });
            var page = new MicroCutPage { Parent = branch };
            // The row's tag points at mc1, and its single column holds the current cut code.
            var row = new VALVARIADataRecord { Tag = new VALVARIADataTag { CustomizedObject = mc1 } };
            row.DataColumns.Add("MC1");
            page.Rows.DataRecords.Add(row);

            // Setting the cell goes through the page and renames the cut object itself.
            row[0] = "MC9";

            Assert.Equal("MC9", mc1.PIMSCutCode);
            // The rename adds no property-cut map entry.
            Assert.Empty(cutCrudes.PropertyCutTableInfoDic);
        }
    }

    /// <summary>The finder reads the global container and the library configuration.</summary>
    [Collection("Library configuration")]
    public class PimsAssayFinderTests : IDisposable
    {
        /// <summary>
        /// Each instance gets its own temporary folder, which Dispose deletes with all its
        /// contents.
        /// </summary>
        private readonly string _folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;

        public void Dispose()
        {
            // The library configuration is static and shared by the collection, so it is cleared
            // after every test.
            VALVARIALibraryConfiguration.Libraries = null;
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void CrudesAreFoundInTheCaseOrCopiedFromTheirLibrary()
        {
            IUnityContainer container = HostStart.CreateContainer(_folder);
            VALVARIALibraryConfiguration.Libraries = new LibraryConfigs<LibraryConfig>();
            HostStart.LoadLibraries(container, Path.Combine(PlotAndDataGatherTests.SampleFolder(), "Libraries"));
            var document = container.Resolve<IValvariaDocument>();
            // The case model has a single child, the assays node whose children are checked below.
            IValvariaViewModel assaysNode = document.GetCurrentCaseModel().Children.Single();
            IValvariaCase valvariaCase = document.GetCurrentCase();
            IValvariaAssay inCase = valvariaCase.CreateAssay("Crude A");
            var finder = new VALVARIAPimsAssayFinder();

            // The assay is matched by name, whether the source is the current model or none; the
            // tag AAA plays no part.
            Assert.Same(inCase, finder.FindAssay("AAA", "Crude A", VALVARIAPimsAssayFinder.CurrentModelSource, null));
            Assert.Same(inCase, finder.FindAssay("AAA", "Crude A", VALVARIAPimsAssayFinder.None, null));
            // Name matching is case-sensitive, so "crude a" finds nothing.
            Assert.Null(finder.FindAssay("AAA", "crude a", VALVARIAPimsAssayFinder.CurrentModelSource, null));

            // The copy is added to the case, records its library in FromSource and gets a view
            // model under its uuid.
            IValvariaAssay copied = finder.FindAssay("ARL", "ARL", VALVARIAPimsAssayFinder.FromLibrarySource, "SampleCrudes");
            Assert.Same(copied, valvariaCase.FindAssay("ARL"));
            Assert.Equal("SampleCrudes", copied.Description.FromSource);
            Assert.Same(copied, document.GetAssayViewModelByUUID(copied.uuid).GetDataObject());

            // Finding it again replaces the copy in the case and in the navigation pane.
            finder.FindAssay("ARL", "ARL", VALVARIAPimsAssayFinder.FromLibrarySource, "SampleCrudes");
            // The second find replaces the copy: the case still holds two assays, in the same
            // order.
            Assert.Equal(new[] { "Crude A", "ARL" }, valvariaCase.Assays.Select(a => a.Name));
            Assert.Equal(valvariaCase.Assays, assaysNode.Children.Select(n => (IValvariaAssay)n.GetDataObject()));
            // The old copy's view model is gone once it has been replaced.
            Assert.Null(document.GetAssayViewModelByUUID(copied.uuid));

            Assert.Null(finder.FindAssay("ARL", "ARL", VALVARIAPimsAssayFinder.FromLibrarySource, "No such library"));
            // A name the library lacks returns null, and the case is left unchanged.
            Assert.Null(finder.FindAssay("AAA", "Crude A", VALVARIAPimsAssayFinder.FromLibrarySource, "SampleCrudes"));
            Assert.Equal(new[] { "Crude A", "ARL" }, valvariaCase.Assays.Select(a => a.Name));
        }
    }
}
