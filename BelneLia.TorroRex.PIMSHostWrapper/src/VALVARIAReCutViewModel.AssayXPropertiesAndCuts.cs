/*
 * Applies the user's cut and property selections to the PIMS crude contracts in
 * ActionUpdateAndAddPscCrudes, and reads single bulk crude values from an assay. The old selection
 * is rebuilt from the cuts of the first crude in CurrentMode, and the new one from the IsChecked
 * flags in CutCrudeObject.PropertyCutTableInfoDic. UpdateProperties adds newly checked properties
 * with an empty value, puts a "*" in front of unchecked and loss-cut properties instead of
 * deleting them, and then sets formula strings. UpdateCuts makes each crude's cut list match
 * CutCrudeObject.CutInfoList and writes IFVT values. Crudes are deactivated by putting "!" in
 * front of their names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Infrastructure;
using System.ComponentModel;
using Microsoft.Practices.Unity;
using PSCCase;
using BelneLia.TorroRex.Utility;
using System.Windows.Input;
using System.ServiceModel;
using BelneLia.TorroRex.PIMSHostWrapper.ReCut.Utilities;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
	/// <summary>
	/// Re-cut view model
	/// </summary>
	public partial class VALVARIAReCutViewModel : VALVARIABasicViewModel, INotifyPropertyChanged, IItemFilter, IValvariaRecutSaveFormat, IValvariaRecutGeneratePreviewResults, IValvariaPlotData, IValvariaPlotsForRecut, IValvariaPlotForTargetAssays, IValvariaSaveRecutMappingData
	{
		/// <summary>
		/// Uses one instance of the named property if only one exists, whatever its parameter; with
		/// several, it picks the one whose parameter string equals paramName. If none is found, it
		/// creates one. It reads the bulk value of that instance. A null or Disabled value leaves
		/// the result NaN. Without a unit dimension it returns the SI value, otherwise the value
		/// converted to unitval. Every result, NaN included, goes through BlockMinus32766.
		/// </summary>
		private double GetWholeCrudeProperty(IValvariaAssay assay, string propName, string paramName, string unitval)
		{
			double res = double.NaN;
			IValvariaPropertyInstance instance = null;
			var instanceCol = assay.MicroCuts.Properties.PropertyInstancesForProperty(propName);
			if (instanceCol != null && instanceCol.Count() > 0)
			{
				if (instanceCol.Count() == 1)
					instance = instanceCol.First();
				else
					instance = instanceCol.FirstOrDefault(x => x.Parameter != null && string.Equals(x.Parameter.StringValue, paramName));
			}

			if (instance == null)
			{
				instance = assay.MicroCuts.Properties.CreatePropertyInstance(propName);
				// The parameter is set only for EnumString parameter types and only when paramName
				// is non-empty; otherwise the new instance keeps its default parameter.
				if (!string.IsNullOrEmpty(paramName) && instance.Property.ParameterType == ValvariaValueType.EnumString)
					instance.Parameter.StringValue = paramName; 
			}

			var val = assay.BulkProperty(instance);
			if (val != null && val.VType != ValvariaValueType.Disabled)
			{
				if (instance.UnitDimension == null)
					res = val.ValueSI;
				else
				{
					var uv = VALVARIAUtility.GetUnitValueFromUnitDimensionNameAndUnitValueName(_valvariaUnitTable, instance.UnitDimensionName, unitval);
					res = val.GetValueInUnits(uv);
				}
			}

			res = ReCutUtilities.BlockMinus32766(res);
			return res;
		}

		#region Crude Operations

		/// <summary>
		/// First renames every crude in _crudeTagList and clears that list, then renames the crudes
		/// named in ActionDeactiveCrudeTags. A crude renamed in the first step now starts with "!",
		/// so it no longer matches a plain tag in the second step unless that list holds the
		/// prefixed name.
		/// </summary>
		private void RemoveCrudeToAssayX()
		{
			if (CurrentMode == null || CurrentMode.Crudes == null || CurrentMode.Crudes.Count() == 0)
				return;

			// Runs before the ActionDeactiveCrudeTags check, so _crudeTagList is cleared even when
			// there are no action tags.
			DeactiveCrudeToAssayX();

			if (ActionDeactiveCrudeTags == null || ActionDeactiveCrudeTags.Count() == 0)
				return;

			CurrentMode.Crudes.ToList().ForEach(crude => {
				if (ActionDeactiveCrudeTags.Contains(crude.Name))
					crude.Name = "!" + crude.Name;
			});
		}
		/// <summary>
		/// Does not check CurrentMode or its Crudes for null; RemoveCrudeToAssayX checks them
		/// before calling. Renaming changes the crude objects themselves, so the ToList copy only
		/// guards the loop.
		/// </summary>
		private void DeactiveCrudeToAssayX()
		{
			CurrentMode.Crudes.ToList().ForEach(crude => {
				if (_crudeTagList.Contains(crude.Name))
					crude.Name = "!" + crude.Name;
			});
			_crudeTagList.Clear();
		}
		#endregion

		#region Update Trimmed Model

		/// <summary>
		/// The add steps run before the marking steps, and SetFormulaSign runs last, so the formula
		/// strings also reach properties added in this same pass.
		/// </summary>
		private void UpdateProperties()
		{
			AddMissingProperties();

			AddProperties();
			MarkRemovedProperties();

			MarkPropertiesForLossCut();
			SetFormulaSign();
		}
		/// <summary>
		/// For each cut named in the new check state, adds every checked property the cut lacks,
		/// using the PIMS tag, its description and the PIMS empty value. Example: check state {C1:
		/// {A: true, B: false}} and cut C1 with no properties gives C1 one new property A.
		/// </summary>
		private void AddMissingProperties()
		{
			var tagIsCheckedDic = GetNewCutPropIsCheckDic();
			if (tagIsCheckedDic == null || tagIsCheckedDic.Count == 0)
				return;

			if (ActionUpdateAndAddPscCrudes == null || ActionUpdateAndAddPscCrudes.Count() == 0)
				return;

			// A crude with no cut list is skipped, and the loop goes on with the crudes after it.
			foreach (var crude in ActionUpdateAndAddPscCrudes)
			{
				if (crude.Cuts == null)
					continue;
				foreach (var cut in crude.Cuts)
				{
					if (!tagIsCheckedDic.ContainsKey(cut.Name))
						continue;
					
					// The property list is created before the cut's check entries are tested, so a
					// cut known to the check state always ends up with a non-null list.
					if (cut.Properties == null)
						cut.Properties = new List<PSCAssayContract.Property>();

					var cutPropIsCheckDic = tagIsCheckedDic[cut.Name];
					if (cutPropIsCheckDic == null || cutPropIsCheckDic.Count == 0)
						continue;

					foreach (var kv in cutPropIsCheckDic)
					{
						string valvariaPropertyTag = kv.Key;
						var pimsPropertyTag = ReCutUtilities.GetPimsPropertyTagFromValvariaPropertyTag(valvariaPropertyTag);
						if (kv.Value && cut.FindProp(pimsPropertyTag) == null)
						{
							var tmpProp = new PSCAssayContract.Property()
							{
								Name = pimsPropertyTag,
								Description = FindPropertyDescriptionByTag(valvariaPropertyTag),
								Value = VALVARIAPreDefineValue.PimsEmptyValue,
							};
							cut.AddProperty(tmpProp);
						}
					}

				}
			}
		}
		/// <summary>
		/// Adds one property for each tag in _addedCutProps under the cut's name, and flags the
		/// matching PropInfoList entry IsFromPIMS. The lookup compares PIMSPropertyCode with the
		/// tag before it is mapped to its PIMS form.
		/// </summary>
		private void AddProperties()
		{
			if (ActionUpdateAndAddPscCrudes == null || ActionUpdateAndAddPscCrudes.Count() == 0)
				return;

			var addedCutPropTagsDic = _addedCutProps;
			if (addedCutPropTagsDic == null || addedCutPropTagsDic.Count == 0)
				return;

			IValvariaPIMSTables pimsTable = null;
			// Resolves the current case on each call. When it has no PIMS tables, the IsFromPIMS
			// flagging is skipped but the properties are still added.
			var currentCase = UnityContainer.Resolve<IValvariaDocument>().GetCurrentCase();
			pimsTable = currentCase.PIMSTables;

			ActionUpdateAndAddPscCrudes.ToList().ForEach(crude =>
			{
				if (crude.Cuts == null)
					return;

				crude.Cuts.ToList().ForEach(cut =>
				{
					if (cut.Properties == null)
						cut.Properties = new List<PSCAssayContract.Property>();

					if (!addedCutPropTagsDic.ContainsKey(cut.Name))
						return;

					addedCutPropTagsDic[cut.Name].ToList().ForEach(propTag =>
					{
						var pimspropertyTag = ReCutUtilities.GetPimsPropertyTagFromValvariaPropertyTag(propTag);

						var newProp = new PSCAssayContract.Property()
						{
							Name = pimspropertyTag,
							Description = FindPropertyDescriptionByTag(propTag),
							Value = VALVARIAPreDefineValue.PimsEmptyValue,
							StringValue = string.Empty
						};

						if (pimsTable != null && pimsTable.PropInfoList != null)
						{
							var propInfo = pimsTable.PropInfoList.FirstOrDefault(x => x.PIMSPropertyCode == propTag);
							if (propInfo != null && propInfo.IsFromPIMS == false)
							{
								propInfo.IsFromPIMS = true;
							}
						}

						VALVARIAPimsHostWrapperUtility.AddPropertyToCut(cut, newProp);
					});
				});
			});
		}
		/// <summary>
		/// Lists, for each cut, the properties that are checked now but were not present before.
		/// Cuts missing from the old state are skipped. Example: old {C1: {A}} and new {C1: {A:
		/// true, B: true}, C2: {D: true}} give {C1: [B]}. Returns null when either state is null.
		/// </summary>
		private Dictionary<string, List<string>> GetAddedCutPropTagsDic()
		{
			var addedCutPropTagsDic = new Dictionary<string, List<string>>();

			var oldCutPropIsCheckedDic = GetOldCutPropIsCheckedDic();
			var newCutPropIsCheckDic = GetNewCutPropIsCheckDic();
			if (oldCutPropIsCheckedDic == null || newCutPropIsCheckDic == null)
				return null;

			foreach (var kv in newCutPropIsCheckDic)
			{
				var cutTag = kv.Key;
				var newCutPropIsCheckedDic = kv.Value;

				if (!oldCutPropIsCheckedDic.ContainsKey(cutTag))
					continue;

				var oldCutPropIstCheckedDic = oldCutPropIsCheckedDic[cutTag];

				foreach (var kv2 in newCutPropIsCheckedDic)
				{
					var valvariaPropTagNew = kv2.Key;

					if (!kv2.Value)
						continue;

					// Old entries are only ever true, since GetOldCutPropIsCheckedDic stores only
					// present properties, so any old entry means the property already existed.
					if (oldCutPropIstCheckedDic.ContainsKey(valvariaPropTagNew) && oldCutPropIstCheckedDic[valvariaPropTagNew])
						continue;

					if (!addedCutPropTagsDic.ContainsKey(cutTag))
						addedCutPropTagsDic.Add(cutTag, new List<string>());

					if (!addedCutPropTagsDic[cutTag].Contains(valvariaPropTagNew))
					{
						addedCutPropTagsDic[cutTag].Add(valvariaPropTagNew);
					}
				}
			}
			return addedCutPropTagsDic;
		}

		/// <summary>
		/// Marks properties rather than removing them: a "*" goes in front of each property whose
		/// mapped tag is listed for its cut in _removedCutProps. A name that already starts with
		/// "*" is left as is, so repeated calls do not stack prefixes.
		/// </summary>
		public void MarkRemovedProperties()
		{
			if (ActionUpdateAndAddPscCrudes == null || ActionUpdateAndAddPscCrudes.Count() == 0)
				return;

			var removedCutPropTagsDic = _removedCutProps;
			if (removedCutPropTagsDic == null || removedCutPropTagsDic.Count == 0)
				return;

			ActionUpdateAndAddPscCrudes.ToList().ForEach(crude => {
				if (crude.Cuts == null)
					return;
				crude.Cuts.ToList().ForEach(
					cut => {
						string cutTag = cut.Name;
						if (!removedCutPropTagsDic.ContainsKey(cutTag))
							return;

						if (removedCutPropTagsDic[cutTag] == null)
							return;

						if (cut.Properties == null)
							return;

					cut.Properties.ToList().ForEach(
							property => {
								string valvariaPropertyTag = ReCutUtilities.GetValvariaPropertyTagFromPimsPropertyTag(property.Name);
								if (removedCutPropTagsDic[cutTag].Contains(valvariaPropertyTag))
								{
									if(!property.Name.StartsWith("*"))
										property.Name = "*" + property.Name;
								}
					});
				});
			});
		}

		/// <summary>
		/// If a cut is missing from the new state, all its old properties count as removed.
		/// Otherwise only properties explicitly unchecked in the new state count. Example: old {C1:
		/// {A, B}, C2: {D}} and new {C1: {A: false}} give {C1: [A], C2: [D]}. B is kept because the
		/// new state has no entry for it.
		/// </summary>
		private Dictionary<string, List<string>> GetRemovedCutPropTagsDic()
		{
			var removedCutPropTagsDic = new Dictionary<string, List<string>>();

			var oldCutPropIsCheckedDic = GetOldCutPropIsCheckedDic();
			var newCutPropIsCheckDic = GetNewCutPropIsCheckDic();
			if (oldCutPropIsCheckedDic == null || newCutPropIsCheckDic == null)
				return null;

			foreach (var kv in oldCutPropIsCheckedDic)
			{
				var cutTag = kv.Key;
				var oldCutPropIsCheckedSubDic = kv.Value;

				if (!newCutPropIsCheckDic.ContainsKey(cutTag))
				{
					oldCutPropIsCheckedSubDic.Keys.ToList().ForEach(propTag =>
					{
						AddRemovedCutProp(removedCutPropTagsDic, cutTag, propTag);
					});
					continue;
				}

				var newCutPropIsCheckedDic = newCutPropIsCheckDic[cutTag];

				foreach (var kv2 in oldCutPropIsCheckedSubDic)
				{
					var propTagOld = kv2.Key;

					if (!kv2.Value) //Not checked
						continue;

					if (newCutPropIsCheckedDic.ContainsKey(propTagOld) && !newCutPropIsCheckedDic[propTagOld]) //Unchecked
					{
						AddRemovedCutProp(removedCutPropTagsDic, cutTag, propTagOld);
					}
				}
			}
			return removedCutPropTagsDic;
		}
		/// <summary>
		/// Builds the old state from the first crude of CurrentMode only, and records every
		/// property it has as checked. Cuts with no CutInfo entry and non-distillation cuts are
		/// skipped. A cut without properties gets an empty entry. A repeated cut name makes
		/// Dictionary.Add throw.
		/// </summary>
		private Dictionary<string, Dictionary<string, bool>> GetOldCutPropIsCheckedDic()
		{
			if (CurrentMode == null || CurrentMode.Crudes == null || CurrentMode.Crudes.Count() == 0)
				return null;
			if (CutCrudeObject == null || CutCrudeObject.CutInfoList == null)
				return null;

			var resDic = new Dictionary<string, Dictionary<string, bool>>();
			var microCrudes = CurrentMode.Crudes.First();
			if (microCrudes.Cuts == null)
				return null;

			foreach (var cut in microCrudes.Cuts)
			{
				var cutInfo = CutCrudeObject.CutInfoList.FirstOrDefault(x => x.PIMSCutCode == cut.Name);
				if (cutInfo == null)
					continue;
				if (cutInfo.IsNonDistillationCut)
					continue;

				resDic.Add(cut.Name, new Dictionary<string, bool>());
				if (cut.Properties == null)
					continue;

				foreach (var p in cut.Properties)
				{
					var valvariaPropTag = ReCutUtilities.GetValvariaPropertyTagFromPimsPropertyTag(p.Name);
					if (!resDic[cut.Name].ContainsKey(valvariaPropTag))
						resDic[cut.Name].Add(valvariaPropTag, true);
				}
			}

			return resDic;
		}
		/// <summary>
		/// Copies the IsChecked flag of each cut and property from PropertyCutTableInfoDic. Returns
		/// null when that table is missing, which makes AddMissingProperties return early and both
		/// diff builders return null.
		/// </summary>
		private Dictionary<string, Dictionary<string, bool>> GetNewCutPropIsCheckDic()
		{
			Dictionary<string, Dictionary<string, bool>> resDic = new Dictionary<string, Dictionary<string, bool>>();

			if (CutCrudeObject == null || CutCrudeObject.PropertyCutTableInfoDic == null)
				return null;

			foreach (var kvCut in CutCrudeObject.PropertyCutTableInfoDic)
			{
				var cutTag = kvCut.Key;
				resDic.Add(cutTag, new Dictionary<string, bool>());

				foreach (var kvProp in kvCut.Value)
				{
					var propTag = kvProp.Key;
					var IsChecked = kvProp.Value.IsChecked;
					if (!resDic[cutTag].ContainsKey(propTag))
						resDic[cutTag].Add(propTag, IsChecked);
				}
			}

			return resDic;
		}
		/// <summary>
		/// Creates a cut's list on first use and keeps each property tag in it once. A null
		/// dictionary is ignored.
		/// </summary>
		private static void AddRemovedCutProp(Dictionary<string, List<string>> removedCutPropTagsDic, string cutTag, string propTag)
		{
			if (removedCutPropTagsDic == null)
				return;

			if (!removedCutPropTagsDic.ContainsKey(cutTag))
				removedCutPropTagsDic.Add(cutTag, new List<string>());

			if (!removedCutPropTagsDic[cutTag].Contains(propTag))
				removedCutPropTagsDic[cutTag].Add(propTag);
		}
		/// <summary>
		/// Only the first loss cut found in each crude is handled. Every property on it except the
		/// balance codes in BalPropCodes gets a "*" prefix.
		/// </summary>
		private void MarkPropertiesForLossCut()
		{
			if (ActionUpdateAndAddPscCrudes == null || ActionUpdateAndAddPscCrudes.Count() == 0)
				return;
			foreach (var crude in ActionUpdateAndAddPscCrudes)
			{
				// As in AddMissingProperties, a crude without cuts, a loss cut or loss-cut
				// properties is skipped, and the remaining crudes are still processed.
				if (crude.Cuts == null)
					continue;

				var lossCut = crude.Cuts.FirstOrDefault(x=>PimsRecutHelper.IsLossCut(x.Name, CutCrudeObject));
				if (lossCut == null)
					continue;

				if (lossCut.Properties == null)
					continue;
				foreach (var p in lossCut.Properties)
				{
					if (!VALVARIAPimsPropertyMapSupport.BalPropCodes.Contains(p.Name) && !p.Name.StartsWith("*"))
						p.Name = "*" + p.Name;
				}
			}
		}
		/// <summary>
		/// Applies only to distillation cuts that have CutInfo. A formula-preserved property gets
		/// ExcelFormulaSigh; otherwise a property bound to an Assay Manager instance gets an empty
		/// string. Other properties keep their StringValue. CutCrudeObject is not null-checked
		/// here.
		/// </summary>
		private void SetFormulaSign()
		{
			if (ActionUpdateAndAddPscCrudes == null || ActionUpdateAndAddPscCrudes.Count() == 0)
				return;

			ActionUpdateAndAddPscCrudes.ToList().ForEach(crude =>
			{
				if (crude.Cuts == null)
					return;

				crude.Cuts.ToList().ForEach(cut => {
					var cutInfo = CutCrudeObject.FindCutInfo(cut.Name);
					if (cutInfo == null || cutInfo.IsNonDistillationCut)
						return;

					if (cut.Properties == null)
						return;

					cut.Properties.ToList().ForEach(property =>
					{
						var propCode = ReCutUtilities.GetValvariaPropertyTagFromPimsPropertyTag(property.Name);
						var propInfo = FindPropInfo(propCode);
						if (propInfo == null)
							return;

						if (propInfo.IsFormulaPreserved)
						{
							property.StringValue = ExcelFormulaSigh;
							return;
						}
						if(propInfo.AssayManagerPropInstance != null)
						{
							property.StringValue = string.Empty;
							return;
						}
					});
				});
			});
		}
		/// <summary>
		/// Returns null when there is no PIMS table or property list. Callers pass the mapped tag,
		/// which is compared with PIMSPropertyCode.
		/// </summary>
		private IValvariaCutCrudesPropertyInfo FindPropInfo(string propCode)
		{
			if (PimsTable == null || PimsTable.PropInfoList == null)
				return null;

			return PimsTable.PropInfoList.FirstOrDefault(x => x.PIMSPropertyCode == propCode);
		}

		/// <summary>
		/// The cut list is rebuilt first, so the IFVT and description steps work on the final set
		/// of cuts.
		/// </summary>
		private void UpdateCuts()
		{
			UpdateCutsNumber();
			UpdateIFVTNode();
			UpdateCutDescription();
		}
		/// <summary>
		/// Keeps existing cuts that CutInfoList knows, in their current order, and drops the rest.
		/// Then it appends an empty new cut for each CutInfoList code still missing. Example: cuts
		/// [A, Z] and CutInfoList [A, B] give [A, B], where Z is dropped and B has no properties.
		/// </summary>
		private void UpdateCutsNumber()
		{
			if (ActionUpdateAndAddPscCrudes == null || ActionUpdateAndAddPscCrudes.Count() == 0)
				return;
			if (CutCrudeObject == null || CutCrudeObject.CutInfoList == null)
				return;

			ActionUpdateAndAddPscCrudes.ToList().ForEach(crude =>
			{
				if (crude.Cuts == null)
					crude.Cuts = new List<PSCAssayContract.Cut>();

				List<PSCAssayContract.Cut> newCuts = new List<PSCAssayContract.Cut>();
				foreach (var cut in crude.Cuts)
				{
					string cutTag = cut.Name;
					var cutInfo = CutCrudeObject.CutInfoList.FirstOrDefault(x => x.PIMSCutCode == cutTag);
					if (cutInfo == null)
						continue;
					newCuts.Add(cut);
				}

				foreach (var cutInfo in CutCrudeObject.CutInfoList)
				{
					if (crude.Cuts.FirstOrDefault(c => string.Equals(c.Name, cutInfo.PIMSCutCode)) == null)
					{
						newCuts.Add(new PSCAssayContract.Cut() { Name = cutInfo.PIMSCutCode });
					}
				}
				crude.Cuts = newCuts;
			});
		}

		/// <summary>
		/// Adds an IFVT node to each distillation cut that is not a loss stream and sets its value.
		/// Pure components get the boiling point looked up from the cut description in CutUnit's
		/// unit. Other cuts get their NewFBP.
		/// </summary>
		private void UpdateIFVTNode()
		{
			if (ActionUpdateAndAddPscCrudes == null || ActionUpdateAndAddPscCrudes.Count() == 0)
				return;
			if (CutCrudeObject == null || CutCrudeObject.CutInfoList == null)
				return;

			ActionUpdateAndAddPscCrudes.ToList().ForEach(crude =>
			{
				if (crude.Cuts == null)
					return;
				crude.Cuts.ToList().ForEach(
					cut =>
					{
						string cutTag = cut.Name;
						var cutInfo = CutCrudeObject.CutInfoList.FirstOrDefault(x => x.PIMSCutCode == cutTag);
						if (cutInfo == null)
							return;
						if (cutInfo.IsNonDistillationCut)
							return;
						if (cutInfo.IsLossStream)
							return;

						AddIFVTNode(cut);

						if (cutInfo.IsPureComponent)
						{
							var pureComponentName = cutInfo.PIMSCutDescription;
							var unit = CutUnit.Unit;
							var ifvt = VALVARIAPimsHostWrapperUtility.GetPureComponentBoilingPoint(UnityContainer, pureComponentName, unit);
							SetIFVTValue(cut, ifvt, unit);
						}
						else if (cutInfo.IsLossStream)
						{
							SetIFVTValue(cut, VALVARIAPreDefineValue.PimsEmptyValue, null);
						}
						else if (!cutInfo.IsNonDistillationCut)
						{
							// A NewFBP equal to VALVARIAPreDefineValue.FBP means the value is
							// computed from the crude by GetNewFBP instead.
							double ifvt = cutInfo.NewFBP;
							if (ifvt == VALVARIAPreDefineValue.FBP)
								ifvt = GetNewFBP(crude);
							var unit = CutUnit.Unit;
							SetIFVTValue(cut, ifvt, unit);
						}

					});
			});
		}
		#endregion
	}
}
