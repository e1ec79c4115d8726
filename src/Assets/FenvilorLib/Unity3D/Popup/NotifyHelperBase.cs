namespace Assets.FenvilorLib.Unity3D.Popup
{
    /// <summary> Something the app may notify the user of when the hub opens. </summary>
    public abstract class NotifyHelperBase
    {
        public abstract bool NeedShowPopUp { get; }

        public abstract void Init();

        public abstract bool ShowPopUp();

        public abstract void UnloadResoursesIfNotShowed();
    }
}
