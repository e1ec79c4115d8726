using System.Collections.Generic;

namespace Assets.FenvilorLib.Unity3D.Popup
{
    /// <summary> Shows the first of its helpers that needs showing; the others unload. </summary>
    public class NotifyManager
    {
        private readonly List<NotifyHelperBase> _helpers;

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
                if (!PopUpIsShowing && helper.NeedShowPopUp && helper.ShowPopUp())
                {
                    PopUpIsShowing = true;
                }
                else
                {
                    helper.UnloadResoursesIfNotShowed();
                }
            }
        }
    }
}
