/*
 * Throttles cancellation checks in tight loops: Check asks the ICancel to throw only once every
 * CheckCount calls, while CheckNow checks at once, and both reset the counter.
 */
using ELTENOR.Library.Interfaces;
using System.Runtime.CompilerServices;


namespace ELTENOR.Library.Utils
{
  public class CancelChecker
  {
    ICancel Cancel { get; }
    public int CheckCount { get; set; }
    public int Counter { get; set; }


    public CancelChecker(ICancel cancel, int checkCount)
    {
      Cancel = cancel;
      CheckCount = checkCount;
      Counter = 0;
    }


    public void CheckNow([CallerMemberName] string op = null)
    {
      Cancel?.CheckCancel(op);
      Counter = 0;
    }


    public void Check([CallerMemberName] string op = null)
    {
      // With CheckCount 100, calls 1 to 99 return early and the 100th checks; a CheckCount of 1 or
      // less checks on every call.
      if (++Counter < CheckCount)
        return;

      Cancel?.CheckCancel(op);
      Counter = 0;
    }


  }
}
