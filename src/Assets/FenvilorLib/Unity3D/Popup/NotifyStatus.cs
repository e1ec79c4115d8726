/*
 * Two-valued status, with Optional as the zero default value.
 */
namespace Assets.FenvilorLib.Unity3D.Popup
{
    public enum NotifyStatus
    {
        Optional,
        Required,
    }
}
