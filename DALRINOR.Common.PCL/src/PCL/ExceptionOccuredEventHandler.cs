/*
 * Delegate type for events that report an exception together with its sender.
 */
using System;
namespace DALRINOR.Common.PCL
{
    public delegate void ExceptionOccuredEventHandler(object sender, Exception e);
}
