/*
 * Disposable type whose Dispose has no body, so disposing it changes nothing.
 */
using System;

namespace DALRINOR.Common.PCL
{
  public class LongProcessNotifier : IDisposable
  {
    public void Dispose()
    {
    }
  }
}
