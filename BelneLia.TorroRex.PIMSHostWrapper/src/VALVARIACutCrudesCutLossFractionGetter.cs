using PSCAssayContract;
using System.Linq;
using Assays = PSCAssayContract.Assays;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
	/// <summary>
	/// Cut loss fraction getter.
	/// Notes: Only used for Cut Crudes wizard.
	/// </summary>
	public class VALVARIACutCrudesCutLossFractionGetter
	{
		/// <summary>
		/// Hidden default constructor.
		/// </summary>
		private VALVARIACutCrudesCutLossFractionGetter()
		{
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="assayBranchName">Name of assay branch.</param>
		/// <param name="pimsAssays">Assays in PIMS.</param>
		public VALVARIACutCrudesCutLossFractionGetter(string assayBranchName, Assays pimsAssays)
		{
			this.AssayBranchName = assayBranchName;
			this.PimsAssays = pimsAssays;
			this.CutLossFractionList = new VALVARIACutCrudesCutLossFractionList();
		}

		/// <summary>
		/// Gets the assay branch name.
		/// </summary>
		public string AssayBranchName { get; private set; }

		/// <summary>
		/// Gets the assays in PIMS.
		/// </summary>
		public Assays PimsAssays { get; private set; }

		/// <summary>
		/// Gets or sets the cut loss fraction list.
		/// </summary>
		private VALVARIACutCrudesCutLossFractionList CutLossFractionList { get; set; }

		/// <summary>
		/// Adds <see cref="VALVARIACutCrudesCutLossFraction"/> to the list.
		/// </summary>
		/// <param name="cutCode">Cut code.</param>
		/// <param name="lossFraction">Loss fraction value.</param>
		public void AddCutLossFraction(string cutCode, double lossFraction)
		{
			CutLossFractionList.AddCutLossFraction(cutCode, lossFraction);
		}

		/// <summary>
		/// Sets <see cref="VALVARIACutCrudesCutLossFraction"/> in the list.
		/// </summary>
		/// <param name="cutCode">Cut code.</param>
		/// <param name="lossFraction">Loss fraction value.</param>
		public void SetCutLossFraction(string cutCode, double lossFraction)
		{
			// This only updates an entry that is already cached. An unknown cut code is ignored,
			// so Get must have run first or Add must be used instead.
			CutLossFractionList.SetCutLossFraction(cutCode, lossFraction);
		}

		/// <summary>
		/// Gets the loss fraction value of cut code.
		/// </summary>
		/// <param name="cutCode">Cut code.</param>
		/// <returns></returns>
		public double? GetCutLossFraction(string cutCode)
		{
			// The values are cached per cut code, so only the first lookup reads the PIMS data and
			// later lookups return the cached or user-set value.
			double? lossFraction = CutLossFractionList.GetCutLossFraction(cutCode);
			if (lossFraction == null)
			{
				// Get the assay loss fraction value from PIMS and then add to the list.

				if (PimsAssays == null || string.IsNullOrEmpty(AssayBranchName))
					return null;

				// Find the assay branch with name = AssayBranchName.
				var assayBranch = PimsAssays.FirstOrDefault(x => x.Name == AssayBranchName);
				// Only the first crude of the branch is looked at; other crudes in the same branch
				// are ignored.
				if (assayBranch == null || assayBranch.Crudes == null || assayBranch.Crudes.Count() == 0)
					return null;

				// The assay branch only contains one crude.
				var crude = assayBranch.Crudes.First();

				// The crude contains Cuts.
				if (crude == null || crude.Cuts == null || crude.Cuts.Count() == 0)
					return null;

				// Find the cut with cut.Name = cutCode.
				var cut = crude.Cuts.FirstOrDefault(x => x.Name == cutCode);
				if (cut == null || cut.Properties == null || cut.Properties.Count() == 0)
					return null;

				// The first match among VBAL, WBAL and DBAL wins in the order the properties are
				// stored, not in the order listed here.
				var property = cut.Properties.FirstOrDefault(x => x.Name == "VBAL" ||
				x.Name == "WBAL" || x.Name == "DBAL");

				// The cut does not contain vbal, wbal or dbal property.
				if (property == null)
					return null;

				var lossFractionValue = property.Value;
				// A null result is never cached, so a cut with no loss property is searched again
				// on every call.
				CutLossFractionList.AddCutLossFraction(cutCode, lossFractionValue);
				return lossFractionValue;
			}
			return lossFraction;
		}
	}
}
