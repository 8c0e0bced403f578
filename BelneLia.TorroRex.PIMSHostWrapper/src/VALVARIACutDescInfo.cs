using System;
using BelneLia.TorroRex.Infrastructure;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
  /// <summary>
  /// This class represents the VALVARIACutDescInfo
  /// </summary>
  public class VALVARIACutDescInfo
  {
    /// <summary>
    /// Gets or Sets the CutName
    /// </summary>
    public String CutName { get; set; }
    /// <summary>
    /// Gets or Sets IsHypo
    /// </summary>
    public Boolean IsHypo { get; set; }
    /// <summary>
    /// Gets or Sets LowerTemperature
    /// </summary>
    public Double LowerTemperature { get; set; }
    /// <summary>
    /// Gets or Sets UpperTemperature
    /// </summary>
    public Double UpperTemperature { get; set; }
    /// <summary>
    /// Gets or Sets Unit
    /// </summary>
    public String Unit { get; set; }
    /// <summary>
    /// Gets or Sets ComponentName
    /// </summary>
    public String ComponentName { get; set; }
    /// <summary>
    /// Gets or Sets ValvariaCutDesc
    /// </summary>
    public IValvariaCutDescription ValvariaCutDesc { get; set; }
  }
}
