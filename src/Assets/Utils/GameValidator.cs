/*
 * Forwards initialization and shutdown to ExpressionNodes.LOPiTZStoR with codes 9 and 10.
 */
using App.Expressions;

namespace Assets.Utils
{
  public static class GameValidator
  {
    public static bool Initialize( out string error, out bool terminate )
    {
      object[] args = new object[2];
      args[0] = null;
      args[1] = false;
      object[] results = ExpressionNodes.LOPiTZStoR( 9, args, null );
      // Results hold the return value at index 0 and the two out values at 1 and 2.
      error = (string)results[1];
      terminate = (bool)results[2];
      return (bool)results[0];
    }

    public static void Shutdown()
    {
      object[] args = new object[0];
      ExpressionNodes.LOPiTZStoR( 10, args, null );
    }
  }
}
