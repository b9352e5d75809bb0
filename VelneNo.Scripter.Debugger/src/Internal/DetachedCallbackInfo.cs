/*
 * An empty serializable type that carries no data beyond its type.
 */
using System;

namespace VelneNo.Scripter.Debugger.Internal
{
    [Serializable]
    public class DetachedCallbackInfo
    {
    }
}
