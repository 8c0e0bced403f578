using System.Collections.Generic;
using System.Linq;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
	/// <summary>
	/// Cut loss fraction list.
	/// Notes: Only used for Cut Crudes wizard.
	/// </summary>
	public class VALVARIACutCrudesCutLossFractionList
	{
		/// <summary>
		/// Gets the cut loss fraction list.
		/// </summary>
		private List<VALVARIACutCrudesCutLossFraction> CutLossFractions { get; set; }

		/// <summary>
		/// Constructor.
		/// </summary>
		public VALVARIACutCrudesCutLossFractionList()
		{
			this.CutLossFractions = new List<VALVARIACutCrudesCutLossFraction>();
		}

		/// <summary>
		/// Finds the <see cref="VALVARIACutCrudesCutLossFraction"/> with cut code.
		/// </summary>
		/// <param name="cutCode">Cut code.</param>
		/// <returns></returns>
		public VALVARIACutCrudesCutLossFraction Find(string cutCode)
		{
			// Entries are matched by exact, case-sensitive code. This is a linear search, which is
			// fine for the small number of cuts handled here.
			return this.CutLossFractions.FirstOrDefault(x => x.CutCode == cutCode);
		}

		/// <summary>
		/// Adds <see cref="VALVARIACutCrudesCutLossFraction"/> to the list.
		/// </summary>
		/// <param name="cutCode">Cut code.</param>
		/// <param name="lossFraction">Loss fraction.</param>
		public void AddCutLossFraction(string cutCode, double lossFraction)
		{
			// Adding acts as an upsert, so each cut code keeps at most one entry.
			var cutLossFraction = this.Find(cutCode);
			if (cutLossFraction == null)
			{
				cutLossFraction = new VALVARIACutCrudesCutLossFraction(cutCode, lossFraction);
				this.CutLossFractions.Add(cutLossFraction);
			}
			else
			{
				cutLossFraction.LossFraction = lossFraction;
			}
		}

		/// <summary>
		/// Sets <see cref="VALVARIACutCrudesCutLossFraction"/> to the list.
		/// </summary>
		/// <param name="cutCode">Cut code.</param>
		/// <param name="lossFraction">Loss fraction.</param>
		public void SetCutLossFraction(string cutCode, double lossFraction)
		{
			// Setting never creates an entry, unlike AddCutLossFraction.
			var cutLossFraction = this.Find(cutCode);
			if (cutLossFraction == null)
				return;

			cutLossFraction.LossFraction = lossFraction;
		}

		/// <summary>
		/// Gets the loss fraction value with cut code.
		/// </summary>
		/// <param name="cutCode">Cut code.</param>
		/// <returns></returns>
		public double? GetCutLossFraction(string cutCode)
		{
			var cutLossFraction = this.Find(cutCode);
			if (cutLossFraction == null)
				return null;

			return cutLossFraction.LossFraction;
		}
	}
}
