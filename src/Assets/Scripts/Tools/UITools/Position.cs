/// <summary>
/// Four corners numbered 0 to 3: the top pair, then the bottom pair.
/// </summary>
public enum Position
{
    LeftTop = 0,
    RightTop = 1,
    LeftBottom = 2,
    RightBottom = 3
}
