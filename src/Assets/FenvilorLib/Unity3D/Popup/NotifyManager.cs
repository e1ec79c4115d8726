using System.Collections.Generic;

namespace Assets.FenvilorLib.Unity3D.Popup
{
    /// <summary> Shows the first of its helpers that needs showing, at most once a launch; the others unload. </summary>
    public class NotifyManager
    {
        private readonly List<NotifyHelperBase> _helpers;
        private bool _shown;

        public NotifyManager(params NotifyHelperBase[] helpers)
        {
            _helpers = new List<NotifyHelperBase>(helpers);
        }

        public static bool PopUpIsShowing { get; set; }

        public void ShowPopUps()
        {
            foreach (var helper in _helpers)
            {
                helper.Init();
                if (!_shown && !PopUpIsShowing && helper.NeedShowPopUp && helper.ShowPopUp())
                {
                    PopUpIsShowing = true;
                    _shown = true;
                }
                else
                {
                    helper.UnloadResoursesIfNotShowed();
                }
            }
        }
    }
}
