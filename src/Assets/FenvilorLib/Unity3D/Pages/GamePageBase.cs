using UnityEngine;

namespace Assets.FenvilorLib.Unity3D.Pages
{
    /// <summary> An activity page: its next and previous buttons lead to NextTask and PrevTask. </summary>
    public abstract class GamePageBase : PageBase
    {
        public GameObject NextButton;
        public GameObject PrevButton;

        protected override void Awake()
        {
            base.Awake();
            if (NextButton != null)
            {
                UIEventListener.Get(NextButton).onClick += go => NextTask();
            }
            if (PrevButton != null)
            {
                UIEventListener.Get(PrevButton).onClick += go => PrevTask();
            }
        }

        public abstract void NextTask();

        public abstract void PrevTask();
    }
}
