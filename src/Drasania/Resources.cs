namespace DrasaNia
{
  using System;

  /// <summary>
  /// Data store for Resources
  /// </summary>
  public class Resources
  {
    /// <summary>
    /// Plain public fields with no validation, so a count may be negative.
    /// </summary>
    public System.Int32 coins;
    public System.Int32 energy;
  }
}
