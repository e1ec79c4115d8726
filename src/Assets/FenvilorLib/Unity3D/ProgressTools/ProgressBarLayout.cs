/*
 * Screen edge for a progress bar; TopOfScreen is the default.
 */
namespace Assets.FenvilorLib.Unity3D.ProgressTools
{
    public enum ProgressBarLayout
    {
        TopOfScreen,
        BottomOfScreen,
    }
}
