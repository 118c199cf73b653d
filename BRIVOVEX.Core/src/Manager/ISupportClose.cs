/*
 * Lets a type be asked to close, returning a bool.
 */
namespace BRIVOVEX.Core.Manager
{
  public interface ISupportClose
  {
    bool Close();
  }
}
