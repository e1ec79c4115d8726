/// <summary>
/// Bit values: Equally is 1, FillCorner is 2, and EquallyAndFillCorner ORs them into 3.
/// </summary>
public enum BoxColliderExtension
{
    None = 0,
    Equally = 1,
    FillCorner = 1 << 1,
    EquallyAndFillCorner = Equally | FillCorner
}
