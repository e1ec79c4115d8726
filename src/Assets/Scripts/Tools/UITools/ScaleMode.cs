/// <summary>
/// Five scaling bases: screen width, screen height, their minimum or maximum, or another widget's
/// size.
/// </summary>
public enum ScaleMode
{
    ScreenWidth = 0,
    ScreenHeight = 1,
    MinOfWidthAndHeight = 2,
    MaxOfWidthAndHeight = 3,
    BasedOnOtherWidgetKeepingRatio = 4
}
