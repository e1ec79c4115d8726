/*
 * Keeps one shared stack of pages with the index of the shown one: NavitageTo pushes, GoBack pops,
 * and both hand over through Switch, which hides the old page and shows the new. GoBack first
 * closes the shown page's newest pop-up, and on the root page prepares a promotion once before
 * quitting. OnNavigatedToCompleted comes a frame later, from a coroutine run on
 * ApplicationBase.Current.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.FenvilorLib.Unity3D.Application;
using Assets.FenvilorLib.Unity3D.Promotions;

namespace Assets.FenvilorLib.Unity3D.Pages
{
    /// <summary> The stack of visited pages; back closes the top pop-up first. </summary>
    public class NavigationController
    {
        /// <summary>
        /// Static and reset by the constructor, so every controller shares the same stack, and
        /// building a new one empties it.
        /// </summary>
        public static List<PageBase> Pages = new List<PageBase>();
        public static int CurrentPageIndex = -1;
        private bool _promotionShown;

        public NavigationController()
        {
            Pages = new List<PageBase>();
            CurrentPageIndex = -1;
        }

        public PageBase ActivPage()
        {
            return CurrentPageIndex >= 0 && CurrentPageIndex < Pages.Count ? Pages[CurrentPageIndex] : null;
        }

        public void NavitageTo(PageBase target)
        {
            var current = ActivPage();
            Pages.Add(target);
            CurrentPageIndex++;
            Switch(current, target);
        }

        public void GoBack()
        {
            var current = ActivPage();
            if (current.PopUps.Count > 0)
            {
                var popUp = current.PopUps[current.PopUps.Count - 1];
                current.PopUps.Remove(popUp);
                popUp.Close(() => UnityEngine.Object.Destroy(popUp.gameObject));
                return;
            }
            // Index 0 is the root page: the first back press there prepares the promotion, and the
            // next one quits.
            if (CurrentPageIndex <= 0)
            {
                if (!_promotionShown)
                {
                    _promotionShown = true;
                    new PromotionsHelper().PreparePromotion(current);
                    return;
                }
                UnityEngine.Application.Quit();
                return;
            }
            // Example: stack [A, B] at index 1 becomes [A] at index 0, then Switch(B, A).
            Pages.RemoveAt(CurrentPageIndex);
            CurrentPageIndex--;
            Switch(current, Pages[CurrentPageIndex]);
        }

        private void Switch(PageBase current, PageBase target)
        {
            if (current != null)
            {
                current.OnNavigatedFrom();
                current.gameObject.SetActive(false);
                current.OnNavigatedFromCompleted();
            }
            target.gameObject.SetActive(true);
            target.OnNavigatedTo(null);
            ApplicationBase.Current.StartCoroutine(Complete(target));
        }

        private IEnumerator Complete(PageBase target)
        {
            // After one frame the call is skipped if another navigation has replaced target in the
            // meantime.
            yield return null;
            if (ActivPage() == target)
            {
                target.OnNavigatedToCompleted();
            }
        }
    }
}
