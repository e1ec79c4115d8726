using Assets.FenvilorLib.Unity3D.Pages;

namespace Assets.FenvilorLib.Unity3D.Popup
{
    /// <summary> A picture pop-up with a yes button and a cross. </summary>
    public class SimpleImagePopUp : PopUpBase
    {
        public UIButtonSimple YesButton;
        public UIButtonSimple CancelCrossButton;
    }
}
