using BelneLia.TorroRex.Infrastructure;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
  /// <summary>
  /// This class represents the row info where Property name is the main key
  /// </summary>
  public class VALVARIAPropInsInfo
  {
    /// <summary>
    /// Gets or Sets PropertyName
    /// </summary>
    public string PropertyName { get; set; }
    /// <summary>
    /// Gets or Sets PropertyUnit
    /// </summary>
    public string PropertyUnit { get; set; }
    /// <summary>
    /// Gets or Sets ParameterValue
    /// </summary>
    public string ParameterValue { get; set; }
    /// <summary>
    /// Gets or Sets ParameterUnit
    /// </summary>
    public string ParameterUnit { get; set; }
    /// <summary>
    /// Gets or Sets PimsTag
    /// </summary>
    public string PimsTag { get; set; }
    /// <summary>
    /// Gets or Sets Method
    /// </summary>
    public string Method { get; set; }
    /// <summary>
    /// Gets or Sets ValvariaPropIns
    /// </summary>
    public IValvariaPropertyInstance ValvariaPropIns { get; set; }
    /// <summary>
    /// Gets or Sets the IsCurrentForComponent
    /// </summary>
    public bool IsCurrentForComponent { get; set; }
  }
}
