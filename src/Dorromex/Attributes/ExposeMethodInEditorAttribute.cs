using System;

namespace Dorromex.Attributes
{
    /// <summary>
    /// Marks a method with no arguments for a button in the inspector. No effect at run time.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class ExposeMethodInEditorAttribute : Attribute {}
}
