namespace Assets.FenvilorLib.Unity3D.Animations.EasingFunction
{
    /// <summary> Defines and easing mode. </summary>
    public enum EasingMode
    {
        /// <summary> Value that interpolates with a constant increasing acceleration over time. </summary>
        EaseIn,

        /// <summary> Value that interpolates with a constant decreasing acceleration over time. </summary>
        EaseOut,

        /// <summary> Value that interpolates with a constant increasing acceleration over time when coming from a starting position, and eases back out to the end position at a decreasing rate.</summary>
        EaseInOut,

        /// <summary> Value that interpolates with a constant decreasing acceleration over time when coming from starting position, and eases back in to the end position at a increasing rate.</summary>
        EaseOutIn,
    }  
}
