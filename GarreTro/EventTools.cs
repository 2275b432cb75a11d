using System;
using System.Reflection;

namespace GarreTro
{
    public static class EventTools
    {
        /// <summary>
        /// This function is intended to reduce the auto-generated files for the object 
        /// events and the thrower/firing of the events.
        /// </summary>

        public static void FireEvent(object targetObject, string eventName, EventArgs e)
        {
            string methName = "On" + eventName;
            // Only non-public instance methods are looked up, so a public On method is not found.
            // Overloaded On methods with the same name make GetMethod throw an ambiguity
            // exception.
            MethodInfo theMethod = targetObject.GetType().GetMethod(methName, BindingFlags.Instance | BindingFlags.NonPublic);
            if (theMethod == null)
            {
                throw new ArgumentException("Cannot find event thrower named " + methName);
            }

            // Exceptions thrown inside the handler arrive wrapped in TargetInvocationException.
            theMethod.Invoke(targetObject, new object[] { e });
        }
    }
}
