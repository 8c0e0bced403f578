using System;
using System.Collections.Generic;
using System.Linq;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;
using PSCAssayContract;
using Assays = PSCAssayContract.Assays;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
	/// <summary>
	/// Extensions for <see cref="IValvariaDocument" />.
	/// </summary>
	public static class VALVARIADocumentExtensions
	{
		/// <summary>
		/// Removes given assay <see cref="IValvariaViewModel" /> from the Assays node in currently active case.
		/// </summary>
		/// <param name="valvariaDocument">VALVARIA document.</param>
		/// <param name="uuids">UUIDs of assay view models to remove.</param>
		public static void RemoveAssayViewModels(this IValvariaDocument valvariaDocument, IEnumerable<Guid> uuids)
		{
			// Null arguments are ignored, so callers can pass a missing document or id list
			// without checking first.
			if (valvariaDocument == null || uuids == null)
				return;

			// Get the current case
			IValvariaViewModel currentCase = valvariaDocument.GetCurrentCaseModel();
			if (currentCase == null)
				return;

			// VALVARIA Assays node under the current case.
			var assaysNode = currentCase.Children.FirstOrDefault(x => x.Type == "VALVARIAAssaysViewModel");
			// The Assays node is found by its type string, so renaming that type would silently
			// make this method do nothing.
			if (assaysNode == null || assaysNode.Children == null)
				return;

			// Remove all given assays.
			foreach (var uuid in uuids)
			{
				// An id that does not resolve, or resolves to an assay not under this case's node,
				// is skipped instead of raising an error.
				var assayToRemove = valvariaDocument.GetAssayViewModelByUUID(uuid);
				if (assayToRemove != null && assaysNode.Children.Contains(assayToRemove))
					assaysNode.Children.Remove(assayToRemove);
			}
		}
		
		/// <summary>
		/// Updates the child status of the Assays Node if currently selected
		/// case is available else will perform no action
		/// </summary>
		/// <param name="valvariaDocument">VALVARIA document.</param>
		public static void UpdateAssaysSummaryNodeStatus(this IValvariaDocument valvariaDocument)
		{
			if (valvariaDocument == null)
				return;	
			// Get the current case.
			IValvariaViewModel currentCase = valvariaDocument.GetCurrentCaseModel();
			if (currentCase == null)
				return;

			// VALVARIA Assays node under the current case.
			var assaysNode = currentCase.Children.FirstOrDefault(x => x.Type == "VALVARIAAssaysViewModel");
			if (assaysNode == null)
				return;
			
			// Update the status of Assays Node
			// For this to call the Getter of Status
			assaysNode.RaiseStatusChanged();
		}
	}
}
