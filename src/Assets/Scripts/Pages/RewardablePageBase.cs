/*
 * Base class for game pages that give a reward after a set number of passed levels.
 * InitPassedLevelsCount loads PassedLevelsCount in Awake, subclasses raise it with
 * IncreasePassedLevelCount, and SavePassedLevelCount persists it; both hooks can be overridden.
 * The progress bar shows the count modulo PassedLevelsForReward and is full once a cycle
 * completes; the completed cycle is cleared the next time the page is navigated to.
 * ShowAchievement opens the decoration page, and the navigation-button helpers grey out or restore
 * the Home, Next and Prev buttons.
 */
using System;
using System.Collections;
using Assets.FenvilorLib.Unity3D.Animations;
using Assets.FenvilorLib.Unity3D.Application;
using Assets.FenvilorLib.Unity3D.Pages;
using Assets.FenvilorLib.Unity3D.ProgressTools;
using Assets.FenvilorLib.Unity3D.Timer;
using UnityEngine;

namespace Assets.Scripts.Pages
{
    public abstract class RewardablePageBase : GamePageBase
    {
        #region Fields

        /// <summary>
        /// Levels needed per reward, also used as the progress bar's item count when
        /// AutoAdjustProgressBar is set. It is used as a divisor and modulus, so a value of 0 would
        /// throw.
        /// </summary>
        [SerializeField]
        protected int PassedLevelsForReward = 1;

        [SerializeField]
        private bool AutoAdjustProgressBar = true;
        public UIWidget HomeButton;

        public ProgressBar ProgressBar;
        protected int PassedLevelsCount;
        private DispatcherTimer _newStarDispatcherTimer;

        private bool _firstUpdate = true;

        #endregion

        protected override void Awake()
        {
            base.Awake();
            InitPassedLevelsCount();
        }

        #region Event Handlers

        protected override void Start()
        {
            base.Start();
            if (AutoAdjustProgressBar) ProgressBar.ItemsCount = PassedLevelsForReward;
        }

        protected override void Update()
        {
            base.Update();
            // Items are drawn on the first Update, after Start has set ItemsCount.
            if (_firstUpdate)
            {
                ProgressBar.DrawProgressItems();
                _firstUpdate = false;
            }
        }

        #endregion

        #region Methods

        #region Common Methods

        public override void OnNavigatedTo(object arg)
        {
            base.OnNavigatedTo(arg);
            MakeNavigationButtonsColorful();
            // A cycle completed on an earlier visit is cleared on return, so the bar starts empty
            // instead of full.
            if (CycleFinished)
            {
                ResetPassedLevels();
            }
            UpdateProgressBar();
        }

        /// <summary>
        /// True for a positive multiple of PassedLevelsForReward. With 3 levels per reward, counts
        /// 3 and 6 finish a cycle, while 0 and 4 do not.
        /// </summary>
        private bool CycleFinished
        {
            get
            {
                return PassedLevelsCount%PassedLevelsForReward == 0 && PassedLevelsCount > 0;
            }
        }

        public override void OnNavigatedFrom()
        {
            Destroy(_newStarDispatcherTimer);
            base.OnNavigatedFrom();
        }


        protected virtual void InitPassedLevelsCount()
        {
            PassedLevelsCount = 0;
        }

        protected virtual void SavePassedLevelCount()
        {
        }

        protected void ResetPassedLevels()
        {
            PassedLevelsCount = 0;
            SavePassedLevelCount();
        }

        protected void IncreasePassedLevelCount()
        {
            PassedLevelsCount++;
            SavePassedLevelCount();
            // The count wraps back to 0 at int.MaxValue, so later increments cannot overflow.
            if (PassedLevelsCount == int.MaxValue)
            {
                ResetPassedLevels();
            }
        }

        /// <summary>
        /// Subclasses may override when a reward is due; by default it is due exactly when a cycle
        /// is finished.
        /// </summary>
        protected virtual bool NeedShowAchivement { get { return CycleFinished; } }

        protected void ShowAchievement()
        {
            StartCoroutine(ShowRewardsAfterDelay());
            
        }

        /// <summary>
        /// Waits 1.5 s and opens the decoration page. It then removes the second-to-last navigation
        /// entry and steps CurrentPageIndex back by one, so the index still matches the shortened
        /// list.
        /// </summary>
        private IEnumerator ShowRewardsAfterDelay()
        {
            yield return new WaitForSeconds(1.5f);
            ((Application) ApplicationBase.Current).GoToDecorationPage();
            NavigationController.Pages.RemoveAt(NavigationController.Pages.Count - 2);
            NavigationController.CurrentPageIndex--;
        }

        protected void MakeNavigationButtonsColorful()
        {
            HomeButton.collider.enabled = true;
            ((UISprite) HomeButton).spriteName = "home_normal";
            HomeButton.alpha = 1f;

            if (NextButton != null)
            {
                NextButton.GetComponent<BoxCollider>().enabled = true;
                NextButton.GetComponent<UISprite>().alpha = 1;
                NextButton.GetComponent<UISprite>().spriteName = "next_normal";
            }

            if (PrevButton != null)
            {
                PrevButton.GetComponent<BoxCollider>().enabled = true;
                PrevButton.GetComponent<UISprite>().alpha = 1;
                PrevButton.GetComponent<UISprite>().spriteName = "prev_normal";
            }
        }

        /// <summary>
        /// Disabling the colliders makes the buttons untappable; MakeNavigationButtonsColorful
        /// re-enables them on the next navigation to the page.
        /// </summary>
        protected void MakeNavigationButtonsGray()
        {
            HomeButton.collider.enabled = false;
            ((UISprite) HomeButton).spriteName = "button_home_gray";
            HomeButton.alpha = .8f;
            if (NextButton != null)
            {
                NextButton.GetComponent<BoxCollider>().enabled = false;
                NextButton.GetComponent<UISprite>().alpha = .8f;
                NextButton.GetComponent<UISprite>().spriteName = "next_gray";
            }

            if (PrevButton != null)
            {
                PrevButton.GetComponent<BoxCollider>().enabled = false;
                PrevButton.GetComponent<UISprite>().alpha = .8f;
                PrevButton.GetComponent<UISprite>().spriteName = "prev_gray";
            }
        }

        protected void AnimateUpdateProgressBar(Action callback,TimeSpan delay)
        {
            if (ProgressBar == null)
            {
                Debug.LogError("Progress bar is not assinged!", gameObject);
                return;
            }

            StartCoroutine(UpdateWithDelay(callback, true, delay));
        }

        private void UpdateProgressBar()
        {
            if (ProgressBar == null)
            {
                Debug.LogError("Progress bar is not assinged!", gameObject);
                return;
            }
            StartCoroutine(UpdateWithDelay(null, false, TimeSpan.Zero));
        }

        /// <summary>
        /// Progress is the fraction of the current cycle: with 3 per reward, a count of 4 gives
        /// 1/3, and a finished cycle shows 1. After filling, a DispatcherTimer with a 1.28 s
        /// interval runs the callback on its tick, which delays the caller's continuation.
        /// </summary>
        private IEnumerator UpdateWithDelay(Action callback, bool animateNewStars, TimeSpan delay)
        {
            yield return new WaitForSeconds((float) delay.TotalSeconds);
            float progress;
            if (CycleFinished)
            {
                progress = 1;
            }
            else
            {
                progress = ((float) (PassedLevelsCount % PassedLevelsForReward))/PassedLevelsForReward;
            }

            ProgressBar.FillProgress(progress, animateNewStars);
            // The timer is stored so OnNavigatedFrom can destroy it; a later call replaces the
            // stored reference.
            _newStarDispatcherTimer = gameObject.AddComponent<DispatcherTimer>();
            _newStarDispatcherTimer.Interval = TimeSpan.FromSeconds(1.28);
            _newStarDispatcherTimer.Begin();
            _newStarDispatcherTimer.Tick += (sender, args) =>
            {
                if(callback != null)callback();
            };
        }
        #endregion
        #endregion
    }
}
