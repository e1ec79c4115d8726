/*
 * Two popup layouts, with FullScreenPopup as the zero default value.
 */
namespace Assets.FenvilorLib.Unity3D.Popup
{
    public enum TextPopupType
    {
        FullScreenPopup,
        CenteredPopup,
    }
}
