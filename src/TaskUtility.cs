/*
 * Creates an object of a type known only at run time; the type needs a parameterless constructor.
 */
using System;

namespace OXGFrameWork.Utility
{
    public static class TaskUtility
    {
        public static object CreateInstance(Type type)
        {
            return Activator.CreateInstance(type);
        }
    }
}
