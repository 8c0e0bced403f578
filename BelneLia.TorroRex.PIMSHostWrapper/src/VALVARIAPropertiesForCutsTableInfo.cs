using System.Collections.Generic;


namespace BelneLia.TorroRex.PIMSHostWrapper
{
  /// <summary>
  /// This class represents the info for properties for Cut table
  /// </summary>
  public class VALVARIAPropertiesForCutsTableInfo
  {
    #region Private Memebers

    /// <summary>
    /// Keeps a full grid: every cut key in _cutPropertyValues has an entry for every property in
    /// _propertyInfos, null until set.
    /// </summary>
    private List<VALVARIACutDescInfo> _cutInfos = new List<VALVARIACutDescInfo>();
    private List<VALVARIAPropInsInfo> _propertyInfos = new List<VALVARIAPropInsInfo>();
    /// <summary>
    /// Keys compare by reference because neither info class overrides Equals, so two infos with the
    /// same name are separate entries.
    /// </summary>
    private Dictionary<VALVARIACutDescInfo, Dictionary<VALVARIAPropInsInfo, double?>> _cutPropertyValues =
      new Dictionary<VALVARIACutDescInfo, Dictionary<VALVARIAPropInsInfo, double?>>();
    #endregion


    /// <summary>
    /// Gets the column infos
    /// </summary>
    public IEnumerable<VALVARIACutDescInfo> CutInfos { get { return this._cutInfos; } }
    /// <summary>
    /// Gets row infos
    /// </summary>
    public IEnumerable<VALVARIAPropInsInfo> PropertyInfos { get { return this._propertyInfos; } }
    /// <summary>
    /// Gets cut property value
    /// </summary>
    /// <param name="cutInfo">The VALVARIA column info object</param>
    /// <param name="propInfo">The VALVARIA row info object</param>
    /// <returns>Cut property value</returns>
    public double? this[VALVARIACutDescInfo cutInfo, VALVARIAPropInsInfo propInfo]
    {
      // Returns null both for an unset cell and for an unknown cut or property.
      get
      {
        if (this._cutPropertyValues.ContainsKey(cutInfo) &&
            this._cutPropertyValues[cutInfo].ContainsKey(propInfo))
          return this._cutPropertyValues[cutInfo][propInfo];
        return null;
      }
    }
    /// <summary>
    /// Add  VALVARIA column info
    /// </summary>
    /// <param name="cutInfo">The VALVARIA cut info</param>
    public void AddCutDescInfo(VALVARIACutDescInfo cutInfo)
    {
      // Duplicates are ignored. A new cut gets a null cell for every existing property. A null cut
      // is added to the list but gets no row of values.
      if (!this._cutInfos.Contains(cutInfo))
      {
        this._cutInfos.Add(cutInfo);
        UpdateCutPropertyValuesOnAdd(cutInfo);
      }
    }
    /// <summary>
    /// Add VALVARIA property row info
    /// </summary>
    /// <param name="propInfo">The property row info</param>
    public void AddPropInsInfo(VALVARIAPropInsInfo propInfo)
    {
      // A new property adds a null cell to every existing cut.
      if (!this._propertyInfos.Contains(propInfo))
      {
        this._propertyInfos.Add(propInfo);
        UpdateCutPropertyValuesOnAdd(propInfo);
      }
    }
    /// <summary>
    /// Performs the action when objects added
    /// </summary>
    /// <param name="item">The object like VALVARIACutDescInfo or VALVARIAPropInsInfo</param>
    private void UpdateCutPropertyValuesOnAdd(object item)
    {
      if (item == null)
        return;
      if (item is VALVARIACutDescInfo)
      {
        VALVARIACutDescInfo colInfo = item as VALVARIACutDescInfo;
        if (!this._cutPropertyValues.ContainsKey(colInfo))
        {
          this._cutPropertyValues.Add(colInfo, new Dictionary<VALVARIAPropInsInfo, double?>());
          // The new cut is filled from _propertyInfos, so it covers every property added so far.
          foreach (VALVARIAPropInsInfo rowInfo in this._propertyInfos)
            this._cutPropertyValues[colInfo].Add(rowInfo, null);
        }
      }
      else if (item is VALVARIAPropInsInfo)
      {
        VALVARIAPropInsInfo rowInfo = item as VALVARIAPropInsInfo;
        // Only the inner dictionaries change, not the outer one, so enumerating the outer
        // dictionary while adding stays valid.
        foreach (var colInfoKvPair in this._cutPropertyValues)
        {
          if (!colInfoKvPair.Value.ContainsKey(rowInfo))
            colInfoKvPair.Value.Add(rowInfo, null);
        }
      }
    }
    /// <summary>
    /// Remove column
    /// </summary>
    /// <param name="cutInfo">The VALVARIA column info</param>
    public void RemoveCutInfo(VALVARIACutDescInfo cutInfo)
    {
      if (this._cutInfos.Contains(cutInfo))
      {
        this._cutInfos.Remove(cutInfo);
        UpdateCutPropertyValuesOnRemove(cutInfo);
      }
    }
    /// <summary>
    /// Remove the row
    /// </summary>
    /// <param name="propInfo">VALVARIA row info</param>
    public void RemovePropInsInfo(VALVARIAPropInsInfo propInfo)
    {
      if (this._propertyInfos.Contains(propInfo))
      {
        this._propertyInfos.Remove(propInfo);
        UpdateCutPropertyValuesOnRemove(propInfo);
      }
    }
    /// <summary>
    /// To Update the cut properties on remove op
    /// </summary>
    /// <param name="item">The VALVARIACutDescInfo or VALVARIAPropInsInfo</param>
    private void UpdateCutPropertyValuesOnRemove(object item)
    {
      if (item == null)
        return;
      if (item is VALVARIACutDescInfo)
      {
        VALVARIACutDescInfo colInfo = item as VALVARIACutDescInfo;
        if (this._cutPropertyValues.ContainsKey(colInfo))
        {
          // Removing the cut drops all of its values.
          this._cutPropertyValues.Remove(colInfo);          
        }
      }
      else if (item is VALVARIAPropInsInfo)
      {
        VALVARIAPropInsInfo rowInfo = item as VALVARIAPropInsInfo;
        // Only the inner dictionaries change, so enumerating the outer dictionary stays valid here
        // too.
        foreach (var colInfoKvPair in this._cutPropertyValues)
        {
          if (colInfoKvPair.Value.ContainsKey(rowInfo))
            colInfoKvPair.Value.Remove(rowInfo);
        }
      }
    }
    /// <summary>
    /// To Set property values
    /// </summary>
    /// <param name="cutInfo">The VALVARIACutDescInfo</param>
    /// <param name="propInfo">The object of VALVARIAPropInsInfo</param>
    public void SetCutPropValue(VALVARIACutDescInfo cutInfo, VALVARIAPropInsInfo propInfo, double value)
    {
      // An unknown cut or property is ignored silently, so only cells created by the Add methods
      // can hold values. A null cutInfo throws from ContainsKey.
      if (this._cutPropertyValues.ContainsKey(cutInfo) &&
            this._cutPropertyValues[cutInfo].ContainsKey(propInfo))
        this._cutPropertyValues[cutInfo][propInfo] = value;
    }

  }
}
